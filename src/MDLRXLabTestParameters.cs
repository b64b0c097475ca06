using System;
using System.Collections.Generic;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

namespace ConfRadio
{
    #region MDLRXLabTestParameters class
    /// <summary>
    /// Lab test settings: a channel, a file of frequencies to step through, the number of RSSI
    /// readings to average and a wait time. Results go to a file named after the input file.
    /// </summary>
    public class MDLRXLabTestParameters : RadioParameters
    {
        #region Empty value
        public override void Clear()
        {
            Channel = 0;
            InputFileName = "";
            Average = 10;
            Wait = 0;
        }
        #endregion

        #region Set
        public override void Set(RadioParameters values)
        {
            if (values is MDLRXLabTestParameters)
            {
                MDLRXLabTestParameters labTest = values as MDLRXLabTestParameters;
                Channel = labTest.Channel;
                InputFileName = labTest.InputFileName;
                Average = labTest.Average;
                Wait = labTest.Wait;
            }
        }
        #endregion

        #region CenterFrequency
        protected double centerFrequency = 444.0;

        /// <summary>
        /// Read from the radio by the test, so it is only shown.
        /// </summary>
        [DefaultValue(444.0)]
        [DisplayName("Center Frequency")]
        [ReadOnly(true)]
        [Browsable(true)]
        public override double CenterFrequency
        {
            get { return centerFrequency; }
            set { centerFrequency = value; }
        }
        #endregion

        #region Channel
        protected int channel = 0;

        [DefaultValue(0)]
        [DisplayName("Channel")]
        [Browsable(true)]
        [TypeConverter(typeof(ChannelValuesConverter))]
        [ChannelValueRange(0, 15)]
        public int Channel
        {
            get { return channel; }
            set { channel = value; }
        }
        #endregion

        #region InputFileName
        protected string inputFileName = "";

        [DefaultValue("")]
        [DisplayName("Input file")]
        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string InputFileName
        {
            get { return inputFileName; }
            set
            {
                inputFileName = value;
                // Every assignment reloads the frequency list; a missing or bad file leaves it
                // empty.
                LoadInputFile();
            }
        }
        #endregion

        #region Frequencies
        [Browsable(false)]
        [XmlIgnore]
        public List<double> Frequencies
        {
            get { return frequencies; }
            set { frequencies = value; }
        }
        protected List<double> frequencies = new List<double>();
        #endregion

        #region OutputFileName
        [DisplayName("Output file")]
        [XmlIgnore]
        public string OutputFileName
        {
            get
            {
                try
                {
                    // "C:\lab\freqs.txt" gives "C:\lab\freqs_output.txt"; an empty or invalid
                    // input name gives "".
                    return Path.Combine(Path.GetDirectoryName(inputFileName), Path.GetFileNameWithoutExtension(inputFileName)) + "_output" + Path.GetExtension(inputFileName);
                }
                catch
                {
                    return "";
                }
            }
        }
        #endregion

        #region Average
        protected int average = 10;

        /// <summary>
        /// Number of RSSI readings averaged per frequency.
        /// </summary>
        [DisplayName("Average count")]
        [DefaultValue(10)]
        public int Average
        {
            get { return average; }
            set { average = value; }
        }
        #endregion

        #region Wait
        protected int wait = 0;

        [DisplayName("Wait seconds")]
        [DefaultValue(0)]
        public int Wait
        {
            get { return wait; }
            set
            {
                // Negative values are ignored and the previous wait is kept.
                if (value >= 0)
                    wait = value;
            }
        }
        #endregion

        #region Methods
        public bool LoadInputFile()
        {
            // One frequency per line; blank lines are dropped and any other line that is not a
            // number aborts the load.
            frequencies.Clear();
            try
            {
                TextReader tr = new StreamReader(inputFileName);
                string text = tr.ReadToEnd();
                string[] parts = text.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string part in parts)
                {
                    frequencies.Add(Double.Parse(part));
                }
                tr.Close();

                return (frequencies.Count > 0);
            }
            catch
            {
                return false; // Error: impossible to load the file
            }
        }

        /// <summary>
        /// Writes one "frequency;rssi" line, with the culture's list separator; append is false
        /// for the first frequency so each run starts a new file.
        /// </summary>
        public bool WriteOutputFile(double frequency, int rssi, bool append)
        {
            try
            {
                StreamWriter sw = new StreamWriter(OutputFileName, append);
                sw.Write(frequency);
                sw.Write(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                sw.WriteLine(rssi);
                sw.Close();
                return true;
            }
            catch
            {
                return false; // Error: impossible to write the file
            }
        }
        #endregion
    }
    #endregion
}
