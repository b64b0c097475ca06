/*
 * Runs the radio configuration wizard: six pages hosted by the step wizard base form, a list of
 * radio configurations with one selected, and the single serial port that the pages talk to the
 * radio through. A caller prepares the port with SetupPort, picks a read strategy and end-of-line
 * strings, clears SerialResponseIgnored and sends a request. serialPort_DataReceived then reads
 * one response as the strategy or the selected configuration's binary adapter says, sets the flag
 * back to true and posts the text to the selected configuration's OnResponseReceived on the UI
 * thread. The selection is kept both here and in the static
 * RadioConfiguration.CurrentConfiguration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using ConfRadio.Resources;
using StepWizard;

namespace ConfRadio
{
    public partial class MainSheet : StepWizardForm
    {
        /// <summary>
        /// Liste des configurations radios disponibles
        /// </summary>
        protected List<RadioConfiguration> radioConfigurationList = new List<RadioConfiguration>();

        /// <summary>
        /// La configuration radio sélectionné
        /// </summary>
        protected RadioConfiguration selectedRadioConfiguration = null;

        /// <summary>
        /// La chaîne de caractère est utilisée comme indicateur de fin de ligne pour la requête envoyée vers la radio
        /// </summary>
        protected string serialRequestEOL = "\r\n";

        /// <summary>
        /// La chaîne de caractère est utilisée comme indicateur de fin de ligne pour la réponse envoyée par la radio
        /// </summary>
        protected string serialResponseEOL = "\r\n";

        /// <summary>
        /// Starts true, so bytes that arrive before a caller clears it stay unread in the port
        /// buffer. The handler sets it back to true after each delivered response, so each clearing
        /// yields at most one response.
        /// </summary>
        protected bool serialResponseIgnored = true;

        /// <summary>
        /// Selects the text-reading branch in serialPort_DataReceived; it has no effect while the
        /// selected configuration's request manager has a binary adapter.
        /// </summary>
        protected ReadStrategyType serialReadStrategy = ReadStrategyType.DataBuffer;

        /// <summary>
        /// OnLoad adds these six pages to the wizard in the order they are declared here.
        /// </summary>
        protected WelcomePage welcomePage = new WelcomePage();

        protected ConnectionPage connectionPage = new ConnectionPage();

        protected DetectionPage detectionPage = new DetectionPage();

        protected ParameterPage parameterPage = new ParameterPage();

        protected RunningPage runningPage = new RunningPage();

        protected SummaryPage summaryPage = new SummaryPage();

        public MainSheet()
        {
            // Initialize the form
            InitializeComponent();

            // Mono never raises DataReceived, so one background thread hands the bytes waiting on
            // the open port to the same handler; being a single thread, it never re-enters it. A
            // port closed between the check and the read throws, and the next turn looks again.
            if (Type.GetType("Mono.Runtime") != null)
            {
                new Thread(delegate ()
                {
                    while (true)
                    {
                        try { if (serialPort.IsOpen && serialPort.BytesToRead > 0) { serialPort_DataReceived(serialPort, null); } }
                        catch { }
                        Thread.Sleep(50);
                    }
                }) { IsBackground = true }.Start();
            }

            // Create the list of radio configurations
            if (File.Exists("PDLHPB.txt")) { radioConfigurationList.Add(new PDLTXRadioConfiguration()); }
            // Index 0, which becomes the default selection below, is the PDLTX entry when
            // PDLHPB.txt exists in the current working directory, and this PDLRX entry otherwise.
            radioConfigurationList.Add(new PDLRXRadioConfiguration());
            radioConfigurationList.Add(new ADLRXORadioConfiguration());
            radioConfigurationList.Add(new ADLFoundationRadioConfiguration());
            radioConfigurationList.Add(new ADLVantageRadioConfiguration());
            radioConfigurationList.Add(new ADLVantageProRadioConfiguration());
            // The MGLTX entry is offered to every user level except EndUser.
            if (User.CurrentUser.Level != UserLevelEnum.EndUser) { radioConfigurationList.Add(new MGLTXRadioConfiguration()); }
            radioConfigurationList.Add(new MDLTXRadioConfiguration());
            radioConfigurationList.Add(new MDLRXRadioConfiguration());

            // Create lab. test configurations
            if (ShowLabTests)
            {
                // Lab tests are appended after all standard entries, so none of them is ever the
                // default selection.
                radioConfigurationList.Add(new MDLRXLabTest());
                radioConfigurationList.Add(new ADLRXOLabTest());
                // A second ADLRXO lab test, turned by AsXDL, so the list holds two entries built
                // from the same lab test type.
                radioConfigurationList.Add(new ADLRXOLabTest().AsXDL());
            }

            // Set the default configuration
            SelectedRadioConfiguration = radioConfigurationList[0];
        }

        /// <summary>
        /// Returns the live list rather than a copy, so changes made through it change what the
        /// wizard offers.
        /// </summary>
        public List<RadioConfiguration> RadioConfigurationList
        {
            get { return radioConfigurationList; }
        }

        /// <summary>
        /// Détermine si des tests en laboratoire doivent s'afficher
        /// </summary>
        public bool ShowLabTests
        {
            get
            {
                // Reads HKEY_CURRENT_USER\Software\<trimmed company name>\ConfRadio; a missing key
                // gives false.
                string RegPath = string.Format(@"Software\{0}\ConfRadio", Application.CompanyName.Trim());
                RegistryKey Key = Registry.CurrentUser.OpenSubKey(RegPath);
                if (Key != null)
                {
                    // The cast assumes a DWORD value; a value of another type throws here.
                    int Result = (int)Key.GetValue("ShowLabTests", 0);
                    Key.Close();
                    // A missing value reads as the default 0; any nonzero value, such as 1 or 2,
                    // turns the lab tests on.
                    if (Result != 0) { return true; }
                }
                return false;
            }
        }

        public RadioConfiguration SelectedRadioConfiguration
        {
            get { return selectedRadioConfiguration; }
            // Writing the field and the static together keeps code that reads either one on the
            // same selection; assigning the field directly would leave the static behind.
            set { RadioConfiguration.CurrentConfiguration = selectedRadioConfiguration = value; }
        }

        /// <summary>
        /// Shows or hides the footer's marquee bar, which animates on its own and carries no
        /// progress value.
        /// </summary>
        public bool RunningIndicator
        {
            get { return runningProgressBar.Visible; }
            set { runningProgressBar.Visible = value; }
        }

        /// <summary>
        /// Port série de connexion
        /// </summary>
        public SerialPort SerialPort
        {
            // Designer settings are 19200 baud, XOn/XOff and RTS on; SetupPort replaces the
            // handshake each time it opens the port.
            get { return serialPort; }
        }

        /// <summary>
        /// La chaîne de caractère est utilisée comme indicateur de fin de ligne pour la requête envoyée vers la radio
        /// </summary>
        public string SerialRequestEOL
        {
            get { return serialRequestEOL; }
            // Copied to SerialPort.NewLine only by SetupPort, and the handler's ReadLine branches
            // overwrite NewLine with the response EOL, so a change here reaches the port at the
            // next SetupPort.
            set { serialRequestEOL = value; }
        }

        /// <summary>
        /// La chaîne de caractère est utilisée comme indicateur de fin de ligne pour la réponse envoyée par la radio
        /// </summary>
        public string SerialResponseEOL
        {
            get { return serialResponseEOL; }
            // UntilChar stops on any single character of this string, while the ReadLine branches
            // use the whole string as NewLine.
            set { serialResponseEOL = value; }
        }

        public bool SerialResponseIgnored
        {
            get { return serialResponseIgnored; }
            set { serialResponseIgnored = value; }
        }

        public ReadStrategyType SerialReadStrategy
        {
            get { return serialReadStrategy; }
            set { serialReadStrategy = value; }
        }

        protected override void OnLoad(object sender, EventArgs e)
        {
            // Adjust the window name
            Version v = Assembly.GetExecutingAssembly().GetName().Version;
            if (User.CurrentUser.Level == UserLevelEnum.EndUser)
            { Text = string.Format(Global.ConfRadioVersion, v.Major, v.Minor, v.Build); }
            else
            { Text = string.Format(Global.ConfRadioForUserVersion, v.Major, v.Minor, v.Build, User.CurrentUser); }

            // Add pages
            AddPage(welcomePage);
            // Pages are added before base.OnLoad runs so the base initialization finds all six.
            AddPage(connectionPage);
            AddPage(detectionPage);
            AddPage(parameterPage);
            AddPage(runningPage);
            AddPage(summaryPage);

            // Continue page initialization
            base.OnLoad(sender, e);
        }

        /// <summary>
        /// Ouvre le fichier journal généré pendant la programmation ou la mise à jour
        /// </summary>
        public void OpenLogFile()
        {
            // Does nothing when there is no selection, no log file, or Process.Start fails; the
            // path is opened with the application associated with its file type.
            if (SelectedRadioConfiguration != null)
            {
                if (File.Exists(SelectedRadioConfiguration.LogFilePath))
                {
                    try
                    {
                        System.Diagnostics.Process.Start(SelectedRadioConfiguration.LogFilePath);
                    }
                    catch
                    {
                        // Do nothing
                    }
                }
            }
        }

        /// <summary>
        /// Returns false instead of throwing on any failure, such as a port already in use or a
        /// null selection. The port is closed first because its name and handshake are changed
        /// before reopening; an empty name keeps the previous port.
        /// </summary>
        public bool SetupPort(string portName)
        {
            try
            {
                // Open serial port
                if (SerialPort.IsOpen) { SerialPort.Close(); }
                if (!string.IsNullOrEmpty(portName)) { SerialPort.PortName = portName; }
                if (!string.IsNullOrEmpty(SerialRequestEOL)) { SerialPort.NewLine = SerialRequestEOL; }
                // Handshake is None only when the selection has no GNSS unit and has a PacCrest
                // value; every other case uses RTS together with XOn/XOff.
                if ((SelectedRadioConfiguration.GNSSUnit.Type == GNSSUnitType.None) && (SelectedRadioConfiguration.PacCrest != null))
                {
                    // True only for Spread Spectrum modem
                    SerialPort.Handshake = Handshake.None;
                }
                else
                {
                    SerialPort.Handshake = Handshake.RequestToSendXOnXOff;
                }
                SerialPort.Open();
                Thread.Sleep(200);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Errors while closing are swallowed, so the port may still be open afterwards.
        /// </summary>
        public void CloseSerialPort()
        {
            try
            {
                // Close serial port only if already open
                if (SerialPort.IsOpen) { SerialPort.Close(); }
            }
            catch
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Vide le contenu du port série (mémoire tampon)
        /// </summary>
        public int EmptySerialQueue()
        {
            // Waits 500 ms so late bytes can arrive, then reads and discards everything pending.
            // It returns the discarded count, e.g. 12 bytes waiting gives 12 and none gives 0, and
            // -1 when the port is closed or the read throws.
            try
            {
                // Emtpy serial queue only if already open
                if (SerialPort.IsOpen)
                {
                    Thread.Sleep(500);
                    int Count = SerialPort.BytesToRead;
                    if (Count > 0)
                    {
                        byte[] Buffer = new byte[Count];
                        SerialPort.Read(Buffer, 0, Count);
                    }
                    return Count;
                }
                return -1;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Runs on the port's event thread or the Mono polling thread, never the UI thread. On any
        /// exception it returns without resetting SerialResponseIgnored or delivering anything, so
        /// the next event tries again; the finally still traces whatever was read.
        /// </summary>
        private void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Ignore events comming from serial port
            if (SerialResponseIgnored) { return; }

            // Read data
            string Response = string.Empty;
            char Char = '?';
            System.Diagnostics.Trace.Write('>');
            Thread.Sleep(100);
            try
            {
                // With a binary adapter a fixed number of bytes is read and converted to text;
                // otherwise the read strategy decides.
                if (selectedRadioConfiguration.RequestManager.BinAdapter == null)
                {
                    // String response
                    switch (SerialReadStrategy)
                    {
                        case ReadStrategyType.DataBuffer:
                        {
                            do
                            {
                                // While the buffer reports Wait and nothing arrives for 500 ms,
                                // Search is called and the loop is left; otherwise each character
                                // is added as a one-character string until the buffer reports
                                // Found.
                                if (selectedRadioConfiguration.DataBuffer.Status == DataStatusEnum.Wait)
                                {
                                    Thread.Sleep(500);
                                    if (serialPort.BytesToRead == 0) { selectedRadioConfiguration.DataBuffer.Search(); break; }
                                }

                                // Read char by char
                                Char = (char)serialPort.ReadChar();
                                Response = Char.ToString();
                                selectedRadioConfiguration.DataBuffer.AddData(Response);
                            }
                            while (selectedRadioConfiguration.DataBuffer.Status != DataStatusEnum.Found);
                            Response = selectedRadioConfiguration.DataBuffer.FoundedData;
                            break;
                        }
                        // Only the first character is kept; the rest is dropped by DiscardInBuffer
                        // below.
                        case ReadStrategyType.OneChar:
                        {
                            Char = (char)serialPort.ReadChar();
                            Response = Char.ToString();
                            break;
                        }
                        // Response keeps only the terminating character, e.g. "OK\r\n" with EOL
                        // "\r\n" yields "\r".
                        case ReadStrategyType.UntilChar:
                        {
                            do
                            {
                                Char = (char)serialPort.ReadChar();
                                Response = Char.ToString();
                            }
                            while (!SerialResponseEOL.Contains(Response));
                            break;
                        }
                        // The first character, then, if more bytes are pending after 100 ms, the
                        // rest up to the EOL, which ReadLine strips: "A" followed by "BC\r\n"
                        // yields "ABC", and a lone "A" yields "A".
                        case ReadStrategyType.OneCharOrToEOL:
                        {
                            System.Text.StringBuilder Builder = new System.Text.StringBuilder();
                            Char = (char)serialPort.ReadChar();
                            Builder.Append(Char);
                            Thread.Sleep(100);
                            if (serialPort.BytesToRead > 0)
                            {
                                serialPort.NewLine = SerialResponseEOL;
                                Builder.Append(serialPort.ReadLine());
                            }
                            Response = Builder.ToString();
                            break;
                        }
                        // Waits 1 s, then drains every pending byte to the trace; Response is the
                        // last character read, or '?' when nothing was pending.
                        case ReadStrategyType.OneCharUntilEnd:
                        {
                            Thread.Sleep(1000);
                            while (serialPort.BytesToRead > 0)
                            {
                                Char = (char)serialPort.ReadChar();
                                System.Diagnostics.Trace.Write(Char);
                                Thread.Sleep(5);
                            }
                            Response = Char.ToString();
                            break;
                        }
                        // The default reads one line, ending at the response EOL.
                        default:
                        {
                            serialPort.NewLine = SerialResponseEOL;
                            Response = serialPort.ReadLine();
                            break;
                        }
                    }
                }
                else
                {
                    // Binary response
                    int ByteCount = selectedRadioConfiguration.RequestManager.BinAdapter.ReceivedByteCount;
                    // Read can return fewer bytes than asked, so the loop keeps filling from
                    // Offset; e.g. 16 expected bytes arriving as 10 then 6 take two reads.
                    byte[] ResponseBytes = new byte[ByteCount];
                    int Offset = 0;
                    do
                    {
                        Offset += serialPort.Read(ResponseBytes, Offset, ByteCount - Offset);
                    }
                    while (Offset < ByteCount);
                    Response = selectedRadioConfiguration.RequestManager.BinAdapter.BinaryToString(ResponseBytes);
                }
                // Leftover bytes are thrown away so they cannot be taken as the next response.
                serialPort.DiscardInBuffer();
            }
            catch
            {
                return;
            }
            finally
            {
                System.Diagnostics.Trace.WriteLine(Response);
            }

            // Ignore further serial port events
            SerialResponseIgnored = true;

            // Send message
            OnDataReceived Receiver = selectedRadioConfiguration.OnResponseReceived;
            // BeginInvoke runs the receiver on the UI thread without waiting; if the window handle
            // does not exist yet, the response is dropped.
            if (IsHandleCreated) { BeginInvoke(Receiver, new object[] { Response }); }
        }

        /// <summary>
        /// Gives the configuration's OnResponseReceived method a delegate type so it can be passed
        /// to BeginInvoke.
        /// </summary>
        private delegate void OnDataReceived(string response);

        private void MainSheet_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is set on the form, so Ctrl+L opens the log whichever control has focus.
            if (e.Control && e.KeyCode == Keys.L) { OpenLogFile(); }
        }
    }
}
