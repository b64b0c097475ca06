/*
 * Builds text sentences that carry a hex-encoded byte payload. Command and Response differ only in
 * their prefix, PASHS or PASHR. Each appends "01", then every payload byte as two lowercase hex
 * digits, then a one-byte checksum. Channel holds a channel number and a frequency stored as four
 * bytes, and exposes them byte by byte for building such payloads.
 */
using System;
using System.Text;

namespace ConfRadio
{
    class MGL
    {
	public const double DefaultCenterFrequency = 444.0;
	public const double HalfFrequencyBand = 2.0;

        public class Channel
        {
            protected byte   channelByte;
            protected byte[] freqBytes;

            public Channel(int channel)
            {
                channelByte = (byte)channel;
                freqBytes = new byte[4];
            }

            public Channel(int channel, double frequency)
            {
                channelByte = (byte)channel;
                // The frequency is multiplied by 1,000,000 and truncated to int: 444.0125 gives
                // 444012500. Values above 2147.483647 do not fit in an int. BitConverter uses the
                // machine's byte order, so on little-endian hardware FreqByte(0) is the lowest
                // byte.
                freqBytes = BitConverter.GetBytes((int)(frequency * 1000000));
            }

            public byte ChannelByte
            {
                get { return channelByte; }
            }

            /// <summary>
            /// Valid weights are 0 to 3; any other index throws IndexOutOfRangeException.
            /// </summary>
            public byte FreqByte(int weight)
            {
                return freqBytes[weight];
            }
        }

        public static string Command(byte[] bytes)
        {
            return String.Format("$PASHS,RDP,MGC,,MGL,,,01{0}", BinaryString(bytes));
        }

        public static string Response(byte[] bytes)
        {
            return String.Format("$PASHR,RDP,MGC,,MGL,,,01{0}", BinaryString(bytes));
        }

        protected static string BinaryString(byte[] bytes)
        {
            string str = "";
            int sum = 0;
            foreach (byte b in bytes)
            {
                str += b.ToString("x2");
                sum += b;
            }
            // The checksum is the ones' complement of the low 8 bits of the byte sum. For example,
            // bytes 01 02 sum to 3, ~3 is 0xfc, and the result is "0102fc". An empty array gives
            // "ff".
            str += ((byte)~(byte)sum).ToString("x2");
            return str;
        }
    }
}
