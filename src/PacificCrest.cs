using System;
using System.Collections.Generic;
using System.Text;

namespace ConfRadio
{
    /*
     * Wire form of the PDL / ADL / XDL radio protocol
     * -----------------------------------------------
     * A radio frame is: 01 <cmd> <data...> <cs>, bytes written as two hex digits each. 01 is the
     * frame header; <cs> is the complement of the low byte of the sum of every byte after the
     * header (the MGL rule: bytes 84 05 sum to 89, so cs is 76).
     *
     * Through the unit (PM500 and kin), Command() gives, with no "*hh" (like PM500.CommandS):
     *     $PASHS,RDP,CMD,<port>,<model>,<reply cmd>,<reply count>,01<cmd><data><cs>
     * e.g. $PASHS,RDP,CMD,D,PDL,84,04,0104FB        (get channel number)
     * <port> is PortName ("D"), <model> RadioModel ("PDL", "ADL", "XDL"); <reply cmd> (2 hex
     * digits) is the command byte the radio answers with: the request byte with bit 7 set
     * (04 -> 84, 70 -> F0); <reply count> (2 hex digits) is the length of the radio's answer in
     * bytes, from the 01 header to the checksum included.
     * The unit answers with the same fields and the radio's answer in field 7:
     *     $PASHR,RDP,CMD,<port>,<model>,<reply cmd>,<reply count>,01<reply cmd><data><cs>*hh
     * where *hh is the usual NMEA checksum (XOR of the characters between '$' and '*', two hex
     * digits). Response() gives exactly that text without "*hh"; CheckString compares it
     * ignoring case, so the radio's answer has exactly <reply count> bytes. Examples:
     *     channel number 5  : $PASHR,RDP,CMD,D,PDL,84,04,01840576*hh
     *     a Set accepted    : $PASHR,RDP,CMD,D,PDL,83,04,0183007C*hh
     * A reply that does not match (or $PASHR,NAK) is taken as a failure by the step.
     *
     * Direct to the radio (no unit): after "+++" twice (command mode), PacCrestBinaryAdapter
     * writes field 7 of the Command() text as raw bytes (01 <cmd> <data> <cs>), reads back
     * exactly <reply count> raw bytes (01 <reply cmd> <data> <cs>), and turns them into the
     * $PASHR,RDP,CMD,... text above (its own *hh), so the radio's <cs> must follow the rule above.
     *
     * Answers: a Set answers <reply cmd> 00 (status VALID), count 4. A Get answers
     * <reply cmd> <value> (count 4), or its data as in the table: the owner, call sign and
     * channel reads start with a status byte (00 VALID, 01 INVALID, 02 NACK = nothing stored),
     * the version and advanced level reads have none. Multi-byte numbers are big-endian.
     *
     *  req  reply count  request data          answer data           use
     *  01   81    4      baud                  00                    set radio port baud rate
     *  03   83    4      channel               00                    set current channel
     *  04   84    4      -                     channel               get current channel
     *  05   85    4      speed                 00                    set airlink speed
     *  06   86    4      -                     speed                 get airlink speed
     *  07   87    4      protocol              00                    set protocol
     *  08   88    4      -                     protocol              get protocol
     *  09   89    4      fec                   00                    set FEC
     *  0A   8A    4      -                     fec (00 off, 01/02 on) get FEC
     *  0B   8B    4      on/off                00                    set scrambling
     *  0C   8C    4      -                     on/off                get scrambling
     *  1D   9D    4      00                    00                    back to data (normal) mode
     *  1E   9E    4      -                     00                    program (save) the settings
     *  29   A9    4      squelch               00                    set digisquelch
     *  2A   AA    4      -                     squelch               get digisquelch
     *  2B   AB    4      modulation            00                    set airlink modulation
     *  2C   AC    4      -                     modulation            get airlink modulation
     *  33   B3    5      -                     major minor           get version (PDL)
     *  33   B3    9      -                     major(2) minor(2) build(2)  get version (ADL, XDL)
     *  35   B5    4      -                     band                  get RF band
     *  36   B6    4      -                     spacing               get channel spacing
     *  37   B7    4      channel freq(4)       00                    set TX frequency of channel
     *  38   B8    8      channel               status freq(4)        get TX frequency of channel
     *  39   B9    4      channel freq(4)       00                    set RX frequency of channel
     *  3A   BA    8      channel               status freq(4)        get RX frequency of channel
     *  3E   BE    4      call sign(10)         00                    set call sign
     *  3F   BF    14     -                     status call sign(10)  get call sign
     *  40   C0    4      owner(15)             00                    set owner
     *  41   C1    19     -                     status owner(15)      get owner
     *  44   C4    4      access level          00                    set access level
     *  54   D4    4      on/off                00                    set CSMA
     *  55   D5    4      -                     on/off                get CSMA
     *  70   F0    4      01 n                  00                    clear channel n (ADL)
     *  70   F0    4      02 power              00                    set TX power limit
     *  70   F0    4      03                    power                 get TX power limit
     *  70   F0    4      04 spacing            00                    set channel spacing (read by 36)
     *  70   F0    4      0D l2 l3 l4 l5 cur    00                    set advanced power levels
     *  70   F0    8      0E                    l2 l3 l4 l5 cur       get advanced power levels
     *  70   F0    4      21 country            00                    set country code
     *  70   F0    4      22                    country               get country code
     *  71   F1    4      power                 00                    set TX power
     *  72   F2    4      -                     power                 get TX power
     *
     * Values (CtrlByte): on/off: off 00, on 01. baud: 1200..38400 = 00..05. speed: 4800, 7600,
     * 8000, 9600, 16000, 19200 = 00..05. modulation: GMSK 00, 4FSK 01, invalid 02. squelch: off,
     * low, medium, high = 00..03. spacing: 12.5 kHz 00, 25 kHz 01. power: 0.1, 0.5, 1, 2, 4, 8,
     * 16, 25, 35 W = 00..08. advanced levels: 2..35 W = 03..24 (hex); current level 01..05.
     * country: invalid, other, Australia, USA, New Zealand, Canada, Korea, China, Japan, Europe,
     * France = 00..0A. access level: user, dealer, factory, OEM = 00..03. protocol and FEC:
     * each radio's own CtrlByte (PDL.cs, ADL.cs). RF band: RFBandTable of each radio (this
     * class: 02 = 410-430 MHz, 03 = 430-450, 04 = 450-470; ADL.cs, XDL.cs their own).
     * Frequency: whole Hz, 4 bytes big-endian (444.0 MHz = 1A 76 E7 00); a channel written
     * without frequency has 00 00 00 00. Owner: 15 ASCII characters padded with spaces. Call
     * sign: 10 bytes, ASCII padded with spaces on ADL; on PDL one Morse byte per character
     * (CtrlBytesAsMorse: 1 followed by the elements, dot 0, dash 1, so E = 02, T = 03, A = 05;
     * space = 01) padded with 00.
     */

