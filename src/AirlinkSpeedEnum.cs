/*
 * Gives airlink speed values display labels such as "9600 bps" and lets a property narrow the
 * speeds it offers. The converter translates between values and labels through a static table that
 * is filled on first use. Its standard-values methods read an AirlinkSpeedEnumValues attribute on
 * the edited property and offer only the speeds listed there. Without that attribute they fall
 * back to the base converter's full set of enum values.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace ConfRadio
{
	public class AirlinkSpeedEnumConverter : EnumConverter
	{
		public AirlinkSpeedEnumConverter(Type enumType) : base(enumType) { }
		protected static Dictionary<AirlinkSpeedEnum, string> enumValues = new Dictionary<AirlinkSpeedEnum, string>();
		public static Dictionary<AirlinkSpeedEnum, string> EnumValues
		{
			get
			{
				if (enumValues.Count == 0)
				{
					enumValues.Add(AirlinkSpeedEnum.RF4800, "4800 bps");
					enumValues.Add(AirlinkSpeedEnum.RF7600, "7600 bps");
					enumValues.Add(AirlinkSpeedEnum.RF8000, "8000 bps");
					enumValues.Add(AirlinkSpeedEnum.RF9600, "9600 bps");
					enumValues.Add(AirlinkSpeedEnum.RF16000, "16000 bps");
					enumValues.Add(AirlinkSpeedEnum.RF19200, "19200 bps");
				}
				return enumValues;
			}
		}
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			if (value is string)
			{
				// Matching is exact and case-sensitive: "9600bps" without the space is not found,
				// and null is returned.
				if (EnumValues.ContainsValue((string)value))
				{
					foreach (KeyValuePair<AirlinkSpeedEnum, string> pair in EnumValues)
					{
						if (pair.Value == (string)value)
						{
							return pair.Key;
						}
					}
				}
				return null;
			}
			return base.ConvertFrom(context, culture, value);
		}
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is AirlinkSpeedEnum)
			{
				return EnumValues[(AirlinkSpeedEnum)value];
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		/// <summary>
		/// True marks the offered list as the complete set of allowed values for the property.
		/// </summary>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			AirlinkSpeedEnumValues attr = null;
			// The loop does not stop at the first match, so if several such attributes are present
			// the last one is used.
			foreach (Attribute a in context.PropertyDescriptor.Attributes)
			{
				if (a is AirlinkSpeedEnumValues)
				{
					attr = a as AirlinkSpeedEnumValues;
				}
			}

			if (attr == null)
			{
				return base.GetStandardValues(context);
			}
			else
			{
				return new StandardValuesCollection(attr.ListValues);
			}
		}
	}

	public class AirlinkSpeedEnumValues : Attribute
	{
		private List<AirlinkSpeedEnum> listValues = new List<AirlinkSpeedEnum>();
		public List<AirlinkSpeedEnum> ListValues
		{
			get
			{
				return listValues;
			}
		}

		/// <summary>
		/// Keeps the arguments in the given order, and GetStandardValues returns them in that
		/// order; for example, (RF9600, RF4800) offers 9600 bps first.
		/// </summary>
		public AirlinkSpeedEnumValues(params AirlinkSpeedEnum[] values)
		{
			foreach (AirlinkSpeedEnum value in values)
			{
				listValues.Add(value);
			}
		}
	}
}
