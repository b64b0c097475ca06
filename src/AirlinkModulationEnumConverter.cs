/*
 * Maps each airlink modulation value to a display label and back, so the enum can be edited
 * through its labels. A static table is filled lazily and serves both directions: ConvertTo looks
 * a value up, and ConvertFrom searches the table for a matching label. Any other type goes to the
 * EnumConverter base.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace ConfRadio
{
	public class AirlinkModulationEnumConverter : EnumConverter
	{
		public AirlinkModulationEnumConverter(Type enumType) : base(enumType) { }
		/// <summary>
		/// Static, so every converter instance shares it; it stays empty until EnumValues is first
		/// read.
		/// </summary>
		protected static Dictionary<AirlinkModulationEnum, string> enumValues = new Dictionary<AirlinkModulationEnum, string>();
		public static Dictionary<AirlinkModulationEnum, string> EnumValues
		{
			get
			{
				if (enumValues.Count == 0)
				{
					enumValues.Add(AirlinkModulationEnum.GMSK, "GMSK");
					enumValues.Add(AirlinkModulationEnum.FOUR_FSK, "4FSK");
					enumValues.Add(AirlinkModulationEnum.INVALID, "Invalid");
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
					foreach (KeyValuePair<AirlinkModulationEnum, string> pair in EnumValues)
					{
						if (pair.Value == (string)value)
						{
							return pair.Key;
						}
					}
				}
				// Matching is exact and case-sensitive, so a label such as "GMSK " with a trailing
				// space yields null instead of an enum value.
				return null;
			}
			return base.ConvertFrom(context, culture, value);
		}
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is AirlinkModulationEnum)
			{
				return EnumValues[(AirlinkModulationEnum)value];
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
