/*
 * Implements the ADL radio model on top of PacificCrest: it supplies a band table and protocol
 * codes, derives FEC and transmit-power settings, and turns PM500 replies into version, call sign,
 * channel frequency and power values. Every Read method follows the same path: PM500.CheckResponse
 * screens the raw reply, the reply is split on commas, the eighth field (index 7) carries the hex
 * payload, and any exception while parsing becomes a false result. The FEC overload of CtrlByte
 * calls ComputeFEC, so changing the FEC rules also changes that control byte.
 */
using System;
using System.Collections.Generic;

namespace ConfRadio
{
    class ADL : PacificCrest
    {
        /// <summary>
        /// Returned by RFBandTable; derived models declare their own array and override the
        /// property rather than editing this one.
        /// </summary>
        protected RFBand[] ADLrfBandTable = new RFBand[] { 
            new RFBand(0, 390.0, 430.0), 
            new RFBand(1, 430.0, 470.0)
        };

        /// <summary>
        /// Derived models such as XDL run this constructor first, so they keep PortName "D" unless
        /// they overwrite it.
        /// </summary>
        public ADL()
        {
            RadioModel = "ADL";
            PortName = "D";
        }

        /// <summary>
        /// Gets the table of RF bands available for this radio.
        /// </summary>
        public override RFBand[] RFBandTable
        {
            get
            {
                return ADLrfBandTable;
            }
        }

