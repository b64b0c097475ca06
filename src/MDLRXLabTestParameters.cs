using System;
using System.Collections.Generic;
using System.Windows.Forms.Design;
using System.ComponentModel;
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
        protected double centerFrequency = MDL.DefaultCenterFrequency;

        /// <summary>
        /// Read from the radio by the test, so it is only shown.
        /// </summary>
        [DefaultValue(MDL.DefaultCenterFrequency)]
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

        #region Input and output files
        /// <summary>
        /// The input file, its frequencies, the output file and the wait are those of the ADL
        /// lab test, whose file handling serves here too.
        /// </summary>
        private readonly ADLRXOLabTestParameters files = new ADLRXOLabTestParameters();

        [DefaultValue("")]
        [DisplayName("Input file")]
        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string InputFileName
        {
            get { return files.InputFileName; }
            set { files.InputFileName = value; }
        }

        [Browsable(false)]
        [XmlIgnore]
        public List<double> Frequencies
        {
            get { return files.Frequencies; }
            set { files.Frequencies = value; }
        }

        [DisplayName("Output file")]
        [XmlIgnore]
        public string OutputFileName
        {
            get { return files.OutputFileName; }
        }

        [DisplayName("Wait seconds")]
        [DefaultValue(0)]
        public int Wait
        {
            get { return files.Wait; }
            set { files.Wait = value; }
        }

        /// <summary>
        /// Writes one "frequency;rssi" line, with the culture's list separator; append is false
        /// for the first frequency so each run starts a new file.
        /// </summary>
        public bool WriteOutputFile(double frequency, int rssi, bool append)
        {
            return files.WriteOutputFile(frequency, rssi, append);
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
    }
    #endregion
}
