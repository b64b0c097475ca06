/*
 * Converts ProtocolEnum values to display names and back for property editing. A
 * ProtocolEnumValues attribute on the edited property limits the drop-down to some of the
 * protocols, for example just Transparent and DSNP. The name table is static, filled on first use
 * and shared by all instances. Lookups and standard values work as in the power converter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ConfRadio
{
    public class ProtocolEnumConverter : EnumConverter
    {
        /// <summary>
        /// Shared by every instance, and stays empty until EnumValues is first read.
        /// </summary>
        protected static Dictionary<ProtocolEnum, string> enumValues = new Dictionary<ProtocolEnum, string>();
        public static Dictionary<ProtocolEnum, string> EnumValues
        {
            get
            {
                // Adds all nine names once; later reads return the same dictionary unchanged.
                if (enumValues.Count == 0)
                {
                    enumValues.Add(ProtocolEnum.Transparent, "Transparent");
                    enumValues.Add(ProtocolEnum.DSNP, "DSNP");
                    enumValues.Add(ProtocolEnum.TrimTalk450S, "TrimTalk 450S");
                    enumValues.Add(ProtocolEnum.TrimMarkII_IIe, "TrimMark II/IIe");
                    enumValues.Add(ProtocolEnum.TT450S, "TT450S");
                    enumValues.Add(ProtocolEnum.TRIMMARK3, "TRIMMARK 3");
                    enumValues.Add(ProtocolEnum.Transparent_FST, "Transparent FST");
                    enumValues.Add(ProtocolEnum.SATEL, "SATEL");
                    enumValues.Add(ProtocolEnum.U_Link, "U-Link");
                }
                return enumValues;
            }
        }
        public ProtocolEnumConverter(Type enumType) : base(enumType)
        {
        }
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Matching is exact and case-sensitive, so "transparent" gives null.
                if (EnumValues.ContainsValue((string)value))
                {
                    foreach (KeyValuePair<ProtocolEnum, string> item in EnumValues)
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
            if ((destinationType == typeof(string)) && (value is ProtocolEnum))
                return EnumValues[(ProtocolEnum)value];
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
        /// Reads the attribute from the edited property, so the context and its PropertyDescriptor
        /// must not be null.
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            ProtocolEnumValues attr = null;
            foreach (System.Attribute t in context.PropertyDescriptor.Attributes)
            {
                if (t is ProtocolEnumValues)
                    attr = t as ProtocolEnumValues;
            }
            // With no attribute, EnumConverter supplies every value the enum declares.
            if (attr == null)
                return base.GetStandardValues(context);
            else
                return new StandardValuesCollection(attr.ListValues);
        }
    }

    /// <summary>
    /// Keeps the protocols passed to it, in order, for the converter to offer as standard values.
    /// </summary>
    public class ProtocolEnumValues : Attribute
    {
        private List<ProtocolEnum> listValues = new List<ProtocolEnum>();
        public List<ProtocolEnum> ListValues { get => listValues; }
        public ProtocolEnumValues(params ProtocolEnum[] values)
        {
            foreach (ProtocolEnum item in values)
                listValues.Add(item);
        }
    }
}
