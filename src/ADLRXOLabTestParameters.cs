/*
 * Holds the settings for a lab test run driven by a text file of frequencies: a channel, an input
 * file, a wait in seconds, and the list of frequencies read from that file. Assigning
 * InputFileName reloads the list at once. The frequency count, first and last frequency and output
 * file name are all derived from the list or the file name, and none of them is XML-serialized.
 * WriteOutputFile appends or rewrites one result line per call in a file named after the input
 * file.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

namespace ConfRadio
{
    #region ADLRXOLabTestParameters class
    public class ADLRXOLabTestParameters : RadioParameters
    {
        #region Empty value
        public override void Clear()
        {
            // Assigning an empty InputFileName through the property also empties the frequency
            // list, because loading clears it before the open fails.
            ChannelNumber = 1;
            InputFileName = "";
            Wait = 0;
        }
        #endregion

        #region Set
        public override void Set(RadioParameters values)
        {
            if (values is ADLRXOLabTestParameters)
            {
                ADLRXOLabTestParameters parameters = values as ADLRXOLabTestParameters;
                // Workaround for keep the values
                ChannelNumber = parameters.ChannelNumber;
                // Copies the name, not the list: the setter re-reads the file, so this object gets
                // the file's current content.
                InputFileName = parameters.InputFileName;
                Wait = parameters.Wait;
            }
        }
        #endregion

        #region ChannelSpacing
        protected ChannelSpacingEnum channelSpacing = ChannelSpacingEnum.KHZ12_5;

        [DefaultValue(ChannelSpacingEnum.KHZ12_5)]
        [DisplayName("Channel Spacing")]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(true)] // EndUser, Network & Developer can't write
        [Browsable(true)]
        [TypeConverter(typeof(ChannelSpacingEnumConverter))]
        public override ChannelSpacingEnum ChannelSpacing
        {
            get { return channelSpacing; }
            set { channelSpacing = value; }
        }
        #endregion

        #region Channel number
        protected int channelNumber = 1;

        [DefaultValue(1)]
        [DisplayName("Current channel")]
        [Browsable(true)]
        [TypeConverter(typeof(ChannelValuesConverter))]
        [ChannelValueRange(1, 32)]
        public override int ChannelNumber
        {
            get { return channelNumber; }
        set 
        {
            channelNumber = value; 
        }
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
                // The load result is ignored; on failure the list is empty or holds only the
                // numbers read before the bad line.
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
            // XmlIgnore keeps the list out of serialized data; it is rebuilt from InputFileName
            // whenever that property is assigned.
            set { frequencies = value; }
        }
        protected List<double> frequencies = new List<double>();

        [DisplayName("Frequency count")]
        [XmlIgnore]
        public int FrequencyCount
        {
            get { return frequencies.Count; }
        }

        [DisplayName("First frequency")]
        [XmlIgnore]
        public double FirstFrequency
        {
            get 
            {
                // An empty list gives NaN instead of throwing.
                if (frequencies.Count > 0)
                    return frequencies[0];
                else
                    return Double.NaN;
            }
        }

        [DisplayName("Last frequency")]
        [XmlIgnore]
        public double LastFrequency
        {
            get
            {
                if (frequencies.Count > 0)
                    return frequencies[frequencies.Count-1];
                else
                    return Double.NaN;
            }
        }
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
                    return Path.Combine(Path.GetDirectoryName(inputFileName), Path.GetFileNameWithoutExtension(inputFileName))+ "_output" + Path.GetExtension(inputFileName);
                }
                catch
                {
                    return "";
                }
            }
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
                // Negative values are ignored, keeping the previous wait.
                if (value>=0)
                    wait = value; 
            }
        }
        #endregion

        #region Methods
        public bool LoadInputFile()
        {
            // Cleared first, so a failed load never leaves frequencies from an earlier file.
            frequencies.Clear();
            try
            {
                TextReader tr = new StreamReader(inputFileName);
                string text = tr.ReadToEnd();
                tr.Close();
                // Splits on any line ending and drops empty lines; each remaining line must parse
                // as a number in the current culture.
                string[] parts = text.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string part in parts)
                {
                    // A line that fails to parse throws, so earlier values stay in the list and
                    // the method returns false.
                    frequencies.Add(Double.Parse(part));
                }
                
                // A readable file with no numbers also counts as failure.
                return (frequencies.Count > 0);
            }
            catch
            {
                return false; // Error: impossible to load the file
            }
        }

        public bool WriteOutputFile(double frequency, int level, bool append)
        {
            try
            {
                // Opens and closes the file on each call; with append false the file's previous
                // content is replaced.
                StreamWriter sw = new StreamWriter(OutputFileName, append);
                sw.Write(frequency);
                // The line is frequency, the current culture's list separator, then level, so both
                // the separator and the number format follow the machine's culture.
                sw.Write(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                sw.WriteLine(level);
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
