/*
 * Builds the AT command strings for reading and writing numbered registers on an MDL radio, and
 * parses the "S<register>=<value>" replies. The CommandSet overloads all end up in the
 * "ATS{register}={text}" form, with numbers formatted in invariant culture. Every ReadValue
 * overload and ReadFrequencyTable first goes through CheckResponse, which removes the register
 * prefix or rejects the reply. Parsing failures are reported as a false return instead of an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ConfRadio
{
    class MDL
    {
        public const string OK = "O";
        public const string Error = "E";
        public const double DefaultCenterFrequency = 444.0;
        public const double HalfFrequencyBand = 3.0;
        public const string UndefinedSerialNumber = "00000000000";
        public const string UndefinedDate = "00000000";
        public const float RepeaterMinVersion = (float)1.07;

        public static string CommandSet(int register, int value)
        {
            return string.Format("ATS{0}={1}", register, value);
        }
        public static string CommandSet(int register, double value)
        {
            // Fixed decimals, so 444.0 becomes "ATSn=444.0000", with a dot whatever the culture.
            return CommandSet(register, value, "000.0000");
        }
        public static string CommandSet(int register, double value, string format)
        {
            return CommandSet(register, Value(value, format));
        }
        public static string CommandSet(int register, DateTime value)
        {
            return CommandSet(register, value, "yyyyMMdd");
        }
        public static string CommandSet(int register, DateTime value, string format)
        {
            return CommandSet(register, value.ToString(format));
        }
        public static string CommandSet(int register, string value)
        {
            return string.Format("ATS{0}={1}", register, value);
        }
        public static string CommandSet(int register, AirlinkSpeedEnum value)
        {
            // The enum is sent as its register code, so RF9600 on register 5 gives "ATS5=2".
            return string.Format("ATS{0}={1}", register, GetValue(value));
        }
        public static string CommandSet(int register, ProtocolEnum value)
        {
            return string.Format("ATS{0}={1}", register, GetValue(value));
        }
        public static string CommandGet(int register)
        {
            return string.Format("ATS{0}?", register);
        }
        public static string Command(string at)
        {
            return "AT" + at;
        }
        /// <summary>
        /// Uses the same eight-digit fixed layout as the CommandSet overloads for doubles.
        /// </summary>
        public static string Value(double value)
        {
            return Value(value, "000.0000");
        }
        public static string Value(double value, string format)
        {
            return value.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Accepts a reply only if it starts with "S{register}=" and returns the text after it:
        /// register 3 with "S3=444.0000" gives "444.0000". "S31=5" does not match register 3,
        /// because the '=' is part of the prefix. Null or empty input gives null.
        /// </summary>
        public static string CheckResponse(int register, string source)
        {
            if (string.IsNullOrEmpty(source)) return null;
            string reference = string.Format("S{0}=", register);
            if (!source.StartsWith(reference)) return null;
            return source.Remove(0, reference.Length);
        }
        public static bool CheckString(string response, string reference)
        {
            // A null reply is false, and the rest of the comparison ignores case.
            if (response == null) return false;
            return response.Equals(reference, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// A reply whose value is empty after the prefix still returns true, with an empty string.
        /// </summary>
        public static bool ReadValue(int register, string source, out string value)
        {
            value = string.Empty;
            string resp = CheckResponse(register, source);
            if (resp == null) return false;
            value = resp;
            return true;
        }
        public static bool ReadValue(int register, string source, out int value)
        {
            value = 0;
            string resp = CheckResponse(register, source);
            if (resp == null) return false;
            try
            {
                value = int.Parse(resp);
                return true;
            }
            catch { return false; }
        }
        public static bool ReadValue(int register, string source, out double value)
        {
            value = 0;
            string resp = CheckResponse(register, source);
            if (resp == null) return false;
            try
            {
                value = double.Parse(resp, System.Globalization.CultureInfo.InvariantCulture);
                return true;
            }
            catch { return false; }
        }
        public static bool ReadValue(int register, string source, out DateTime value)
        {
            // The all-zero date string counts as a valid read and leaves the value at DateTime(0),
            // the same value that Clear-like defaults use.
            value = new DateTime(0);
            string resp = CheckResponse(register, source);
            if (resp == null) return false;
            if (resp == UndefinedDate) return true;
            try
            {
                value = DateTime.ParseExact(resp, "yyyyMMdd", System.Globalization.DateTimeFormatInfo.InvariantInfo);
                return true;
            }
            catch { return false; }
        }
        /// <summary>
        /// Converts to the numeric code the radio expects; any other value gives -1.
        /// </summary>
        public static int GetValue(AirlinkSpeedEnum value)
        {
            switch (value)
            {
                case AirlinkSpeedEnum.RF4800: return 0;
                case AirlinkSpeedEnum.RF7600: return 1;
                case AirlinkSpeedEnum.RF9600: return 2;
            }
            return -1;
        }
        public static int GetValue(ProtocolEnum value)
        {
            switch (value)
            {
                case ProtocolEnum.Transparent: return 0;
                case ProtocolEnum.DSNP: return 1;
            }
            return -1;
        }
        public static bool ReadFrequencyTable(int register, string source, ref List<RadioFrequencyChannel> frequencies)
        {
            // Clears the enabled flags on every existing entry before parsing, so they stay
            // cleared even when the reply is then rejected.
            foreach (RadioFrequencyChannel item in frequencies)
                item.RXEnabled = item.TXEnabled = false;

            string response = CheckResponse(register, source);
            if (response == null) return false;
            string[] values = response.Split(' ');
            int j = 0;
            try 
            {
                // Replaces entries by position with new channels built from the space-separated
                // values. Extra values are ignored, and if there are fewer values the later
                // entries keep their old frequency.
                for (int i = 0; (i < values.Length) && (i < frequencies.Count); i++)
                { 
                    double frequency = double.Parse(values[i], System.Globalization.CultureInfo.InvariantCulture);
                    frequencies[i] = new RadioFrequencyChannel(i, frequency);
                    j++;
                }
            }
            catch { return false; }
            // True only when every entry in the list was replaced: four values for a list of four.
            return (j == frequencies.Count);
        }
        public static bool ReadSoftwareVersion(string source, out string version)
        {
            version = string.Empty;
            if (string.IsNullOrEmpty(source)) return false;
            string[] v = source.Split(' ');
            if (v.Length == 0) return false;
            // The version is the last space-separated word of the reply.
            version = v[v.Length - 1];
            return true;
        }
        public static bool GetSoftwareVersionNumber(string version, out float number)
        {
            number = 0;
            // Reads the five characters after the first one, so "v1.070" gives "1.070", which
            // parses as 1.07. A null version throws.
            if (version.Length < 6) return false;
            return float.TryParse(version.Substring(1, 5), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number);
        }
        public static bool ReadRSSILevel(int register, string source, out int level)
        {
            level = 0;
            if (string.IsNullOrEmpty(source)) return false;
            // The level is read by position as four characters from index 5: for "S123=-075" this
            // is "-075", giving -75.
            if (source.Length < 9) return false;
            try
            {
                level = int.Parse(source.Substring(5, 4));
                return true;
            }
            catch { return false; }
        }
    }
}
