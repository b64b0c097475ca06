/*
 * Turns a comma-separated text command into bytes for a PacificCrest device, and turns the binary
 * reply back into a text line that ends in a checksum. StringToBinary has to run first: it stores
 * the expected response command and the byte count, and BinaryToString then reads both. The reply
 * text comes from PacificCrest.Response and is given a new two-digit hex checksum computed by
 * PM500.GetCheckSum.
 */
using System;
using System.Linq;

namespace ConfRadio
{
    public abstract class BinaryAdapter
    {
        public abstract int ReceivedByteCount { get; }
        public abstract int ExpectedResponseCommand { get; }
        public abstract byte[] StringToBinary(string source, ref string radioCommandString);
        public abstract string BinaryToString(byte[] source);
    }

    /// <summary>
    /// Keeps per-command state between StringToBinary and BinaryToString, so a single instance
    /// handles one command at a time.
    /// </summary>
    class PacCrestBinaryAdapter : BinaryAdapter
    {
        PacificCrest pacCrest = null;
        int receivedByteCount = 0;
        int expectedResponseCommand = 0;

        public PacCrestBinaryAdapter(PacificCrest pacCrest)
        {
            this.pacCrest = pacCrest;
        }

        public override int ReceivedByteCount { get => receivedByteCount; }
        public override int ExpectedResponseCommand { get => expectedResponseCommand; }
        public override byte[] StringToBinary(string source, ref string radioCommandString)
        {
            try
            {
                // Field 5 is the expected response command and field 6 the reply byte count, both
                // in hex; field 7 holds the payload.
                string[] values = source.Split(',');
                // The command text is copied out only when the caller passes a non-null string,
                // and its first two characters are dropped.
                if (radioCommandString != null)
                    radioCommandString = values[7].Substring(2, values[7].Length - 2);
                expectedResponseCommand = byte.Parse(values[5], System.Globalization.NumberStyles.AllowHexSpecifier);
                receivedByteCount = int.Parse(values[6], System.Globalization.NumberStyles.AllowHexSpecifier);
                return pacCrest.BinaryStringToByteArray(values[7]);
            }
            catch { return new byte[1]; }
        }
        public override string BinaryToString(byte[] source)
        {
            // Drops the first received byte and copies the rest before building the response.
            byte[] data = new byte[source.Length - 1];
            for (int i = 1; i <= data.Length; i++)
                data[i - 1] = source[i];
            string response = pacCrest.Response((byte)ExpectedResponseCommand, receivedByteCount, data);
            response = response.Substring(0, response.Length - 2); // without chechsum
            // The checksum skips the first character of the response and is formatted as two
            // lowercase hex digits after a '*'.
            string checkSum = PM500.GetCheckSum(response.Substring(1)).ToString("x2"); // Checksum of response string
            return string.Concat(response, '*', checkSum);
        }
    }
}
