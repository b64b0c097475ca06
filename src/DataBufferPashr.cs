/*
 * Finds an expected marker in the buffered text and captures it through the "*" and the two
 * characters that follow. If the marker, the asterisk or those two characters are not in the
 * buffer yet, Search reports None.
 */
using System;

namespace ConfRadio
{
	class DataBufferPashr : DataBuffer
	{
		public DataBufferPashr(params string[] expected)
			: base(expected)
		{
		}

		protected override DataStatusEnum Search(string expected)
		{
			int offset = Data.ToString().IndexOf(expected);
			if(offset == -1)
			{
				return DataStatusEnum.None;
			}
			int checksumOffset = Data.ToString().IndexOf("*", offset);
			if(checksumOffset == -1)
			{
				return DataStatusEnum.None;
			}
			else if(data.ToString().Length < checksumOffset + 2 + 1)
			{
				return DataStatusEnum.None;
			}
			// Example: with the marker at offset 4 and "*" at 20, the captured length is 20 - 4 +
			// 3 = 19.
			foundedData = Data.ToString().Substring(offset, checksumOffset - offset + 2 + 1);
			return DataStatusEnum.Found;
		}
	}
}
