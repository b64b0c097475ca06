/*
 * Holds the configurable parameters of a radio for a property grid, keeping airlink modulation and
 * forward error correction consistent with spacing, protocol and speed. Each setter of those three
 * inputs stores its value and calls UpdateModulation, which looks the combination up in a fixed
 * table, then UpdateFEC, which forces FEC off when a new ADL reports it unavailable. Setting the
 * modulation runs only the FEC check. GetProperties tailors the descriptor list to the current
 * user and state, hiding CountryCode unless the firmware text reads as 3.06 or later; Set copies
 * in an order chosen for these side effects.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Text.RegularExpressions;

namespace ConfRadio
{
    #region ADLRXORadioParameters class

    public class ADLRXORadioParameters : RadioParameters
    {
        #region FirmwareRevision

        /// <summary>
        /// Revision text as stored; CountryCodeSupported and GetFirmwareRevisionValue parse a
        /// number out of it.
        /// </summary>
        protected string firmwareVersion = "";

        [Browsable(true)]
        [ReadOnly(true)]
        [DefaultValue("")]
        [DisplayName("FW Version")]
        public override string FirmwareRevision
        {
            get { return firmwareVersion; }
            set { firmwareVersion = value; }
        }
        #endregion

        #region  Owner
        protected string owner = "";

        [DefaultValue("")]
        [DisplayName("Owner")]
        [Browsable(true)]
        public override string Owner
        {
            get { return owner; }
            set { owner = value; }
        }
        #endregion

        #region CountryCode
        /// <summary>
        /// No initializer, so it starts at the enum's zero value until Set or a caller assigns it.
        /// </summary>
        protected CountryCodeEnum countryCode;

        [DisplayName("Country code")]
        [Browsable(true)]
        [TypeConverter(typeof(CountryCodeEnumConverter))]
        public override CountryCodeEnum CountryCode
        {
            get { return countryCode; }
            set { countryCode = value; }
        }
        #endregion

        #region ChannelSpacing
        /// <summary>
        /// Starts at the enum's zero value until assigned; the DefaultValue attribute below does
        /// not set the field.
        /// </summary>
        protected ChannelSpacingEnum channelSpacing;

        [DisplayName("Channel Spacing")]
        [TypeConverter(typeof(ChannelSpacingEnumConverter))]
        [DefaultValue(ChannelSpacingEnum.KHZ12_5)]
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        public override ChannelSpacingEnum ChannelSpacing
        {
            get { return channelSpacing; }
            set 
            { 
                channelSpacing = value;
                // Spacing is one input to the modulation, so it is recomputed whenever spacing
                // changes, and FEC is checked against the new modulation.
                UpdateModulation();
                UpdateFEC();
            }
        }
        #endregion

        #region Protocol
        protected ProtocolEnum protocol;

        [DisplayName("Protocol")]
        [TypeConverter(typeof(ProtocolEnumConverter))]
        [ProtocolEnumValues(ProtocolEnum.Transparent,
            ProtocolEnum.TRIMMARK3,
            ProtocolEnum.TrimMarkII_IIe,
            ProtocolEnum.TrimTalk450S,
            ProtocolEnum.TT450S,
            ProtocolEnum.Transparent_FST,
            ProtocolEnum.SATEL,
            ProtocolEnum.U_Link)]
        [DefaultValue(ProtocolEnum.Transparent)]
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]  // To update the ReadOnly value on others items
        public override ProtocolEnum Protocol
        {
            get { return protocol;}
            set
            {
                protocol = value;
                // Protocol is an input to the modulation table, and the FEC check must follow so
                // that it sees the new modulation.
                UpdateModulation();
                UpdateFEC();
            }
        }
        #endregion

        #region Airlink Speed
        protected AirlinkSpeedEnum airlinkSpeed;

        [DisplayName("Airlink Speed")]
        [DefaultValue(AirlinkSpeedEnum.RF9600)]
        [TypeConverter(typeof(AirlinkSpeedEnumConverter))]
        [AirlinkSpeedEnumValues(AirlinkSpeedEnum.RF4800, 
                                AirlinkSpeedEnum.RF8000,
                                 AirlinkSpeedEnum.RF9600, 
                                 AirlinkSpeedEnum.RF16000, 
                                 AirlinkSpeedEnum.RF19200)]
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        public override AirlinkSpeedEnum AirlinkSpeed
        {
            get { return airlinkSpeed; }
            set 
            { 
                airlinkSpeed = value;
                // Speed is the third table input, so the same recompute-then-check sequence runs
                // here.
                UpdateModulation();
                UpdateFEC();
            }
        }
        #endregion

        #region Airlink Modulation
        protected AirlinkModulationEnum airlinkModulation;

        [DisplayName("Airlink Modulation")]
        [DefaultValue(AirlinkModulationEnum.GMSK)]
        [ReadOnly(true)]
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        public override AirlinkModulationEnum AirlinkModulation
        {
            get { return airlinkModulation; }
            set 
            { 
                // Stored as given without a check against the table, but FEC is re-checked for the
                // new value.
                airlinkModulation = value;
                UpdateFEC();
            }
        }
        #endregion

        #region Forward Error Corection
        /// <summary>
        /// Off by default; the setter stores anything, and UpdateFEC can only turn it off, never
        /// on.
        /// </summary>
        protected OnOff forwardErrorCorrection = OnOff.Off;

        [DisplayName("FEC")]
        [DefaultValue(OnOff.Off)]
        [Browsable(true)]
        public override OnOff ForwardErrorCorrection
        {
            get { return forwardErrorCorrection; }
            set { forwardErrorCorrection = value; }
        }
        #endregion

        #region Digisquelch
        protected RadioParameters.DigisquelchLevel digisquelch = RadioParameters.DigisquelchLevel.Low;

        [DisplayName("Digisquelch")]
        [DefaultValue(RadioParameters.DigisquelchLevel.Low)]
        [Browsable(true)]
        public override RadioParameters.DigisquelchLevel Digisquelch
        {
            get { return digisquelch; }
            set { digisquelch = value; }
        }
        #endregion

        #region Scrambling
        protected OnOff scrambling = OnOff.Off;

        [DisplayName("Scrambling")]
        [DefaultValue(OnOff.Off)]
        [Browsable(true)]
        public override OnOff Scrambling
        {
            get { return scrambling; }
            set { scrambling = value; }
        }
        #endregion

        #region Channel Number
        protected int channelNumber;

        [DisplayName("Current channel")]
        [DefaultValue(0)]
        [TypeConverter(typeof(ChannelValuesConverter))]
        [ChannelValueRange(1, 32)]
        [Browsable(true)]
        public override int ChannelNumber
        {
            get { return channelNumber;}
            set
            {
                // Stores any value; Clear uses 0, outside the declared 1 to 32 range.
                channelNumber = value;
            }
        }
        #endregion

        #region Baud Rate
        /// <summary>
        /// Read-only in the grid; the initializer and Clear both use 38400.
        /// </summary>
        protected RadioParameters.BaudRateLevel baudRate = RadioParameters.BaudRateLevel.Rate38400;

        [DisplayName("Baud rate")]
        [DefaultValue(RadioParameters.BaudRateLevel.Rate38400)]
        [ReadOnly(true)]
        [Browsable(true)]
        public override RadioParameters.BaudRateLevel BaudRate
        {
            get { return baudRate; }
            set { baudRate = value; }
        }
        #endregion

        #region CountryCodeSupported
        /// <summary>
        /// Reads the revision as a number and reports whether it is at least 3.06; any failure,
        /// including no match or a throw, gives false.
        /// </summary>
        [Browsable(false)]
        public override bool CountryCodeSupported()
        {
            try
            {
                double firmwareRevisionValue;

                // Captures the text after a leading V in either case, up to the first '(' or the
                // end. Example: 'V3.10 (x)' captures '3.10 ', and the trailing space is accepted
                // by NumberStyles.Float.
                Regex regex = new Regex(@"^V([^\(]+)", RegexOptions.IgnoreCase);
                Match match = regex.Match(FirmwareRevision);

                if (!match.Success)
                    return false;

                // The version is read with a dot, whatever the machine's decimal separator.
                if (!double.TryParse(match.Groups[1].ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out firmwareRevisionValue))
                    return false;

                // Digits compare as a decimal fraction: V3.1 reads 3.1 and passes, V3.059 reads
                // 3.059 and fails.
                return (firmwareRevisionValue >= 3.06);
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region GetFirmwareRevisionValue
        /// <summary>
        /// Same parse as CountryCodeSupported, but it hands back the number. The out value is 0.0
        /// whenever the result is false, because it is set first and TryParse also writes 0 on
        /// failure.
        /// </summary>
        private bool GetFirmwareRevisionValue(string firmwareRevision, out double firmwareRevisionValue)
        {
            firmwareRevisionValue = 0.0;
            try
            {
                Regex regex = new Regex(@"^V([^\(]+)", RegexOptions.IgnoreCase);
                Match match = regex.Match(firmwareRevision);

                if (!match.Success)
                    return false;

                return double.TryParse(match.Groups[1].ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out firmwareRevisionValue);
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region Empty value
        /// <summary>
        /// Resets fields without their setters, so no FEC check runs; FEC is set Off directly
        /// instead. Spacing, protocol and country code keep their values, and UpdateModulation
        /// recomputes for them at RF4800. Example: 25 kHz with Transparent has no RF4800 row and
        /// gives INVALID.
        /// </summary>
        public override void Clear()
        {
            owner = "";
            scrambling = OnOff.Off;
            airlinkSpeed = AirlinkSpeedEnum.RF4800;
            channelNumber = 0;
            scrambling = OnOff.Off;
            forwardErrorCorrection = OnOff.Off;
            digisquelch = DigisquelchLevel.Low;
            baudRate = BaudRateLevel.Rate38400;
            UpdateModulation();
        }
        #endregion

        #region Initialize
        public override void Set(RadioParameters values)
        {
            // Other types are ignored, leaving this object unchanged.
            if (values is ADLRXORadioParameters)
            {
                ADLRXORadioParameters parameters = values as ADLRXORadioParameters;
                // Workaround for keep the values
                Owner = parameters.Owner;
                // End users can't edit spacing or country code, so their values stay as they are.
                // Setting spacing also recomputes modulation with the old speed and protocol; the
                // later setters redo it.
                if (User.CurrentUser.Level != UserLevelEnum.EndUser)
                {
                    ChannelSpacing = parameters.ChannelSpacing;
                    CountryCode = parameters.CountryCode;
                }
                // AirlinkSpeed comes before Protocol, and FEC between them: the Protocol setter
                // checks FEC last, on the copied combination, and may force it back off.
                AirlinkSpeed = parameters.AirlinkSpeed;
                ForwardErrorCorrection = parameters.ForwardErrorCorrection;
                Protocol = parameters.Protocol;
                Digisquelch = parameters.Digisquelch;
                Scrambling = parameters.Scrambling;
                ChannelNumber = parameters.ChannelNumber;
            }
        }
        #endregion
      
        #region GetProperties
        /// <summary>
        /// Builds a new collection from the base's descriptors, replacing selected entries with
        /// RadioPropertyDecriptor wrappers whose IsUserReadOnly flag depends on the user or the
        /// current state. RefreshProperties on the inputs makes the grid ask again after a change,
        /// so these flags follow the values.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties()
        {
            PropertyDescriptorCollection propertyDescriptorCollection = new PropertyDescriptorCollection(null);
            RadioPropertyDecriptor rpd = null;
            foreach (PropertyDescriptor pd in base.GetProperties())
            {
                switch (pd.Name)
                {
                    case "ChannelSpacing":
                        rpd = new RadioPropertyDecriptor(pd);
                        rpd.IsUserReadOnly = (User.CurrentUser.Level == UserLevelEnum.EndUser);
                        propertyDescriptorCollection.Add(rpd);
                        break;

                    case "ForwardErrorCorrection":
                        rpd = new RadioPropertyDecriptor(pd);
                        PacificCrest pc = new ADL();
                        // FEC is editable only when ADL's ComputeFEC gives something other than
                        // Off for the current modulation and protocol, the same test UpdateFEC
                        // uses.
                        rpd.IsUserReadOnly = (pc.ComputeFEC(AirlinkModulation, Protocol) == OnOff.Off);
                        propertyDescriptorCollection.Add(rpd);
                        break;

                    case "CountryCode":
                        {
                            if (!CountryCodeSupported()) // CountryCode is not supported by the current firmware revision
                                continue;

                            rpd = new RadioPropertyDecriptor(pd);
                            rpd.IsUserReadOnly = (User.CurrentUser.Level == UserLevelEnum.EndUser);
                            propertyDescriptorCollection.Add(rpd);
                        }
                        break;

                    default:
                        // Every other descriptor passes through unchanged.
                        propertyDescriptorCollection.Add(pd);
                        break;
                }
            } // foreach
            return propertyDescriptorCollection;
        }
        #endregion

        #region UpdateModulation
        /// <summary>
        /// Update the Airlink Modulation.
        /// </summary>
        public override void UpdateModulation()
        {
            // Compute Modulation.
            AirlinkModulationEnum modulation = AirlinkModulationEnum.INVALID;

            // Table lookup by spacing, then speed, then protocol; the first matching row wins. Any
            // combination not listed, or any spacing other than 25 and 12.5 kHz, stays INVALID.
            // Examples: 25 kHz, RF19200, SATEL gives FOUR_FSK; 25 kHz, RF19200, TRIMMARK3 gives
            // GMSK; 25 kHz, RF8000 gives INVALID for every protocol.
            if (ChannelSpacing == ChannelSpacingEnum.KHZ25_0)
            {
                if ((AirlinkSpeed == AirlinkSpeedEnum.RF4800)
                    && ((Protocol == ProtocolEnum.TrimTalk450S)
                        || (Protocol == ProtocolEnum.TT450S)
                        || (Protocol == ProtocolEnum.TrimMarkII_IIe)
                        || (Protocol == ProtocolEnum.U_Link)))
                    modulation = AirlinkModulationEnum.GMSK;

                else if ((AirlinkSpeed == AirlinkSpeedEnum.RF9600)
                      && ((Protocol == ProtocolEnum.Transparent)
                          || (Protocol == ProtocolEnum.TrimTalk450S)
                          || (Protocol == ProtocolEnum.TT450S)
                          || (Protocol == ProtocolEnum.U_Link)))
                    modulation = AirlinkModulationEnum.GMSK;

                else if ((AirlinkSpeed == AirlinkSpeedEnum.RF16000)
                      && ((Protocol == ProtocolEnum.TrimTalk450S)
                          || (Protocol == ProtocolEnum.TT450S)))
                    modulation = AirlinkModulationEnum.GMSK;

                else if ((AirlinkSpeed == AirlinkSpeedEnum.RF19200)
                      && (Protocol == ProtocolEnum.TRIMMARK3))
                    modulation = AirlinkModulationEnum.GMSK;
                
                else if ((AirlinkSpeed == AirlinkSpeedEnum.RF19200)
                      && ((Protocol == ProtocolEnum.Transparent)
                          || (Protocol == ProtocolEnum.SATEL)
                          || (Protocol == ProtocolEnum.Transparent_FST)))
                    modulation = AirlinkModulationEnum.FOUR_FSK;
            } // KHZ25_0
            else if (ChannelSpacing == ChannelSpacingEnum.KHZ12_5)
            {
                // At 12.5 kHz, RF9600 with Transparent gives FOUR_FSK and with TRIMMARK3 gives
                // GMSK; RF16000 and RF19200 have no rows here and give INVALID.
                if ((AirlinkSpeed == AirlinkSpeedEnum.RF4800)
                    && ((Protocol == ProtocolEnum.Transparent)
                        || (Protocol == ProtocolEnum.TrimTalk450S)
                        || (Protocol == ProtocolEnum.TT450S)
                        || (Protocol == ProtocolEnum.TrimMarkII_IIe)
                        || (Protocol == ProtocolEnum.U_Link)))
                    modulation = AirlinkModulationEnum.GMSK;

                else if ((AirlinkSpeed == AirlinkSpeedEnum.RF8000)
                      && ((Protocol == ProtocolEnum.TrimTalk450S)
                          || (Protocol == ProtocolEnum.TT450S)))
                    modulation = AirlinkModulationEnum.GMSK;

                else if ((AirlinkSpeed == AirlinkSpeedEnum.RF9600)
                      && ((Protocol == ProtocolEnum.TRIMMARK3)
                          || (Protocol == ProtocolEnum.U_Link)))
                    modulation = AirlinkModulationEnum.GMSK;

                else if (AirlinkSpeed == AirlinkSpeedEnum.RF9600)
                {
                    // Reached only when the row above did not match, so TRIMMARK3 and U_Link at
                    // RF9600 never get here.
                    if ((Protocol == ProtocolEnum.Transparent)
                        || (Protocol == ProtocolEnum.SATEL)
                        || (Protocol == ProtocolEnum.Transparent_FST))
                        modulation = AirlinkModulationEnum.FOUR_FSK;
                }
            }

            // U_LINK Node & repeater are only in GMSK modulation @4.8Kbp/s only.
            if (Protocol == ProtocolEnum.U_Link)
            {
                // Runs after the table and overrides it: 12.5 kHz, RF9600, U_Link matches a GMSK
                // row above but ends INVALID here.
                if (AirlinkSpeed != AirlinkSpeedEnum.RF4800)
                    modulation = AirlinkModulationEnum.INVALID;
            }

            // Update Modulation.
            this.airlinkModulation = modulation;
        }
        #endregion

        #region ComputeForwardErrorCorrection
        /// <summary>
        /// Update the FEC.
        /// </summary>
        public override void UpdateFEC()
        {
            // Only an Off answer from ComputeFEC for the current modulation and protocol changes
            // anything, so FEC that is already Off stays Off and is never switched on here.
            PacificCrest pc = new ADL();

            if (pc.ComputeFEC(AirlinkModulation, Protocol) == OnOff.Off)
            {
                forwardErrorCorrection = OnOff.Off;
            }
        }
        #endregion
    };

    #endregion ADLRXORadioParameters class
}
