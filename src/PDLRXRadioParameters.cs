/*
 * Holds the settings of one radio model for a property grid and keeps the derived ones consistent.
 * Setting channel spacing, protocol or airlink speed recomputes the modulation from a fixed table,
 * then UpdateFEC forces FEC Off whenever ComputeFEC reports Off for that modulation and protocol.
 * GetProperties wraps two descriptors so the grid makes ChannelFrequency read-only for end users
 * and FEC read-only when it cannot be on. Set copies another instance through the setters so these
 * rules run, while Clear writes fields directly and then recomputes the modulation.
 */
using System;
using System.Net.Mail;
using System.Net.Sockets;
using System.ComponentModel;
using System.Security.Principal;
using Microsoft.Win32;

namespace ConfRadio {
    public class PDLRXRadioParameters : RadioParameters {
        #region protected members
        /// <summary>
        /// Initial values match the DefaultValue attributes on the properties, so the grid treats a
        /// new instance as holding defaults.
        /// </summary>
        protected string firmwareVersion = "";
        protected string owner = "";
        protected ChannelSpacingEnum channelSpacing = ChannelSpacingEnum.KHZ12_5;
        protected ProtocolEnum protocol = ProtocolEnum.Transparent;
        protected AirlinkSpeedEnum airlinkSpeed = AirlinkSpeedEnum.RF4800;
        protected AirlinkModulationEnum airlinkModulation = AirlinkModulationEnum.GMSK;
        protected OnOff forwardErrorCorrection = OnOff.Off;
        protected DigisquelchLevel digisquelch = DigisquelchLevel.Low;
        protected OnOff scrambling = OnOff.Off;
        protected int channelNumber = 0;
        protected BaudRateLevel baudRate = BaudRateLevel.Rate38400;
        #endregion

        #region attributes

        [ DisplayName( "FW Version" ),
        DefaultValue( "" ),
        ReadOnly( true ),
        Browsable( true )
        ]
        public override string FirmwareRevision {
            get { return firmwareVersion; }
            set { firmwareVersion = value; }
        }

        [DefaultValue("")]
        [Browsable(true)]
        [DisplayName("Owner")]
        public override string Owner {
            get { return owner; }
            set { owner = value; }
        }

        /// <summary>
        /// Read-only in the grid, so spacing changes come from code; RefreshProperties.All makes
        /// the grid reread every property afterwards so the new modulation and FEC are shown.
        /// </summary>
        [DisplayName("Channel Spacing")]
        [TypeConverter(typeof(ChannelSpacingEnumConverter))]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(true)]
        [DefaultValue(ChannelSpacingEnum.KHZ12_5)]
        [Browsable(true)]
        public override ChannelSpacingEnum ChannelSpacing {
            get { return channelSpacing; }
            set {
                channelSpacing = value;
                // Spacing is one of the inputs to the modulation table, so changing it recomputes
                // the modulation, and FEC is checked against it.
                UpdateModulation();
                UpdateFEC();
            }
        }

