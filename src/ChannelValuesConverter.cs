/*
 * Offers a fixed list of channel numbers for a property and parses edited text back into the
 * property's type. GetStandardValues builds the list from the property's ChannelValueRange
 * attribute and defaults to 0 through 15. ConvertFrom returns a string or an int depending on the
 * property's declared type.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace ConfRadio
{
	public class ChannelValuesConverter : TypeConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			if (value is string)
			{
				if (context.PropertyDescriptor.PropertyType == typeof(string))
				{
					return value as string;
				}
				else if (context.PropertyDescriptor.PropertyType == typeof(int))
				{
					// Non-numeric text makes int.Parse throw a FormatException instead of
					// returning a value.
					return int.Parse(value as string);
				}
			}
			return base.ConvertFrom(context, culture, value);
		}
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// This default is used when the property has no range attribute; if several are
			// present, the last one found wins.
			ChannelValueRange attr = new ChannelValueRange(0, 15);
			foreach (Attribute a in context.PropertyDescriptor.Attributes)
			{
				if (a is ChannelValueRange)
				{
					attr = a as ChannelValueRange;
				}
			}

			List<int> list = new List<int>(attr.Count);
			for (int i = attr.MinValue; i <= attr.MaxValue; i++)
			{
				list.Add(i);
			}
			return new StandardValuesCollection(list);
		}
	}
}
