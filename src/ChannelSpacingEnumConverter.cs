/*
 * Converts ChannelSpacingEnum values to the labels "12.5 kHz" and "25.0 kHz" and converts those
 * labels back, using a static table filled on first use. Standard-value behaviour is not
 * overridden, so it comes from EnumConverter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ConfRadio
{
    public class ChannelSpacingEnumConverter: EnumConverter
    {
        /// <summary>
        /// Static, so every instance reads and fills the same dictionary.
        /// </summary>
        protected static Dictionary<ChannelSpacingEnum, string> enumValues = new Dictionary<ChannelSpacingEnum, string>();
        public static Dictionary<ChannelSpacingEnum, string> EnumValues
        {
            get
            {
                // Adds the two entries only while the table is empty, which keeps repeated reads
                // from adding duplicate keys.
                if (enumValues.Count == 0)
                {
                    enumValues.Add(ChannelSpacingEnum.KHZ12_5, "12.5 kHz");
                    enumValues.Add(ChannelSpacingEnum.KHZ25_0, "25.0 kHz");
                }
                return enumValues;
            }
        }

        public ChannelSpacingEnumConverter(Type enumType) : base(enumType)
        {
        }
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                // A label that is not in the table, for example "12.5kHz" with no space, gives
                // null.
                if (EnumValues.ContainsValue((string)value))
                {
                    foreach (KeyValuePair<ChannelSpacingEnum, string> item in EnumValues)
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
            if ((destinationType == typeof(string)) && (value is ChannelSpacingEnum))
                return EnumValues[(ChannelSpacingEnum)value];
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
