/*
 * Checks, one rule per test, the pieces the jobs are built from: frequency checks and merges,
 * parameter rules, the wire formats of MDL, PM500, MGL and the PacificCrest PDL and ADL commands,
 * reply buffers, enum converters, and the step machine of RadioConfiguration. Wire helpers are
 * called directly with literal sentences. The Relay and Hex helpers build PDL and ADL replies with
 * valid checksums, so readers can be fed changed bodies. Scripted and PortResets drive the base
 * class's step handling, with a Recorder that logs each request and each ack or nak in order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Xunit;

namespace ConfRadio.Tests
{
    /// <summary>The rules the jobs rest on, one test per rule, related cases grouped.</summary>
    public class RuleTests
    {
        /// <summary>
        /// Builds a channel from its number, TX then RX, the order the merge and reader tests rely
        /// on.
        /// </summary>
        static RadioFrequencyChannel Ch(int n, double tx, double rx) { return new RadioFrequencyChannel(n, tx, rx); }

        [Fact]
        public void CheckFrequency_band_blocked_and_spacing()
        {
            var cfg = new PDLRXRadioConfiguration { GNSSUnit = GNSSUnit.PM800 };
            // A fresh folder per run keeps the blocked-frequency file from clashing with other
            // runs.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "crblk" + Guid.NewGuid().ToString("N"))).FullName;
            string cwd = Environment.CurrentDirectory;
            try
            {
                // ParameterPage reads <unit>BlockedFrequencies.txt from the working folder.
                File.WriteAllLines(Path.Combine(dir, "PM800BlockedFrequencies.txt"), new[] { "445.5", "not a number", "400.0" });
                // The working folder is process-wide, so it is switched only around the call that
                // reads the file and is restored in finally.
                Environment.CurrentDirectory = dir;
                cfg.FillBlockedFrequencies();
            }
            finally { Environment.CurrentDirectory = cwd; Directory.Delete(dir, true); }

            // The band runs from 410.0 to 470.0 inclusive: one 12.5 kHz step beyond either end is
            // OutOfBand.
            Assert.Equal(RadioConfiguration.CheckFrequencyState.OK, cfg.CheckFrequency(410.0));
            Assert.Equal(RadioConfiguration.CheckFrequencyState.OK, cfg.CheckFrequency(470.0));
            Assert.Equal(RadioConfiguration.CheckFrequencyState.OutOfBand, cfg.CheckFrequency(409.9875));
            Assert.Equal(RadioConfiguration.CheckFrequencyState.OutOfBand, cfg.CheckFrequency(470.0125));
            // 400.0 is listed as blocked but is reported OutOfBand, so the band is checked before
            // the blocked list; the unreadable line in the file does not make the load throw.
            Assert.Equal(RadioConfiguration.CheckFrequencyState.OutOfBand, cfg.CheckFrequency(400.0));
            Assert.Equal(RadioConfiguration.CheckFrequencyState.Blocked, cfg.CheckFrequency(445.5));
            // Blocking is by exact value: 445.5 is Blocked, the next channel 445.5125 is OK, and
            // 445.51, off the 12.5 kHz grid, fails on spacing.
            Assert.Equal(RadioConfiguration.CheckFrequencyState.OK, cfg.CheckFrequency(445.5125));
            Assert.Equal(RadioConfiguration.CheckFrequencyState.OutOfChannelSpacing, cfg.CheckFrequency(445.51));
            Assert.Equal(RadioConfiguration.CheckFrequencyState.OK, cfg.CheckFrequency(433.0375));
            double stepped = 410.0;
            for (int n = 0; n < 3; n++) stepped += 0.0125;      // 410.03749999999997
            // The rounding error of the stepped sum must still count as on the 12.5 kHz grid.
            Assert.Equal(RadioConfiguration.CheckFrequencyState.OK, cfg.CheckFrequency(stepped));
        }

        [Fact]
        public void Parameters_FEC_off_where_speed_or_spacing_forbid_it_and_Clear()
        {
            var pdl = new PDLRXRadioParameters { Protocol = ProtocolEnum.DSNP, ForwardErrorCorrection = OnOff.On, ChannelNumber = 5 };
            // The value set last decides: DSNP with RF9600 gives an INVALID modulation, which in
            // turn forces FEC off.
            pdl.AirlinkSpeed = AirlinkSpeedEnum.RF9600;         // DSNP has no 9600
            Assert.Equal(AirlinkModulationEnum.INVALID, pdl.AirlinkModulation);
            Assert.Equal(OnOff.Off, pdl.ForwardErrorCorrection);
            // Clear brings ChannelNumber back to 0.
            pdl.Clear();
            Assert.Equal(0, pdl.ChannelNumber);

            var adl = new ADLRXORadioParameters { ChannelSpacing = ChannelSpacingEnum.KHZ12_5, Protocol = ProtocolEnum.SATEL, AirlinkSpeed = AirlinkSpeedEnum.RF9600 };
            adl.ForwardErrorCorrection = OnOff.On;
            adl.ChannelSpacing = ChannelSpacingEnum.KHZ25_0;     // SATEL on 25 kHz only at 19200
            Assert.Equal(OnOff.Off, adl.ForwardErrorCorrection);
            // Back on 12.5 kHz, FEC can be turned on again, and raising the speed to RF16000 then
            // forces it off once more.
            adl.ChannelSpacing = ChannelSpacingEnum.KHZ12_5;
            adl.ForwardErrorCorrection = OnOff.On;
            adl.AirlinkSpeed = AirlinkSpeedEnum.RF16000;
            Assert.Equal(OnOff.Off, adl.ForwardErrorCorrection);
        }

        [Fact]
        public void Wire_values_are_dot_decimal_under_a_comma_locale()
        {
            // The culture is per thread and restored in finally, so a failed assert does not leave
            // fr-FR, with its comma decimal, to later tests.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
            try
            {
                // Wire values must use a dot whatever the culture, where a plain ToString under
                // fr-FR would give 444,0125.
                Assert.Equal("ATS200=444.0125", MDL.CommandSet(200, 444.0125));
                Assert.Equal("444.5000", MDL.Value(444.5));
                double d; float f;
                Assert.True(MDL.ReadValue(250, "S250=444.5000", out d)); Assert.Equal(444.5, d);
                var table = Enumerable.Range(0, 2).Select(n => new RadioFrequencyChannel(n)).ToList();
                // The MDL table text separates values with spaces and must still parse with dots
                // under the comma culture.
                Assert.True(MDL.ReadFrequencyTable(200, "S200=441.0000 443.0125", ref table));
                Assert.Equal(new[] { 441.0, 443.0125 }, table.Select(c => c.RX));
                Assert.True(MDL.GetSoftwareVersionNumber("V01.07x", out f)); Assert.Equal(1.07f, f);
                // The revision text V3.10(B) must parse under fr-FR for the country-code check to
                // pass.
                Assert.True(new ADLRXORadioParameters { FirmwareRevision = "V3.10(B)" }.CountryCodeSupported());
                table = Enumerable.Range(0, 1).Select(n => Ch(n, 450, 450)).ToList();
                // The PM500 table gives RX before TX for each channel, so channel 0 gets TX 443.5.
                Assert.True(PM500.ReadFrequencyTable("$PASHR,RDP,CHT,A,1,0,443.0000,443.5000*28", ref table));
                Assert.Equal(443.5, table[0].TX);
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
        }

        [Fact]
        public void MergeFrequencyCollections_takes_tx_and_rx_by_flag()
        {
            // Both lists hold channel 0; channel 2 is only in from, and channel 1 only in current.
            var from = new List<RadioFrequencyChannel> { Ch(0, 430, 431), Ch(2, 432, 433) };
            var current = new List<RadioFrequencyChannel> { Ch(0, 440, 441), Ch(1, 442, 443) };
            bool notMerged;

            // The first flag takes TX from from and the second takes RX; here only RX is taken.
            var rx = RadioConfiguration.MergeFrequencyCollections(from, current, false, true, out notMerged);
            Assert.False(notMerged);
            // The result lists from's channels first, then the channels of current that from
            // lacks: 0, 2, 1.
            Assert.Equal(new[] { 0, 2, 1 }, rx.Select(c => c.Channel));
            // Channel 0 keeps current's TX 440, channel 2 has no TX source and gets 0, and channel
            // 1 keeps 442. RX comes from from wherever from has the channel.
            Assert.Equal(new[] { 440.0, 0, 442 }, rx.Select(c => c.TX));
            Assert.Equal(new[] { 431.0, 433, 443 }, rx.Select(c => c.RX));
            // The merge builds new channel objects and shares none with either input.
            Assert.DoesNotContain(rx, c => from.Contains(c) || current.Contains(c));

            var both = RadioConfiguration.MergeFrequencyCollections(from, current, true, true, out notMerged);
            // With both flags set, channels 0 and 2 take TX 430 and 432 from from.
            Assert.Equal(new[] { 430.0, 432, 442 }, both.Select(c => c.TX));

            // With neither flag, notMerged is set and current comes back equal and unchanged.
            var none = RadioConfiguration.MergeFrequencyCollections(from, current, false, false, out notMerged);
            Assert.True(notMerged);
            Assert.Equal(current, none);
            Assert.Equal(440.0, current[0].TX);
        }

        [Fact]
        public void LoadFrequencyList_end_user_loads_rx_only()
        {
            // No licence here, so the level is the end user's: RX is loaded, TX never is.
            Assert.Equal(UserLevelEnum.EndUser, User.CurrentUser.Level);
            var loaded = new List<RadioFrequencyChannel> { Ch(0, 431, 432) };

            // A TX-and-RX radio takes RX 432 from the loaded channel and leaves TX disabled, and
            // LoadFrequencyList returns false here.
            var txRx = new PDLTXRadioConfiguration();
            Assert.False(txRx.LoadFrequencyList(loaded));
            Assert.Equal(432.0, txRx.Frequencies[0].RX);
            Assert.False(txRx.Frequencies[0].TXEnabled);

            // The TX-only radio keeps its TX 440 and all 16 channels, even from a one-channel
            // list, and the call returns true.
            var tx = new MDLTXRadioConfiguration();
            tx.Frequencies[0].TX = 440;
            Assert.True(tx.LoadFrequencyList(loaded));
            Assert.Equal(440.0, tx.Frequencies[0].TX);
            Assert.Equal(16, tx.Frequencies.Count);
        }

        [Fact]
        public void PM500_checksum_and_readers()
        {
            // CheckResponse strips the "*hh" checksum and accepts either hex case. It returns null
            // for a wrong checksum, a leading space or a trailing CRLF.
            Assert.Equal("$PASHR,ACK", PM500.CheckResponse("$PASHR,ACK*3D"));
            Assert.Equal("$PASHR,ACK", PM500.CheckResponse("$PASHR,ACK*3d"));
            Assert.Null(PM500.CheckResponse("$PASHR,ACK*3E"));
            Assert.Null(PM500.CheckResponse(" $PASHR,ACK*3D"));
            Assert.Null(PM500.CheckResponse("$PASHR,ACK*3D\r\n"));
            // CommandQ and CommandS add the $PASHQ, or $PASHS, prefix and no checksum.
            Assert.Equal("$PASHQ,RID", PM500.CommandQ("RID"));
            Assert.Equal("$PASHS,DSY,OFF", PM500.CommandS("DSY,OFF"));

            string s = null;
            // The second field and the last one, PM and ABC, are joined into PMABC; a sentence
            // whose checksum fails is refused.
            Assert.True(PM500.ReadSerialNumber("$PASHR,RID,PM,12345,1,2,3,ABC*77", ref s));
            Assert.Equal("PMABC", s);
            Assert.False(PM500.ReadSerialNumber("$PASHR,RID,PM,12345,1,2,3,ABC*78", ref s));
            // MB500's ReadFirmwareVersion joins the two fields after RID with a space.
            Assert.True(MB500.ReadFirmwareVersion("$PASHR,RID,PFL,S1.20*3F", ref s));
            Assert.Equal("PFL S1.20", s);

            var table = Enumerable.Range(0, 3).Select(n => Ch(n, 450, 450)).ToList();
            // After CHT,A come a count, then for each channel its number, RX and TX. Channel 2 is
            // not listed and is zeroed on both sides.
            Assert.True(PM500.ReadFrequencyTable("$PASHR,RDP,CHT,A,2,0,443.0000,443.5000,1,444.0000,444.0000*36", ref table));
            Assert.Equal(new[] { 443.5, 444, 0 }, table.Select(c => c.TX));
            Assert.Equal(new[] { 443.0, 444, 0 }, table.Select(c => c.RX));
            // A listed channel number beyond the table, 7 for three channels, makes the read fail.
            Assert.False(PM500.ReadFrequencyTable("$PASHR,RDP,CHT,A,1,7,443.0000,443.5000*2F", ref table));

            string mode, baud, rts;
            // RS232 is returned as 232.
            Assert.True(PM500.ReadComPortMode("$PASHR,MDP,D,RS232*5B", out mode));
            Assert.Equal("232", mode);
            Assert.True(PM500.ReadComPortBaudRateCode("$PASHR,PRT,A,6*55", out baud));
            Assert.Equal("6", baud);
            Assert.True(PM500.ReadComPortRtsCts("$PASHR,CTS,ON*1D", out rts));
            Assert.Equal("ON", rts);
            try
            {
                // ReadComPortInfo stores the port letter in the static PM500.PortName, which every
                // test shares, so finally puts back C.
                Assert.True(PM500.ReadComPortInfo("$PASHR,PRT,A,6*55"));
                Assert.Equal("A", PM500.PortName);
            }
            finally { PM500.PortName = "C"; }

            // Baud codes are the level's index plus 2, e.g. 1200 gives 2 and 38400 gives 7, in
            // both directions.
            var codes = new[] { "2", "3", "4", "5", "6", "7" };
            foreach (RadioParameters.BaudRateLevel level in Enum.GetValues(typeof(RadioParameters.BaudRateLevel)))
            {
                Assert.Equal(codes[(int)level], PM500.BaudRate(level));
                Assert.Equal(level, PM500.BaudRate(codes[(int)level]));
            }
        }

        /// <summary>Feeds text one char at a time as MainSheet reads it, stopping at Found.</summary>
        static DataBuffer Feed(DataBuffer buffer, string text)
        {
            foreach (char c in text)
            {
                buffer.AddData(c.ToString());
                // Stopping at Found leaves the rest of the text unread, and a later Feed can carry
                // on from there.
                if (buffer.Status == DataStatusEnum.Found) break;
            }
            return buffer;
        }

        [Fact]
        public void DataBufferPashr_finds_the_sentence_with_its_checksum()
        {
            // The ACK sentence lacks its last checksum digit here, so neither the noise before it
            // nor the partial tail may count as Found.
            var b = Feed(new DataBufferPashr("$PASHR,"), "\r\nnoise$PASHR,ACK*3");
            Assert.NotEqual(DataStatusEnum.Found, b.Status);
            // The D completes the sentence, and Feed stops there, so the NAK sentence after it is
            // never added.
            Feed(b, "D\r\n$PASHR,NAK*30");
            Assert.Equal(DataStatusEnum.Found, b.Status);
            // FoundedData is the sentence with its checksum, without the noise or line break.
            Assert.Equal("$PASHR,ACK*3D", b.FoundedData);
        }

        /// <summary>A reply is Running while the buffer ends with its start, Found once it ends with it whole.</summary>
        class Endings : DataBuffer
        {
            public Endings(params string[] expected) : base(expected) { }
            protected override DataStatusEnum Search(string expected)
            {
                string text = Data.ToString();
                if (text.EndsWith(expected)) { foundedData = expected; return DataStatusEnum.Found; }
                // Prefixes are tried from the longest proper one down to one character; a partial
                // ending such as "O" for OK reports Running.
                for (int n = expected.Length - 1; n > 0; n--) if (text.EndsWith(expected.Substring(0, n))) return DataStatusEnum.Running;
                return DataStatusEnum.None;
            }
        }

        [Fact]
        public void DataBuffer_tries_the_other_replies_after_a_partial_match()
        {
            var b = new Endings("OK", "ERROR");
            b.AddData("O");
            Assert.Equal(DataStatusEnum.Running, b.Status);
            // After a partial OK, ERROR in later data must still be found, so a Running match does
            // not lock in the first expected reply.
            b.AddData("ERROR");
            Assert.Equal(DataStatusEnum.Found, b.Status);
            Assert.Equal("ERROR", b.FoundedData);
        }

        [Fact]
        public void DataBufferAt_register_char_and_prompt_replies()
        {
            // S.= matches S250=, and the reply is Found only once a line break ends the value;
            // FoundedData leaves the break out.
            var reg = Feed(new DataBufferAt("S.=", "E"), "S250=44");
            Assert.Equal(DataStatusEnum.Running, reg.Status);
            Feed(reg, "4.0000\r\n");
            Assert.Equal(DataStatusEnum.Found, reg.Status);
            Assert.Equal("S250=444.0000", reg.FoundedData);

            // Single-character replies are found after a line break, after other text, or before a
            // following $.
            Assert.Equal("E", Feed(new DataBufferAt("S.=", "E"), "\r\nE").FoundedData);
            Assert.Equal("O", Feed(new DataBufferAt("O", "E"), "\r\nO").FoundedData);
            Assert.Equal("O", Feed(new DataBufferAt("O", "E"), "xO").FoundedData);
            Assert.Equal("E", Feed(new DataBufferAt("E"), "xE$").FoundedData);

            // A lone first char waits; MainSheet then searches once more when nothing follows.
            var lone = Feed(new DataBufferAt("O", "E"), "O");
            Assert.Equal(DataStatusEnum.Wait, lone.Status);
            // Calling Search directly resolves the wait to Found.
            Assert.Equal(DataStatusEnum.Found, lone.Search());
            Assert.Equal("O", lone.FoundedData);

            // A lone E followed by a line break is dropped: the status is None and the buffer is
            // emptied.
            var stale = Feed(new DataBufferAt("E"), "xE\r\n");
            Assert.Equal(DataStatusEnum.None, stale.Status);
            Assert.Equal(0, stale.Data.Length);

            // A reply starting with Rx runs to the line end, and a "? " prompt is found right
            // after the value before it.
            Assert.Equal("Rx 444.0000", Feed(new DataBufferAt("Rx", "E"), "Rx 444.0000\r\n").FoundedData);
            Assert.Equal("? ", Feed(new DataBufferAt("? ", "E"), "444.0000? ").FoundedData);
        }

        [Fact]
        public void MDL_commands_and_readers()
        {
            // CommandSet formats by type: an int as is, a double with four decimals, and other
            // types as shown.
            Assert.Equal("ATS5=3", MDL.CommandSet(5, 3));
            Assert.Equal("ATS200=444.0125", MDL.CommandSet(200, 444.0125));
            Assert.Equal("ATS236=20240131", MDL.CommandSet(236, new DateTime(2024, 1, 31)));
            Assert.Equal("ATS251=2", MDL.CommandSet(251, AirlinkSpeedEnum.RF9600));
            Assert.Equal("ATS254=1", MDL.CommandSet(254, ProtocolEnum.DSNP));
            Assert.Equal("ATS250?", MDL.CommandGet(250));
            Assert.Equal("ATO", MDL.Command("O"));

            // The register number must match whole, so S71 is not register 7.
            Assert.Equal("12", MDL.CheckResponse(7, "S7=12"));
            Assert.Null(MDL.CheckResponse(7, "S71=12"));
            int i; double d; DateTime t;
            Assert.True(MDL.ReadValue(201, "S201=05", out i)); Assert.Equal(5, i);
            Assert.False(MDL.ReadValue(201, "S201=x", out i));
            Assert.True(MDL.ReadValue(250, "S250=444.5000", out d)); Assert.Equal(444.5, d);
            Assert.True(MDL.ReadValue(236, "S236=20240131", out t)); Assert.Equal(new DateTime(2024, 1, 31), t);
            // An all-zero field reads as the DateTime at tick 0, not as a failure.
            Assert.True(MDL.ReadValue(236, "S236=00000000", out t)); Assert.Equal(new DateTime(0), t);

            var table = Enumerable.Range(0, 3).Select(n => new RadioFrequencyChannel(n)).ToList();
            // Three channels take the first three values and the fourth is ignored. Each value
            // sets RX, and TX as well, as channel 2 shows.
            Assert.True(MDL.ReadFrequencyTable(200, "S200=441.0000 0 443.0125 444.0", ref table));
            Assert.Equal(new[] { 441.0, 0, 443.0125 }, table.Select(c => c.RX));
            Assert.Equal(443.0125, table[2].TX);
            // Fewer values than channels fails the read.
            Assert.False(MDL.ReadFrequencyTable(200, "S200=441.0000 442.0000", ref table));

            string v; float f;
            Assert.True(MDL.ReadSoftwareVersion("MDL Modem V01.07", out v)); Assert.Equal("V01.07", v);
            // Text after the version number is ignored: V01.07x gives 1.07.
            Assert.True(MDL.GetSoftwareVersionNumber("V01.07x", out f)); Assert.Equal(1.07f, f);
            Assert.True(MDL.ReadRSSILevel(230, "S230=-081", out i)); Assert.Equal(-81, i);
            // RSSI needs the full-width form such as -081, so -8 is refused.
            Assert.False(MDL.ReadRSSILevel(230, "S230=-8", out i));
        }

        [Fact]
        public void MGL_frame_and_channel_bytes()
        {
            // A frame is 01, the body bytes, then the ones' complement of their byte sum. For the
            // command, 1 + 2 = 3 gives fc. For the reply, ff + 80 = 17f keeps 7f and gives 80.
            Assert.Equal("$PASHS,RDP,MGC,,MGL,,,010102fc", MGL.Command(new byte[] { 1, 2 }));
            Assert.Equal("$PASHR,RDP,MGC,,MGL,,,01ff8080", MGL.Response(new byte[] { 0xff, 0x80 }));
            var ch = new MGL.Channel(258, 444.0);
            // Channel 258 gives channel byte 2, its low byte.
            Assert.Equal(2, ch.ChannelByte);
            Assert.Equal(new byte[] { 0x00, 0xe7, 0x76, 0x1a }, Enumerable.Range(0, 4).Select(w => ch.FreqByte(w)));
        }

        /// <summary>The unit's relay sentence: fields, then the radio frame "01" + body + the radio checksum, then "*hh".</summary>
        static string Relay(string fields, string body)
        {
            // The radio checksum is the ones' complement of the body's byte sum, e.g. B3 + 01 + 02
            // = B6, giving 49.
            byte sum = 0;
            for (int i = 0; i < body.Length; i += 2) sum += Convert.ToByte(body.Substring(i, 2), 16);
            string text = fields + ",01" + body + ((byte)~sum).ToString("X2");
            byte nmea = 0;
            // The NMEA checksum XORs every character after $ to the end of the text, which does
            // not yet hold the *.
            foreach (char c in text.Substring(1)) nmea ^= (byte)c;
            return text + "*" + nmea.ToString("X2");
        }

        /// <summary>
        /// Each character becomes its byte as two upper-case hex digits.
        /// </summary>
        static string Hex(string text) { return string.Concat(text.Select(c => ((byte)c).ToString("X2"))); }

        [Fact]
        public void PacificCrest_commands_and_binary_adapter()
        {
            PacificCrest pdl = new PDL();
            // Command writes the command byte, the length as two hex digits, then 01, the body and
            // its checksum: body 04 gives FB.
            Assert.Equal("$PASHS,RDP,CMD,D,PDL,84,04,0104FB", pdl.Command(0x84, 4, 0x04));
            Assert.Equal("$PASHS,RDP,CMD,D,PDL,C0,04,01404C616220372020202020202020202019",
                pdl.Command(0xC0, 4, 0x40, pdl.StringToCtrlBytes("Lab 7", 15)));
            Assert.Equal("$PASHR,RDP,CMD,D,PDL,83,04,0183007C", pdl.Response(0x83, 4, 0x83, 0));
            // The ADL command differs only in the model field.
            Assert.Equal("$PASHS,RDP,CMD,D,ADL,F0,08,01700E81", new ADL().Command(0xF0, 8, 0x70, 0x0E));

            // Direct to the radio: field 7 goes out as bytes, the answer comes back as the unit's text.
            var adapter = new PacCrestBinaryAdapter(pdl);
            string tracer = "";
            // The text command goes out as the raw frame 01 33 CC, and the adapter records that 5
            // bytes and command B3 are expected back.
            Assert.Equal(new byte[] { 0x01, 0x33, 0xCC }, adapter.StringToBinary(pdl.Command(0xB3, 5, 0x33), ref tracer));
            Assert.Equal(5, adapter.ReceivedByteCount);
            Assert.Equal(0xB3, adapter.ExpectedResponseCommand);
            // The binary answer 01 B3 01 02 49 is turned back into the unit's sentence, which is
            // compared upper-cased because the hex case may differ.
            string reply = adapter.BinaryToString(new byte[] { 0x01, 0xB3, 0x01, 0x02, 0x49 });
            Assert.Equal(Relay("$PASHR,RDP,CMD,D,PDL,B3,05", "B30102"), reply.ToUpperInvariant());
            string version = "";
            // Readers work the same on a relayed sentence: bytes 01 02 read as V01.02.
            Assert.True(pdl.ReadVersion(reply, ref version));
            Assert.Equal("V01.02", version);
        }

        [Fact]
        public void PacificCrest_readers()
        {
            PacificCrest pdl = new PDL(), adl = new ADL();
            const string P = "$PASHR,RDP,CMD,D,PDL", A = "$PASHR,RDP,CMD,D,ADL";
            string s = "";
            // Byte 00 after the command carries a 15-character owner with its trailing spaces
            // dropped, 02 gives an empty owner, and 01 is refused.
            Assert.True(pdl.ReadOwner(Relay(P + ",C1,13", "C100" + Hex("Lab 7".PadRight(15))), ref s)); Assert.Equal("Lab 7", s);
            Assert.True(pdl.ReadOwner(Relay(P + ",C1,13", "C102"), ref s)); Assert.Equal("", s);
            Assert.False(pdl.ReadOwner(Relay(P + ",C1,13", "C101"), ref s));
            // A character added before the * breaks the checksum, so the read fails.
            Assert.False(pdl.ReadOwner(Relay(P + ",C1,13", "C100" + Hex("Lab 7")).Replace("*", "0*"), ref s));
            // The PDL call sign is not plain text, unlike the ADL's, which is ASCII padded to 10.
            Assert.True(pdl.ReadCallSign(Relay(P + ",BF,0E", "BF00" + "0518" + "0000000000000000"), ref s)); Assert.Equal("AB", s);
            Assert.True(adl.ReadCallSign(Relay(A + ",BF,0E", "BF00" + Hex("AB1CD".PadRight(10))), ref s)); Assert.Equal("AB1CD", s);
            Assert.False(adl.ReadCallSign(Relay(A + ",BF,0E", "BF01"), ref s));
            Assert.True(adl.ReadVersion(Relay(A + ",B3,09", "B3000300040105"), ref s)); Assert.Equal("V03.04 (261)", s);

            var table = Enumerable.Range(0, 3).Select(n => new RadioFrequencyChannel(n)).ToList();
            // The last flag picks the side: true writes channel 1's RX and false writes channel
            // 2's TX, and the sides not written stay 0.
            Assert.True(pdl.ReadChannelTable(Relay(P + ",BA,08", "BA001A76E700"), 1, ref table, true));
            Assert.True(adl.ReadChannelTable(Relay(A + ",B8,08", "B8001A7D0180"), 2, ref table, false));
            Assert.Equal(new[] { 0, 444.0, 0 }, table.Select(c => c.RX));
            Assert.Equal(new[] { 0, 0, 444.4 }, table.Select(c => c.TX));
            // Channel 7 is outside the three-channel table, and a body with status 01 fails.
            Assert.False(pdl.ReadChannelTable(Relay(P + ",BA,08", "BA001A76E700"), 7, ref table, true));
            Assert.False(adl.ReadChannelTable(Relay(A + ",B8,08", "B801"), 1, ref table, false));

            byte[] levels = new byte[5];
            // The five power-level bytes after the status are copied as they are.
            Assert.True(adl.ReadAdvancedPowerLevels(Relay(A + ",F0,08", "F00508120A02"), ref levels));
            Assert.Equal(new byte[] { 0x05, 0x08, 0x12, 0x0A, 0x02 }, levels);
        }

        /// <summary>
        /// A Get step takes the first value whose byte matches the radio's answer: each value
        /// offered must come back as itself after its Set, with the radio's byte as listed.
        /// </summary>
        static void RoundTrip<T>(Func<T, byte> ctrl, T[] offered, params byte[] bytes)
        {
            // A Get step searches in the enum's declaration order, hence First over all values.
            var all = Enum.GetValues(typeof(T)).Cast<T>().ToList();
            Assert.Equal(bytes, offered.Select(ctrl));
            // Values that share a byte would come back as the first declared of them, so only
            // values that round-trip are offered.
            foreach (T value in offered) Assert.Equal(value, all.First(v => ctrl(v) == ctrl(value)));
        }

        static T[] All<T>() { return Enum.GetValues(typeof(T)).Cast<T>().ToArray(); }

        [Fact]
        public void PacificCrest_CtrlByte_round_trips()
        {
            PacificCrest pdl = new PDL(), adl = new ADL();
            // For PDL only Transparent, DSNP and TrimTalk 450S are offered, while ADL lists eight
            // protocols.
            RoundTrip(pdl.CtrlByte, new[] { ProtocolEnum.Transparent, ProtocolEnum.DSNP, ProtocolEnum.TrimTalk450S }, 0, 7, 5);
            RoundTrip(adl.CtrlByte, new[] { ProtocolEnum.Transparent, ProtocolEnum.TRIMMARK3, ProtocolEnum.TrimMarkII_IIe, ProtocolEnum.TrimTalk450S,
                ProtocolEnum.TT450S, ProtocolEnum.Transparent_FST, ProtocolEnum.SATEL, ProtocolEnum.U_Link }, 0, 9, 5, 6, 8, 10, 7, 16);
            RoundTrip<OnOff>(pdl.CtrlByte, new[] { OnOff.Off, OnOff.On }, 0, 1);
            RoundTrip<PowerEnum>(pdl.CtrlByte, All<PowerEnum>(), 0, 1, 2, 3, 4, 5, 6, 7, 8);
            // Advanced power bytes run from 3 to 36 against the labels 2 W to 35 W, so the byte is
            // the watts plus one, e.g. 2 W gives 3.
            RoundTrip<AdvancedPowerEnum>(adl.CtrlByte, All<AdvancedPowerEnum>(), Enumerable.Range(3, 34).Select(b => (byte)b).ToArray());
            RoundTrip<AdvancedCurrentPowerEnum>(adl.CtrlByte, All<AdvancedCurrentPowerEnum>(), 1, 2, 3, 4, 5);
            RoundTrip<CountryCodeEnum>(adl.CtrlByte, All<CountryCodeEnum>(), Enumerable.Range(0, 11).Select(b => (byte)b).ToArray());
            RoundTrip<ChannelSpacingEnum>(pdl.CtrlByte, All<ChannelSpacingEnum>(), 0, 1);
            RoundTrip<AirlinkSpeedEnum>(pdl.CtrlByte, All<AirlinkSpeedEnum>(), 0, 1, 2, 3, 4, 5);
            RoundTrip<AirlinkModulationEnum>(pdl.CtrlByte, All<AirlinkModulationEnum>(), 0, 1, 2);
            RoundTrip<RadioParameters.DigisquelchLevel>(pdl.CtrlByte, All<RadioParameters.DigisquelchLevel>(), 0, 1, 2, 3);
            RoundTrip<RadioParameters.BaudRateLevel>(pdl.CtrlByte, All<RadioParameters.BaudRateLevel>(), 0, 1, 2, 3, 4, 5);
            RoundTrip<AccessLevel>(pdl.CtrlByte, All<AccessLevel>(), 0, 1, 2, 3);
            // SquelchLevel reverses CtrlByte for every digisquelch level.
            foreach (var level in All<RadioParameters.DigisquelchLevel>()) Assert.Equal(level, pdl.SquelchLevel(pdl.CtrlByte(level)));
            // The number gives the byte count, e.g. 5 gives five bytes ending in 0; letters,
            // digits and / come back as they went in.
            Assert.Equal("AB1/CD", pdl.CtrlBytesAsASCII(pdl.CtrlBytesAsMorse("AB1/CD", 10)));
            Assert.Equal(new byte[] { 0x02, 0x03, 0x05, 0x01, 0 }, pdl.CtrlBytesAsMorse("ETA ", 5));

            // FEC: the radio's byte and whether the pair modulation/protocol forces it.
            Assert.Equal(OnOff.On, pdl.ComputeFEC(AirlinkModulationEnum.GMSK, ProtocolEnum.DSNP));
            Assert.Equal(OnOff.Off, pdl.ComputeFEC(AirlinkModulationEnum.INVALID, ProtocolEnum.DSNP));
            // The FEC byte is 1 only where On meets a pair that supports it: GMSK with Transparent
            // gives 0 even when FEC is On.
            Assert.Equal(0, pdl.CtrlByte(OnOff.On, AirlinkModulationEnum.GMSK, ProtocolEnum.Transparent));
            Assert.Equal(1, pdl.CtrlByte(OnOff.On, AirlinkModulationEnum.GMSK, ProtocolEnum.DSNP));
            Assert.Equal(0, pdl.CtrlByte(OnOff.Off, AirlinkModulationEnum.GMSK, ProtocolEnum.Transparent));
            Assert.Equal(OnOff.On, adl.ComputeFEC(AirlinkModulationEnum.FOUR_FSK, ProtocolEnum.Transparent_FST));
            Assert.Equal(OnOff.Off, adl.ComputeFEC(AirlinkModulationEnum.GMSK, ProtocolEnum.Transparent_FST));
            // TX power bytes run 0, 1 and 2 for 0.1, 0.5 and 1 W, while 4 W gives 0.
            Assert.Equal(new[] { 0, 1, 2, 0 }, new[] { PowerEnum.W01, PowerEnum.W05, PowerEnum.W1, PowerEnum.W4 }.Select(adl.ComputeTxPower));
        }

        /// <summary>
        /// Labels must follow the enum's declaration order and convert both ways, and an unknown
        /// label must give null rather than throw.
        /// </summary>
        static void Table(TypeConverter conv, Type enumType, params string[] labels)
        {
            var values = Enum.GetValues(enumType);
            Assert.Equal(labels.Length, values.Length);
            for (int n = 0; n < labels.Length; n++)
            {
                object value = values.GetValue(n);
                Assert.Equal(labels[n], conv.ConvertTo(null, null, value, typeof(string)));
                Assert.Equal(value, conv.ConvertFrom(null, null, labels[n]));
            }
            Assert.Null(conv.ConvertFrom(null, null, "?"));
        }

        [Fact]
        public void Converters_text_tables()
        {
            Table(new ChannelSpacingEnumConverter(typeof(ChannelSpacingEnum)), typeof(ChannelSpacingEnum), "12.5 kHz", "25.0 kHz");
            Table(new AirlinkSpeedEnumConverter(typeof(AirlinkSpeedEnum)), typeof(AirlinkSpeedEnum),
                "4800 bps", "7600 bps", "8000 bps", "9600 bps", "16000 bps", "19200 bps");
            Table(new AirlinkModulationEnumConverter(typeof(AirlinkModulationEnum)), typeof(AirlinkModulationEnum), "GMSK", "4FSK", "Invalid");
            Table(new ProtocolEnumConverter(typeof(ProtocolEnum)), typeof(ProtocolEnum), "Transparent", "DSNP", "TrimTalk 450S",
                "SATEL", "TrimMark II/IIe", "TT450S", "TRIMMARK 3", "Transparent FST", "U-Link");
            Table(new PowerEnumConverter(typeof(PowerEnum)), typeof(PowerEnum),
                "0.1 W", "0.5 W", "1 W", "2 W", "4 W", "8 W", "16 W", "25 W", "35 W");
            Table(new AdvancedPowerEnumConverter(typeof(AdvancedPowerEnum)), typeof(AdvancedPowerEnum),
                Enumerable.Range(2, 34).Select(w => w + " W").ToArray());
            Table(new AdvancedCurrentPowerEnumConverter(typeof(AdvancedCurrentPowerEnum)), typeof(AdvancedCurrentPowerEnum),
                "Level 1", "Level 2", "Level 3", "Level 4", "Level 5");
            Table(new OperationModeTypeConverter(typeof(OperationModeType)), typeof(OperationModeType), "Full modem", "Repeater");
            Table(new RFOutputLevelTypeConverter(typeof(RFOutputLevelType)), typeof(RFOutputLevelType),
                "500 mW (27 dBm)", "2 W (33 dBm)", "4 W (36 dBm)");
            Table(new CountryCodeEnumConverter(typeof(CountryCodeEnum)), typeof(CountryCodeEnum), "Invalid", "Other", "Australia", "USA",
                "New Zealand", "Canada", "Korea", "China", "Japan", "Europe", "France");
            Table(new RadioParameters.BaudRateLevelConverter(typeof(RadioParameters.BaudRateLevel)), typeof(RadioParameters.BaudRateLevel),
                "1200", "2400", "4800", "9600", "19200", "38400");
        }

        /// <summary>Steps answer with the status named by the reply, so the base class's handling is seen alone.</summary>
        class Scripted : RadioConfiguration
        {
            public Scripted() : base("Scripted", TxRxType.Rx, 1) { }
            protected override void SetHtmlHelp() { }
            protected override void SetPortNames() { }
            /// <summary>
            /// Both overrides hand straight to the base class's programming send and check.
            /// </summary>
            protected override State SendRequest(int id) { return SendProgrammingRequest(id); }
            protected override ResponseStatus CheckResponse(int id, string r) { return CheckProgrammingResponse(id, r); }
            protected override void ComputeSummary(State state) { summary.Add(state.ToString()); }
            /// <summary>
            /// The version step ends the connection phase with CONNECTOK, the owner step is
            /// skipped, and the protocol step ends the run with ENDOK.
            /// </summary>
            protected override void SetProgrammingSteps()
            {
                ClearProgrammingSteps();
                AddProgrammingStep(ProgrammingStepEnum.RadioGetVersion, ResponseStatus.CONNECTOK);
                AddProgrammingStep(ProgrammingStepEnum.RadioGetOwner);
                AddProgrammingStep(ProgrammingStepEnum.RadioGetProtocol, ResponseStatus.ENDOK);
            }
            ResponseStatus Step(ProgrammingStatus s, string name)
            {
                // A received reply is parsed as a ResponseStatus name, so a test sends NEXTSTAGE,
                // TRYAGAIN, OK or NOK as text.
                if (!s.Sending) return (ResponseStatus)Enum.Parse(typeof(ResponseStatus), s.Response);
                // The request text is the step letter, the try and the stage, e.g. V11, then V12
                // after NEXTSTAGE and V21 after TRYAGAIN.
                SendRequest(name + CurrentRequestTry + CurrentRequestStage);
                return ResponseStatus.PENDING;
            }
            public override ResponseStatus RadioGetVersion(ProgrammingStatus s) { return Step(s, "V"); }
            public override ResponseStatus RadioGetOwner(ProgrammingStatus s) { return ResponseStatus.SKIP; }
            public override ResponseStatus RadioGetProtocol(ProgrammingStatus s) { return Step(s, "P"); }
        }

        internal class Recorder : IRequestManager
        {
            /// <summary>
            /// Requests and acknowledgements share one log, so the tests can check their order.
            /// </summary>
            public List<string> Log = new List<string>();
            public BinaryAdapter BinAdapter { get; set; }
            public void SetEOL(string requestEOL, string responseEOL, ReadStrategyType readStrategy) { }
            public void SendRequest(int delay, string request, int timeout) { Log.Add(request); }
            public void OnAckReceived(bool ack, bool ignore, bool warning) { Log.Add(ack ? "ack" : "nak"); }
        }

        /// <summary>The unit's port put back as three steps, each a single command.</summary>
        class PortResets : Scripted
        {
            /// <summary>
            /// Each reset step sends its own command, and only the last one ends the run.
            /// </summary>
            protected override void SetProgrammingSteps()
            {
                ClearProgrammingSteps();
                AddProgrammingStep(ProgrammingStepEnum.UnitResetPortModeToRadio);
                AddProgrammingStep(ProgrammingStepEnum.UnitResetPortBaudRateToRadio);
                AddProgrammingStep(ProgrammingStepEnum.UnitResetPortRtsCtsToRadio, ResponseStatus.ENDOK);
            }
        }

        [Fact]
        public void Steps_end_as_their_replies_say()
        {
            var resets = new PortResets();
            var rm = new Recorder();
            resets.Start(rm);
            // Up to three rounds of ACK then Continue, one per step, stopping once the run is
            // Successful.
            for (int n = 0; n < 3 && resets.CurrentState != RadioConfiguration.State.Successful; n++)
            {
                resets.OnResponseReceived("$PASHR,ACK*3D");
                resets.Continue(rm);
            }
            Assert.Equal(RadioConfiguration.State.Successful, resets.CurrentState);
            // Characters 7 to 9 of each request are the command name after the "$PASHS," prefix.
            Assert.Equal(new[] { "MDP", "ack", "PRT", "ack", "CTS", "ack" }, rm.Log.Select(l => l.StartsWith("$") ? l.Substring(7, 3) : l));

            // A power reply that cannot be read fails the Vantage Pro's step.
            var pro = new ADLVantageProRadioConfiguration();
            // A NAK where power levels are expected gives NOK.
            Assert.Equal(ResponseStatus.NOK, pro.RadioGetTxPower(new ProgrammingStatus { Sending = false, Response = "$PASHR,NAK*30" }));

            // The PDL TX channel is found by its number, wherever it stands in the table.
            var tx = new PDLTXRadioConfiguration();
            tx.Start(rm);
            // Reversing the table moves channel 3 away from index 3, so a lookup by index would
            // pick another channel.
            tx.Frequencies.Reverse();
            tx.Frequencies.ForEach(c => c.TX = c.Channel == 3 ? 444.0 : 0);
            tx.Parameters.ChannelNumber = 3;
            Assert.Equal(ResponseStatus.PENDING, tx.RadioSetChannelNumber(new ProgrammingStatus { Sending = true }));
            tx.Parameters.ChannelNumber = 20;
            // Channel 20 is not in the table, so the step gives NOK.
            Assert.Equal(ResponseStatus.NOK, tx.RadioSetChannelNumber(new ProgrammingStatus { Sending = true }));
        }

        [Fact]
        public void RadioConfiguration_handles_each_status()
        {
            var cfg = new Scripted();
            var rm = new Recorder();
            // Start sends V11 at once and reports Running.
            Assert.Equal(RadioConfiguration.State.Running, cfg.Start(rm));
            cfg.OnResponseReceived("NEXTSTAGE");
            cfg.OnResponseReceived("TRYAGAIN");
            // NEXTSTAGE re-sends at stage 2, TRYAGAIN restarts at try 2 stage 1, and OK on the
            // CONNECTOK step acks and stops at ConnectionSuccessful.
            cfg.OnResponseReceived("OK\r\n");
            Assert.Equal(RadioConfiguration.State.ConnectionSuccessful, cfg.CurrentState);
            cfg.Continue(rm);                   // the skipped step sends nothing
            Assert.Equal(new[] { "V11", "V12", "V21", "ack", "P11" }, rm.Log);
            // CurrentRequest counts from 0, so 2 is the protocol step.
            Assert.Equal(2, cfg.CurrentRequest);

            // NOK fails the run and marks the failing step; Continue cannot resume it, and the log
            // ends with a nak.
            cfg.OnResponseReceived("NOK");
            Assert.Equal(RadioConfiguration.State.Failed, cfg.CurrentState);
            Assert.True(cfg.HasFailed);
            Assert.True(cfg.ProgrammingStepFailed(ProgrammingStepEnum.RadioGetProtocol));
            Assert.Equal(RadioConfiguration.State.Failed, cfg.Continue(rm));
            Assert.Equal("nak", rm.Log.Last());

            rm.Log.Clear();
            // A new Start resets the run: two OK replies with a Continue between them reach
            // Successful, and a Continue after that changes nothing.
            cfg.Start(rm);
            cfg.OnResponseReceived("OK");
            cfg.Continue(rm);
            cfg.OnResponseReceived("OK");
            Assert.Equal(RadioConfiguration.State.Successful, cfg.CurrentState);
            Assert.Equal(RadioConfiguration.State.Successful, cfg.Continue(rm));
            Assert.Equal(new[] { "V11", "ack", "P11", "ack" }, rm.Log);

            cfg.Start(rm);
            // After Cancel, a late reply is ignored, no request is sent, and CurrentRequest is -1.
            Assert.Equal(RadioConfiguration.State.Cancelled, cfg.Cancel());
            cfg.OnResponseReceived("OK");
            Assert.Equal(RadioConfiguration.State.Cancelled, cfg.Continue(rm));
            Assert.Equal(-1, cfg.CurrentRequest);
            Assert.Equal("V11", rm.Log.Last());
        }
    }
}