    /// <summary>
    /// Builds the command frames of the PDL/ADL/XDL radios, reads their answers and maps each
    /// setting to the byte the radio uses.
    /// </summary>
    public abstract class PacificCrest
    {
        #region Types

        /// <summary>
        /// Status byte of an answer that carries data.
        /// </summary>
        public enum SbResponse
        {
            VALID = 0,
            INVALID = 1,
            NACK = 2
        }

        /// <summary>
        /// An RF band of the radio, with the byte the radio gives for it.
        /// </summary>
        public class RFBand
        {
            protected byte statusByte;
            protected double lowest;
            protected double highest;

            public RFBand(int statusByte, double lowest, double highest)
            {
                this.statusByte = (byte)statusByte;
                this.lowest = lowest;
                this.highest = highest;
            }

            public double Lowest
            {
                get { return lowest; }
            }

            public double Highest
            {
                get { return highest; }
            }

            public byte StatusByte
            {
                get { return statusByte; }
            }
        }

        /// <summary>
        /// A channel and its frequency as the radio stores it: whole Hz on four bytes.
        /// </summary>
        public class Channel
        {
            protected byte channelByte;
            protected byte[] freqBytes;

            public Channel(int channel) : this(channel, 0.0)
            {
            }

            public Channel(int channel, double frequency)
            {
                channelByte = (byte)channel;
                // Frequency in MHz, rounded to whole Hz: 444.0125 gives 444012500.
                uint hz = (uint)Math.Round(frequency * 1000000);
                freqBytes = new byte[4];
                for (int weight = 0; weight < 4; weight++)
                    freqBytes[weight] = (byte)(hz >> (8 * weight));
            }

            public byte ChannelByte
            {
                get { return channelByte; }
            }

            /// <summary>
            /// Byte of the frequency of the given weight: 0 is the lowest, 3 the highest.
            /// </summary>
            public byte FreqByte(int weight)
            {
                return freqBytes[weight];
            }
        }

        /// <summary>
        /// A channel spacing, its value in MHz and the byte the radio gives for it.
        /// </summary>
        public class ChannelSpacing
        {
            protected ChannelSpacingEnum asEnum;
            protected double value;

            public ChannelSpacing(ChannelSpacingEnum asEnum, double value)
            {
                this.asEnum = asEnum;
                this.value = value;
            }

            public ChannelSpacingEnum AsEnum
            {
                get { return asEnum; }
            }

            public double Value
            {
                get { return value; }
            }

            public byte StatusByte
            {
                get { return (byte)asEnum; }
            }
        }

