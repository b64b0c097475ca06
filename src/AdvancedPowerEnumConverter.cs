/*
 * Maps every AdvancedPowerEnum value to a watt label worked out from its integer value, and maps
 * labels back, for property editing. The static table is built on the first read of EnumValues and
 * is then shared by all instances. The conversions and the closed drop-down work in the same way
 * as the other enum converters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ConfRadio
{
    public class AdvancedPowerEnumConverter : EnumConverter
    {
        protected static Dictionary<AdvancedPowerEnum, string> enumValues = new Dictionary<AdvancedPowerEnum, string>();
        public static Dictionary<AdvancedPowerEnum, string> EnumValues
        {
            get
            {
                // Builds the table once from every value the enum declares, so a value added to
                // the enum gets a label with no change here.
                if (enumValues.Count == 0)
                {
                    foreach (AdvancedPowerEnum item in Enum.GetValues(typeof(AdvancedPowerEnum)))
                        enumValues.Add(item, string.Format("{0} W", (int)item - 1));
                }
                return enumValues;
            }
        }
        public AdvancedPowerEnumConverter(Type enumType) : base(enumType)
        {
        }
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Labels must match exactly, with ordinal case, so "2w" or "2 W " finds nothing
                // and null is returned.
                if (EnumValues.ContainsValue((string)value))
                {
                    foreach (KeyValuePair<AdvancedPowerEnum, string> item in EnumValues)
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
            if ((destinationType == typeof(string)) && (value is AdvancedPowerEnum))
                return EnumValues[(AdvancedPowerEnum)value];
            return base.ConvertTo(context, culture, value, destinationType);
        }
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