        /// <summary>
        /// Any protocol not listed here, including plain Transparent, yields 0.
        /// </summary>
        public override byte CtrlByte(ProtocolEnum value)
        {
            switch (value)
            {
                case ProtocolEnum.TrimTalk450S:
                    return 6;
                case ProtocolEnum.SATEL:
                    return 7;
                case ProtocolEnum.TrimMarkII_IIe:
                    return 5;
                case ProtocolEnum.TT450S:
                    return 8;
                case ProtocolEnum.TRIMMARK3:
                    return 9;
                case ProtocolEnum.Transparent_FST:
                    return 10;
                case ProtocolEnum.U_Link:
                    return 16;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Gives 1 only when the caller asks for FEC and ComputeFEC also allows it. For example,
        /// fec On with SATEL and a valid modulation gives 1, while fec On with Transparent_FST and
        /// a modulation other than FOUR_FSK gives 0.
        /// </summary>
        public override byte CtrlByte(OnOff fec, AirlinkModulationEnum modulation, ProtocolEnum protocol)
        {
            if (fec == OnOff.Off || ComputeFEC(modulation, protocol) == OnOff.Off)
                return 0;

            return 1;
        }

        /// <summary>
        /// Analyzes the string containing the PM500 response in order to extract the radio version.
        /// </summary>
        /// <param name="source">The PM500 response string.</param>
        /// <param name="version">The radio version extracted from the response.</param>
        /// <returns>true if the response is valid, false otherwise.</returns>
        public override bool ReadVersion(string source, ref string version)
        {
            try
            {
                // Cleared first so that the early false returns leave an empty string instead of
                // the caller's previous value.
                version = string.Empty;

                string response = PM500.CheckResponse(source);
                if (response == null)
                    return false;

                // The payload in fields[7] is read as three 4-digit hex groups at offsets 4, 8 and
                // 12, formatted as major.minor (build); groups 000A, 0002 and 0015 give V10.02
                // (21).
                string[] fields = response.Split(',');
                // With fewer than eight fields there is no payload at index 7.
                if (fields.Length < 8)
                    return false;
                //                      SSxx
                //          SS00000000000000
                // SS02000000030003000401xx
                version = string.Format("V{0:d2}.{1:d2} ({2:d})",
                    Int16.Parse(fields[7].Substring(4, 4), System.Globalization.NumberStyles.AllowHexSpecifier),
                    Int16.Parse(fields[7].Substring(8, 4), System.Globalization.NumberStyles.AllowHexSpecifier),
                    Int16.Parse(fields[7].Substring(12, 4), System.Globalization.NumberStyles.AllowHexSpecifier));
            }
            catch
            {
                // Reached when fields[7] is too short or holds non-hex text; this placeholder is
                // reported together with false.
                version = "V0.00.00";
                return false;
            }
            return true;
        }

        public override bool ReadCallSign(string source, ref string callSign)
        {
            try
            {
                callSign = string.Empty;

                string response = PM500.CheckResponse(source);
                if (response == null)
                    return false;

                string[] fields = response.Split(',');
                if (fields.Length < 8)
                    return false;
                //    800300000000000000000000000000
                // SS02000000030003000401xx

                byte[] callSignBytes = BinaryStringToByteArray(fields[7].Substring(4, 2));
                // The two characters at offset 4 are decoded and the first resulting byte is read
                // as the status. INVALID and any unknown status return false.
                switch ((SbResponse)callSignBytes[0])
                {
                    case SbResponse.VALID:
                        int i = 6;
                        // The call sign text starts at offset 6 and stops two characters before
                        // the end, so the trailing pair is never part of the name.
                        callSignBytes = BinaryStringToByteArray(fields[7].Substring(i, fields[7].Length - i - 2));
                        callSign = ByteArrayToString(callSignBytes);
                        return true;
                    case SbResponse.INVALID:
                    default:
                        return false;
                    // NACK leaves the switch, so the method returns true while callSign is still
                    // empty.
                    case SbResponse.NACK:
                        break;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        public override bool ReadChannelTable(string source, int channel, ref List<RadioFrequencyChannel> frequencies, bool Rx)
        {
            try
            {
                string response = PM500.CheckResponse(source);
                if (response == null)
                    return false;

                string[] fields = response.Split(',');
                if (fields.Length < 8)
                    return false;
                //    870200500206000000851AFF0EE0250f2c036f
                byte[] answer = BinaryStringToByteArray(fields[7]);
                // The status is the third byte of the decoded payload; INVALID and unknown values
                // return false.
                switch ((SbResponse)answer[2])
                {
                    case SbResponse.VALID:
                        int start = 6;
                        // Parsed as a 32-bit hex integer, so more than eight hex digits or a value
                        // above Int32.MaxValue throws and the method returns false.
                        double frequency = Int32.Parse(fields[7].Substring(start, fields[7].Length - start - 2), System.Globalization.NumberStyles.AllowHexSpecifier);

                        // Scaled by one million: a parsed 450125000 is stored as 450.125.
                        frequency /= 1000000.0;

                        // A result of -1 means no entry matches channel; nothing is written and
                        // false is returned.
                        int frequencyId = RadioConfiguration.GetFrequencyId(frequencies, channel);
                        if (frequencyId != -1)
                        {
                            // Rx selects whether the value goes to the entry's RX or TX frequency,
                            // so one reply format serves both directions.
                            if (Rx)
                                frequencies[frequencyId].RX = frequency;
                            else
                                frequencies[frequencyId].TX = frequency;
                            return true;
                        }
                        return false;
                    case SbResponse.INVALID:
                    default:
                        return false;
                    // NACK exits the switch and returns true without touching frequencies.
                    case SbResponse.NACK:
                        break;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        public override bool ReadAdvancedPowerLevels(string source, ref byte[] advancedPower)
        {
            try
            {
                string response = PM500.CheckResponse(source);
                if (response == null)
                    return false;

                string[] fields = response.Split(',');
                if (fields.Length < 8)
                    return false;
                //    870300002000000b0005000a0019
                //           Lev 13579          
                //    870300002000000b000b00110013
                //           Lev 1 3579         
                //    870300002000000b000800120019
                //           Lev 134679         
                byte[] apcLevel = BinaryStringToByteArray(fields[7]);
                // Copies payload bytes 2 to 6 into the first five slots. The caller must pass an
                // array of at least five elements. A payload that is too short throws partway
                // through; the slots already written keep their new values and false is returned.
                advancedPower[0] = apcLevel[2];
                advancedPower[1] = apcLevel[3];
                advancedPower[2] = apcLevel[4];
                advancedPower[3] = apcLevel[5];
                advancedPower[4] = apcLevel[6];
            }
            catch
            {
                return false;
            }
            return true;
        }

        public override bool ReadCountryCode(string source, ref byte countryCode)
        {
            try
            {
                string response = PM500.CheckResponse(source);
                if (response == null)
                    return false;

                string[] fields = response.Split(',');
                if (fields.Length < 8)
                    return false;

                byte[] code = BinaryStringToByteArray(fields[7]);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public override OnOff ComputeFEC(AirlinkModulationEnum airlinkModulation, ProtocolEnum protocol)
        {
            // Modulation is checked first, so an INVALID modulation turns FEC off even for SATEL.
            // Otherwise SATEL and plain Transparent always use FEC, Transparent_FST uses it only
            // with FOUR_FSK, and every other combination is Off.
            if (airlinkModulation == AirlinkModulationEnum.INVALID)
                return OnOff.Off;
            if (protocol == ProtocolEnum.SATEL)
                return OnOff.On;
            if (protocol == ProtocolEnum.Transparent || (protocol == ProtocolEnum.Transparent_FST && airlinkModulation == AirlinkModulationEnum.FOUR_FSK))
                return OnOff.On;
            return OnOff.Off;
        }

        public override int ComputeTxPower(PowerEnum txPower)
        {
            switch (txPower)
            {
                // default shares the W01 branch, so any unlisted power level maps to 0, the same
                // as W01.
                default:
                case PowerEnum.W01:
                    return 0;
                case PowerEnum.W05:
                    return 1;
                case PowerEnum.W1:
                    return 2;
            }
        }
    }
}