        #endregion

        #region Members

        protected string radioModel = "";
        protected string portName = "";

        protected RFBand[] rfBandTable = new RFBand[] {
            new RFBand(2, 410.0, 430.0),
            new RFBand(3, 430.0, 450.0),
            new RFBand(4, 450.0, 470.0)
        };

        protected ChannelSpacing[] channelSpacingTable = new ChannelSpacing[] {
            new ChannelSpacing(ChannelSpacingEnum.KHZ12_5, 0.0125),
            new ChannelSpacing(ChannelSpacingEnum.KHZ25_0, 0.025)
        };

        // Morse patterns of the characters a call sign may hold; the space has none.
        static readonly string morseChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789/ ";
        static readonly string[] morseCodes = {
            ".-", "-...", "-.-.", "-..", ".", "..-.", "--.", "....", "..", ".---", "-.-", ".-..", "--",
            "-.", "---", ".--.", "--.-", ".-.", "...", "-", "..-", "...-", ".--", "-..-", "-.--", "--..",
            "-----", ".----", "..---", "...--", "....-", ".....", "-....", "--...", "---..", "----.",
            "-..-.", ""
        };

        #endregion

        #region Properties

        /// <summary>
        /// Radio model name the unit knows: "PDL", "ADL", "XDL".
        /// </summary>
        public string RadioModel
        {
            get { return radioModel; }
            set { radioModel = value; }
        }

        /// <summary>
        /// Unit port the radio is on.
        /// </summary>
        public string PortName
        {
            get { return portName; }
            set { portName = value; }
        }

        /// <summary>
        /// Gets the table of RF bands available for this radio.
        /// </summary>
        public virtual RFBand[] RFBandTable
        {
            get { return rfBandTable; }
        }

        /// <summary>
        /// Gets the table of channel spacings available for this radio.
        /// </summary>
        public ChannelSpacing[] ChannelSpacingTable
        {
            get { return channelSpacingTable; }
        }

        #endregion

        #region Frames

        /// <summary>
        /// Command sent through the unit; see the wire form at the top of this file.
        /// </summary>
        /// <param name="reply">Command byte of the expected answer</param>
        /// <param name="count">Length in bytes of the expected answer</param>
        /// <param name="data">Command byte then its data</param>
        public string Command(byte reply, int count, params byte[] data)
        {
            return string.Format("$PASHS,RDP,CMD,{0},{1},{2:X2},{3:X2},01{4}", PortName, RadioModel, reply, count, BinaryString(data));
        }

        /// <summary>
        /// Command whose data is a block of bytes, such as a text from StringToCtrlBytes.
        /// </summary>
        public string Command(byte reply, int count, byte command, byte[] data)
        {
            byte[] bytes = new byte[data.Length + 1];
            bytes[0] = command;
            data.CopyTo(bytes, 1);
            return Command(reply, count, bytes);
        }

        /// <summary>
        /// The answer text, as PM500.CheckResponse leaves it, that the given bytes make.
        /// </summary>
        /// <param name="reply">Command byte of the answer</param>
        /// <param name="count">Length in bytes of the answer</param>
        /// <param name="data">Answer bytes after the header, without the checksum</param>
        public string Response(byte reply, int count, params byte[] data)
        {
            return string.Format("$PASHR,RDP,CMD,{0},{1},{2:X2},{3:X2},01{4}", PortName, RadioModel, reply, count, BinaryString(data));
        }

        /// <summary>
        /// Hex string of the bytes plus a checksum byte: the complement of the low byte of their
        /// sum.
        /// </summary>
        protected static string BinaryString(byte[] bytes)
        {
            StringBuilder str = new StringBuilder();
            int sum = 0;
            foreach (byte b in bytes)
            {
                str.Append(b.ToString("X2"));
                sum += b;
            }
            str.Append(((byte)~sum).ToString("X2"));
            return str.ToString();
        }

        #endregion

        #region Readers

        public abstract bool ReadVersion(string source, ref string version);

        public abstract bool ReadCallSign(string source, ref string callSign);

        public abstract bool ReadChannelTable(string source, int channel, ref List<RadioFrequencyChannel> frequencies, bool Rx);

