using System;
using System.Collections.Generic;
using System.Text;

namespace ConfRadio
{
    public class PDL : PacificCrest
    {
        #region Methods

        /// <summary>
        /// Construct an PDL.  Will set up all properties as well.
        /// </summary>
        public PDL()
        {
            RadioModel = "PDL";
            PortName = "D";
        }

        /// <summary>
        /// Returns the control byte value for the corresponding format.
        /// </summary>
        /// <param name="value">Format</param>
        /// <returns>Format control byte</returns>
        public override byte CtrlByte(ProtocolEnum value)
        {
            switch (value)
            {
                case ProtocolEnum.DSNP:
                    return 0x07;

                case ProtocolEnum.TrimTalk450S:
                    return 0x05;

                default:
                    return 0x00;
            }
        }

        /// <summary>
        /// Returns the control byte (FEC value) depending on the target format
        /// </summary>
        /// <returns>Format control byte.</returns>
        public override byte CtrlByte(OnOff fec, AirlinkModulationEnum modulation, ProtocolEnum protocol)
        {
            // The result is 1 only when FEC is requested and ComputeFEC allows it; every other
            // case gives 0.
            return (byte)((fec == OnOff.Off || ComputeFEC(modulation, protocol) == OnOff.Off) ? 0x00 : 0x01);
        }

        /// <summary>
        /// Reads the radio firmware version from the PM500 'READ_ALL' answer.
        /// </summary>
        /// <param name="source">Answer received by the PM500 for 'READ_ALL' command</param>
        /// <param name="version">Version that will be set</param>
        /// <returns>True if succeeded</returns>
        public override bool ReadVersion(string source, ref string version)
        {
            string[] pm500Fields;
            byte[] bin;
            try
            {
                // The version is cleared first, so an early false return leaves it empty, while an
                // exception sets it to "V00.00".
                version = string.Empty;
                source = PM500.CheckResponse(source);
                // A null from CheckResponse means the reply was rejected.
                if (source == null) return false;

                pm500Fields = source.Split(new char[] { ',' });
                // we should have 9 fields

                if (pm500Fields.Length < 8) return false;
                // The eighth field is a hex string; characters 4 to 7 give two bytes, the major
                // and minor numbers. For example "0102" gives "V01.02".
                bin = BinaryStringToByteArray(pm500Fields[7].Substring(4, 4));
                version = string.Format("V{0:d2}.{1:d2}", bin[0], bin[1]);

                return true;
            }
            catch
            {
                version = "V00.00";

                return false;
            }
        }


