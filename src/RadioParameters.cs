/*
 * Base for radio settings objects edited in a property grid: the settings are virtual properties
 * with a neutral value and a setter that discards input, hidden with Browsable(false), so a model
 * subclass overrides and re-attributes only the settings it has. The ICustomTypeDescriptor members
 * pass each request to TypeDescriptor with the flag that bypasses custom descriptors. Both
 * GetProperties overloads end in the virtual parameterless one, where a subclass can replace
 * descriptors with RadioPropertyDecriptor wrappers to control read-only state. Nested converters
 * turn baud rate levels and dates into display text.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace ConfRadio
{
    public abstract class RadioParameters : IRadioSettings, ICustomTypeDescriptor {
        /// <summary>
        /// Values count from 0 in the listed order; the converter attribute makes the grid show
        /// each as its plain number, such as "9600".
        /// </summary>
        [TypeConverter(typeof(BaudRateLevelConverter))]
        public enum BaudRateLevel {
            Rate1200 = 0,
            Rate2400,
            Rate4800,
            Rate9600,
            Rate19200,
            Rate38400
        };
        public enum ParityType { None = 0, Even, Odd };
        public enum DigisquelchLevel { Off = 0, Low, Medium, High };

        #region methods
        /// <summary>
        /// Empty by default; a model overrides it to recompute derived settings, and subclass
        /// property setters call it.
        /// </summary>
        public virtual void UpdateModulation() {
        }

        public virtual void UpdateFEC() { 
        }

        /// <summary>
        /// Country code not always supported
        /// </summary>
        /// <returns>true if supported, false otherwise</returns>
        public virtual bool CountryCodeSupported() {
            return false;
        }
        #endregion

        #region properties

        /// <summary>
        /// Hidden; reads 0 and discards writes unless overridden.
        /// </summary>
        [Browsable(false)]
        public virtual double LastCenterFrequency { get { return 0; } set { } }

        #endregion
        #region ICustomTypeDescriptor implementation
        /// <summary>
        /// Passing true skips custom type descriptors, so TypeDescriptor reads this class by
        /// reflection instead of calling back into these methods, which would otherwise recurse
        /// without end.
        /// </summary>
        public AttributeCollection GetAttributes() {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName() {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName() {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter() {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent() {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty() {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType) {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes) {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents() {
            return TypeDescriptor.GetEvents(this, true);
        }
            
        /// <summary>
        /// The attribute filter is ignored; callers get the same collection as the parameterless
        /// overload, including any wrappers a subclass adds.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes) {
            return GetProperties();
        }

        /// <summary>
        /// Subclasses override this to swap in wrapped descriptors; the base returns the reflected
        /// properties unchanged.
        /// </summary>
        public virtual PropertyDescriptorCollection GetProperties() {
            return TypeDescriptor.GetProperties(this, true);
        }

        /// <summary>
        /// Descriptors read and write values on this same instance, as there is no separate owner
        /// object.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd) {
            return this;
        }
        #endregion
        #region classes
        /// <summary>
        /// Match treats every WarningAttribute as equal regardless of its text, so Any, with empty
        /// text, works as a filter matching all of them.
        /// </summary>
        public class WarningAttribute : DescriptionAttribute {
            public static readonly WarningAttribute Any = new WarningAttribute("");

            public WarningAttribute(string description) : base(description) { }

            public override bool Match(object obj) {
                if (obj is WarningAttribute) {
                    return true;
                }
                return base.Match(obj);
            }
        }

        public class BaudRateLevelConverter : EnumConverter {
            /// <summary>
            /// Static, so it is shared by every converter instance and filled on the first read of
            /// EnumValues.
            /// </summary>
            protected static Dictionary<RadioParameters.BaudRateLevel, string> enumValues = new Dictionary<RadioParameters.BaudRateLevel, string>();

            public BaudRateLevelConverter(Type enumType) : base(enumType) {
            }

            public static Dictionary<RadioParameters.BaudRateLevel, string> EnumValues {
                get {
                    if (enumValues.Count == 0) {
                        enumValues.Add(RadioParameters.BaudRateLevel.Rate1200, "1200");
                        enumValues.Add(RadioParameters.BaudRateLevel.Rate2400, "2400");
                        enumValues.Add(RadioParameters.BaudRateLevel.Rate4800, "4800");
                        enumValues.Add(RadioParameters.BaudRateLevel.Rate9600, "9600");
                        enumValues.Add(RadioParameters.BaudRateLevel.Rate19200, "19200");
                        enumValues.Add(RadioParameters.BaudRateLevel.Rate38400, "38400");
                    }
                    return enumValues;
                }
            }

            /// <summary>
            /// Strings map back by exact text: "9600" gives Rate9600, while an unknown string such
            /// as "9601" returns null instead of throwing; other input types go to EnumConverter.
            /// </summary>
            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
                if (value is string) {
                    if (EnumValues.ContainsValue((string)value)) {
                        foreach (KeyValuePair<RadioParameters.BaudRateLevel, string> kvp in EnumValues) {
                            if (kvp.Value == (string)value) {
                                return kvp.Key;
                            }
                        }
                    }
                    return null;
                }
                return base.ConvertFrom(context, culture, value);
            }

            /// <summary>
            /// Enum to text through the table, so Rate38400 becomes "38400"; other target types use
            /// EnumConverter's handling.
            /// </summary>
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
                if (destinationType == typeof(string) && value is RadioParameters.BaudRateLevel) {
                    return EnumValues[(RadioParameters.BaudRateLevel)value];
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }

        public class DateTimeFormatter : DateTimeConverter {
            /// <summary>
            /// Text output uses abbreviated day name, comma, day without leading zero, abbreviated
            /// month and four-digit year, formatted with the current culture rather than the
            /// culture argument.
            /// </summary>
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
                if (destinationType == typeof(string)) {
                    return ((DateTime)value).ToString("ddd, d MMM yyyy");
                }

                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
        
        // wrapper on standard PropertyDescriptor which allows changing apparent
        // read/write status of a property in the grid
        public class RadioPropertyDecriptor : PropertyDescriptor {
            /// <summary>
            /// Starts false, so a new wrapper reports itself writable until the flag is set.
            /// </summary>
            bool isUserReadOnly;

            PropertyDescriptor basePropertyDescriptor;

            /// <summary>
            /// The base constructor copies name and attributes; the wrapped descriptor is kept for
            /// every value operation.
            /// </summary>
            public RadioPropertyDecriptor(PropertyDescriptor basePropertyDescriptor) :
                base(basePropertyDescriptor) {
                this.basePropertyDescriptor = basePropertyDescriptor;
            }

            public bool IsUserReadOnly {
                get { return isUserReadOnly; }
                set { isUserReadOnly = value; }
            }

            /// <summary>
            /// A read-only wrapper shows an empty description in the grid.
            /// </summary>
            public override string Description {
                get {
                    if (isUserReadOnly) {
                        return "";
                    }
                    return base.Description;
                }
            }

            public override bool CanResetValue(Object component) {
                return basePropertyDescriptor.CanResetValue(component);
            }

            public override Type ComponentType {
                get { return basePropertyDescriptor.ComponentType; }
            }

            public override Object GetValue(Object component) {
                return basePropertyDescriptor.GetValue(component);
            }

            /// <summary>
            /// Read-only state comes only from the flag, not from the wrapped descriptor, so a
            /// wrapped property marked ReadOnly(true) becomes editable while the flag is false.
            /// </summary>
            public override bool IsReadOnly {
                get { return IsUserReadOnly; }
            }

            public override Type PropertyType {
                get { return basePropertyDescriptor.PropertyType; }
            }

            public override void ResetValue(Object component) {
                basePropertyDescriptor.ResetValue(component);
            }

            /// <summary>
            /// Passes through to the wrapped descriptor, so the property's own setter logic still
            /// runs on each edit.
            /// </summary>
            public override void SetValue(Object component, Object value) {
                basePropertyDescriptor.SetValue(component, value);
            }

            public override bool ShouldSerializeValue(Object component) {
                return basePropertyDescriptor.ShouldSerializeValue(component);
            }
        }
        #endregion
        #region abstract members
        /// <summary>
        /// Each model defines how to reset its fields and how to copy from another instance.
        /// </summary>
        public abstract void Clear();

        public abstract void Set( RadioParameters values );

        #endregion

        #region IRadioSettings members

        /// <summary>
        /// Every default below returns a default value and discards writes, so on a model that does
        /// not override a setting, assigning it has no effect.
        /// </summary>
        [ Browsable(false)]
        virtual public string FirmwareRevision { get { return String.Empty; } set { } }

        [ Browsable(false) ]
        virtual public double CenterFrequency { get { return 0; } set { } }

        [ Browsable(false) ]
        virtual public ChannelSpacingEnum ChannelSpacing { get { return ChannelSpacingEnum.KHZ12_5; } set { } }

        [ Browsable(false) ]
        virtual public OperationModeType OperationMode { get { return OperationModeType.FullModem; } set { } }

        [ Browsable(false) ]
        virtual public RFOutputLevelType RFOutputLevel { get { return RFOutputLevelType.L500mW; } set { } }

        [ Browsable(false) ]
        virtual public YesNo USAOnly { get { return YesNo.No; } set { } }

        [ Browsable(false) ]
        virtual public OnOff CSMA { get { return OnOff.Off; } set { } }

        [ Browsable(false) ]
        virtual public int RSSIThreshold { get { return 0; } set { } }

        [ Browsable(false) ]
        virtual public string CallSign { get { return String.Empty; } set { } }

        [ Browsable(false) ]
        virtual public bool EnableCallSign { get { return false; } set { } }

        [ Browsable(false) ]
        virtual public string Owner { get { return String.Empty; } set { } }

        [ Browsable(false) ]
        virtual public OnOff Scrambling { get { return OnOff.Off; } set { } }

        [ Browsable(false) ]
        virtual public DigisquelchLevel Digisquelch { get { return DigisquelchLevel.Low; } set { } }

        [ Browsable(false) ]
        virtual public SquelchLevel Squelch { get { return SquelchLevel.Low; } set { } }

        [ Browsable(false) ]
        virtual public OnOff ForwardErrorCorrection { get { return OnOff.Off; } set { } }

        [ Browsable(false) ]
        virtual public BaudRateLevel BaudRate { get { return BaudRateLevel.Rate38400; } set { } }

        [ Browsable(false) ]
        virtual public ProtocolEnum Protocol { get { return ProtocolEnum.Transparent; } set { } }

        [ Browsable(false) ]
        virtual public AirlinkSpeedEnum AirlinkSpeed { get { return AirlinkSpeedEnum.RF4800; } set { } }

        [ Browsable(false) ]
        virtual public AirlinkModulationEnum AirlinkModulation { get { return AirlinkModulationEnum.GMSK; } set { } }

        [ Browsable(false) ]
        virtual public int ChannelNumber { get { return 0; } set { } }

        [Browsable(false)]
        virtual public string SerialNumber { get { return String.Empty; } set { } }

        [Browsable(false)]
        virtual public bool SetSerialNumber { get { return false; } set { } }

        /// <summary>
        /// The default value is the current date at the time of each read.
        /// </summary>
        [Browsable(false)]
        virtual public DateTime DateOfLastConfiguration { get { return DateTime.Today; } set { } }

        [Browsable(false)]
        virtual public PowerEnum TxPowerLimit { get { return PowerEnum.W01; } set { } }

        [Browsable(false)]
        virtual public PowerEnum TxPower { get { return PowerEnum.W01; } set { } }

        #region advanced TX Power
        /// <summary>
        /// All five levels default to W2 and ignore writes.
        /// </summary>
        [Browsable(false)]
        virtual public AdvancedPowerEnum AdvancedTxPowerLevel1 { get { return AdvancedPowerEnum.W2; } set { } }

        [Browsable(false)]
        virtual public AdvancedPowerEnum AdvancedTxPowerLevel2 { get { return AdvancedPowerEnum.W2; } set { } }

        [Browsable(false)]
        virtual public AdvancedPowerEnum AdvancedTxPowerLevel3 { get { return AdvancedPowerEnum.W2; } set { } }

        [Browsable(false)]
        virtual public AdvancedPowerEnum AdvancedTxPowerLevel4 { get { return AdvancedPowerEnum.W2; } set { } }

        [Browsable(false)]
        virtual public AdvancedPowerEnum AdvancedTxPowerLevel5 { get { return AdvancedPowerEnum.W2; } set { } }

        //facility to allow check current power using the defined enum
        [Browsable(false)]
        virtual public AdvancedCurrentPowerEnum AdvancedTxCurrentPowerLevel { get { return AdvancedCurrentPowerEnum.Level1; } set { } }
        #endregion

        /// <summary>
        /// CC_Invalid by default, matching CountryCodeSupported returning false in the base.
        /// </summary>
        [Browsable(false)]
        virtual public CountryCodeEnum CountryCode { get { return CountryCodeEnum.CC_Invalid; } set { } }
        #endregion
    }
}
