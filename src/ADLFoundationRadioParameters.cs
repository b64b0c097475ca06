/*
 * Extends the RXO parameter set with CSMA monitoring, a call sign and two transmit power values.
 * It also re-declares the inherited properties to attach this model's grid attributes. Writes to
 * spacing, protocol, airlink speed and modulation go through the base setters, so the base's
 * modulation table and FEC check still run; the other properties store straight into fields. Set
 * copies another instance of this same class in a fixed order, Clear resets the shared fields, and
 * GetProperties adjusts read-only flags by user level and FEC availability on top of the base's
 * descriptor list.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace ConfRadio
{
    #region ADLFoundationRadioParameters class
    public class ADLFoundationRadioParameters : ADLRXORadioParameters
    {
        /// <summary>
        /// CSMA setting and call sign kept by this class; they are Off and empty until assigned,
        /// and Set copies them from another instance.
        /// </summary>
        protected OnOff csma = OnOff.Off;
        protected string callSign = "";

        /// <summary>
        /// No initializer, so both power values start at the enum's zero value until something
        /// assigns them; the DefaultValue attributes below do not set the fields.
        /// </summary>
        protected PowerEnum txPowerLimit;
        protected PowerEnum txPower;
        #region FirmwareRevision
        [DefaultValue("")]
        [DisplayName("FW Version")]
        [Browsable(true)]
        [ReadOnly(true)]
        public override string FirmwareRevision
        {
            // Uses the firmwareVersion field held by the base class, which CountryCodeSupported
            // parses to decide whether CountryCode is shown.
            get { return firmwareVersion;}
            set { firmwareVersion = value; }
        }
        #endregion
        
        #region  Owner
        [DefaultValue("")]
        [DisplayName("Owner")]
        [Browsable(true)]
        public override string Owner
        {
            get { return owner;}
            set {owner = value;}
        }
        #endregion

        #region ChannelSpacing
        [DisplayName("Channel Spacing")]
        [TypeConverter(typeof(ChannelSpacingEnumConverter))]
        [DefaultValue(ChannelSpacingEnum.KHZ12_5)]
        [Browsable(true)]
        public override ChannelSpacingEnum ChannelSpacing
        {
            get { return channelSpacing;}
            // Reads the shared field directly but writes through the base setter, so a new spacing
            // also recomputes the modulation and re-checks FEC.
            set {base.ChannelSpacing = value;}
        }
        #endregion
        
        #region Protocol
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
        public override ProtocolEnum Protocol
        {
            get { return protocol;}
            // The base setter stores the protocol, then recomputes modulation and FEC; assigning
            // the field directly would leave the modulation out of step with the protocol.
            set {base.Protocol = value;}
        }
        #endregion

        #region Airlink Speed
        [DisplayName("Airlink Speed")]
        [DefaultValue(AirlinkSpeedEnum.RF9600)]
        [TypeConverter(typeof(AirlinkSpeedEnumConverter))]
        [AirlinkSpeedEnumValues(AirlinkSpeedEnum.RF4800, 
                                AirlinkSpeedEnum.RF8000,
                                 AirlinkSpeedEnum.RF9600, 
                                 AirlinkSpeedEnum.RF16000, 
                                 AirlinkSpeedEnum.RF19200)]
        [Browsable(true)]
        public override AirlinkSpeedEnum AirlinkSpeed
        {
            get { return airlinkSpeed; }
            // Goes through the base setter for the same modulation and FEC update that Protocol
            // gets.
            set {base.AirlinkSpeed = value;}
        }
        #endregion

        #region Airlink Modulation
        [DisplayName("Airlink Modulation")]
        [DefaultValue(AirlinkModulationEnum.GMSK)]
        [ReadOnly(true)]
        [Browsable(true)]
        public override AirlinkModulationEnum AirlinkModulation
        {
            get { return airlinkModulation;}
            // Read-only in the grid, but code can still assign it; the base setter then re-checks
            // FEC against the new modulation.
            set {base.AirlinkModulation = value;}
        }
        #endregion

        #region Forward Error Corection
        [DisplayName("FEC")]
        [DefaultValue(OnOff.Off)]
        [Browsable(true)]
        public override OnOff ForwardErrorCorrection
        {
            get { return forwardErrorCorrection;}
            // Stored without any check; FEC is forced off only when spacing, protocol, speed or
            // modulation is set afterwards, or shown read-only by GetProperties.
            set {forwardErrorCorrection = value;}
        }
        #endregion

        #region Digisquelch 
        [DisplayName("Digisquelch")]
        [DefaultValue(RadioParameters.DigisquelchLevel.Low)]
        [Browsable(true)]
        public override RadioParameters.DigisquelchLevel Digisquelch
        {
            get { return digisquelch;}
            set {digisquelch = value;}
        }
        #endregion

        #region Scrambling
        [DisplayName("Scrambling")]
        [DefaultValue(OnOff.Off)]
        [Browsable(true)]
        public override OnOff Scrambling
        {
            get { return scrambling;}
            set {scrambling = value;}
        }
        #endregion

        #region CSMA
        [DisplayName("CSMA Monitoring")]
        [DefaultValue(OnOff.Off)]
        [Browsable(true)]
        public override OnOff CSMA
        {
            get { return csma; }
            set { csma = value; }
        }
        #endregion


        #region CallSign
        [DisplayName("Call Sign")]
        [DefaultValue("")]
        [Browsable(true)]
        public override string CallSign
        {
            get { return callSign; }
            set { callSign = value; }
        }
        #endregion

        #region Channel Number
        [DisplayName("Current channel")]
        [DefaultValue(0)]
        [TypeConverter(typeof(ChannelValuesConverter))]
        [ChannelValueRange(1, 32)]
        [Browsable(true)]
        public override int ChannelNumber
        {
            get { return channelNumber;}
            // Stores any value without a range check; 0, which Clear uses, lies outside the
            // declared 1 to 32 range.
            set {channelNumber = value;}
        }
        #endregion

        #region TxPowerLimit
        [DisplayName("Tx Power limit")]
        [TypeConverter(typeof(PowerEnumConverter))]
        [PowerEnumValues(PowerEnum.W01, PowerEnum.W05, PowerEnum.W1)]
        [DefaultValue(PowerEnum.W01)]
        [Browsable(true)]
        public override PowerEnum TxPowerLimit
        {
            get { return txPowerLimit; }
            set { txPowerLimit = value; }
        }
        #endregion

        #region TxPower
        [DisplayName("Tx Current power")]
        [TypeConverter(typeof(PowerEnumConverter))]
        [PowerEnumValues(PowerEnum.W01, PowerEnum.W05, PowerEnum.W1)]
        [DefaultValue(PowerEnum.W01)]
        [Browsable(true)]
        public override PowerEnum TxPower
        {
            get { return txPower; }
            set { txPower = value; }
        }
        #endregion

        #region Baud Rate
        [DisplayName("Baud rate")]
        [DefaultValue(RadioParameters.BaudRateLevel.Rate38400)]
        [ReadOnly(true)]
        [Browsable(true)]
        public override RadioParameters.BaudRateLevel BaudRate
        {
            get { return baudRate;}
            set {baudRate = value;}
        }
        #endregion

        #region Empty value
        /// <summary>
        /// Writes fields directly, so none of the setters' side effects run, then calls
        /// UpdateModulation once so the modulation matches the reset speed with the spacing and
        /// protocol left as they were. Example: 12.5 kHz spacing with Transparent at RF4800 gives
        /// GMSK.
        /// </summary>
        public override void Clear()
        {
            owner = "";
            scrambling = OnOff.Off;
            airlinkSpeed = AirlinkSpeedEnum.RF4800;
            channelNumber = 0;
            scrambling = OnOff.Off;
            forwardErrorCorrection = OnOff.Off;
            digisquelch = RadioParameters.DigisquelchLevel.Low;
            baudRate = BaudRateLevel.Rate38400;
            UpdateModulation();
        }
        #endregion

        #region Initialize
        public override void Set(RadioParameters values)
        {
            // Only another instance of this class is copied; any other RadioParameters, including
            // a plain ADLRXORadioParameters, leaves this object unchanged.
            if (values is ADLFoundationRadioParameters)
            {
                ADLFoundationRadioParameters parameters = values as ADLFoundationRadioParameters;
                // Workaround for keep the values
                Owner = parameters.Owner;
                // End users can't edit spacing or country code, matching the read-only flags
                // GetProperties sets for them, so those two keep their current values.
                if (User.CurrentUser.Level != UserLevelEnum.EndUser)
                {
                    ChannelSpacing = parameters.ChannelSpacing;
                    CountryCode = parameters.CountryCode;
                }
                // Speed first, then FEC, then Protocol, whose setter runs the FEC check last on
                // the copied combination and may turn the copied FEC back off.
                AirlinkSpeed = parameters.AirlinkSpeed;
                ForwardErrorCorrection = parameters.ForwardErrorCorrection;
                Protocol = parameters.Protocol;
                Digisquelch = parameters.Digisquelch;
                Scrambling = parameters.Scrambling;
                ChannelNumber = parameters.ChannelNumber;
                CSMA = parameters.CSMA;
                CallSign = parameters.CallSign;
                // Assigned to the field; the TxPower setter only stores the value too, so the
                // outcome is the same.
                txPower = parameters.TxPower;
                BaudRate = parameters.BaudRate;
            }
        }
        #endregion
      
        #region GetProperties
        /// <summary>
        /// Starts from the base's descriptor list, where CountryCode is already dropped for
        /// firmware below 3.06. It then builds a new collection, wrapping selected entries in
        /// RadioPropertyDecriptor to set per-instance read-only flags.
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
                    // Spacing and power limit become read-only for end users and stay editable for
                    // every other level.
                    case "TxPowerLimit" :
                        rpd = new RadioPropertyDecriptor(pd);
                        rpd.IsUserReadOnly = (User.CurrentUser.Level == UserLevelEnum.EndUser);
                        propertyDescriptorCollection.Add(rpd);
                        break;

                    case "ForwardErrorCorrection":
                        rpd = new RadioPropertyDecriptor(pd);
                        PacificCrest pc = new ADL();
                        // A new ADL object judges FEC for the current modulation and protocol;
                        // when it answers Off the FEC entry is read-only, matching UpdateFEC,
                        // which forces the value off in the same case.
                        rpd.IsUserReadOnly = (pc.ComputeFEC(AirlinkModulation, Protocol) == OnOff.Off);
                        propertyDescriptorCollection.Add(rpd);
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
    };
    #endregion ADLFoundationRadioParameters class
}