        /// <summary>
        /// Reads the owner from the PM500 'READ_ALL' answer.
        /// </summary>
        /// <param name="source">Answer received by the PM500 for 'READ_ALL' command</param>
        /// <param name="owner">Owner that will be set</param>
        /// <returns>True if succeeded</returns>
        public override bool ReadOwner(string source, ref string owner)
        {
            string[] pm500Fields;
            byte[] bin;
            try
            {
                owner = string.Empty;
                source = PM500.CheckResponse(source);
                if (source == null) return false;

                pm500Fields = source.Split(new char[] { ',' });
                // we should have 9 fields

                if (pm500Fields.Length < 8) return false;

                bin = BinaryStringToByteArray(pm500Fields[7].Substring(4, 2));
                // The status byte sits at characters 4 and 5 of the eighth field. NACK counts as
                // success with an empty value, INVALID and unknown codes as failure.
                switch ((SbResponse)bin[0])
                {
                    case SbResponse.NACK:
                        return true;
                    case SbResponse.INVALID:
                        return false;
                    case SbResponse.VALID:
                        int offset = 6;    // Skip replica of request
                        // The data starts after the six-character replica of the request and stops
                        // before the last two characters.
                        bin = BinaryStringToByteArray(pm500Fields[7].Substring(offset, pm500Fields[7].Length - offset - 2));
                        owner = ByteArrayToString(bin);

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
        /// Reads the call sign sent by the PM500 'READ_ALL' answer.
        /// </summary>
        /// <param name="source">Answer received by the PM500 for 'READ_ALL' command</param>
        /// <param name="callSign">Call sign that will be set</param>
        /// <returns>True if succeeded</returns>
        public override bool ReadCallSign(string source, ref string callSign)
        {
            string[] pm500Fields;
            byte[] bin;
            int offset;
            try
            {
                callSign = string.Empty;
                source = PM500.CheckResponse(source);
                if (source == null) return false;

                pm500Fields = source.Split(new char[] { ',' });
                // we should have 9 fields

                if (pm500Fields.Length < 8) return false;

                bin = BinaryStringToByteArray(pm500Fields[7].Substring(4, 2));
                switch ((SbResponse)bin[0])
                {
                    case SbResponse.NACK:
                        return true;
                    case SbResponse.INVALID:
                        return false;
                    case SbResponse.VALID:
                        offset = 6;    // Skip replica of request
                        bin = BinaryStringToByteArray(pm500Fields[7].Substring(offset, pm500Fields[7].Length - offset - 2));
                        // Control bytes are turned into readable text by CtrlBytesAsASCII, unlike
                        // the owner, which is decoded directly.
                        callSign = CtrlBytesAsASCII(bin);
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
        /// Reads 1 or both channel value from the PM500 'READ_ALL' answer.
        /// </summary>
        /// <param name="source">Answer received by the PM500 for 'READ_ALL' command</param>
        /// <param name="channel">Channel which value is requested</param>
        /// <param name="frequencies">List of frequencies to update</param>
        /// <param name="Rx">True if the channel to read is the Rx one</param>
        /// <returns>True if succeeded</returns>
        public override bool ReadChannelTable(string source, int channel, ref List<RadioFrequencyChannel> frequencies, bool Rx)
        {
            string[] pm500Fields;
            byte[] bin;
            int offset, index;
            double value;
            try
            {
                source = PM500.CheckResponse(source);
                if (source == null) return false;

                pm500Fields = source.Split(new char[] { ',' });
                // we should have 9 fields

                if (pm500Fields.Length < 8) return false;
                bin = BinaryStringToByteArray(pm500Fields[7]);

                // Here the whole field is decoded, so byte 2 is the same status byte the other
                // readers take from characters 4 and 5.
                switch ((SbResponse)bin[2])
                {
                    case SbResponse.NACK:
                        return true;
                    case SbResponse.INVALID:
                        return false;
                    case SbResponse.VALID:
                        offset = 6;    // Skip replica of request
                        // The data is parsed as a hex integer in hertz and divided to megahertz;
                        // for example 1A7DB3C0 is 444000000 Hz and gives 444.0.
                        value = int.Parse(pm500Fields[7].Substring(offset, pm500Fields[7].Length - offset - 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                        value /= 1000000;
                        // A channel missing from the list returns false without changing any
                        // frequency.
                        index = RadioConfiguration.GetFrequencyId(frequencies, channel);
                        if (index != -1)
                        {
                            if (Rx) frequencies[index].RX = value;
                            else frequencies[index].TX = value;

                            return true;
                        }
                        return false;
                    default:
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }

        #region Encoding

        /// <summary>
        /// Compute FEC according to airlink modulation and protocol.
        /// </summary>
        /// <param name="airlinkModulation">Airlink modulation value</param>
        /// <param name="protocol">protocol value</param>
        /// <returns></returns>
        public override OnOff ComputeFEC(AirlinkModulationEnum airlinkModulation, ProtocolEnum protocol)
        {
            if (airlinkModulation == AirlinkModulationEnum.INVALID)
                return OnOff.Off;
            // An invalid modulation always turns FEC off; otherwise FEC is on only with DSNP.
            return (protocol == ProtocolEnum.DSNP) ? OnOff.On : OnOff.Off;
        }

        #endregion

        #endregion

    }
}