        /// <summary>
        /// Reads the owner from the answer to a get owner command (status byte, then the text).
        /// </summary>
        /// <returns>True if succeeded; a NACK gives true and an empty owner</returns>
        public virtual bool ReadOwner(string source, ref string owner)
        {
            try
            {
                owner = string.Empty;
                string response = PM500.CheckResponse(source);
                if (response == null)
                    return false;

                string[] fields = response.Split(',');
                if (fields.Length < 8)
                    return false;

                switch ((SbResponse)BinaryStringToByteArray(fields[7].Substring(4, 2))[0])
                {
                    case SbResponse.VALID:
                        owner = ByteArrayToString(BinaryStringToByteArray(fields[7].Substring(6, fields[7].Length - 8)));
                        return true;
                    case SbResponse.NACK:
                        return true;
                    default:
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the country code; radios without one return false.
        /// </summary>
        public virtual bool ReadCountryCode(string source, ref byte countryCode)
        {
            return false;
        }

        /// <summary>
        /// Reads the advanced power levels; radios without them return false.
        /// </summary>
        public virtual bool ReadAdvancedPowerLevels(string source, ref byte[] advancedPower)
        {
            return false;
        }

        #endregion

        #region Encoding

        public abstract byte CtrlByte(ProtocolEnum value);

        public abstract byte CtrlByte(OnOff fec, AirlinkModulationEnum modulation, ProtocolEnum protocol);

        public abstract OnOff ComputeFEC(AirlinkModulationEnum airlinkModulation, ProtocolEnum protocol);

        /// <summary>
        /// Power code the unit takes in its radio parameters.
        /// </summary>
        public virtual int ComputeTxPower(PowerEnum txPower)
        {
            return (int)txPower;
        }

        public byte CtrlByte(OnOff value)
        {
            return (byte)(value == OnOff.On ? 1 : 0);
        }

        public byte CtrlByte(PowerEnum value)
        {
            return (byte)value;
        }

        public byte CtrlByte(AdvancedPowerEnum value)
        {
            return (byte)value;
        }

        public byte CtrlByte(AdvancedCurrentPowerEnum value)
        {
            return (byte)value;
        }

        public byte CtrlByte(CountryCodeEnum value)
        {
            return (byte)value;
        }

        public byte CtrlByte(ChannelSpacingEnum value)
        {
            return (byte)value;
        }

        public byte CtrlByte(AirlinkSpeedEnum value)
        {
            return (byte)value;
        }

        public byte CtrlByte(AirlinkModulationEnum value)
        {
            return (byte)value;
        }

        public byte CtrlByte(RadioParameters.DigisquelchLevel value)
        {
            return (byte)value;
        }

        public byte CtrlByte(RadioParameters.BaudRateLevel value)
        {
            return (byte)value;
        }

        public byte CtrlByte(AccessLevel value)
        {
            return (byte)value;
        }

        /// <summary>
        /// Digisquelch level of a squelch byte, the reverse of CtrlByte(DigisquelchLevel).
        /// </summary>
        public RadioParameters.DigisquelchLevel SquelchLevel(int value)
        {
            return (RadioParameters.DigisquelchLevel)value;
        }

        /// <summary>
        /// Text as the given number of ASCII bytes, cut or padded with spaces.
        /// </summary>
        public byte[] StringToCtrlBytes(string text, int length)
        {
            return Encoding.ASCII.GetBytes(text.PadRight(length).Substring(0, length));
        }

        /// <summary>
        /// Text of ASCII bytes, without the trailing padding.
        /// </summary>
        public string ByteArrayToString(byte[] bytes)
        {
            return Encoding.ASCII.GetString(bytes).TrimEnd(' ', '\0');
        }

        /// <summary>
        /// Text as the given number of Morse bytes, cut or padded with 00; a character without a
        /// Morse pattern gives 00 too.
        /// </summary>
        public byte[] CtrlBytesAsMorse(string text, int length)
        {
            byte[] bytes = new byte[length];
            for (int i = 0; i < length && i < text.Length; i++)
            {
                int index = morseChars.IndexOf(text[i]);
                if (index >= 0) bytes[i] = MorseByte(morseCodes[index]);
            }
            return bytes;
        }

        /// <summary>
        /// Text of Morse bytes, the reverse of CtrlBytesAsMorse; 00 and unknown bytes are skipped.
        /// </summary>
        public string CtrlBytesAsASCII(byte[] bytes)
        {
            StringBuilder text = new StringBuilder();
            foreach (byte b in bytes)
            {
                int index = Array.FindIndex(morseCodes, code => MorseByte(code) == b);
                if (b != 0 && index >= 0) text.Append(morseChars[index]);
            }
            return text.ToString().TrimEnd();
        }

        /// <summary>
        /// Byte of a Morse pattern: a 1 followed by one bit per element, dot 0 and dash 1.
        /// </summary>
        static byte MorseByte(string code)
        {
            int b = 1;
            foreach (char c in code)
                b = (b << 1) | (c == '-' ? 1 : 0);
            return (byte)b;
        }

        /// <summary>
        /// Bytes of a hex string: "01B3" gives 01 B3.
        /// </summary>
        public byte[] BinaryStringToByteArray(string source)
        {
            byte[] bytes = new byte[source.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = byte.Parse(source.Substring(2 * i, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            return bytes;
        }

        #endregion
    }
}
