/*
 * Presents RF output levels with power labels such as "2 W (33 dBm)" and converts those labels
 * back to level values. Both directions use one static table, which EnumValues fills on first use.
 * Other source and target types fall through to EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace ConfRadio
{
	public class RFOutputLevelTypeConverter : EnumConverter
	{
		public RFOutputLevelTypeConverter(Type enumType) : base(enumType) { }
		protected static Dictionary<RFOutputLevelType, string> enumValues = new Dictionary<RFOutputLevelType, string>();
		public static Dictionary<RFOutputLevelType, string> EnumValues
		{
			get
			{
				if (enumValues.Count == 0)
				{
					enumValues.Add(RFOutputLevelType.L500mW, "500 mW (27 dBm)");
					enumValues.Add(RFOutputLevelType.L2W, "2 W (33 dBm)");
					enumValues.Add(RFOutputLevelType.L4W, "4 W (36 dBm)");
				}
				return enumValues;
			}
		}
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			if (value is string)
			{
				if (EnumValues.ContainsValue((string)value))
				{
					foreach (KeyValuePair<RFOutputLevelType, string> pair in EnumValues)
					{
						if (pair.Value == (string)value)
						{
							return pair.Key;
						}
					}
				}
				// Only the exact label text matches, so "2W" returns null.
				return null;
			}
			return base.ConvertFrom(context, culture, value);
		}
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is RFOutputLevelType)
			{
				// A level without a table entry makes the dictionary indexer throw
				// KeyNotFoundException.
				return EnumValues[(RFOutputLevelType)value];
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
