/*
 * Runs each radio job end to end through Wizard and a Sheet. Also covers the lab tests that write
 * measured levels to a file, the sheet's page-by-page behaviour, cancelling a run, and saving then
 * loading settings for every configuration. Job tests pass a factory, a unit, a model text, an
 * edit, and a readback that joins the edited fields into one string. Lab tests write an input
 * frequency file into the Line's folder, run detection and programming, then check the output file
 * written beside it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ConfRadio.Tests
{
    /// <summary>
    /// One test per job, each driven through the program's MainSheet and pages against the
    /// device stand-in: detect, edit on the Parameters page, program, then a second detection
    /// reads the edit back.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void MDLRX_through_a_unit()
        {
            // The edit sets channel 2's RX and also selects channel 2. The readback formats that
            // RX with Wizard.F, so the comparison is made on one text.
            Wizard.Job(() => new MDLRXRadioConfiguration(), GNSSUnit.PM800, "MDL",
                c => { c.Frequencies[2].RX = 445.1125; c.Parameters.ChannelNumber = 2; c.Parameters.Squelch = SquelchLevel.High; c.Parameters.Owner = "Lab 7"; },
                c => string.Join("|", Wizard.F(c.Frequencies[2].RX), c.Parameters.ChannelNumber, c.Parameters.Squelch, c.Parameters.Owner));
        }

        [Fact]
        public void MDLTX_direct_to_radio()
        {
            // MDL TX goes straight to the radio with no unit, and its readback takes parameters
            // only, no frequency table entry.
            Wizard.Job(() => new MDLTXRadioConfiguration(), GNSSUnit.DirectToRadio, "MDL",
                c => { c.Parameters.ChannelNumber = 3; c.Parameters.AirlinkSpeed = AirlinkSpeedEnum.RF9600; c.Parameters.Owner = "Lab 8"; },
                c => string.Join("|", c.Parameters.ChannelNumber, c.Parameters.AirlinkSpeed, c.Parameters.Owner));
        }

        [Fact]
        public void MGLTX_behind_the_licence_check()
        {
            // Offered to licensed levels only: the test creates it, as such a user's list holds it.
            Wizard.Job(() => new MGLTXRadioConfiguration(), GNSSUnit.PM800, "MGL",
                c => { c.Frequencies[1].TX = 444.5125; },
                c => Wizard.F(c.Frequencies[1].TX));
        }

        /// <summary>A lab test run to its end; returns the output file's lines.</summary>
        static string[] LabTest(RadioConfiguration test, Line line, string inputFileName, Action<RadioParameters> edit)
        {
            // One Next after detection reaches the parameters, so the edit is made after detection
            // and before Program sends anything.
            using (Sheet sheet = Wizard.Detect(test, GNSSUnit.PM800, line))
            {
                sheet.Next();
                edit(test.Parameters);
                Wizard.Program(sheet, line);
                sheet.Close();
            }
            // The output name is fixed and is looked up beside the input file, not in the working
            // folder.
            return File.ReadAllLines(Path.Combine(Path.GetDirectoryName(inputFileName), "freqs_output.txt"));
        }

        /// <summary>Each frequency gets one line, frequency then level; nearer the stand-in's centre reads stronger.</summary>
        static void AssertMeasured(string[] lines, params double[] frequencies)
        {
            // The separator follows the current culture, as do the frequency texts written by
            // FrequencyFile, so the prefix check and the parse agree on any locale.
            string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            Assert.Equal(frequencies.Length, lines.Length);
            var levels = lines.Select((l, i) =>
            {
                // Concatenation formats the double in the current culture, e.g. 444.0 with
                // separator ";" must start the line as "444;".
                Assert.StartsWith(frequencies[i] + separator, l);
                // The level is the whole rest of the line after the first separator and must parse
                // as an int, or the test throws.
                return int.Parse(l.Substring(l.IndexOf(separator) + separator.Length));
            }).ToArray();
            // Only the first two lines are compared: the first frequency given must read stronger
            // than the second, and the full lines appear in the failure message.
            Assert.True(levels[0] > levels[1], string.Join(" ", lines));
        }

        static string FrequencyFile(Line line, params double[] values)
        {
            string file = Path.Combine(line.Folder, "freqs.txt");
            // One value per line in current-culture form, e.g. 445.5 as "445.5" or "445,5".
            File.WriteAllLines(file, values.Select(v => v.ToString()));
            return file;
        }

        [Fact]
        public void MDLRXLabTest_writes_one_line_per_frequency()
        {
            // The lab test talks AT straight to the radio on the bench.
            using (var line = new Line("None", "MDL"))
            {
                string input = FrequencyFile(line, 444.0, 445.0);
                // The input path and an average of 2 are set through the concrete lab parameter
                // type, between detection and programming.
                var lines = LabTest(new MDLRXLabTest(), line, input, p =>
                {
                    var lab = (MDLRXLabTestParameters)p;
                    lab.InputFileName = input;
                    lab.Average = 2;
                });
                AssertMeasured(lines, 444.0, 445.0);
            }
        }

        [Theory]
        [InlineData("ADL")]
        [InlineData("XDL")]
        public void ADLRXOLabTest_writes_one_line_per_frequency(string model)
        {
            using (var line = new Line("PM800", model))
            {
                string input = FrequencyFile(line, 444.0, 445.5);
                // The same ADLRXO lab test runs for both models; for XDL it is converted with
                // AsXDL before detection.
                var test = model == "XDL" ? new ADLRXOLabTest().AsXDL() : new ADLRXOLabTest();
                var lines = LabTest(test, line, input, p => ((ADLRXOLabTestParameters)p).InputFileName = input);
                AssertMeasured(lines, 444.0, 445.5);
            }
        }

        [Fact]
        public void Wizard_moves_page_to_page()
        {
            using (var line = new Line("None", "MDL"))
            using (Sheet sheet = Wizard.Open(null))
            {
                // The exact type is matched, so a configuration derived from
                // MDLRXRadioConfiguration is not picked; the TX one must appear exactly once.
                var rx = sheet.RadioConfigurationList.First(c => c.GetType() == typeof(MDLRXRadioConfiguration));
                var tx = sheet.RadioConfigurationList.OfType<MDLTXRadioConfiguration>().Single();
                sheet.Pick(rx, GNSSUnit.DirectToRadio);
                sheet.Next();
                Assert.Equal(0, sheet.CurrentPageIndex);        // MDL RX needs a unit
                sheet.Pick(tx, GNSSUnit.DirectToRadio);
                sheet.SerialPort.PortName = line.Port;          // a port the system does not list
                sheet.Next();
                // PortSettings opens the settings dialog, and the unlisted port name survives it.
                sheet.PortSettings();
                Assert.Equal(line.Port, sheet.SerialPort.PortName);
                Assert.Single(sheet.Messages);                  // the settings dialog, closed
                sheet.Messages.Clear();
                sheet.Back();
                Assert.Equal(0, sheet.CurrentPageIndex);
                // Detection runs on the sheet already open rather than on a new one.
                Wizard.Detect(tx, GNSSUnit.DirectToRadio, line, sheet);
                sheet.Next();
                // The end user edits no TX frequency.
                Assert.True(sheet.FrequencyGrid.Columns.Cast<DataGridViewColumn>().Single(c => c.DataPropertyName == "TX").ReadOnly);
                // Channel 99 is set while the parameters page is showing, so it is checked by the
                // following Next.
                tx.Parameters.ChannelNumber = 99;
                sheet.Next();
                // Pump waits until a message arrives, with 5 as its limit and a failure text if
                // none comes.
                Wizard.Pump(() => sheet.Messages.Count > 0, 5, () => "no message");
                Assert.Equal(3, sheet.CurrentPageIndex);        // a channel that is not in the table
                Assert.Equal(new[] { Resources.ErrorMsg.WrongChannelNumber }, sheet.Messages);
                sheet.Messages.Clear();
                tx.Parameters.ChannelNumber = 3;
                Wizard.Program(sheet, line);
                sheet.Finish();
                Assert.Equal(5, sheet.CurrentPageIndex);
                // The summary box may hold LF or CRLF endings. The two replaces first reduce every
                // CRLF to LF, then turn every LF into CRLF, so the text compares with the lines
                // joined by CRLF.
                Assert.Equal(string.Join("\r\n", tx.Summary), sheet.SummaryText.Replace("\r\n", "\n").Replace("\n", "\r\n"));
                Assert.Contains(Resources.Summary.StateSuccessful, sheet.SummaryText);
                // Each summary line pads its label to 30 characters before " : ", and the value
                // follows EnableCallSign as Yes or No.
                Assert.Contains(string.Format("{0,-30} : {1}", Resources.Summary.CallSignActivation, tx.Parameters.EnableCallSign ? YesNo.Yes : YesNo.No), tx.Summary);
            }
        }

        [Fact]
        public void Cancel_stops_a_run()
        {
            using (var line = new Line("None", "MDL"))
            using (Sheet sheet = Wizard.Detect(new MDLTXRadioConfiguration(), GNSSUnit.DirectToRadio, line))
            {
                RadioConfiguration radio = sheet.SelectedRadioConfiguration;
                // Two Next calls from the detected sheet start programming, so the radio is
                // Running when Cancel is pressed.
                sheet.Next();
                sheet.Next();
                Assert.Equal(RadioConfiguration.State.Running, radio.CurrentState);
                sheet.Cancel();
                Assert.Equal(RadioConfiguration.State.Cancelled, radio.CurrentState);
                Assert.Contains(Resources.Output.Cancelled, sheet.Output(sheet.RunningOutput));
                // After a cancel the sheet stays open with Back enabled, and Back returns to page
                // 3.
                Assert.True(sheet.Visible && sheet.BackEnabled);
                sheet.Back();
                Assert.Equal(3, sheet.CurrentPageIndex);
            }
        }

        [Fact]
        public void Settings_saved_then_loaded()
        {
            RadioConfiguration[] all = { new PDLRXRadioConfiguration(), new PDLTXRadioConfiguration(), new ADLRXORadioConfiguration(),
                new ADLFoundationRadioConfiguration(), new ADLVantageRadioConfiguration(), new ADLVantageProRadioConfiguration(),
                new MDLRXRadioConfiguration(), new MDLTXRadioConfiguration(), new MGLTXRadioConfiguration(), new MDLRXLabTest(), new ADLRXOLabTest() };
            foreach (RadioConfiguration saved in all)
            {
                RadioParameters p = saved.Parameters;
                // Every field is set through the base RadioParameters type for every
                // configuration; the check below only needs saved and loaded XML to agree,
                // whatever each type stores.
                p.Owner = "Saved"; p.ChannelNumber = 2; p.Digisquelch = RadioParameters.DigisquelchLevel.High; p.Scrambling = OnOff.On;
                p.Squelch = SquelchLevel.Medium; p.CSMA = OnOff.On; p.CallSign = "AB1CD"; p.AirlinkSpeed = AirlinkSpeedEnum.RF9600;
                // An end user picks the Vantage Pro's current power level; the others set the power itself.
                if (p is ADLVantageProRadioParameters) p.AdvancedTxCurrentPowerLevel = AdvancedCurrentPowerEnum.Level3;
                else p.TxPower = PowerEnum.W1;
                if (p is MGLTXRadioParameters) p.CenterFrequency = 445;
                if (p is MDLRXLabTestParameters) { ((MDLRXLabTestParameters)p).Average = 3; ((MDLRXLabTestParameters)p).Channel = 4; }
                if (p is ADLRXOLabTestParameters) ((ADLRXOLabTestParameters)p).Wait = 2;
                // PDL RX then replaces RF9600 with RF4800 for DSNP with FEC on, since DSNP at 9600
                // forces FEC off, as the parameter rule test shows.
                if (p is PDLRXRadioParameters) { p.AirlinkSpeed = AirlinkSpeedEnum.RF4800; p.Protocol = ProtocolEnum.DSNP; p.ForwardErrorCorrection = OnOff.On; }
                // Only configurations that are not TX-only get an RX frequency on channel 1.
                if (saved.RadioType != RadioConfiguration.TxRxType.Tx) saved.Frequencies[1].RX = 444.0125;

                var file = new MemoryStream();
                Assert.True(saved.SaveSettings(file));
                // Each type needs a parameterless constructor; the fresh instance's XML is the
                // baseline for the failed load.
                RadioConfiguration loaded = (RadioConfiguration)Activator.CreateInstance(saved.GetType());
                string fresh = Xml(loaded);
                // Loading bytes that are not saved settings must return false and leave the
                // instance exactly as fresh.
                Assert.False(loaded.LoadSettings(new MemoryStream(new byte[] { 60, 120, 62 })));
                Assert.Equal(fresh, Xml(loaded));
                // ToArray copies the whole stream whatever its position, so loading starts at the
                // first byte; the configuration name labels a failure.
                Assert.True(loaded.LoadSettings(new MemoryStream(file.ToArray())), saved.Name);
                Assert.Equal(Xml(saved), Xml(loaded));
            }
        }

        static string Xml(RadioConfiguration c)
        {
            var s = new MemoryStream();
            c.SaveSettings(s);
            // Settings are compared as the UTF-8 text that SaveSettings writes, so every field it
            // saves takes part in the comparison.
            return System.Text.Encoding.UTF8.GetString(s.ToArray());
        }
    }
    /// <summary>The PDL and ADL jobs, which tests/run.sh runs beside the others.</summary>
    public class PacificCrestJobTests
    {
        [Fact]
        public void PDLRX_through_a_PM500()
        {
            Wizard.Job(() => new PDLRXRadioConfiguration(), GNSSUnit.PM500, "PDL",
                c => { c.Parameters.Owner = "Lab 7"; c.Parameters.Digisquelch = RadioParameters.DigisquelchLevel.High; c.Frequencies[3].RX = 445.1125; c.Parameters.ChannelNumber = 3; },
                c => string.Join("|", c.Parameters.Owner, c.Parameters.Digisquelch, Wizard.F(c.Frequencies[3].RX), c.Parameters.ChannelNumber));
        }

        [Fact]
        public void PDLTX_through_a_PF500()
        {
            // Offered when PDLHPB.txt is in the working folder; the test adds it to the list itself.
            Wizard.Job(() => new PDLTXRadioConfiguration(), GNSSUnit.PF500, "PDL",
                c => { c.Parameters.CallSign = "AB1CD"; c.Frequencies[4].RX = 446.0125; },
                c => string.Join("|", c.Parameters.CallSign, Wizard.F(c.Frequencies[4].RX)));
        }

        [Fact]
        public void ADLRXO_through_a_PM800()
        {
            Wizard.Job(() => new ADLRXORadioConfiguration(), GNSSUnit.PM800, "ADL",
                c => { c.Parameters.Owner = "Lab 9"; c.Frequencies[4].RX = 444.5125; c.Parameters.ChannelNumber = 5; },
                c => string.Join("|", c.Parameters.Owner, Wizard.F(c.Frequencies[4].RX), c.Parameters.ChannelNumber));
        }

        [Fact]
        public void ADLFoundation_through_a_PF800()
        {
            Wizard.Job(() => new ADLFoundationRadioConfiguration(), GNSSUnit.PF800, "ADL",
                c => { c.Parameters.CSMA = OnOff.Off; c.Parameters.CallSign = "AB1CD"; c.Frequencies[5].RX = 447.0; },
                c => string.Join("|", c.Parameters.CSMA, c.Parameters.CallSign, Wizard.F(c.Frequencies[5].RX)));
        }

        [Fact]
        public void ADLVantage_direct_to_radio()
        {
            Wizard.Job(() => new ADLVantageRadioConfiguration(), GNSSUnit.DirectToRadio, "ADL",
                c => { c.Parameters.Scrambling = OnOff.On; c.Frequencies[6].RX = 448.0; },
                c => string.Join("|", c.Parameters.Scrambling, Wizard.F(c.Frequencies[6].RX)));
        }

        [Fact]
        public void ADLVantagePro_through_a_PM800()
        {
            // The Vantage Pro takes a current power level instead of a power value, as in the save
            // test.
            Wizard.Job(() => new ADLVantageProRadioConfiguration(), GNSSUnit.PM800, "ADL",
                c => { c.Parameters.AdvancedTxCurrentPowerLevel = AdvancedCurrentPowerEnum.Level3; c.Frequencies[7].RX = 449.0; },
                c => string.Join("|", c.Parameters.AdvancedTxCurrentPowerLevel, Wizard.F(c.Frequencies[7].RX)));
        }
    }
}
