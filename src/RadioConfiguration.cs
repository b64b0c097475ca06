/*
 * Configures a radio through a GNSS unit by running a request/response sequence, and keeps the
 * radio's parameters, channel table, allowed band, blocked frequencies and the unit's port
 * settings. Start sends request 0 through the abstract SendRequest. Each reply goes to
 * OnResponseReceived, which asks CheckResponse for a status and then acknowledges, retries the
 * same request, moves to its next stage or fails. Continue sends the next request.
 * SendProgrammingRequest and CheckProgrammingResponse run a list of steps by request index,
 * calling each step's virtual method once to send a command and again with the reply. Every state
 * change rebuilds the summary, and all sent and received text is appended to a per-configuration
 * log file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Xml.Serialization;
using System.Reflection;
using System.Runtime.CompilerServices;
using ConfRadio.Resources;

namespace ConfRadio
{
	/// <summary>
	/// Subclasses supply the help text, the port list, request sending, reply checking and the
	/// summary. The shared state (current request, try, stage, responses, flags) is changed only
	/// through Start, Continue, Cancel and OnResponseReceived.
	/// </summary>
	public abstract class RadioConfiguration : IRadioProgramming
	{
		#region Static members and methods

		/// <summary>
		/// A single slot shared by the whole process, read and written only through
		/// CurrentConfiguration. Nothing in this class assigns it.
		/// </summary>
		static private RadioConfiguration currentConfiguration = null;
		/// <summary>
		/// Empty means the folder has not been worked out yet. LogFileFolder fills it on first use,
		/// and every instance shares it from then on.
		/// </summary>
		protected static string logFileFolder = "";

		public static RadioConfiguration CurrentConfiguration
		{
			get { return currentConfiguration; }
			set { currentConfiguration = value; }
		}

        #endregion
        #region public classes, enums, structures
        // ------------------------------------------------------------------

        public enum CheckFrequencyState
        {
            OK,
            /// <summary>
            /// CheckFrequency tests in this order: band first, then the blocked list, then channel
            /// spacing. A value that fails several tests reports only the first failure.
            /// </summary>
            OutOfBand,
            Blocked,
            OutOfChannelSpacing
        }

        /// <summary>
        /// SetState rebuilds the summary only when the state actually changes. Continue refuses to
        /// run after Cancelled, after Successful, and after Failed unless ContinueOnFailure is set.
        /// </summary>
        public enum State
        {
	   		// before starting programming
			NotStarted,

			// programming running
			Running,

			// programming finished - and successful : radio connection is ok
			ConnectionSuccessful,

			// programming finished - and successful : radio detection is ok
			DetectionSuccessful,

			// programming finished - and successful : radio programming is ok
			Successful,

			// programming finished - and failed
			Failed,

			// programming cancelled by the user
			Cancelled
		}

		/// <summary>
		/// Picks which of TX and RX LoadFrequencyList merges from an incoming list, and which
		/// columns AddFrequencySummary prints.
		/// </summary>
		public enum TxRxType
		{
			// radio is used as a fixed transmitter and has TX settings
			Tx,

			// radio is used as a fixed receiver and has RX settings
			Rx,

			// radio is used as a fixed transmitter AND a fixed receiver and has TX and RX settings
			TxRx
		}

		// ------------------------------------------------------------------

		public class RadioSettings
		{
			/// <summary>
			/// This is the XML root used by LoadSettings and SaveSettings. The runtime type of
			/// Parameters is passed to the serializer as an extra type, so a derived parameters
			/// class can round-trip.
			/// </summary>
			public RadioParameters RadioParameters;
			public List<RadioFrequencyChannel> RadioFrequencies;
		}

		// ------------------------------------------------------------------
		#endregion

		#region Protected fields
		// ------------------------------------------------------------------

		protected const int defaultTimeOut = 30000;

		protected string name = "";
		/// <summary>
		/// Setting the unit through the GNSSUnit property refreshes the help text and the port
		/// list. Assigning this field directly does not.
		/// </summary>
		protected GNSSUnit gnssUnit = GNSSUnit.PM500;

		protected string htmlHelp = "";

		/// <summary>
		/// SetPortNames fills this list. Its first entry is what PortName returns while no port has
		/// been chosen.
		/// </summary>
		protected List<string> portNames = new List<string>();
		/// <summary>
		/// An empty value means "use the first entry of portNames".
		/// </summary>
		string portName = "";
		/// <summary>
		/// The three port settings below start with these defaults. UnitGetPortToRadio overwrites
		/// them with values read from the unit, and the reset steps write them back to the unit. If
		/// nothing is read first, the reset steps send these defaults.
		/// </summary>
		protected string portMode = "232";
		protected string portBaudRateCode = "6";
		protected string portRtsCts = "OFF";

		/// <summary>
		/// Private backing field, reachable only through PacCrest.
		/// </summary>
		private PacificCrest pacCrest;

		/// <summary>
		/// The channel table. It is built by the constructor, replaced in place by
		/// LoadFrequencyList, and serialized by SaveSettings.
		/// </summary>
		protected List<RadioFrequencyChannel> frequencies = new List<RadioFrequencyChannel>();
		protected TxRxType radioType = TxRxType.TxRx;

		/// <summary>
		/// The band limits, in MHz, checked by CheckFrequency through the overridable
		/// LowestFrequency and HighestFrequency properties.
		/// </summary>
		protected double lowestFrequency = 410.0;
		protected double highestFrequency = 470.0;
		/// <summary>
		/// Filled by FillBlockedFrequencies. CheckFrequency matches against it by exact double
		/// equality.
		/// </summary>
		List<double> blockedFrequencies = new List<double>();

		/// <summary>
		/// CheckProgrammingResponse sets or clears these three flags when the matching step
		/// succeeds. They record which unit and radio changes are currently in effect.
		/// </summary>
		protected bool isUnitSetPortToRadio;
		protected bool isUnitEnableChainToRadio;
		protected bool isRadioSetCommandMode;

		/// <summary>
		/// Replaced on every Start and Continue. While it is null, requests are only logged and
		/// nothing is sent.
		/// </summary>
		protected IRequestManager requestManager;
		protected IOutputManager outputManager;

		/// <summary>
		/// currentRequest is the request id and the index into the step list. A try counts the
		/// resends of one request caused by TRYAGAIN. A stage counts the NEXTSTAGE steps within one
		/// try. Start and Continue reset try and stage to 1.
		/// </summary>
		protected int currentRequest;
		protected int currentRequestTry;
		protected int currentRequestStage;

		/// <summary>
		/// Passed to the request manager with every acknowledgement, and lets Continue go on after
		/// Failed. SendProgrammingRequest resets it to false before each step.
		/// </summary>
		protected bool continueOnFailure;
		/// <summary>
		/// Holds the latest status for each request id. A retried request overwrites its own entry,
		/// and Start clears the whole dictionary.
		/// </summary>
		protected Dictionary<int, ResponseStatus> responses = new Dictionary<int, ResponseStatus>();

		private State currentState;

		/// <summary>
		/// Each step replaces the reply buffer before it sends its command.
		/// </summary>
		protected DataBuffer dataBuffer;

		/// <summary>
		/// ComputeSummary fills summary. Warnings pile up until SendWarnings prints and clears
		/// them. warningFlag rides along with the next acknowledgement only. userAdviseMessageCount
		/// rises on each failed reply.
		/// </summary>
		protected List<string> summary = new List<string>();
		protected List<string> warnings = new List<string>();
		protected bool warningFlag;
        protected int userAdviseMessageCount;

		// ------------------------------------------------------------------
		#endregion

		#region Constructors
		// ------------------------------------------------------------------

		public RadioConfiguration(string name, TxRxType type, int channelCount)
		{
			// Channel numbers run from 0 to channelCount - 1, so 3 gives channels 0, 1, 2 and 0
			// gives an empty table. The abstract SetHtmlHelp and SetPortNames run here, before any
			// derived constructor body.
			this.name = name;
			this.radioType = type;
			for (int i = 0; i < channelCount; i++) frequencies.Add(new RadioFrequencyChannel(i));
			SetHtmlHelp();
			SetPortNames();
		}

		public RadioConfiguration(string name, TxRxType type, int minChannel, int maxChannel)
		{
			this.name = name;
			this.radioType = type;
			// Both bounds are inclusive, so 1..4 gives four channels. When minChannel is greater
			// than maxChannel, the table is empty.
			for (int i = minChannel; i <= maxChannel; i++) frequencies.Add(new RadioFrequencyChannel(i));
			SetHtmlHelp();
			SetPortNames();
		}

		// ------------------------------------------------------------------
		#endregion

		#region Public properties to manage radio parameters and unit description

		public PacificCrest PacCrest
		{
			get { return pacCrest; }
			set { pacCrest = value; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

        public GNSSUnit GNSSUnit
        {
            get { return gnssUnit; }
            set
            {
                // The help text and the port list follow the unit. A PortName set explicitly
                // earlier is kept, even if the new list does not contain it.
                gnssUnit = value;
                SetHtmlHelp();
                SetPortNames();
            }
        }

        public virtual bool IsSupportingUnit(GNSSUnit unit)
        {
            // Every unit type is accepted except the two named here.
            return unit.Type != GNSSUnitType.PM500 && unit.Type != GNSSUnitType.PFLite;
        }

        public virtual int UnitComPortDefaultBaudRate
        {
            get
            {
                // The faster default applies only to the unit type named in the first case. All
                // other types get 19200.
                switch (GNSSUnit.Type)
                {
                    case GNSSUnitType.PFLite:
                        return 115200;

                    default:
                        return 19200;
                }
            }
        }

        public string HtmlHelp
        {
            get { return htmlHelp; }
        }

        public List<string> PortNames
        {
            get { return portNames; }
        }

        public string PortName
        {
            get
            {
                // Falls back to the first listed port while none is set. Returns an empty string
                // when both are empty.
                if (string.IsNullOrEmpty(portName) && portNames.Count > 0) return portNames[0];
                return portName;
            }
            set { portName = value; }
        }

        public string PortMode
		{
			get { return portMode; }
			set { portMode = value; }
		}

		public string PortBaudRateCode
		{
			get { return portBaudRateCode; }
			set { portBaudRateCode = value; }
		}

		public string PortRtsCts
		{
			get { return portRtsCts; }
			set { portRtsCts = value; }
		}

		public bool IsUnitSetPortToRadio
		{
			get { return isUnitSetPortToRadio; }
			set { isUnitSetPortToRadio = value; }
		}

		public bool IsUnitEnableChainToRadio
		{
			get { return isUnitEnableChainToRadio; }
			set { isUnitEnableChainToRadio = value; }
		}

		public bool IsRadioSetCommandMode
		{
			get { return isRadioSetCommandMode; }
			set { isRadioSetCommandMode = value; }
		}

		public RadioParameters Parameters
		{
			// Each read calls GetParameters again. The base version returns null, so
			// CheckModulation, LoadSettings, SaveSettings and the Successful summary depend on a
			// subclass override.
			get { return GetParameters(); }
			set {}
		}

		public List<RadioFrequencyChannel> Frequencies
		{
			get { return frequencies; }
		}

		static public int GetFrequencyId(List<RadioFrequencyChannel> frequencies, int channelNumber)
		{
			// Linear search by channel number. With duplicate channels, the first match wins. The
			// result is -1 when no entry matches, including for an empty list.
			int Index = 0;

			for (Index = 0; Index < frequencies.Count; Index++)
			{
				if (frequencies[Index].Channel == channelNumber) break;
			}

			if (Index == frequencies.Count) return -1;
			return Index;
		}

        // Loads a frequency list into Frequencies
        public virtual bool LoadFrequencyList(List<RadioFrequencyChannel> radioFrequencies)
        {
            // Returns true when some values could not be merged. This is the opposite sense to
            // LoadSettings, which returns true on success.
            bool bError = false;
            // End users never take TX values from an incoming list, so their TX values always come
            // from the current table. For example, a Tx radio loaded by an end user copies neither
            // direction: the table stays as it was and the method returns true.
            bool bCopyTX = (User.CurrentUser.Level != UserLevelEnum.EndUser);

            List<RadioFrequencyChannel> mergedList = new List<RadioFrequencyChannel>();

            switch (RadioType)
            {
                case TxRxType.Tx:
                    mergedList = MergeFrequencyCollections(radioFrequencies, Frequencies, bCopyTX, false, out bError);
                    break;

                case TxRxType.Rx:
                    mergedList = MergeFrequencyCollections(radioFrequencies, Frequencies, false, true, out bError);
                    break;

                case TxRxType.TxRx:
                    mergedList = MergeFrequencyCollections(radioFrequencies, Frequencies, bCopyTX, true, out bError);
                    break;

                default:
                    bError = true;
                    break;
            }

            // mergedList is a separate list, so clearing Frequencies first does not empty it. In
            // the no-copy case it holds the same channel objects as before.
            Frequencies.Clear();
            Frequencies.AddRange(mergedList);
            return bError;
        }

        public static List<RadioFrequencyChannel> MergeFrequencyCollections(List<RadioFrequencyChannel> from, List<RadioFrequencyChannel> current, bool copyTx, bool copyRx, out bool someValuesNotMerged )
        {
            // The result gets a fresh channel for each channel of `from`, in order, and then for
            // each channel found only in `current`. For example, from = {1, 2} and current = {0,
            // 1, 2, 3} gives 1, 2, 0, 3. Only the TX and RX values are copied onto these new
            // objects.
            List<RadioFrequencyChannel> result = new List<RadioFrequencyChannel>();

            // With neither direction to copy, the current channel objects come back as they are,
            // and the flag reports that nothing was merged.
            if (!copyTx && !copyRx)
            {
                someValuesNotMerged = true;
                result.AddRange(current);
                return result;
            }

            someValuesNotMerged = false;

            foreach (RadioFrequencyChannel source in from)
            {
                // Added without checking for duplicates, so a channel repeated in `from` appears
                // twice in the result. Both copies take the values of its first occurrence.
                result.Add(new RadioFrequencyChannel(source.Channel));
            }

            foreach (RadioFrequencyChannel source in current)
            {
                if (GetFrequencyId(result, source.Channel) == -1)
                {
                    result.Add(new RadioFrequencyChannel(source.Channel));
                }
            }

            int Index;

            // First, TX
            if (copyTx)
            {
                // The incoming value wins. A channel missing from `from` keeps its TX value from
                // `current`. Using the example above, channel 1 takes TX from `from` and channel 0
                // takes it from `current`.
                foreach (RadioFrequencyChannel destination in result)
                {
                    Index = GetFrequencyId(from, destination.Channel);

                    if (Index != -1)
                    {
                        destination.TX = from[Index].TX;
                    }
                    else
                    {
                        Index = GetFrequencyId(current, destination.Channel);

                        if (Index != -1)
                        {
                            destination.TX = current[Index].TX;
                        }
                        else
                        {
                            someValuesNotMerged = true;
                        }
                    }
                }
            }
            else
            {
                // TX is not taken from `from`. Channels present in `current` keep their TX value,
                // and channels that exist only in `from` keep the default TX of a new channel.
                foreach (RadioFrequencyChannel destination in current)
                {
                    Index = GetFrequencyId(result, destination.Channel);
                    if (Index != -1)
                    {
                        result[Index].TX = destination.TX;
                    }
                    else
                    {
                        someValuesNotMerged = true;
                    }
                }
            }

            // Then RX
            if (copyRx)
            {
                // Same precedence as TX. With copyRx false, RX is never assigned, so every merged
                // channel keeps the default RX of a new channel.
                foreach (RadioFrequencyChannel destination in result)
                {
                    Index = GetFrequencyId(from, destination.Channel);

                    if (Index != -1)
                    {
                        destination.RX = from[Index].RX;
                    }
                    else
                    {
                        Index = GetFrequencyId(current, destination.Channel);

                        if (Index != -1)
                        {
                            destination.RX = current[Index].RX;
                        }
                        else
                        {
                            someValuesNotMerged = true;
                        }
                    }
                }
            }

            return result;
        }

        public TxRxType RadioType
        {
			get { return radioType; }
		}

		public virtual double LowestFrequency
		{
			get { return lowestFrequency; }
		}

		public virtual double HighestFrequency
		{
			get { return highestFrequency; }
		}

		public virtual double ChannelSpacing
		{
			// 12.5 kHz, expressed in MHz like every frequency in this class.
			get { return 0.0125; }
		}

		public virtual double AllowedFineTuning
		{
			// CheckFrequency uses this value, not ChannelSpacing, as its step. It equals the
			// spacing unless a subclass overrides it.
			get { return ChannelSpacing; }
		}

		public virtual List<double> BlockedFrequencies
		{
			get { return blockedFrequencies; }
		}

        // fill Blocked frequencies from a .csv file
        public void FillBlockedFrequencies()
        {
            try
            {
                // The list is cleared before reading. If reading the unit's file throws, for
                // example because the file is missing, the list stays empty.
                blockedFrequencies.Clear();

                // read blocked freuqencies from a csv file
                double blockedFrequency = 0.0;

                string[] fileData = File.ReadAllLines(gnssUnit.GetBlockedFrequenciesFileName());

                foreach (string s in fileData)
                {
                    // The parse uses the current culture, so the decimal separator in the file
                    // must match it. Lines that do not parse are skipped without notice.
                    if (double.TryParse(s, out blockedFrequency))
                    {
                        blockedFrequencies.Add(blockedFrequency);
                    }
                }
            }
            catch
            {
            }
        }

		public IRequestManager RequestManager
		{
			get { return requestManager; }
		}

        public IOutputManager OutputManager
        {
            get { return outputManager; }
            set { outputManager = value; }
        }

        public int CurrentRequest
		{
			get { return currentRequest; }
		}

		public int CurrentRequestTry
		{
			get { return currentRequestTry; }
		}

		public int CurrentRequestStage
		{
			get { return currentRequestStage; }
		}

		public bool ContinueOnFailure
		{
			get { return continueOnFailure; }
			set { continueOnFailure = value; }
		}

		public bool HasFailed
		{
			// True when any request stored since the last Start ended with NOK, even if a later
			// request succeeded.
			get { return responses.ContainsValue(ResponseStatus.NOK); }
		}

		public State CurrentState
		{
			get { return currentState; }
		}

		public List<string> Summary
		{
			get { return summary; }
		}

		public string CompanyName
		{
			get
			{
				try
				{
                    // Reads the attribute from the assembly that declares the runtime type, which
                    // may be the subclass's assembly rather than this one. The value is trimmed.
                    Assembly thisAssembly = GetType().Assembly;
					Attribute attr = Attribute.GetCustomAttribute(thisAssembly, typeof(AssemblyCompanyAttribute));
					if (attr != null) return ((AssemblyCompanyAttribute)(attr)).Company.Trim();
				}
				catch
				{
				}

				// Used when the attribute is absent or reading it throws.
				return "Fentera";
			}
		}

		public string LogFileFolder
		{
			get
			{
				// The folder is worked out once and cached in the static field. The company name
				// of whichever instance asks first decides it for every instance.
				if (string.IsNullOrEmpty(logFileFolder))
				{
					string companyFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), CompanyName);
					logFileFolder = Path.Combine(companyFolder, "ConfRadio");
				}

				return logFileFolder;
			}
		}

		public string LogFilePath
		{
			// One log per configuration name, so two configurations with the same name write to
			// the same file.
			get { return Path.Combine(LogFileFolder, Name + ".log"); }
		}

		public DataBuffer DataBuffer
		{
			get { return dataBuffer; }
			set { dataBuffer = value; }
		}

		// ------------------------------------------------------------------
		#endregion

		#region Public methods
		// ------------------------------------------------------------------

		public void ClearFrequencyTable()
		{
			// Only the enabled flags are cleared. The TX and RX values stay, so a later run can
			// re-enable the channels.
			foreach (RadioFrequencyChannel frequency in frequencies)
			{
				frequency.TXEnabled = frequency.RXEnabled = false;
			}
		}

		public CheckFrequencyState CheckFrequency(double value)
		{
			// Both limits are inclusive. With the defaults, 410.0 and 470.0 are in band and
			// 470.0125 is not.
			if (value < LowestFrequency || value > HighestFrequency) return CheckFrequencyState.OutOfBand;

			if (BlockedFrequencies.Contains(value)) return CheckFrequencyState.Blocked;

			// Frequencies are scaled to integer tenths of kHz before the modulo so the spacing
			// test does not run on doubles. With the default spacing, 0.0125 * 10000 gives 125,
			// and 430.0125 gives 4300125, which divides by 125 with no remainder, so it is on
			// spacing. 430.0100 gives 4300100, leaving 100, so it is out of channel spacing. The
			// products are rounded, so a value whose double is a hair below the exact step keeps
			// its last unit.
			int scaledValue = (int)Math.Round(value * 10000.0);
			int scaledStep = (int)Math.Round(AllowedFineTuning * 10000.0);
			int remainder = 0;

			// AllowedFineTuning must round to at least 0.0001 MHz. Otherwise scaledStep is 0 and
			// DivRem throws DivideByZeroException.
			Math.DivRem(scaledValue, scaledStep, out remainder);
			if (remainder != 0) return CheckFrequencyState.OutOfChannelSpacing;

			return CheckFrequencyState.OK;
		}

		public static string GetFrequencyAsTextWithUnit(double value)
		{
			// The number is placed by the resource's format pattern, so its precision and unit
			// text come from the resource.
			return string.Format(InfoMsg.FrequencyMHz, value);
		}

		public string GetBlockedFrequencyListAsText()
		{
			string[] items = BlockedFrequencies.ConvertAll<string>(RadioConfiguration.GetFrequencyAsTextWithUnit).ToArray();

			int number = items.Length;

			// Lists longer than 20 entries are shortened to a head and the last three. The head
			// runs to the first text without a '.' plus three more, and stops before the last
			// three.
			if (number > 20)
			{
				int index = 0;

				for (index = 0; index < number; index++)
				{
					if (!items[index].Contains(".")) break;
				}

				// Worked through: with 25 texts that all contain '.', index reaches 25, so
				// Math.Min(28, 22) keeps the first 22, then " ... ", then the last three. If the
				// first text has no '.', index is 0 and only three lead.
				return string.Join(", ", items, 0, Math.Min(index + 3, number - 3)) + " ... " + string.Join(", ", items, number - 3, 3);
			}
			else
			{
				return string.Join(", ", items);
			}
		}

		// ------------------------------------------------------------------

		public virtual State Start(IRequestManager requestManager)
		{
			// Warnings and the advice count are cleared, and the log is created or rotated, before
			// anything is sent. The header and all traffic of this run therefore land in the same
			// file.
			ClearWarnings();
			CreateLog();

			this.requestManager = requestManager;
			// Runs after the new manager is stored, so it is the new manager's binary adapter that
			// is cleared.
			SetBinaryAdapter(null);
			// The step list is rebuilt on every Start, so indexes into it stay valid for this run.
			SetProgrammingSteps();
			// Set directly rather than through SetState, so no summary is built for NotStarted.
			// The SetState call on the state returned by request 0 then builds one, typically for
			// Running.
			currentState = State.NotStarted;
			responses.Clear();
			ClearFrequencyTable();
			currentRequestTry = currentRequestStage = 1;
			return SetState(SendRequest(currentRequest = 0));
		}

		public virtual State Continue(IRequestManager requestManager)
		{
			if (currentState == State.Cancelled || (currentState == State.Failed && !continueOnFailure) || currentState == State.Successful) return currentState;
			// Carries the binary adapter over from the previous manager. This needs a prior Start
			// so that this.requestManager is not null.
			requestManager.BinAdapter = this.requestManager.BinAdapter;
			this.requestManager = requestManager;
			currentRequestTry = currentRequestStage = 1;
			// The try and stage counters restart at 1 for each new request. The request id grows
			// by one.
			return SetState(SendRequest(currentRequest = currentRequest + 1));
		}

		public virtual State Cancel()
		{
			// SetState also sets currentRequest to -1. Later replies are ignored because the state
			// is no longer Running.
			return SetState(State.Cancelled);
		}

		public virtual void OnResponseReceived(string response)
		{
			// Every reply is logged, including the ones ignored below.
			LogText("-->" + response);

			// If ConfRadio is no longer in programming task, messages from RequestManager are ignored
			if (currentState != State.Running) return;

			// Trailing CR and LF are stripped before checking. The status is stored under the
			// request id, replacing any earlier try.
			ResponseStatus status = responses[currentRequest] = CheckResponse(currentRequest, response.TrimEnd(new char[] { '\r', '\n' }));

			switch (status)
			{
				// Acknowledges without changing state. The warning flag goes with the
				// acknowledgement and is then cleared.
				case ResponseStatus.OK:
					OnAckReceived(true);
					break;

				case ResponseStatus.CONNECTOK:
					// The state changes before the acknowledgement, so the summary already
					// reflects it. Warnings are printed only after the acknowledgement has carried
					// warningFlag.
					SetState(State.ConnectionSuccessful);
					OnAckReceived(true);
					SendWarnings();
					break;

				case ResponseStatus.DETECTOK:
					SetState(State.DetectionSuccessful);
					OnAckReceived(true);
					SendWarnings();
					break;

				case ResponseStatus.ENDOK:
					SetState(State.Successful);
					OnAckReceived(true);
					SendWarnings();
					break;

				case ResponseStatus.TRYAGAIN:
					// Resends the same request with the try count up by one and the stage reset to
					// 1. No limit is applied here, so any cap must come from the step code through
					// CurrentRequestTry.
					currentRequestTry++;
					currentRequestStage = 1;
					SetState(SendRequest(currentRequest));
					break;

				case ResponseStatus.NEXTSTAGE:
					// Resends the same request at the next stage. The step reads
					// CurrentRequestStage to decide which command to send.
					currentRequestStage++;
					SetState(SendRequest(currentRequest));
					break;

				// Every other status lands here, including NOK, PENDING and SKIP. The count is
				// raised before SendWarnings, and ClearWarnings resets it whenever there are
				// warnings to print.
				default:
					SetState(State.Failed);
					OnAckReceived(false);
                    UserAdviseMessageCount++;
					SendWarnings();
					break;
			}
		}

		// Checks parameters consistency
		public virtual bool CheckChannelNumber()
		{
			// The base checks always pass. Subclasses tighten them for their own radio.
			return true;
		}

		public virtual bool CheckCallSign()
		{
			return true;
		}

		public virtual bool CheckPower()
		{
			return true;
		}

		public virtual bool CheckModulation()
		{
			// Reads Parameters, so it needs an overriding GetParameters to be non-null.
			return Parameters.AirlinkModulation != AirlinkModulationEnum.INVALID;
		}

		public virtual bool LoadSettings(Stream stream)
		{
			try
			{
				// Parameters.Set copies the loaded values into the existing object. The result of
				// LoadFrequencyList is ignored, so true means only that deserializing and applying
				// did not throw. If an exception comes after Set, the parameters stay changed.
				XmlSerializer serializer = new XmlSerializer(typeof(RadioSettings), new Type[] { Parameters.GetType() });
				RadioSettings settings = (RadioSettings)serializer.Deserialize(stream);

				Parameters.Set(settings.RadioParameters);
				LoadFrequencyList(settings.RadioFrequencies);
				return true;
			}
			catch
			{
				return false;
			}
		}

		public virtual bool SaveSettings(Stream stream)
		{
			try
			{
				// Serializes the live parameters object and the live channel list, not copies of
				// them.
				XmlSerializer serializer = new XmlSerializer(typeof(RadioSettings), new Type[] { Parameters.GetType() });
				RadioSettings settings = new RadioSettings();
				settings.RadioParameters = Parameters;
				settings.RadioFrequencies = Frequencies;
				serializer.Serialize(stream, settings);
				return true;
			}
			catch
			{
				return false;
			}
		}

		public override string ToString()
		{
			return name;
		}

		// ------------------------------------------------------------------
		#endregion

		#region Protected methods
		// ------------------------------------------------------------------

		protected abstract void SetHtmlHelp();

		protected abstract void SetPortNames();

		/// <summary>
		/// Sends request requestID and returns the state that follows, which Start and Continue
		/// pass to SetState.
		/// </summary>
		protected abstract State SendRequest(int requestID);

		/// <summary>
		/// Maps a reply, with its CR and LF trimmed, to the status that OnResponseReceived acts on.
		/// </summary>
		protected abstract ResponseStatus CheckResponse(int requestID, string response);

		/// <summary>
		/// Called by SetState each time the state changes.
		/// </summary>
		protected abstract void ComputeSummary(State state);

		/// <summary>
		/// The base returns null. Parameters reads through this method on every access.
		/// </summary>
		protected virtual RadioParameters GetParameters()
		{
			return null;
		}

		protected void SetEOL(string requestEOL, string responseEOL, ReadStrategyType readStrategy)
		{
			// Each overload forwards to the request manager and does nothing while there is none.
			if (requestManager != null) requestManager.SetEOL(requestEOL, responseEOL, readStrategy);
		}

		protected void SetEOL(string requestEOL, string responseEOL)
		{
			// This overload reads up to the response end-of-line.
			if (requestManager != null) requestManager.SetEOL(requestEOL, responseEOL, ReadStrategyType.ToEOL);
		}

		protected void SetEOL(string requestEOL, ReadStrategyType readStrategy)
		{
			// This overload expects replies to end with CR LF.
			if (requestManager != null) requestManager.SetEOL(requestEOL, "\r\n", readStrategy);
		}

		protected void SetEOL(string requestEOL)
		{
			// This overload uses no response end-of-line and reads with the DataBuffer strategy.
			// SendProgrammingRequest uses it before every step.
			if (requestManager != null) requestManager.SetEOL(requestEOL, "", ReadStrategyType.DataBuffer);
		}

		protected void SetBinaryAdapter(BinaryAdapter binAdapter)
		{
			// Goes through the property, so it acts on whichever manager is current.
			if (RequestManager != null) RequestManager.BinAdapter = binAdapter;
		}

		protected void SendRequest(string request)
		{
			// Outgoing text is logged with "<--" and incoming with "-->". The overloads with a
			// delay also log it as "@t+N" before the text.
			LogText("<--" + request);
			// Without an explicit timeout, every send uses defaultTimeOut.
			if (requestManager != null) requestManager.SendRequest(0, request, defaultTimeOut);
		}

		protected void SendRequest(int delay, string request)
		{
			LogText(string.Format("@t+{0}", delay));
			LogText("<--" + request);
			if (requestManager != null) requestManager.SendRequest(delay, request, defaultTimeOut);
		}

		protected void SendRequest(string request, int timeout)
		{
			LogText("<--" + request);
			if (requestManager != null) requestManager.SendRequest(0, request, timeout);
		}

		protected void SendRequest(int delay, string request, int timeout)
		{
			LogText(string.Format("@t+{0}", delay));
			LogText("<--" + request);
			if (requestManager != null) requestManager.SendRequest(delay, request, timeout);
		}

		protected void OnAckReceived(bool ack)
		{
			// warningFlag goes with one acknowledgement only, then it is cleared.
			if (requestManager != null) requestManager.OnAckReceived(ack, continueOnFailure, warningFlag);
			warningFlag = false;
		}

		protected State SetState(State newState)
		{
			// Setting the same state again does not rebuild the summary.
			if (newState != currentState)
			{
				currentState = newState;
				ComputeSummary(newState);
			}

			// Runs on every call while Cancelled, not only on the change. A cancelled run
			// therefore always reports request -1.
			if (currentState == State.Cancelled) currentRequest = -1;
			return currentState;
		}

		public bool CheckString(string source, string reference)
		{
			// The reply first passes through the unit helper's CheckResponse. A null result counts
			// as no match. Otherwise the result must equal the reference, ignoring case.
			string result = PM500.CheckResponse(source);
			if (result == null) return false;
			return result.Equals(reference, StringComparison.OrdinalIgnoreCase);
		}

		protected bool Failed(ResponseStatus status)
		{
			// Only NOK counts as failed. PENDING, SKIP, TRYAGAIN and NEXTSTAGE count as neither
			// failed nor succeeded.
			switch (status)
			{
				case ResponseStatus.NOK:
					return true;

				default:
					return false;
			}
		}

		protected bool Succeeded(ResponseStatus status)
		{
			// The four success statuses. CheckProgrammingResponse swaps any of them for the step's
			// ResponseWhenSuccess.
			switch (status)
			{
				case ResponseStatus.OK:
				case ResponseStatus.CONNECTOK:
				case ResponseStatus.DETECTOK:
				case ResponseStatus.ENDOK:
					return true;

				default:
					return false;
			}
		}

		protected void SetWarning()
		{
			// Marks the next acknowledgement as carrying a warning without adding any text to
			// print.
			warningFlag = true;
		}

		protected void SetWarning(string text)
		{
			warnings.Add(text);
			warningFlag = true;
		}

		public void SendWarnings()
		{
			// Prints a header and then each warning as warning output. With no warnings, nothing
			// is printed and nothing is reset.
			if (warnings.Count > 0)
			{
				OutputText("\n" + ErrorMsg.Warnings + "\n", OutputType.Warning);

				foreach (string item in warnings) OutputText(item + "\n", OutputType.Warning);

				// ClearWarnings also resets warningFlag and UserAdviseMessageCount.
				ClearWarnings();
			}
		}

        public void SendUserAdviseMessage()
        {
            // Prints the advice once for any number of failures, then resets the count.
            if (UserAdviseMessageCount > 0)
            {
                OutputText("\n\r\n" + Output.UserAdviseMessage + "\n", OutputType.Warning);
                UserAdviseMessageCount = 0;
            }

        }

		protected void ClearWarnings()
		{
			warningFlag = false;
			warnings.Clear();
            // Start calls this, so the advice count never carries over from one run to the next.
            UserAdviseMessageCount = 0;
		}

        public int UserAdviseMessageCount
        {
            get { return userAdviseMessageCount; }
            set { userAdviseMessageCount = value; }
        }
                

		protected void OutputText(string text)
		{
			LogText(text);
			// Text is always logged. It is shown to the user only when an output manager exists
			// and the run is not cancelled.
			if (outputManager != null && CurrentState != State.Cancelled) outputManager.OutputText(text);
		}

		protected void OutputText(string text, OutputType type)
		{
			LogText(text);
			if (outputManager != null && CurrentState != State.Cancelled) outputManager.OutputText(text, type);
		}

		protected virtual void AddDefaultSummary(State state)
		{
			// Adds one line per state. Successful adds the radio and unit serial numbers when they
			// are known, a blank line, and then the success line.
			switch (state)
			{
				case State.Cancelled:
					summary.Add(ConfRadio.Resources.Summary.StateCancelled);
					break;

				case State.Failed:
					summary.Add(ConfRadio.Resources.Summary.StateFailed);
					break;

				case State.NotStarted:
					summary.Add(ConfRadio.Resources.Summary.StateNotStarted);
					break;

				case State.Running:
					summary.Add(ConfRadio.Resources.Summary.StateRunning);
					break;

				case State.ConnectionSuccessful:
					summary.Add(ConfRadio.Resources.Summary.StateConnectionSuccessful);
					break;

				case State.DetectionSuccessful:
					summary.Add(ConfRadio.Resources.Summary.StateDetectionSuccessful);
					break;

				case State.Successful:
					// {0,-30} left-aligns each label in 30 characters, so the colons line up.
					string format = "{0,-30} : {1}";
					if (!String.IsNullOrEmpty(Parameters.SerialNumber)) summary.Add(string.Format(format, ConfRadio.Resources.Summary.RadioSerialNumber, Parameters.SerialNumber));
					if (!String.IsNullOrEmpty(gnssUnit.SerialNumber)) summary.Add(string.Format(format, ConfRadio.Resources.Summary.UnitSerialNumber, gnssUnit.SerialNumber));
					summary.Add("");
					summary.Add(ConfRadio.Resources.Summary.StateSuccessful);
					break;
			}
		}

		protected virtual void AddFrequencySummary()
		{
			// A direction is printed only if the radio type has it and the channel enables it.
			bool txOK = (radioType == TxRxType.Tx) || (radioType == TxRxType.TxRx);
			bool rxOK = (radioType == TxRxType.Rx) || (radioType == TxRxType.TxRx);

			foreach (RadioFrequencyChannel channel in Frequencies)
			{
				bool txEnabled = txOK && channel.TXEnabled;
				bool rxEnabled = rxOK && channel.RXEnabled;

				if (txEnabled || rxEnabled)
				{
					string line = string.Format(ConfRadio.Resources.Summary.ChannelFormat, channel.Channel);

					// Each column is 18 characters wide: two spaces, an 8-character number such as
					// "430.0125", and " MHz(TX)".
					if (txEnabled) line += string.Format("  {0,8:##0.0000} MHz(TX)", channel.TX);

					if (rxEnabled)
					{
						if (!txEnabled)
						{
							// On a TxRx radio, a channel with RX only gets 18 spaces in place of
							// the TX column, so RX stays aligned. Rx-only radios get no padding.
							if (txOK) line += new string(' ', 18);
						}

						line += string.Format("  {0,8:##0.0000} MHz(RX)", channel.RX);
					}

					summary.Add(line);
				}
			}
		}

		protected void CreateLog()
		{
			bool startNewLog = true;
			bool needsToBeBackuped = false;

			try
			{
				FileInfo info = new FileInfo(LogFilePath);
				// A new log is started when the file is missing or over 204800 bytes. If this
				// check throws, the defaults start a fresh log without a backup.
				startNewLog = (!info.Exists) || (info.Length > 204800);
				needsToBeBackuped = startNewLog && info.Exists;
			}
			catch {}

			// Only an existing oversized log is moved aside. It replaces any earlier .bak file.
			if (needsToBeBackuped) BackupLog();

			if (startNewLog)
			{
				try
				{
					if (!Directory.Exists(LogFileFolder)) Directory.CreateDirectory(LogFileFolder);
					// Opening without append creates or truncates the file, which is then closed
					// empty.
					StreamWriter writer = new StreamWriter(LogFilePath);
					writer.Close();
				}
				catch {}
			}
			else
			{
				// A dashed separator, with no timestamp, between runs in a log that is being kept.
				LogText(new string('-', 80), false);
			}

			// The invariant long date and the three-part assembly version head each run. The user
			// object's own text is added after the version.
			LogText(DateTime.Now.ToString("D", DateTimeFormatInfo.InvariantInfo));
			Version version = Assembly.GetExecutingAssembly().GetName().Version;
			LogText(string.Format("ConfRadio V{0} / {1}", version.ToString(3), User.CurrentUser));
		}

		protected void BackupLog()
		{
			try
			{
				if (File.Exists(LogFilePath))
				{
					string destinationFileName = LogFilePath + ".bak";
					// The old backup is deleted first, because File.Move does not overwrite an
					// existing file.
					if (File.Exists(destinationFileName)) File.Delete(destinationFileName);
					File.Move(LogFilePath, destinationFileName);
				}
			}
			catch {}
		}

		protected void LogText(string text, bool logTime)
		{
			try
			{
				// The file is opened in append mode and closed on each call, so every line reaches
				// disk. Any IO error drops the line and the run continues.
				StreamWriter writer = new StreamWriter(LogFilePath, true);

				if (logTime)
				{
					// Invariant long-time pattern, giving hours, minutes and seconds.
					string time = DateTime.Now.ToString("T", DateTimeFormatInfo.InvariantInfo);
					writer.WriteLine(time + " | " + text);
				}
				else
				{
					writer.WriteLine(text);
				}

				writer.Close();
			}
			catch {}
		}

		protected void LogText(string text)
		{
			LogText(text, true);
		}

		// ------------------------------------------------------------------
		#endregion

		#region Programming steps management
		// ------------------------------------------------------------------

		protected struct ProgrammingStepItem
		{
			/// <summary>
			/// Step selects the handler. ResponseWhenSuccess replaces any success status, which is
			/// how a step can report CONNECTOK, DETECTOK or ENDOK. Response holds the last status
			/// and starts as PENDING.
			/// </summary>
			public ProgrammingStepEnum Step;
			public ResponseStatus ResponseWhenSuccess;
			public ResponseStatus Response;
		}

		/// <summary>
		/// A step's position in this list is its request id.
		/// </summary>
		List<ProgrammingStepItem> programmingSteps = new List<ProgrammingStepItem>();

		protected List<ProgrammingStepItem> ProgrammingSteps
		{
			get { return programmingSteps; }
		}

		public void ClearProgrammingSteps()
		{
			programmingSteps.Clear();
		}

		public void AddProgrammingStep(ProgrammingStepEnum step)
		{
			// A plain OK means "go on". Passing ENDOK for the last step instead makes
			// OnResponseReceived mark the run Successful.
			AddProgrammingStep(step, ResponseStatus.OK);
		}

		public void AddProgrammingStep(ProgrammingStepEnum step, ResponseStatus success)
		{
			ProgrammingStepItem item;

			item.Step = step;
			item.ResponseWhenSuccess = success;
			// The struct is filled field by field, so all three fields must be assigned before it
			// is added.
			item.Response = ResponseStatus.PENDING;

			programmingSteps.Add(item);
		}

		public bool ProgrammingStepFailed(ProgrammingStepEnum step)
		{
			// Checks only the first entry with this step. Returns false when the step is not
			// listed or has not failed.
			foreach (ProgrammingStepItem item in programmingSteps)
			{
				if (item.Step == step) return Failed(item.Response);
			}

			return false;
		}

		protected virtual void SetProgrammingSteps()
		{
			// An override that calls the base starts from an empty list and then adds its steps in
			// order.
			ClearProgrammingSteps();
		}

		protected ResponseStatus DoProgrammingStep(ProgrammingStepEnum step, ProgrammingStatus status)
		{
			// Routes a step to its handler. Any step without a case gives NOK.
			switch (step)
			{
				case ProgrammingStepEnum.UnitGetIdentification:
					return UnitGetIdentification(status);

				case ProgrammingStepEnum.UnitGetPortToPC:
					return UnitGetPortToPC(status);

				case ProgrammingStepEnum.UnitGetPortToRadio:
					return UnitGetPortToRadio(status);

				case ProgrammingStepEnum.UnitSetPortToRadio:
					return UnitSetPortToRadio(status);

				case ProgrammingStepEnum.UnitResetPortToRadio:
					return UnitResetPortToRadio(status);

				case ProgrammingStepEnum.UnitResetPortModeToRadio:
					return UnitResetPortModeToRadio(status);

				case ProgrammingStepEnum.UnitResetPortBaudRateToRadio:
					return UnitResetPortBaudRateToRadio(status);

				case ProgrammingStepEnum.UnitResetPortRtsCtsToRadio:
					return UnitResetPortRtsCtsToRadio(status);

				case ProgrammingStepEnum.UnitEnableChainToRadio:
					return UnitEnableChainToRadio(status);

				case ProgrammingStepEnum.UnitDisableChainToRadio:
					return UnitDisableChainToRadio(status);

				case ProgrammingStepEnum.UnitPowerOnRadio:
					return UnitPowerOnRadio(status);

				case ProgrammingStepEnum.UnitPowerOffRadio:
					return UnitPowerOffRadio(status);

				case ProgrammingStepEnum.UnitInitRadio:
					return UnitInitRadio(status);

				case ProgrammingStepEnum.UnitSelectRadio:
					return UnitSelectRadio(status);

				case ProgrammingStepEnum.UnitCheckRadio:
					return UnitCheckRadio(status);

				case ProgrammingStepEnum.UnitSetRadioPower:
					return UnitSetRadioPower(status);

				case ProgrammingStepEnum.UnitRestart:
					return UnitRestart(status);

				case ProgrammingStepEnum.EnableBinaryAdapter:
					return EnableBinaryAdapter(status);

				case ProgrammingStepEnum.DisableBinaryAdapter:
					return DisableBinaryAdapter(status);

				case ProgrammingStepEnum.UnitSetRadioCommandMode:
					return UnitSetRadioCommandMode(status);

				case ProgrammingStepEnum.RadioSetCommandMode:
					return RadioSetCommandMode(status);

				case ProgrammingStepEnum.RadioGetOperationMode:
					return RadioGetOperationMode(status);

				case ProgrammingStepEnum.RadioGetFrequencyBW:
					return RadioGetFrequencyBW(status);

				case ProgrammingStepEnum.RadioGetChannelSpacing:
					return RadioGetChannelSpacing(status);

				case ProgrammingStepEnum.RadioGetChannelTable:
					return RadioGetChannelTable(status);

				case ProgrammingStepEnum.RadioGetChannelNumber:
					return RadioGetChannelNumber(status);

				case ProgrammingStepEnum.RadioGetOwner:
					return RadioGetOwner(status);

				case ProgrammingStepEnum.RadioGetCallSign:
					return RadioGetCallSign(status);

				case ProgrammingStepEnum.RadioGetCallSignActivation:
					return RadioGetCallSignActivation(status);

				case ProgrammingStepEnum.RadioGetProtocol:
					return RadioGetProtocol(status);

				case ProgrammingStepEnum.RadioGetAirlinkSpeed:
					return RadioGetAirlinkSpeed(status);

				case ProgrammingStepEnum.RadioGetScrambling:
					return RadioGetScrambling(status);

				case ProgrammingStepEnum.RadioGetSquelch:
					return RadioGetSquelch(status);

				case ProgrammingStepEnum.RadioGetFEC:
					return RadioGetFEC(status);

                case ProgrammingStepEnum.RadioGetTxPower:
                    return RadioGetTxPower(status);

                case ProgrammingStepEnum.RadioGetTxPowerLimit:
                    return RadioGetTxPowerLimit(status);

                case ProgrammingStepEnum.RadioGetCSMA:
                    return RadioGetCSMA(status);

				case ProgrammingStepEnum.RadioGetAirlinkModulation:
					return RadioGetAirlinkModulation(status);

				case ProgrammingStepEnum.RadioGetCountryCode:
					return RadioGetCountryCode(status);

				case ProgrammingStepEnum.RadioGetRSSIThreshold:
					return RadioGetRSSIThreshold(status);

				case ProgrammingStepEnum.RadioGetIdentification:
					return RadioGetIdentification(status);

				case ProgrammingStepEnum.RadioGetVersion:
					return RadioGetVersion(status);

				case ProgrammingStepEnum.RadioGetDateOfLastConfig:
					return RadioGetDateOfLastConfig(status);

				case ProgrammingStepEnum.RadioSetOperationMode:
					return RadioSetOperationMode(status);

				case ProgrammingStepEnum.RadioSetChannelSpacing:
					return RadioSetChannelSpacing(status);

				case ProgrammingStepEnum.RadioSetFrequencyBW:
					return RadioSetFrequencyBW(status);

				case ProgrammingStepEnum.RadioSetAccessLevel:
					return RadioSetAccessLevel(status);

				case ProgrammingStepEnum.RadioSetChannelTable:
					return RadioSetChannelTable(status);

				case ProgrammingStepEnum.RadioSetChannelNumber:
					return RadioSetChannelNumber(status);

				case ProgrammingStepEnum.RadioSetChannelNumberByDefault:
					return RadioSetChannelNumberByDefault(status);

				case ProgrammingStepEnum.RadioSetOwner:
					return RadioSetOwner(status);

				case ProgrammingStepEnum.RadioSetCallSign:
					return RadioSetCallSign(status);

				case ProgrammingStepEnum.RadioSetCallSignActivation:
					return RadioSetCallSignActivation(status);

				case ProgrammingStepEnum.RadioSetProtocol:
					return RadioSetProtocol(status);

				case ProgrammingStepEnum.RadioSetAirlinkSpeed:
					return RadioSetAirlinkSpeed(status);

				case ProgrammingStepEnum.RadioSetScrambling:
					return RadioSetScrambling(status);

				case ProgrammingStepEnum.RadioSetSquelch:
					return RadioSetSquelch(status);

				case ProgrammingStepEnum.RadioSetFEC:
					return RadioSetFEC(status);

				case ProgrammingStepEnum.RadioSetPortBaudRate:
					return RadioSetPortBaudRate(status);

                case ProgrammingStepEnum.RadioSetTxPower:
                    return RadioSetTxPower(status);

                case ProgrammingStepEnum.RadioSetTxPowerLimit:
                    return RadioSetTxPowerLimit(status);

                case ProgrammingStepEnum.RadioSetCSMA:
                    return RadioSetCSMA(status);

				case ProgrammingStepEnum.RadioSetAirlinkModulation:
					return RadioSetAirlinkModulation(status);

				case ProgrammingStepEnum.RadioSetCountryCode:
					return RadioSetCountryCode(status);

				case ProgrammingStepEnum.RadioSetRSSIThreshold:
					return RadioSetRSSIThreshold(status);

				case ProgrammingStepEnum.RadioSetIdentification:
					return RadioSetIdentification(status);

				case ProgrammingStepEnum.RadioSetDateOfLastConfig:
					return RadioSetDateOfLastConfig(status);

				case ProgrammingStepEnum.RadioProgram:
					return RadioProgram(status);

				case ProgrammingStepEnum.RadioSetNormalMode:
					return RadioSetNormalMode(status);

				default:
					return ResponseStatus.NOK;
			}
		}

		protected State SendProgrammingRequest(int requestID)
		{
			ProgrammingStatus status;
			status.Sending = true;
			status.Response = String.Empty;
			// Reset before every step. A step's sending code can set it again to let the run go on
			// after that step fails.
			ContinueOnFailure = false;

			// Set before the step runs, so a step that calls SetEOL itself overrides this for its
			// own command.
			SetEOL("\r\n");
			ResponseStatus response = DoProgrammingStep(programmingSteps[requestID].Step, status);

			switch (response)
			{
				case ResponseStatus.SKIP:
					// A skipped step sends nothing, and the next one is tried at once by
					// recursion, without resetting try or stage. For example, if steps 3 and 4
					// skip, step 5 sends and currentRequest ends at 5.
					return SendProgrammingRequest(currentRequest = currentRequest + 1);

				case ResponseStatus.PENDING:
					return State.Running;

				default:
					// While sending, any status other than SKIP or PENDING means the step could
					// not send, so the run fails.
					return State.Failed;
			}
		}

		protected ResponseStatus CheckProgrammingResponse(int requestID, string response)
		{
			ProgrammingStatus status;
			status.Sending = false;
			status.Response = response;

			// List indexing returns a copy of the struct, so the updated item must be written back
			// for ProgrammingStepFailed to see it.
			ProgrammingStepItem item = programmingSteps[requestID];
			item.Response = DoProgrammingStep(item.Step, status);
			programmingSteps[requestID] = item;

			// The flags are updated only on success. The status returned is then the step's
			// ResponseWhenSuccess, not the raw one.
			if (Succeeded(item.Response))
			{
				switch (item.Step)
				{
					case ProgrammingStepEnum.UnitSetPortToRadio:
						IsUnitSetPortToRadio = true;
						break;

					case ProgrammingStepEnum.UnitResetPortToRadio:
						IsUnitSetPortToRadio = false;
						break;

					case ProgrammingStepEnum.UnitEnableChainToRadio:
						IsUnitEnableChainToRadio = true;
						break;

					case ProgrammingStepEnum.UnitDisableChainToRadio:
						IsUnitEnableChainToRadio = false;
						break;

					// These three single-setting resets change no flag.
					case ProgrammingStepEnum.UnitResetPortModeToRadio:
						break;

					case ProgrammingStepEnum.UnitResetPortBaudRateToRadio:
						break;

					case ProgrammingStepEnum.UnitResetPortRtsCtsToRadio:
						break;

					case ProgrammingStepEnum.UnitSetRadioCommandMode:
					case ProgrammingStepEnum.RadioSetCommandMode:
						IsRadioSetCommandMode = true;
						break;

					case ProgrammingStepEnum.RadioSetNormalMode:
						IsRadioSetCommandMode = false;
						break;

				}

                return item.ResponseWhenSuccess;
			}
            else
            {
                // Non-success statuses such as NOK, TRYAGAIN and NEXTSTAGE pass through unchanged
                // for OnResponseReceived to act on.
                return item.Response;
            }
		}

		public virtual ResponseStatus UnitGetIdentification(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(ConfRadio.Resources.Unit.GetIdentification);
				DataBuffer = new DataBufferPashr("$PASHR,");
				SendRequest(PM500.CommandQ("RID"));
				return ResponseStatus.PENDING;
			}
			else
			{
				string response = status.Response;
				string serialNumber = "";

				// A negative reply fails at once, before any parsing.
				if (CheckString(response, "$PASHR,NAK")) return ResponseStatus.NOK;

                // For the unit type compared here, only a firmware version is read, and no serial
                // number. Every other unit must yield a serial number. Any parse failure gives
                // NOK.
                if (this.GNSSUnit == ConfRadio.GNSSUnit.PFLite)
                {
                    string firmwareVersion = "";

                    if (MB500.ReadFirmwareVersion(response, ref firmwareVersion))
                    {
                        this.GNSSUnit.FirmwareVersion = firmwareVersion;
                        return ResponseStatus.OK;
                    }
                }
                else if (PM500.ReadSerialNumber(response, ref serialNumber))
				{
					gnssUnit.SerialNumber = serialNumber;
					return ResponseStatus.OK;
				}

				return ResponseStatus.NOK;
			}
		}

		public virtual ResponseStatus UnitGetPortToPC(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(ConfRadio.Resources.Unit.GetPortToPC);
				DataBuffer = new DataBufferPashr("$PASHR,");
				// This query is sent after a 1000 delay, while identification is sent at once.
				SendRequest(1000, PM500.CommandQ("PRT"));
				return ResponseStatus.PENDING;
			}
			else
			{
				string response = status.Response;
				if (CheckString(response, "$PASHR,NAK")) return ResponseStatus.NOK;
				if (!PM500.ReadComPortInfo(response)) return ResponseStatus.NOK;
				return ResponseStatus.OK;
			}
		}

		public virtual ResponseStatus UnitGetPortToRadio(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				// The progress text is printed only on stage 1. The later stages print an empty
				// string.
				OutputText(CurrentRequestStage == 1? string.Format(Unit.GetPortToRadio, PortName) : "");
				DataBuffer = new DataBufferPashr("$PASHR,");
				// Three stages read mode, baud rate code and RTS/CTS one command at a time. Each
				// NEXTSTAGE makes OnResponseReceived resend this step with the stage up by one.
				switch (CurrentRequestStage)
				{
					case 1:
						SendRequest(PM500.CommandQ(string.Format("MDP,{0}", PortName)));
						break;

					case 2:
						SendRequest(PM500.CommandQ(string.Format("PRT,{0}", PortName)));
						break;

					case 3:
                        // For the two unit types named here, the query has no port argument. The
                        // others name the port.
                        SendRequest(PM500.CommandQ((this.GNSSUnit == ConfRadio.GNSSUnit.PM500 || this.GNSSUnit == ConfRadio.GNSSUnit.PM800)
                            ? "CTS" : string.Format("CTS,{0}", PortName)));
						break;
				}
				return ResponseStatus.PENDING;
			}
			else
			{
				string response = status.Response;
				if (CheckString(response, "$PASHR,NAK")) return ResponseStatus.NOK;

				switch (CurrentRequestStage)
				{
					case 1:
						// Each stage stores what it read into the field that UnitResetPortToRadio
						// later sends back.
						if (!PM500.ReadComPortMode(response, out portMode)) return ResponseStatus.NOK;
						return ResponseStatus.NEXTSTAGE;

					case 2:
						if (!PM500.ReadComPortBaudRateCode(response, out portBaudRateCode)) return ResponseStatus.NOK;
						return ResponseStatus.NEXTSTAGE;

					case 3:
						if (!PM500.ReadComPortRtsCts(response, out portRtsCts)) return ResponseStatus.NOK;
						return ResponseStatus.OK;
						
						default:
						return ResponseStatus.NOK;
				}
			}
		}

		public virtual ResponseStatus UnitSetPortToRadio(ProgrammingStatus status)
		{
			if (status.Sending)
			{
                // Only the unit type compared here is switched, to fixed port A with a 1000 delay.
                // Every other unit returns SKIP, so SendProgrammingRequest moves straight to the
                // next step.
                if (this.GNSSUnit == ConfRadio.GNSSUnit.PFLite)
                {
				    OutputText(string.Format(Unit.SetPortToRadio, "A"));
				    DataBuffer = new DataBufferPashr("$PASHR,");
				    SendRequest(1000, PM500.CommandS("SPD,A,7"));
				    return ResponseStatus.PENDING;
                }
                else
                {
                    return ResponseStatus.SKIP;
                }
			}
			else
			{
				string response = status.Response;
				// Anything but the acknowledgement, including no text, gives NOK.
				if (!CheckString(response, "$PASHR,ACK")) return ResponseStatus.NOK;

				return ResponseStatus.OK;
			}
		}

		public virtual ResponseStatus UnitResetPortToRadio(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(CurrentRequestStage == 1 ? string.Format(Unit.ResetPortToRadio, PortName) : "");

				DataBuffer = new DataBufferPashr("$PASHR,");
				// The reverse of UnitGetPortToRadio: the stored mode, baud code and RTS/CTS go
				// back to the unit in three stages, each needing an acknowledgement.
				switch (CurrentRequestStage)
				{
					case 1:
						SendRequest(PM500.CommandS(string.Format("MDP,{0},{1}", PortName, PortMode)));
						break;

					case 2:
						SendRequest(PM500.CommandS(string.Format("PRT,{0},{1}", PortName, PortBaudRateCode)));
						break;

					case 3:
						SendRequest(PM500.CommandS(string.Format("CTS,{0},{1}", PortName, PortRtsCts)));
						break;
				}
				return ResponseStatus.PENDING;
			}
			else
			{
				string response = status.Response;
				switch (CurrentRequestStage)
				{
					case 1:
					case 2:
						if (!CheckString(response, "$PASHR,ACK")) return ResponseStatus.NOK;
						return ResponseStatus.NEXTSTAGE;

					case 3:
						if (!CheckString(response, "$PASHR,ACK")) return ResponseStatus.NOK;
						return ResponseStatus.OK;

					default:
						return ResponseStatus.NOK;
				}
			}
		}

		public virtual ResponseStatus UnitResetPortModeToRadio(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(CurrentRequestStage == 1? string.Format(Unit.ResetPortToRadio, PortName) : "");
				DataBuffer = new DataBufferPashr("$PASHR,");
				// Sends only the mode. The baud rate and RTS/CTS steps below each send one value,
				// so a step list can restore settings one at a time.
				SendRequest(PM500.CommandS(string.Format("MDP,{0},{1}", PortName, PortMode)));
				return ResponseStatus.PENDING;
			}
			else
			{
				string response = status.Response;
				// The single-command reset steps end on their ACK.
				if (!CheckString(response, "$PASHR,ACK")) return ResponseStatus.NOK;
				return ResponseStatus.OK;
			}
		}

		public virtual ResponseStatus UnitResetPortBaudRateToRadio(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(CurrentRequestStage == 1 ? string.Format(Unit.ResetPortToRadio, PortName) : "");
				DataBuffer = new DataBufferPashr("$PASHR,");
				SendRequest(PM500.CommandS(string.Format("PRT,{0},{1}", PortName, PortBaudRateCode)));
				return ResponseStatus.PENDING;
			}
			else
			{
				string response = status.Response;
				if (!CheckString(response, "$PASHR,ACK")) return ResponseStatus.NOK;
				return ResponseStatus.OK;
			}
		}

		public virtual ResponseStatus UnitResetPortRtsCtsToRadio(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(CurrentRequestStage == 1 ? string.Format(Unit.ResetPortToRadio, PortName) : "");
				DataBuffer = new DataBufferPashr("$PASHR,");
				SendRequest(PM500.CommandS(string.Format("CTS,{0},{1}", PortName, PortRtsCts)));
				return ResponseStatus.PENDING;
			}
			else
			{
				string response = status.Response;
				if (!CheckString(response, "$PASHR,ACK")) return ResponseStatus.NOK;
				return ResponseStatus.OK;
			}
		}

		public virtual ResponseStatus UnitEnableChainToRadio(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(CurrentRequestStage == 1 ? Unit.EnableChainToRadio : "");
				DataBuffer = new DataBufferPashr("$PASHR,");

				// Two stages send the same command with the radio port and the unit's own port in
				// swapped order. The second goes only after the first is acknowledged.
				switch (CurrentRequestStage)
				{
					case 1:
						SendRequest(PM500.CommandS(string.Format("DSY,{0},{1}", PortName, PM500.PortName)));
						break;

					case 2:
						SendRequest(PM500.CommandS(string.Format("DSY,{1},{0}", PortName, PM500.PortName)));
						break;
				}

				return ResponseStatus.PENDING;
			}
			else
			{
				string response = status.Response;

				switch (CurrentRequestStage)
				{
					case 1:
						if (!CheckString(response, "$PASHR,ACK")) return ResponseStatus.NOK;
						return ResponseStatus.NEXTSTAGE;

					case 2:
						if (!CheckString(response, "$PASHR,ACK")) return ResponseStatus.NOK;
						return ResponseStatus.OK;

					default:
						return ResponseStatus.NOK;
				}
			}
		}

		public virtual ResponseStatus UnitDisableChainToRadio(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Unit.DisableChainToRadio);
				DataBuffer = new DataBufferPashr("$PASHR,");
				// Uses a 15000 timeout instead of the default.
				SendRequest(PM500.CommandS("DSY,OFF"), 15000);
				return ResponseStatus.PENDING;
			}
			else
			{
				string response = status.Response;
				if (!CheckString(response, "$PASHR,ACK")) return ResponseStatus.NOK;
				return ResponseStatus.OK;
			}
		}

		public virtual ResponseStatus UnitPowerOnRadio(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Unit.PowerOnRadio);
				DataBuffer = new DataBufferPashr("$PASHR,");
				// Power commands go after a 1000 delay.
				SendRequest(1000, PM500.CommandS("RDP,ON"));
				return ResponseStatus.PENDING;
			}
			else
			{
				string response = status.Response;
				if (!CheckString(response, "$PASHR,ACK")) return ResponseStatus.NOK;
				return ResponseStatus.OK;
			}
		}

		public virtual ResponseStatus UnitPowerOffRadio(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Unit.PowerOffRadio);
				DataBuffer = new DataBufferPashr("$PASHR,");
				SendRequest(1000, PM500.CommandS("RDP,OFF"));
				return ResponseStatus.PENDING;
			}
			else
			{
				string response = status.Response;
				if (!CheckString(response, "$PASHR,ACK")) return ResponseStatus.NOK;
				return ResponseStatus.OK;
			}
		}
		
		public virtual ResponseStatus UnitInitRadio(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Unit.InitRadio);
				DataBuffer = new DataBufferPashr("$PASHR,");
				// Registers the radio type on the selected port, with a 1000 delay.
				SendRequest(1000, PM500.CommandS(string.Format("RDP,TYP,{0},NONE", PortName)));
				return ResponseStatus.PENDING;
			}
			else
			{
				string response = status.Response;
				if (!CheckString(response, "$PASHR,ACK")) return ResponseStatus.NOK;
				return ResponseStatus.OK;
			}
		}
		
		public virtual ResponseStatus UnitSelectRadio(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus UnitCheckRadio(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus UnitSetRadioPower(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus UnitRestart(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Unit.Restart);
				OutputText(Unit.WillRestart, OutputType.Alert);
				DataBuffer = new DataBufferPashr("$PASHR,");
				// Waits 15000 before restarting, unless the run is cancelled, in which case the
				// command goes at once.
				SendRequest(CurrentState == State.Cancelled? 0 : 15000, PM500.CommandS("INI,0"));
				return ResponseStatus.PENDING;
			}
			else
			{
				string response = status.Response;
				if (!CheckString(response, "$PASHR,ACK")) return ResponseStatus.NOK;
				return ResponseStatus.OK;
			}
		}

		public virtual ResponseStatus EnableBinaryAdapter(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus DisableBinaryAdapter(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus UnitSetRadioCommandMode(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioSetCommandMode(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioGetChannelSpacing(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioGetOperationMode(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioGetFrequencyBW(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioSetScrambling(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioGetChannelTable(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioGetChannelNumber(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioGetOwner(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioGetCallSign(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioGetCallSignActivation(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioGetProtocol(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioGetAirlinkSpeed(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioGetScrambling(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioGetSquelch(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioGetFEC(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioSetFEC(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioSetPortBaudRate(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

        public virtual ResponseStatus RadioGetTxPower(ProgrammingStatus status)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public virtual ResponseStatus RadioGetTxPowerLimit(ProgrammingStatus status)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public virtual ResponseStatus RadioGetCSMA(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioGetAirlinkModulation(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioGetCountryCode(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioGetRSSIThreshold(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioGetIdentification(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioGetVersion(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioGetDateOfLastConfig(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioSetOperationMode(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioSetChannelSpacing(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioSetFrequencyBW(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioSetAccessLevel(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioSetChannelTable(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioSetChannelNumber(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioSetChannelNumberByDefault(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioSetOwner(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioSetCallSign(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioSetCallSignActivation(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioSetProtocol(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioSetAirlinkSpeed(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioSetSquelch(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

        public virtual ResponseStatus RadioSetTxPower(ProgrammingStatus status)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public virtual ResponseStatus RadioSetTxPowerLimit(ProgrammingStatus status)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public virtual ResponseStatus RadioSetCSMA(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioSetAirlinkModulation(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioSetCountryCode(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioSetRSSIThreshold(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioSetIdentification(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioSetDateOfLastConfig(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioProgram(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual ResponseStatus RadioSetNormalMode(ProgrammingStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		// ------------------------------------------------------------------
		#endregion
	}
}
