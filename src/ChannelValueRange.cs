/*
 * Attribute giving the inclusive range of channel numbers a property offers. Count is its size,
 * e.g. 0 to 15 gives 16.
 */
using System;

namespace ConfRadio
{
	public class ChannelValueRange : Attribute
	{
		public ChannelValueRange(int minValue, int maxValue)
		{
			this.minValue = minValue;
			this.maxValue = maxValue;
		}

		private int minValue = 0;
		public int MinValue { get { return minValue; } }
		private int maxValue = 15;
		public int MaxValue { get { return maxValue; } }
		public int Count { get { return maxValue - minValue + 1; } }
	}
}
