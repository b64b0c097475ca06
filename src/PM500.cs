using System;
using System.Collections.Generic;

namespace ConfRadio
{
	class PM500
	{
        public const string ACK = "$PASHR,ACK";
        public const string NAK = "$PASHR,NAK";

        // Column indexes for splitted (comma delimited) response strings
        private const int RESP_E_SERIAL_MAIN = 2;
        private const int RESP_E_SERIAL_SUB = 7;
        private const int RESP_E_MCONFIG_FIRMWARE_VERSION = 15;
        private const int COLUMN_PORT = 2;
        private const int COLUMN_MODE = 3;
        private const int COLUMN_RTS = 2;
        private const string PORT_NAME_E = "C";

        public static string CommandS(string command) 
        {
            return "$PASHS," + command;
        }
        public static string CommandQ(string command)
        {
            return "$PASHQ," + command;
        }
        /// <summary>
        /// Builds the reply prefix to expect for a given request name.
        /// </summary>
        public static string Response(string expected) // expected = request
        {
            return "$PASHR," + expected;
        }

        /// <summary>
        /// Levels not listed map to code "7", the same as 38400.
        /// </summary>
        public static string BaudRate(RadioParameters.BaudRateLevel baudRate)
		{
            switch (baudRate)
            {
                case RadioParameters.BaudRateLevel.Rate1200:
                    return "2";
                case RadioParameters.BaudRateLevel.Rate2400:
                    return "3";
                case RadioParameters.BaudRateLevel.Rate4800:
                    return "4";
                case RadioParameters.BaudRateLevel.Rate9600:
                    return "5";
                case RadioParameters.BaudRateLevel.Rate19200:
                    return "6";
                case RadioParameters.BaudRateLevel.Rate38400:
                default:
                    return "7";
            }
		}
        /// <summary>
        /// Any unknown or empty code maps to 38400, so a bad reply cannot be told apart from a real
        /// "7".
        /// </summary>
        public static RadioParameters.BaudRateLevel BaudRate(string baudRate)
        {
            switch (baudRate)
            {
                case "2":
                    return RadioParameters.BaudRateLevel.Rate1200;
                case "3":
                    return RadioParameters.BaudRateLevel.Rate2400;
                case "4":
                    return RadioParameters.BaudRateLevel.Rate4800;
                case "5":
                    return RadioParameters.BaudRateLevel.Rate9600;
                case "6":
                    return RadioParameters.BaudRateLevel.Rate19200;
                case "7":
                default:
                    return RadioParameters.BaudRateLevel.Rate38400;
            }
        }

        // return the result part (not including checksum) of the response string
        // return null if the checksum is invalid.
        public static string CheckResponse(string source)
		{
            if (source.Length == 0)
                return null;

            int start = source.IndexOf('$');
            if (start != 0) // response string seems not Proteus format
                return null;

            int end = source.LastIndexOf('*');
            // The checksum must be exactly two characters after the last '*', so "*5" or a
            // trailing "\r\n" makes the reply fail this check.
            if (end != source.Length - 3) // response string seems not Proteus format
                return null;

            // remove * and checksum
            string result = source.Substring(0, source.Length - 3);
            string checkText = source.Substring(end + 1);
            
            // calculate checksum
            string checkTextNow = GetCheckSum(result.Substring(1)).ToString("x2"); // remove first $

            // compare to the reported checksum. Return null if they are different.
            if (string.Compare(checkText, checkTextNow, true) != 0) // true = ignore case
                return null;

			return result;
        }

        // XOR of all bytes
        public static byte GetCheckSum(string source)
        {
            byte checkSum = (byte)0x00;
            foreach (char c in source)
                checkSum ^= (byte)c;
            return checkSum;
        }

