using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ConfRadio.Tests
{
    /// <summary>
    /// The serial line of a job: a socat pty pair, the program's end at Port, the device stand-in
    /// on the other end. The program's SerialPort opens a pty through the LD_PRELOAD shim that
    /// tests/run.sh sets.
    /// </summary>
    public sealed class Line : IDisposable
    {
        public static readonly string Repo = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
        /// <summary>A folder of the line's own, removed with it.</summary>
        public readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "crline" + Guid.NewGuid().ToString("N"))).FullName;
        readonly List<Process> processes = new List<Process>();
        readonly StringBuilder log = new StringBuilder();
        public readonly string Port;

        public Line(string unit, string radio)
        {
            Port = Path.Combine(Folder, "pc");
            string end = Path.Combine(Folder, "device");
            Start("socat", string.Format("pty,link={0},raw,echo=0 pty,link={1},raw,echo=0", Port, end));
            for (int i = 0; i < 100 && !(File.Exists(Port) && File.Exists(end)); i++) Thread.Sleep(50);
            Assert.True(File.Exists(Port), "socat made no pty pair");
            Start("mono", string.Format("{0} {1} --unit {2} --radio {3}", Path.Combine(Repo, "stubs/Device/bin/Debug/net48/Device.exe"), end, unit, radio));
        }

        /// <summary>The stand-in's log (what it got and answered), for failure messages.</summary>
        public string Log { get { lock (log) return log.Length > 6000 ? log.ToString(log.Length - 6000, 6000) : log.ToString(); } }

        void Start(string file, string args)
        {
            var p = new Process { StartInfo = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardError = true } };
            string last = null;
            p.ErrorDataReceived += (s, e) => { lock (log) if (e.Data != last) log.AppendLine(last = e.Data); };
            p.Start();
            p.BeginErrorReadLine();
            processes.Add(p);
        }

        public void Dispose()
        {
            foreach (Process p in processes)
            {
                try { if (!p.HasExited) { p.Kill(); p.WaitForExit(3000); } } catch { }
                p.Dispose();
            }
            try { Directory.Delete(Folder, true); } catch { }
        }
    }

    /// <summary>The program's MainSheet, with what a test adds to its list and presses.</summary>
    public class Sheet : MainSheet
    {
        public readonly List<string> Messages = new List<string>();
        readonly System.Windows.Forms.Timer dialogCloser = new System.Windows.Forms.Timer { Interval = 200 };

        public Sheet(RadioConfiguration extra)
        {
            if (extra != null) radioConfigurationList.Add(extra);
            // Message boxes would hold the test: each is noted, then closed.
            dialogCloser.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != this && f.Modal).ToList())
                {
                    // Mono's message box keeps its text in a field, not in a control.
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    Messages.Add(text != null ? (string)text.GetValue(f) : f.Text);
                    f.Close();
                }
            };
            dialogCloser.Start();
        }

        public void Next() { nextButton.PerformClick(); }
        public void Back() { backButton.PerformClick(); }
        public void Cancel() { cancelButton.PerformClick(); }
        public void Finish() { finishButton.PerformClick(); }
        public bool BackEnabled { get { return backButton.Enabled; } }
        public void PortSettings() { Field<Button>(connectionPage, "comPortSettingsButton").PerformClick(); }
        public DataGridView FrequencyGrid { get { return Field<DataGridView>(parameterPage, "frequenciesDataGridView"); } }

        protected override void Dispose(bool disposing)
        {
            if (disposing) dialogCloser.Dispose();
            base.Dispose(disposing);
        }

        static T Field<T>(object o, string name)
        {
            Type t = o.GetType();
            while (t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance) == null) t = t.BaseType;
            return (T)t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>Picks the radio and the unit on the Welcome page, as a user clicks them.</summary>
        public void Pick(RadioConfiguration radio, GNSSUnit unit)
        {
            Field<ListBox>(welcomePage, "radioListBox").SelectedItem = radio;
            Field<ListBox>(welcomePage, "unitListBox").SelectedItem = unit;
        }

        public string Output(OutputPage page)
        {
            return Field<RichTextBox>(page, "outputRichTextBox").Text;
        }

        public OutputPage DetectionOutput { get { return detectionPage; } }
        public OutputPage RunningOutput { get { return runningPage; } }
        public string SummaryText { get { return Field<TextBox>(summaryPage, "summaryTextBox").Text; } }
    }

    /// <summary>Drives the wizard as a user does, pumping the UI until the run settles.</summary>
    public static class Wizard
    {
        public static string F(double value) { return value.ToString("0.0000", System.Globalization.CultureInfo.InvariantCulture); }

        public static void Pump(Func<bool> done, int seconds, Func<string> why)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                if (watch.Elapsed.TotalSeconds > seconds) Assert.Fail("no end after " + seconds + " s: " + why());
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        static bool Settled(RadioConfiguration c, RadioConfiguration.State wanted)
        {
            return c.CurrentState == wanted || c.CurrentState == RadioConfiguration.State.Failed || c.CurrentState == RadioConfiguration.State.Cancelled;
        }

        static string Why(Sheet sheet, Line line, OutputPage page)
        {
            return string.Format("page {0}, {1}, messages [{2}]\n-- page output:\n{3}\n-- device:\n{4}", sheet.CurrentPageIndex,
                sheet.SelectedRadioConfiguration.CurrentState, string.Join(" | ", sheet.Messages), sheet.Output(page), line.Log);
        }

        /// <summary>The program's window on its Welcome page, with extra added to its list.</summary>
        public static Sheet Open(RadioConfiguration extra)
        {
            var sheet = new Sheet(extra);
            sheet.Show();
            Pump(() => sheet.CurrentPageIndex == 0, 10, () => "no Welcome page");
            return sheet;
        }

        /// <summary>Welcome, Connection, Detection: returns with the radio's settings read.</summary>
        public static Sheet Detect(RadioConfiguration radio, GNSSUnit unit, Line line, Sheet sheet = null)
        {
            sheet = sheet ?? Open(radio);
            sheet.Pick(radio, unit);
            sheet.SerialPort.PortName = line.Port;
            sheet.Next();
            Assert.Equal(1, sheet.CurrentPageIndex);
            sheet.Next();
            Pump(() => Settled(radio, RadioConfiguration.State.DetectionSuccessful), 90, () => Why(sheet, line, sheet.DetectionOutput));
            Assert.True(radio.CurrentState == RadioConfiguration.State.DetectionSuccessful && !radio.HasFailed && sheet.CurrentPageIndex == 2, Why(sheet, line, sheet.DetectionOutput));
            return sheet;
        }

        /// <summary>From the Parameters page to the end of Running: the edited settings are programmed.</summary>
        public static void Program(Sheet sheet, Line line)
        {
            RadioConfiguration radio = sheet.SelectedRadioConfiguration;
            Assert.Equal(3, sheet.CurrentPageIndex);
            sheet.Next();
            Assert.True(sheet.CurrentPageIndex == 4, Why(sheet, line, sheet.RunningOutput));
            Pump(() => Settled(radio, RadioConfiguration.State.Successful), 120, () => Why(sheet, line, sheet.RunningOutput));
            Assert.True(radio.CurrentState == RadioConfiguration.State.Successful && !radio.HasFailed && sheet.Messages.Count == 0, Why(sheet, line, sheet.RunningOutput));
        }

        /// <summary>
        /// A whole job: detect, edit on the Parameters page, program; then a second detection
        /// with a fresh configuration reads back what probe shows of the edit.
        /// </summary>
        public static void Job<T>(Func<T> create, GNSSUnit unit, string radio, Action<T> edit, Func<T, string> probe) where T : RadioConfiguration
        {
            using (var line = new Line(unit == GNSSUnit.DirectToRadio ? "None" : unit.Type.ToString(), radio))
            {
                string wanted;
                T first = create();
                using (Sheet sheet = Detect(first, unit, line))
                {
                    string before = probe(first);
                    sheet.Next();
                    edit(first);
                    wanted = probe(first);
                    Assert.NotEqual(before, wanted);
                    Program(sheet, line);
                    sheet.Close();
                }
                T second = create();
                using (Sheet sheet = Detect(second, unit, line))
                {
                    Assert.Equal(wanted, probe(second));
                    sheet.Close();
                }
            }
        }
    }
}
