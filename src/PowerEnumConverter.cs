/*
 * Lets a property choose which PowerEnum values its drop-down offers, through a PowerEnumValues
 * attribute. The converter shows each value with a fixed watt label and parses those labels back.
 * It reads the attribute from the property being edited, and falls back to every enum value when
 * there is none.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ConfRadio
{
    /// <summary>
    /// Stores the allowed values in the order given, duplicates included.
    /// </summary>
    public class PowerEnumValues : Attribute
    {
        private List<PowerEnum> listValues = new List<PowerEnum>();
        public List<PowerEnum> ListValues { get => listValues; }
        public PowerEnumValues(params PowerEnum[] values)
        {
            foreach (PowerEnum item in values)
                listValues.Add(item);
        }
    }
    public class PowerEnumConverter : EnumConverter
    {
        /// <summary>
        /// Static and built lazily, so all converter instances share the nine entries.
        /// </summary>
        protected static Dictionary<PowerEnum, string> enumValues = new Dictionary<PowerEnum, string>();
        public static Dictionary<PowerEnum, string> EnumValues
        {
            get
            {
                // Fills the table only once; after that, every read returns the same dictionary.
                if (enumValues.Count == 0)
                {
                    enumValues.Add(PowerEnum.W01, "0.1 W");
                    enumValues.Add(PowerEnum.W05, "0.5 W");
                    enumValues.Add(PowerEnum.W1, "1 W");
                    enumValues.Add(PowerEnum.W2, "2 W");
                    enumValues.Add(PowerEnum.W4, "4 W");
                    enumValues.Add(PowerEnum.W8, "8 W");
                    enumValues.Add(PowerEnum.W16, "16 W");
                    enumValues.Add(PowerEnum.W25, "25 W");
                    enumValues.Add(PowerEnum.W35, "35 W");
                }
                return enumValues;
            }
        }
        public PowerEnumConverter(Type enumType) : base(enumType)
        {
        }
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                if (EnumValues.ContainsValue((string)value))
                {
                    foreach (KeyValuePair<PowerEnum, string> item in EnumValues)
                    {
                        if (item.Value == (string)value)
                            return item.Key;
                    }
                }
                // An unknown label gives null instead of an exception.
                return null;
            }
            return base.ConvertFrom(context, culture, value);
        }
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if ((destinationType == typeof(string)) && (value is PowerEnum))
                return EnumValues[(PowerEnum)value];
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
        /// <summary>
        /// Requires a context that has a PropertyDescriptor, because the attribute is read from it.
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            PowerEnumValues attr = null;
            foreach (System.Attribute t in context.PropertyDescriptor.Attributes)
            {
                // If more than one PowerEnumValues attribute is present, the last one found is
                // used.
                if (t is PowerEnumValues)
                    attr = t as PowerEnumValues;
            }
            if (attr == null)
                return base.GetStandardValues(context);
            else
                return new StandardValuesCollection(attr.ListValues);
        }
    }
}
