/*
 * Shows operation mode values as readable labels and turns those labels back into values. A static
 * table serves both ConvertTo and ConvertFrom; EnumValues fills it on first access, and all
 * converter instances share it. Any other type is left to the EnumConverter base.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace ConfRadio
{
	public class OperationModeTypeConverter : EnumConverter
	{
		public OperationModeTypeConverter(Type enumType) : base(enumType) { }
		protected static Dictionary<OperationModeType, string> enumValues = new Dictionary<OperationModeType, string>();
		public static Dictionary<OperationModeType, string> EnumValues
		{
			get
			{
				if (enumValues.Count == 0)
				{
					enumValues.Add(OperationModeType.FullModem, "Full modem");
					enumValues.Add(OperationModeType.Repeater, "Repeater");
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
					foreach (KeyValuePair<OperationModeType, string> pair in EnumValues)
					{
						if (pair.Value == (string)value)
						{
							return pair.Key;
						}
					}
				}
				// A string that matches no label, e.g. "Full Modem" with a capital M, returns null
				// instead of a mode value.
				return null;
			}
			return base.ConvertFrom(context, culture, value);
		}
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is OperationModeType)
			{
				return EnumValues[(OperationModeType)value];
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
