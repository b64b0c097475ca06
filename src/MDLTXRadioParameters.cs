/*
 * Holds the settings of an MDL transmitter radio and shows them in a property grid, with range
 * checks in the setters and access that depends on the user's role. USAOnly is worked out from
 * CSMA and the call-sign flag, and it sets both of them. GetProperties wraps chosen properties in
 * RadioPropertyDecriptor so that they become read-only depending on the user level, on
 * SetSerialNumber or on USAOnly. Set copies settings from another instance, and skips fields the
 * current user may not change. Clear returns the editable settings to their defaults.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;

#endregion

namespace ConfRadio
{
    [DefaultPropertyAttribute("Owner")]
    public class MDLTXRadioParameters : RadioParameters
    {
        #region data types

        #endregion

        #region private data

        protected string firmwareVersion = "";
        protected string owner = "";
        /// <summary>
        /// Starts as the all-zero serial number, which is also the DefaultValue shown in the grid.
        /// </summary>
        protected string serialNumber = MDL.UndefinedSerialNumber;
        protected bool setSerialNumber = false;
        protected double centerFrequency = MDL.DefaultCenterFrequency;
        protected double lastCenterFrequency = MDL.DefaultCenterFrequency;
        protected int rssiThreshold = -75;
        protected OnOff csma = OnOff.Off;
        protected bool enableCallSign = false;
        protected string callSign = "";
        protected AirlinkSpeedEnum airlinkSpeed = AirlinkSpeedEnum.RF4800;
        protected ProtocolEnum protocol = ProtocolEnum.Transparent;
        protected SquelchLevel squelch = SquelchLevel.Medium;
        protected RFOutputLevelType rfOutputLevel = RFOutputLevelType.L4W;
        protected int channelNumber = 0;
        protected DateTime dateOfLastConfiguration = new DateTime(0);

        #endregion

        #region public properties

        #region range limited/read-only properties

        [ReadOnly(true), DisplayName("Firmware Version"), Browsable(true)]
        public override string FirmwareRevision
        {
            get => firmwareVersion;
            set => firmwareVersion = value;
        }
        [Browsable(true), DefaultValue("")]
        public override string Owner
        {
            get => owner;
            set => owner = value;
        }
        [DefaultValue(MDL.UndefinedSerialNumber), DisplayName("Serial Number"), Browsable(true)]
        public override string SerialNumber
        {
            get => serialNumber;
            set => serialNumber = value;
        }
        [Browsable(false)]
        public override bool SetSerialNumber
        {
            get => setSerialNumber;
            set => setSerialNumber = value;
        }
        [Description("Please check that this frequency matches your equipment and modify it only if necessary")]
        [Browsable(true), DefaultValue(MDL.DefaultCenterFrequency), DisplayName("Center Frequency")]
        public override double CenterFrequency
        {
            get => centerFrequency;
            // Values outside 410–470 are dropped without any error, so the old frequency stays.
            set { if (value >= 410 && value <= 470) centerFrequency = value; }
        }
        [Browsable(false)]
        public override double LastCenterFrequency
        {
            get => lastCenterFrequency;
            set => lastCenterFrequency = value;
        }
        /// <summary>
        /// RefreshProperties.All makes the grid read the properties again after a change, so the
        /// read-only state set in GetProperties is worked out again.
        /// </summary>
        [Browsable(true), DefaultValue(YesNo.No), RefreshProperties(RefreshProperties.All), DisplayName("US version")]
        public override YesNo USAOnly
        {
            // Reads Yes only when CSMA is on and the call sign is enabled; any other mix reads No.
            get => (CSMA == OnOff.On && enableCallSign == true) ? YesNo.Yes : YesNo.No;
            set { CSMA = (value == YesNo.Yes) ? OnOff.On : OnOff.Off; enableCallSign = (value == YesNo.Yes) ? true : false; }
        }
        [Browsable(true), DefaultValue(-75), DisplayName("RSSI threshold (dBm)")]
        public override int RSSIThreshold
        {
            get => rssiThreshold;
            // Only values from -130 to -75 are accepted, and anything else is dropped without
            // error.
            set { if (value >= -130 && value <= -75) rssiThreshold = value; }
        }
        [Browsable(true), DisplayName("CSMA mode"), ReadOnly(true), DefaultValue(OnOff.Off)]
        public override OnOff CSMA
        {
            get => csma;
            set => csma = value;
        }
        [DefaultValue(""), DisplayName("Call Sign"), Browsable(true)]
        public override string CallSign
        {
            // Reads empty while the call sign is disabled, even if a call sign is stored.
            get => (enableCallSign == false ? string.Empty : callSign);
            // The value is uppercased and trimmed, then cut to 12 characters: " ab1cd " becomes
            // "AB1CD". A null value throws.
            set { callSign = value.ToUpper().Trim(); if (callSign.Length > 12) callSign = callSign.Remove(12); }
        }
        [Browsable(false)]
        public override bool EnableCallSign
        {
            get => enableCallSign;
            set => enableCallSign = value;
        }
        [DisplayName("Airlink Speed"), AirlinkSpeedEnumValues(AirlinkSpeedEnum.RF4800, AirlinkSpeedEnum.RF7600, AirlinkSpeedEnum.RF9600),
         TypeConverter(typeof(AirlinkSpeedEnumConverter)), Browsable(true), DefaultValue(AirlinkSpeedEnum.RF4800)]
        public override AirlinkSpeedEnum AirlinkSpeed
        {
            get => airlinkSpeed;
            set => airlinkSpeed = value;
        }
        [DisplayName("Protocol"), Browsable(true), DefaultValue(ProtocolEnum.Transparent),
         ProtocolEnumValues(ProtocolEnum.Transparent, ProtocolEnum.DSNP),
         TypeConverter(typeof(ProtocolEnumConverter))]
        public override ProtocolEnum Protocol
        {
            get => protocol;
            set => protocol = value;
        }

        [DefaultValue(SquelchLevel.Medium), Warning("Recommended value is \"Medium\""), Browsable(true)]
        public override SquelchLevel Squelch
        {
            get => squelch;
            set => squelch = value;
        }
        [DisplayName("RF output level"), DefaultValue(RFOutputLevelType.L4W), Browsable(true)]
        public override RFOutputLevelType RFOutputLevel
        {
            get => rfOutputLevel;
            set => rfOutputLevel = value;
        }
        [ChannelValueRange(0, 15), Browsable(true), DisplayName("Current channel"), DefaultValue(0),
         TypeConverter(typeof(ChannelValuesConverter))]
        public override int ChannelNumber
        {
            get => channelNumber;
            set => channelNumber = value;
        }
        [Browsable(true), DisplayName("Last Configuration"), ReadOnly(true)]
        [TypeConverter(typeof(DateTimeFormatter))]
        public override DateTime DateOfLastConfiguration
        {
            get=> dateOfLastConfiguration;
            set => dateOfLastConfiguration = value;
        }
        #endregion

        #endregion

        #region method members

        /// <summary>
        /// Leaves the center frequency, CSMA, the call-sign flag, the firmware version and the
        /// configuration date as they are. The serial number is reset only when it may be set.
        /// </summary>
        public override void Clear()
        {
            rfOutputLevel = RFOutputLevelType.L4W; 
            rssiThreshold = -75;
            callSign = "";
            owner = "";
            protocol = ProtocolEnum.Transparent;
            airlinkSpeed = AirlinkSpeedEnum.RF4800;
            channelNumber = 0;
            squelch = SquelchLevel.Medium;
            if (setSerialNumber == true) serialNumber = MDL.UndefinedSerialNumber;
        }
        public override void Set(RadioParameters values)
        {
            // A source of any other parameter type is ignored and nothing is changed.
            if (values is MDLTXRadioParameters)
            {
                MDLTXRadioParameters parameters = values as MDLTXRadioParameters;
                Owner = parameters.Owner;
                // Only a Manufacturer copies the center frequency, and that value still has to
                // pass the 410–470 check in the setter.
                if (User.CurrentUser.Level == UserLevelEnum.Manufacturer)
                    CenterFrequency = parameters.CenterFrequency;
                if (User.CurrentUser.Level != UserLevelEnum.EndUser)
                    RFOutputLevel = parameters.RFOutputLevel;
                RSSIThreshold = parameters.RSSIThreshold;
                // USAOnly sets both CSMA and the call-sign flag; the two lines after it then copy
                // those fields directly, so the source's exact values win.
                USAOnly = parameters.USAOnly;
                CSMA = parameters.CSMA;
                EnableCallSign = parameters.EnableCallSign;
                // Runs after EnableCallSign. The source getter returns empty when its call sign is
                // disabled, so in that case an empty string is copied.
                CallSign = parameters.CallSign;
                Protocol = parameters.Protocol;
                AirlinkSpeed = parameters.AirlinkSpeed;
                ChannelNumber = parameters.ChannelNumber;
                Squelch = parameters.Squelch;
            }
        }

        /// <summary>
        /// Rebuilds the descriptor list on each call from the current user level and field values,
        /// so the read-only flags follow any change.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties()
        {
            PropertyDescriptorCollection descCollection = new PropertyDescriptorCollection(null);
            RadioPropertyDecriptor descriptor = null;
            foreach (PropertyDescriptor desc in base.GetProperties())
            {
                switch (desc.Name)
                {
                    case "CenterFrequency":
                        descriptor = new RadioPropertyDecriptor(desc);
                        descriptor.IsUserReadOnly = (User.CurrentUser.Level == UserLevelEnum.Manufacturer) ? false : true;
                        descCollection.Add(descriptor);
                        break;
                    case "SerialNumber":
                        descriptor = new RadioPropertyDecriptor(desc);
                        descriptor.IsUserReadOnly = SetSerialNumber == true ? false : true;
                        descCollection.Add(descriptor);
                        break;
                    case "RSSIThreshold":
                    case "CallSign":
                        descriptor = new RadioPropertyDecriptor(desc);
                        // RSSI threshold and call sign can be edited only in US mode.
                        descriptor.IsUserReadOnly = (USAOnly == YesNo.Yes) ? false : true;
                        descCollection.Add(descriptor);
                        break;
                    case "RFOutputLevel":
                        descriptor = new RadioPropertyDecriptor(desc);
                        descriptor.IsUserReadOnly = (User.CurrentUser.Level != UserLevelEnum.EndUser) ? false : true;
                        descCollection.Add(descriptor);
                        break;
                    default:
                        // Every other property is passed through as it is.
                        descCollection.Add(desc);
                        break;
                }
            }
            return descCollection;
        }

        #endregion
    }
}