        /// <summary>
        /// The grid offers only the three protocols listed; the setter recomputes the modulation
        /// before checking FEC because UpdateFEC reads AirlinkModulation.
        /// </summary>
        [DisplayName("Protocol")]
        [Browsable(true)]
        [DefaultValue(ProtocolEnum.Transparent)]
        [ProtocolEnumValues(ProtocolEnum.Transparent, ProtocolEnum.DSNP, ProtocolEnum.TrimTalk450S)]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(ProtocolEnumConverter))]
        public override ProtocolEnum Protocol {
            get { return protocol; }
            set {
                protocol = value;
                UpdateModulation();
                UpdateFEC();
            }
        }

        /// <summary>
        /// Of the five speeds offered, UpdateModulation gives a valid modulation only for RF4800,
        /// RF9600 and RF19200; RF8000 and RF16000 always result in INVALID.
        /// </summary>
        [
              Browsable( true ),
              AirlinkSpeedEnumValues(AirlinkSpeedEnum.RF4800, AirlinkSpeedEnum.RF8000, AirlinkSpeedEnum.RF9600, AirlinkSpeedEnum.RF16000, AirlinkSpeedEnum.RF19200),
              TypeConverter(typeof(AirlinkSpeedEnumConverter)),
              RefreshProperties( RefreshProperties.All ),
              DisplayName("Airlink Speed"),
              DefaultValue( AirlinkSpeedEnum.RF4800 )
        ]
        public override AirlinkSpeedEnum AirlinkSpeed {
            get { return airlinkSpeed; }
            // The modulation is recomputed, then FEC is checked against it.
            set { airlinkSpeed = value; UpdateModulation(); UpdateFEC(); }
        }

        /// <summary>
        /// Normally written by UpdateModulation through the field; setting it directly only
        /// rechecks FEC and leaves speed and protocol unchanged.
        /// </summary>
        [
            RefreshProperties(RefreshProperties.All),
            DefaultValue(AirlinkModulationEnum.GMSK),
            Browsable(true),
            DisplayName("Airlink Modulation"),
            ReadOnly(true)
        ]
        public override AirlinkModulationEnum AirlinkModulation {
            get { return airlinkModulation; }
            set { airlinkModulation = value; UpdateFEC();}
        }

        /// <summary>
        /// The setter accepts On for any combination; whether a user can edit it in the grid is
        /// decided in GetProperties.
        /// </summary>
        [DefaultValue(OnOff.Off)]
        [Browsable(true)]
        [DisplayName("FEC")]
        public override OnOff ForwardErrorCorrection {
            get { return forwardErrorCorrection; }
            set { forwardErrorCorrection = value; }
        }

        [DefaultValue(DigisquelchLevel.Low)]
        [DisplayName("Digisquelch")]
        [Browsable( true )]
        public override DigisquelchLevel Digisquelch {
            get { return digisquelch; }
            set { digisquelch = value; }
        }

        [DisplayName("Scrambling")]
        [DefaultValue(OnOff.Off)]
        [Browsable(true)]
        public override OnOff Scrambling {
            get { return scrambling; }
            set { scrambling = value; }
        }

        [Browsable(true),
          TypeConverter(typeof(ChannelValuesConverter)),
          ChannelValueRange(0, 15),
          DefaultValue(0), DisplayName("Current channel")
        ]
        public override int ChannelNumber {
            get { return channelNumber; }
            set { channelNumber = value; }
        }

        /// <summary>
        /// Hidden from the grid and read-only, so it keeps its default unless code assigns it.
        /// </summary>
        [DefaultValue(BaudRateLevel.Rate38400)]
        [ReadOnly(true)]
        [DisplayName("Baud rate")]
        [Browsable(false)]
        public override BaudRateLevel BaudRate {
            get { return baudRate; }
            set { baudRate = value; }
        }
        #endregion

        #region methods
        /// <summary>
        /// Protocol, channel spacing and firmware revision keep their values; the modulation is
        /// recomputed for the reset speed, while FEC is set Off directly without UpdateFEC.
        /// </summary>
        public override void Clear() {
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

        /// <summary>
        /// Instances of any other type are ignored. Modulation is not copied but derived by the
        /// setters, and channel spacing is not copied either, so the recomputation uses this
        /// instance's spacing.
        /// </summary>
        public override void Set(RadioParameters values) {
            if (values is PDLRXRadioParameters ) {
                PDLRXRadioParameters radio = values as PDLRXRadioParameters;
                Owner = radio.Owner;
                AirlinkSpeed = radio.AirlinkSpeed;
                // FEC is copied after the speed and before Protocol, so the Protocol setter can
                // still force it back to Off for the copied combination.
                ForwardErrorCorrection = radio.ForwardErrorCorrection;
                Protocol = radio.Protocol;
                Digisquelch = radio.Digisquelch;
                Scrambling = radio.Scrambling;
                ChannelNumber = radio.ChannelNumber;
            }
        }

        /// <summary>
        /// Builds a new collection on each call, so the read-only flags reflect the current user
        /// level and FEC combination at that moment; every other descriptor is passed through
        /// unchanged.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties() {
            PropertyDescriptorCollection collection = new PropertyDescriptorCollection(null);
            RadioParameters.RadioPropertyDecriptor userRO = null;
            PacificCrest pc;

            foreach (PropertyDescriptor descriptor in base.GetProperties()) {
                if (descriptor.Name == "ChannelFrequency") {
                    userRO = new RadioParameters.RadioPropertyDecriptor(descriptor);
                    userRO.IsUserReadOnly = (User.CurrentUser.Level == UserLevelEnum.EndUser);
                    collection.Add(userRO);
                    continue;
                }
                if (descriptor.Name == "ForwardErrorCorrection") {
                    userRO = new RadioParameters.RadioPropertyDecriptor(descriptor);
                    pc = new PDL();
                    // FEC stays editable unless ComputeFEC, on a new PDL, returns Off for the
                    // current modulation and protocol.
                    userRO.IsUserReadOnly = (pc.ComputeFEC(AirlinkModulation, Protocol) == OnOff.Off);
                    collection.Add(userRO);
                    continue;
                }
                collection.Add(descriptor);
            }
            return collection;
        }

        /// <summary>
        /// Writes the field rather than the property, so no FEC check runs here and setters call
        /// UpdateFEC next. At 25 kHz spacing, RF19200 with Transparent gives FOUR_FSK and RF19200
        /// with DSNP gives INVALID; at any other spacing, RF9600 with Transparent gives FOUR_FSK,
        /// RF9600 with DSNP gives INVALID, and RF4800 with any of the three listed protocols gives
        /// GMSK.
        /// </summary>
        public override void UpdateModulation() {
            if (ChannelSpacing == ChannelSpacingEnum.KHZ25_0) {
                if ((AirlinkSpeed == AirlinkSpeedEnum.RF4800 && (Protocol == ProtocolEnum.TrimTalk450S || Protocol == ProtocolEnum.DSNP))
                    || (AirlinkSpeed == AirlinkSpeedEnum.RF9600 && (Protocol == ProtocolEnum.Transparent || Protocol == ProtocolEnum.TrimTalk450S)))
                    airlinkModulation = AirlinkModulationEnum.GMSK;
                else if (AirlinkSpeed == AirlinkSpeedEnum.RF19200 && Protocol == ProtocolEnum.Transparent)
                    airlinkModulation = AirlinkModulationEnum.FOUR_FSK;
                else
                    airlinkModulation = AirlinkModulationEnum.INVALID;
            }
            else {
                if (AirlinkSpeed == AirlinkSpeedEnum.RF4800 && (Protocol == ProtocolEnum.Transparent ||
                    Protocol == ProtocolEnum.TrimTalk450S || Protocol == ProtocolEnum.DSNP))
                    airlinkModulation = AirlinkModulationEnum.GMSK;
                else if (AirlinkSpeed == AirlinkSpeedEnum.RF9600 && Protocol == ProtocolEnum.Transparent)
                    airlinkModulation = AirlinkModulationEnum.FOUR_FSK;
                else
                    airlinkModulation = AirlinkModulationEnum.INVALID;
            }
        }

        public override void UpdateFEC() {
            // Only ever lowers FEC to Off; when ComputeFEC returns anything else, the current
            // value, Off or On, is kept.
            PacificCrest pc = new PDL();
            if (pc.ComputeFEC(AirlinkModulation, Protocol) == OnOff.Off)
                forwardErrorCorrection = OnOff.Off;
        }
        #endregion
    }
}
