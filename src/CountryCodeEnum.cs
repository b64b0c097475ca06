/*
 * Defines the country codes, the names used to edit them, and an attribute that narrows which
 * codes a property offers. The enum's TypeConverter attribute routes conversion through
 * CountryCodeEnumConverter, which maps codes to names through a static table filled on first
 * access. When the edited property carries CountryCodeEnumValues, only the listed codes are
 * offered; without it, the base converter offers every code.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace ConfRadio
{
	[TypeConverter(typeof(CountryCodeEnumConverter))]
	public enum CountryCodeEnum
	{
		/// <summary>
		/// Declaration order fixes the numeric values, starting at 0 for CC_Invalid, so inserting a
		/// member shifts every later value.
		/// </summary>
		CC_Invalid,
		CC_RestOfTheWorld,
		CC_Australia,
		CC_USA,
		CC_NewZealand,
		CC_Canada,
		CC_Korea,
		CC_China,
		CC_Japan,
		CC_Europe,
		CC_France
	}

	public class CountryCodeEnumValues : Attribute
	{
		private List<CountryCodeEnum> listValues = new List<CountryCodeEnum>();
		public List<CountryCodeEnum> ListValues
		{
			get
			{
				return listValues;
			}
		}

		/// <summary>
		/// Copies the arguments in order. An attribute with no arguments gives an empty list, which
		/// GetStandardValues then returns as an empty set of choices.
		/// </summary>
		public CountryCodeEnumValues(params CountryCodeEnum[] values)
		{
			foreach (CountryCodeEnum value in values)
			{
				listValues.Add(value);
			}
		}
	}

	public class CountryCodeEnumConverter : EnumConverter
	{
		public CountryCodeEnumConverter(Type enumType) : base(enumType) { }
		protected static Dictionary<CountryCodeEnum, string> enumValues = new Dictionary<CountryCodeEnum, string>();
		public static Dictionary<CountryCodeEnum, string> EnumValues
		{
			get
			{
				if (enumValues.Count == 0)
				{
					enumValues.Add(CountryCodeEnum.CC_Invalid, "Invalid");
					enumValues.Add(CountryCodeEnum.CC_Australia, "Australia");
					enumValues.Add(CountryCodeEnum.CC_USA, "USA");
					enumValues.Add(CountryCodeEnum.CC_NewZealand, "New Zealand");
					enumValues.Add(CountryCodeEnum.CC_Canada, "Canada");
					enumValues.Add(CountryCodeEnum.CC_Korea, "Korea");
					enumValues.Add(CountryCodeEnum.CC_China, "China");
					enumValues.Add(CountryCodeEnum.CC_Japan, "Japan");
					enumValues.Add(CountryCodeEnum.CC_Europe, "Europe");
					enumValues.Add(CountryCodeEnum.CC_France, "France");
					// CC_RestOfTheWorld is shown as "Other", so converting the text "Other" back
					// yields CC_RestOfTheWorld.
					enumValues.Add(CountryCodeEnum.CC_RestOfTheWorld, "Other");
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
					foreach (KeyValuePair<CountryCodeEnum, string> pair in EnumValues)
					{
						if (pair.Value == (string)value)
						{
							return pair.Key;
						}
					}
				}
				// Text that matches no name, such as "Other countries", converts to null rather
				// than raising an error.
				return null;
			}
			return base.ConvertFrom(context, culture, value);
		}
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is CountryCodeEnum)
			{
				// Every declared member has an entry, so each declared code is found. An integer
				// cast to the enum outside the declared range would make the indexer throw
				// KeyNotFoundException.
				return EnumValues[(CountryCodeEnum)value];
			}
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
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			CountryCodeEnumValues attr = null;
			// The loop does not stop at the first match, so the last CountryCodeEnumValues
			// attribute found is the one used.
			foreach (Attribute a in context.PropertyDescriptor.Attributes)
			{
				if (a is CountryCodeEnumValues)
				{
					attr = a as CountryCodeEnumValues;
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
}
