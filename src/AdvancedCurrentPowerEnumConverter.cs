/*
 * Translates each AdvancedCurrentPowerEnum value to a fixed display label such as "Level 1" and
 * back, for property editing. A single static table, filled the first time EnumValues is read, is
 * shared by every converter instance. ConvertTo looks the enum up in this table, and ConvertFrom
 * searches it by label. The two GetStandardValues overrides make the property offer a closed
 * drop-down of values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ConfRadio
{
    public class AdvancedCurrentPowerEnumConverter : EnumConverter
    {
        /// <summary>
        /// Shared by every instance; it stays empty until the EnumValues getter fills it.
        /// </summary>
        protected static Dictionary<AdvancedCurrentPowerEnum, string> enumValues = new Dictionary<AdvancedCurrentPowerEnum, string>();
        public static Dictionary<AdvancedCurrentPowerEnum, string> EnumValues
        {
            get
            {
                // Fills the table only while it is empty, so the five entries are added once and
                // later reads return the same dictionary.
                if (enumValues.Count == 0)
                {
                    enumValues.Add(AdvancedCurrentPowerEnum.Level1, "Level 1");
                    enumValues.Add(AdvancedCurrentPowerEnum.Level2, "Level 2");
                    enumValues.Add(AdvancedCurrentPowerEnum.Level3, "Level 3");
                    enumValues.Add(AdvancedCurrentPowerEnum.Level4, "Level 4");
                    enumValues.Add(AdvancedCurrentPowerEnum.Level5, "Level 5");
                }
                return enumValues;
            }
        }
        public AdvancedCurrentPowerEnumConverter(Type enumType) : base(enumType)
        {
        }
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Any string that is not one of the labels, including one that differs only in case,
            // gives null rather than an exception.
            if (value is string)
            {
                if (EnumValues.ContainsValue((string)value))
                {
                    foreach (KeyValuePair<AdvancedCurrentPowerEnum, string> item in EnumValues)
                    {
                        if (item.Value == (string)value)
                            return item.Key;
                    }
                }
                return null;
            }
            return base.ConvertFrom(context, culture, value);
        }
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if ((destinationType == typeof(string)) && (value is AdvancedCurrentPowerEnum))
                return EnumValues[(AdvancedCurrentPowerEnum)value];
            return base.ConvertTo(context, culture, value, destinationType);
        }
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
        /// <summary>
        /// True limits the property to the listed values, so free text cannot be typed in.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
