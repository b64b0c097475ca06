/*
 * Holds the settings of one MDL receiver radio and describes them to component-model consumers
 * through attributes. Properties mostly store values straight into protected fields; only
 * CenterFrequency applies a range check. Set copies a whole parameter set from another instance,
 * and Clear resets the user-tunable settings. GetProperties rebuilds the base descriptor list,
 * making center frequency and serial number read-only depending on user level and the
 * SetSerialNumber flag, and hiding the last configuration date while it is unset.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ConfRadio
{
    [DefaultProperty("Owner")]
    public class MDLRXRadioParameters : RadioParameters
    {
        #region Declarations
        protected double centerFrequency = MDL.DefaultCenterFrequency;
        protected double lastCenterFrequency = MDL.DefaultCenterFrequency;
        protected string owner = "";                            // 32 characters maximum
        protected ProtocolEnum protocol = ProtocolEnum.DSNP;
        protected AirlinkSpeedEnum airlinkSpeed = AirlinkSpeedEnum.RF4800;
        protected int channelNumber;
        protected SquelchLevel squelch = SquelchLevel.Medium;
        protected string firmwareVersion = "";                  // Firmware Revision Number
        protected string serialNumber = MDL.UndefinedSerialNumber;          // Serial Number stored in the EEPROM and used with the modem. Value set at the factory.
        protected bool setSerialNumber = false;
        /// <summary>
        /// Zero ticks marks "never configured"; GetProperties leaves the Last Configuration row out
        /// while Ticks is 0.
        /// </summary>
        protected DateTime dateOfLastConfiguration = new DateTime(0);        // Record of date and time of last CONF-Radio connection with this radio unit.
        #endregion

        #region Properties
        [Description("Please check that this frequency matches your equipment and modify it only if necessary")]
        [DisplayName("Center Frequency")]
        [Browsable(true)]
        [DefaultValue(MDL.DefaultCenterFrequency)]
        public override double CenterFrequency
        {
            get { return centerFrequency; }
            set
            {
                // Values outside 410.0 to 470.0 inclusive are dropped silently and the previous
                // frequency stays; for example setting 480.0 changes nothing, while 410.0 is
                // accepted.
                if ((value >= 410.0) &&
                    (value <= 470.0))
                {
                    centerFrequency = value;
                }
            }
        }

        [Browsable(false)]
        public override double LastCenterFrequency
        {
            get { return lastCenterFrequency; }
            // No range check here, unlike CenterFrequency, so any value is stored.
            set
            {
                lastCenterFrequency = value;
            }
        }

        [DefaultValue("")]
        [Browsable(true)]
        public override string Owner
        {
            get { return owner; }
            set
            {
                owner = value;
            }
        }

        [Browsable(true)]
        [TypeConverter(typeof(ProtocolEnumConverter))]
        [DefaultValue(ProtocolEnum.DSNP)]
        [ProtocolEnumValues(ProtocolEnum.Transparent, ProtocolEnum.DSNP)]
        public override ProtocolEnum Protocol
        {
            get { return protocol; }
            set { protocol = value; }
        }

        [Browsable(true)]
        [TypeConverter(typeof(AirlinkSpeedEnumConverter))]
        [DisplayName("Airlink Speed")]
        [DefaultValue(AirlinkSpeedEnum.RF4800)]
        [AirlinkSpeedEnumValues(AirlinkSpeedEnum.RF4800, AirlinkSpeedEnum.RF7600, AirlinkSpeedEnum.RF9600)]
        public override AirlinkSpeedEnum AirlinkSpeed
        {
            get { return airlinkSpeed; }
            set
            {
                airlinkSpeed = value;
            }
        }

        /// <summary>
        /// The 0 to 15 range is declared only through the attribute; the setter below stores
        /// whatever it is given.
        /// </summary>
        [Browsable(true)]
        [ChannelValueRange(0, 15)]
        [DisplayName("Current channel")]
        [DefaultValue(0)]
        [TypeConverter(typeof(ChannelValuesConverter))]
        public override int ChannelNumber
        {
            get { return channelNumber; }
            set { channelNumber = value; }
        }

        [Warning("Recommended value is \"Medium\"")]
        [DefaultValue(SquelchLevel.Medium)]
        [Browsable(true)]
        public override SquelchLevel Squelch
        {
            get { return squelch; }
            set { squelch = value; }
        }

        // Firmware Revision
        [ReadOnly(true)]
        [DisplayName("Firmware Version")]
        [Browsable(true)]
        public override string FirmwareRevision
        {
            get { return firmwareVersion; }
            set { firmwareVersion = value; }
        }

        // Serial Number
        [Browsable(true)] 
        [DisplayName("Serial Number")]
        [DefaultValue(MDL.UndefinedSerialNumber)]
        public override string SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }

        // If true, serial number can be edited by user
        [Browsable(false)]
        public override bool SetSerialNumber
        {
            get { return setSerialNumber; }
            set { setSerialNumber = value; }
        }

        // Last Configuration
        [Browsable(true)]
        [DisplayName("Last Configuration")]
        [ReadOnly(true)]
        [TypeConverter(typeof(DateTimeFormatter))]
        public override DateTime DateOfLastConfiguration
        {
            get { return dateOfLastConfiguration; }
            set { dateOfLastConfiguration = value; }
        }
        #endregion

        /// <summary>
        /// Only owner, protocol, airlink speed, channel and squelch return to their declared
        /// defaults; center frequency, last center frequency, firmware version and last
        /// configuration date keep their values.
        /// </summary>
        public override void Clear()
        {
            owner = "";
            protocol = ProtocolEnum.DSNP;
            airlinkSpeed = AirlinkSpeedEnum.RF4800;
            channelNumber = 0;
            squelch = SquelchLevel.Medium;
            // The serial number is reset only while it is user-editable, so a serial number that
            // cannot be edited is kept.
            if (setSerialNumber)
            {
                serialNumber = MDL.UndefinedSerialNumber;
            }
        }

        /// <summary>
        /// Set parameters : use this for every fields, and not the properties individually.
        /// </summary>
        /// <param name="values"></param>
        public override void Set(RadioParameters values)
        {
            // Any other RadioParameters subtype, or null, leaves this instance unchanged.
            if (values is MDLRXRadioParameters)
            {
                MDLRXRadioParameters parameters = values as MDLRXRadioParameters;
                // Values go through the properties, so the CenterFrequency range check still
                // applies; serial number, firmware revision and date are not copied.
                this.Owner = parameters.Owner;
                // For every other user level the current center frequency is kept, whatever the
                // source holds.
                if (User.CurrentUser.Level == UserLevelEnum.Manufacturer)
                {
                    this.CenterFrequency = parameters.CenterFrequency;
                }
                this.Protocol = parameters.Protocol;
                this.AirlinkSpeed = parameters.AirlinkSpeed;
                this.Squelch = parameters.Squelch;
                this.ChannelNumber = parameters.ChannelNumber;
            }
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            // Starts empty and receives each base descriptor at most once, in base order, wrapped
            // or filtered by name below.
            PropertyDescriptorCollection objs = new PropertyDescriptorCollection(null);
            RadioPropertyDecriptor rpd = null;
            foreach (PropertyDescriptor pd in base.GetProperties())
            {
                switch (pd.Name)
                {
                    case "CenterFrequency":
                        rpd = new RadioPropertyDecriptor(pd);
                        // Everyone except a manufacturer-level user sees the frequency as
                        // read-only, matching the restriction in Set.
                        rpd.IsUserReadOnly = (User.CurrentUser.Level != UserLevelEnum.Manufacturer);
                        objs.Add(rpd); // default sorting
                        break;
                    case "SerialNumber":
                        rpd = new RadioPropertyDecriptor(pd);
                        // Follows the SetSerialNumber flag read at the moment the list is built,
                        // so it must be set before properties are fetched.
                        rpd.IsUserReadOnly = (!SetSerialNumber);
                        objs.Add(rpd); // default sorting
                        break;
                    case "DateOfLastConfiguration":
                        // With zero ticks the descriptor is skipped entirely, so the row is not
                        // shown at all.
                        if (DateOfLastConfiguration.Ticks > 0)
                        {
                            objs.Add(pd); // default sorting
                        }
                        break;
                    default:
                        objs.Add(pd); // default sorting
                        break;
                }
            }
            return objs;
        }
    }
}