        // Set RXEnabled and TXEnabled of all RadioFrequencyChannel items to false in frequencies
        // Check the checksum of the response string
        // 1. If the checksum string is invalid, return false without updating anything
        // 2. Parse string and parameters
        // 3. replace items with the same id in frequencies
        //      If an id is not found or a number fails to parse, return false.
        // Return true when all succeeded
		public static bool ReadFrequencyTable(string source, ref List<RadioFrequencyChannel> frequencies)
		{
            // PM responds like this
            // "$PASHR,RIR,C,R,1,1,12000.00,12000.00,2,22000.00,22000.00*05\r\n";
            // <result> <checksum>
            // MSG = <attribute>,
            //		<frequency table number>,<frequency table>[,<frequency table>]
            // <frequency table> =
            //		<channel>,<TX_or_RX_start_frequency>,<TX_or_RX_end_frequency>
            
			foreach (RadioFrequencyChannel f in frequencies)
			{
                // All channels are disabled before the checksum is checked, so a rejected reply
                // still leaves every channel disabled, and channels not listed in the reply stay
                // disabled.
                f.RXEnabled = f.TXEnabled = false;
			}

            #region Parameters

            // Integer constants for splitted (comma delimited) string
            const int COLUMN_ARGUMENT_FRQ_TABLE_NUMBER = 4;
            const int COLUMN_ARGUMENT_FRQ_TABLE  = 5; // fixed column, not a loop like COLUMN_ARGUMENT_FRQ_TABLE_NUMBER


            // variables used in this function
            int id;
            double start;
            double stop;
            #endregion

            #region CheckChecksum and parse the source string
            string text = CheckResponse(source);
            if (text == null)
                return false;

            // split into elements by comma
            string[] splittedText = text.Split(new char[] { ',' });
            if (splittedText.Length < COLUMN_ARGUMENT_FRQ_TABLE)
                return false;
            #endregion

            #region parse content
            try // returns false when any error occurred
            {
                // this variable is for copying the number of all element 
                int tableCount = int.Parse(splittedText[COLUMN_ARGUMENT_FRQ_TABLE_NUMBER]);
                int indexFrqTable = COLUMN_ARGUMENT_FRQ_TABLE;

                // for each elements
                for (int tableIndex = 0; tableIndex < tableCount; tableIndex++)
                {
                    // index of element
                    if (indexFrqTable >= splittedText.Length)
                        return false;
                    // Each table takes three columns (channel id, start, end), read in this order
                    // from column 5 onward.
                    id = int.Parse(splittedText[indexFrqTable++]);

                    // start frequency of element
                    if (indexFrqTable >= splittedText.Length)
                        return false;
                    start = double.Parse(splittedText[indexFrqTable++], System.Globalization.CultureInfo.InvariantCulture);

                    // end frequency of element
                    if (indexFrqTable >= splittedText.Length)
                        return false;
                    stop = double.Parse(splittedText[indexFrqTable++], System.Globalization.CultureInfo.InvariantCulture);

                    // search same id to replace
                    int searchId = RadioConfiguration.GetFrequencyId(frequencies, id);
                    if (searchId != -1)
                    {
                        // replace
                        frequencies[searchId] = new RadioFrequencyChannel(id, stop, start);
                    }
                    else
                    {
                        // Channels replaced before this point stay replaced; a false result does
                        // not roll back earlier entries.
                        return false;
                    }
                }
            }
            catch // parse failed
            {
                // Catches parse failures from int.Parse and double.Parse, which reads the unit's
                // dot-decimal values whatever the culture.
                return false;
            }

            return true;
            #endregion
        }
        
        /// <summary>
        /// Return serial number of the radio. Checksum will be checked.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="serial">out parameter. Serial number.</param>
        /// <returns></returns>
        public static bool ReadSerialNumber(string source, ref string serial)
        {
            serial = string.Empty;

            string text = CheckResponse(source);
            if (text == null)
                return false;

            // split into elements by comma
            string[] splittedText = text.Split(new char[] { ',' });
            if (splittedText.Length < RESP_E_SERIAL_SUB + 1)
                return false;

            // The serial is the concatenation of two columns with no separator.
            serial = splittedText[RESP_E_SERIAL_MAIN] + splittedText[RESP_E_SERIAL_SUB];
            return true;
        }
        public static bool ReadRadioFirmwareVersion(string source, ref string version)
        {
            version = string.Empty;

            string text = CheckResponse(source);
            if (text == null)
                return false;

            // split into elements by comma
            string[] splittedText = text.Split(new char[] { ',' });
            if (splittedText.Length < RESP_E_MCONFIG_FIRMWARE_VERSION + 1)
                return false;

            // pick firmware version from response
            version = splittedText[RESP_E_MCONFIG_FIRMWARE_VERSION];
            return true;
        }


        protected static string portName = PORT_NAME_E;
        public static string PortName
        {
            get { return portName; }
            set { portName = value; }
        }
        public static bool ReadComPortInfo(string source)
        {
            string text = CheckResponse(source);
            if (text == null)
                return false;
            string[] splittedText = text.Split(new char[] { ',' });
            if (splittedText.Length < COLUMN_PORT+1)
                return false;
            if (string.IsNullOrEmpty(splittedText[COLUMN_PORT]))
                return false;
            // The port name is shared static state used by later calls and stays "C" until a valid
            // reply overwrites it.
            portName = splittedText[COLUMN_PORT];
            return true;
        }
        public static bool ReadComPortMode(string source, out string mode)
        {
            mode = "";
            string text = CheckResponse(source);
            if (text == null)
                return false;
            string[] splittedText = text.Split(new char[] { ',' });
            if (splittedText.Length < COLUMN_MODE+1)
                return false;
            if (string.IsNullOrEmpty(splittedText[COLUMN_MODE]))
                return false;
            if (splittedText[COLUMN_MODE].Length < 3)
                return false;
            // Drops the first two characters of the mode column; the length check above ensures at
            // least one character remains.
            mode = splittedText[COLUMN_MODE].Remove(0,2);
            return true;
        }
        public static bool ReadComPortBaudRateCode(string source, out string baudRateCode)
        {
            baudRateCode = "";
            string text = CheckResponse(source);
            if (text == null)
                return false;
            string[] splittedText = text.Split(new char[] { ',' });
            // Reads the same column as ReadComPortMode, but returns it whole without removing the
            // first two characters.
            if (splittedText.Length < COLUMN_MODE + 1)
                return false;
            if (string.IsNullOrEmpty(splittedText[COLUMN_MODE]))
                return false;
            baudRateCode = splittedText[COLUMN_MODE];
            return true;
        }
        public static bool ReadComPortRtsCts(string source, out string status)
        {
            status = "";
            string text = CheckResponse(source);
            if (text == null)
                return false;
            string[] splittedText = text.Split(new char[] { ',' });
            // The RTS/CTS status is taken from column 2, the same column ReadComPortInfo reads as
            // the port name.
            if (splittedText.Length < COLUMN_RTS + 1)
                return false;
            if (string.IsNullOrEmpty(splittedText[COLUMN_RTS]))
                return false;
            status = splittedText[COLUMN_RTS];
            return true;
        }
    }
}
