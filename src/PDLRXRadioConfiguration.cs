/*
 * Reads and rewrites the settings of a receive-only radio behind a GNSS unit, using byte commands
 * built and parsed by the PacCrest helper and unit commands built by PM500. SetProgrammingSteps
 * fixes the order: connect through the unit, read every radio setting into Parameters and the
 * frequencies table, then write those values back, program the radio, return it to normal mode and
 * power it off. Each step method has two branches. When status.Sending is true it sends a request
 * and usually returns PENDING. Otherwise it checks status.Response and returns OK, NOK, NEXTSTAGE,
 * TRYAGAIN or SKIP. Multi-stage steps index the frequencies list by CurrentRequestStage, and
 * Cancel falls back to RadioSetNormalMode when IsRadioSetCommandMode is set.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace ConfRadio
{
	#region PDLRXRadioConfiguration
	/// <summary>
	/// Provides PDL-RX configuration.
	/// </summary>
	public class PDLRXRadioConfiguration : RadioConfiguration
	{
		#region Members
		/// <summary>
		/// Parameters iterator for Port X.
		/// </summary>
		protected IEnumerator<RadioParameters.BaudRateLevel> baudRateLoopPortX;

		/// <summary>
		/// Parameters of the config.
		/// </summary>
		protected PDLRXRadioParameters pdlRxParameters = new PDLRXRadioParameters();
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		public PDLRXRadioConfiguration() : base(ConfRadio.Resources.PDL.RXName, TxRxType.Rx, 0, 15)
		{
			// Every request builder and response parser below goes through PacCrest, so it must
			// exist before any step runs. The public constructor passes channel bounds 0 and 15 to
			// the base class, while derived classes supply their own name, type and bounds.
			PacCrest = new PDL();
		}

		/// <summary>
		/// Constructor used by derived classes.
		/// </summary>
		protected PDLRXRadioConfiguration(string name, TxRxType type, int minChannel, int maxChannel)
			: base(name, type, minChannel, maxChannel)
		{
			PacCrest = new PDL();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Sets the html help address for this Radio configuration.
		/// </summary>
		protected override void SetHtmlHelp()
		{
			// The page is chosen from the current unit's type, and any type not listed, including
			// None, falls back to the PM500 page.
			switch (GNSSUnit.Type)
			{
				case GNSSUnitType.PM500: htmlHelp = "htdocs/PDLRX_PM500.htm"; break;
				case GNSSUnitType.PM800: htmlHelp = "htdocs/PDLRX_PM800.htm"; break;
				case GNSSUnitType.PF500: htmlHelp = "htdocs/PDLRX_PF500.htm"; break;
				case GNSSUnitType.PF800: htmlHelp = "htdocs/PDLRX_PF800.htm"; break;
				default: htmlHelp = "htdocs/PDLRX_PM500.htm"; break;
			}
		}

		/// <summary>
		/// Sets the port names for this Radio configuration.
		/// </summary>
		protected override void SetPortNames()
		{
			// Clearing first keeps repeated calls from piling up duplicates, so "D" is always the
			// only port offered.
			portNames.Clear();
			portNames.Add("D");
		}
		#endregion

		#region GNSS compatibility
		/// <summary>
		/// Checks if the unit is compatible with this Radio configuration.
		/// </summary>
		public override bool IsSupportingUnit(GNSSUnit unit)
		{
			// These four types are the same ones SetHtmlHelp maps; any other type, None included,
			// is rejected.
			switch (unit.Type)
			{
				case GNSSUnitType.PM500:
				case GNSSUnitType.PM800:
				case GNSSUnitType.PF500:
				case GNSSUnitType.PF800:
					return true;
			}
			return false;
		}
		#endregion

		#region COM port options
		/// <inheritdoc />
		public override int UnitComPortDefaultBaudRate
		{
			get
			{
				// With no unit type selected the default is 38400; every real unit type keeps the
				// base class default.
				switch (GNSSUnit.Type)
				{
					case GNSSUnitType.None:
						return 38400;
					default:
						return base.UnitComPortDefaultBaudRate;
				}
			}
		}
		#endregion

		#region Radio data
		/// <summary>
		/// Returns a handle to the radio parameters.
		/// </summary>
		protected override RadioParameters GetParameters()
		{
			// Always hands back the one instance created with this object, so values stored by the
			// read steps are the ones the write steps send.
			return pdlRxParameters;
		}

		/// <summary>
		/// Channel spacing in kHz.
		/// </summary>
		public override double ChannelSpacing
		{
			get
			{
				// Scans the table in order and returns the kHz value of the first entry whose enum
				// equals the current setting; if no entry matches, the base value is used.
				foreach (PacificCrest.ChannelSpacing cs in PacCrest.ChannelSpacingTable)
					if (Parameters.ChannelSpacing == cs.AsEnum) return cs.Value;
				return base.ChannelSpacing;
			}
		}

		/// <summary>
		/// Allowed fine tuning (in kHz).
		/// </summary>
		/// <returns>0.0125 kHz</returns>
		public override double AllowedFineTuning
		{
			// This is a fixed step size and does not depend on unit type or channel spacing.
			get { return 0.0125; }
		}
		#endregion

		#region Baud Rates Loops
		/// <summary>
		/// Baud rates sequence for the serial Radio0 port.
		/// </summary>
		protected IEnumerable<RadioParameters.BaudRateLevel> GetBaudRateSequencePortX()
		{
			// Rates are yielded fastest first, halving at each step, so a caller walking the
			// sequence tries 38400 first and 1200 last, six rates in all.
			yield return RadioParameters.BaudRateLevel.Rate38400;
			yield return RadioParameters.BaudRateLevel.Rate19200;
			yield return RadioParameters.BaudRateLevel.Rate9600;
			yield return RadioParameters.BaudRateLevel.Rate4800;
			yield return RadioParameters.BaudRateLevel.Rate2400;
			yield return RadioParameters.BaudRateLevel.Rate1200;
		}
		#endregion

		#region Programming Sequence
		/// <summary>
		/// Sets the programming steps for the configuration.
		/// </summary>
		protected override void SetProgrammingSteps()
		{
			// Clearing first lets this be called again without appending a second copy of the
			// sequence.
			ClearProgrammingSteps();
			AddProgrammingStep(ProgrammingStepEnum.UnitDisableChainToRadio);
			AddProgrammingStep(ProgrammingStepEnum.UnitGetIdentification);
			// CONNECTOK, DETECTOK and ENDOK sit at the boundaries between the unit connection
			// steps, the radio reads and the final power off.
			AddProgrammingStep(ProgrammingStepEnum.UnitGetPortToPC, ResponseStatus.CONNECTOK);
			AddProgrammingStep(ProgrammingStepEnum.UnitPowerOnRadio);
			AddProgrammingStep(ProgrammingStepEnum.UnitInitRadio);
			AddProgrammingStep(ProgrammingStepEnum.UnitSelectRadio);
			// Command mode is requested only after the radio has been selected and checked on the
			// unit.
			AddProgrammingStep(ProgrammingStepEnum.UnitCheckRadio);
			AddProgrammingStep(ProgrammingStepEnum.UnitSetRadioCommandMode);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetVersion);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetOwner);
			// The channel table is read before the channel number, because RadioGetChannelNumber
			// only accepts numbers below frequencies.Count.
			AddProgrammingStep(ProgrammingStepEnum.RadioGetChannelTable);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetAirlinkSpeed);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetAirlinkModulation);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetProtocol);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetScrambling);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetSquelch);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetFEC);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetFrequencyBW);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetChannelNumber);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetChannelSpacing, ResponseStatus.DETECTOK);
			//working on Portx
			AddProgrammingStep(ProgrammingStepEnum.RadioSetOwner);
			// The write phase reuses the values just read into Parameters, plus any changes made
			// to them in between.
			AddProgrammingStep(ProgrammingStepEnum.RadioSetAirlinkSpeed);
			AddProgrammingStep(ProgrammingStepEnum.RadioSetProtocol);
			// Command mode is requested a second time here, after protocol and before the
			// remaining settings are written.
			AddProgrammingStep(ProgrammingStepEnum.UnitSetRadioCommandMode);
			AddProgrammingStep(ProgrammingStepEnum.RadioSetAirlinkModulation);
			// FEC comes after protocol and modulation because its control byte is built from all
			// three values.
			AddProgrammingStep(ProgrammingStepEnum.RadioSetFEC);
			AddProgrammingStep(ProgrammingStepEnum.RadioSetScrambling);
			AddProgrammingStep(ProgrammingStepEnum.RadioSetSquelch);
			AddProgrammingStep(ProgrammingStepEnum.RadioSetPortBaudRate);
			// The table is written before the channel number that selects an entry in it, and
			// RadioProgram follows all the writes.
			AddProgrammingStep(ProgrammingStepEnum.RadioSetChannelTable);
			AddProgrammingStep(ProgrammingStepEnum.RadioSetChannelNumber);
			AddProgrammingStep(ProgrammingStepEnum.RadioProgram);
			// Normal mode is restored before the radio is powered off, and power off is the last
			// step.
			AddProgrammingStep(ProgrammingStepEnum.RadioSetNormalMode);
			AddProgrammingStep(ProgrammingStepEnum.UnitPowerOffRadio, ResponseStatus.ENDOK);
		}
		#endregion

		#region Programming Requests
		/// <summary>
		/// Sends a request to the Radio Configuration.
		/// </summary>
		protected override State SendRequest(int requestID)
		{
			// The port name is copied into PacCrest before each request, because the RDP unit
			// commands embed PacCrest.PortName.
			PacCrest.PortName = PortName;
			return SendProgrammingRequest(requestID);
		}

		/// <summary>
		/// Checks the response of the Radio Configuration due to a request.
		/// </summary>
		protected override ResponseStatus CheckResponse(int requestID, string response)
		{
			// The same copy is made on the response side, so parsers that consult PacCrest see the
			// current port.
			PacCrest.PortName = PortName;
			return CheckProgrammingResponse(requestID, response);
		}

		/// <summary>
		/// Cancels the current programming task.
		/// </summary>
		public override State Cancel()
		{
			// A second Cancel returns Cancelled at once, without logging again or sending another
			// request.
			if (CurrentState != State.Cancelled)
			{
				LogText("Cancel");
				SetState(State.Cancelled);
				// A status built with Sending true makes RadioSetNormalMode take its send branch;
				// the reply is not checked here.
				ProgrammingStatus status = new ProgrammingStatus();
				status.Sending = true;
				status.Response = string.Empty;
				// Normal mode is requested only if RadioSetCommandMode has set the flag.
				if (IsRadioSetCommandMode) RadioSetNormalMode(status);
			}
			return State.Cancelled;
		}
		#endregion

		#region CheckChannelNumber
		/// <summary>
		/// Checks the frequency id for RX.
		/// </summary>
		public override bool CheckChannelNumber()
		{
			// The channel number is mapped to a list index. Any index outside 0 to Count-1, or an
			// entry with RX disabled, gives false.
			int id = GetFrequencyId(Frequencies, Parameters.ChannelNumber);
			return id >= 0 && id < Frequencies.Count && Frequencies[id].RXEnabled;
		}
		#endregion

		#region Summary
		/// <summary>
		/// Returns a summary of the configuration.
		/// </summary>
		protected override void ComputeSummary(State state)
		{
			// The list is rebuilt on every call. Radio details are appended only when state is
			// Successful; other states get only the default lines.
			summary.Clear();
			AddDefaultSummary(state);
			if (state == State.Successful)
			{
				// The label is left-aligned and padded to 30 characters, so "Owner" is followed by
				// 25 spaces, then " : " and the value.
				string format = "{0,-30} : {1}";
				summary.Add("");
				summary.Add(string.Format(format, Resources.Summary.FirmwareRevision, Parameters.FirmwareRevision));
				summary.Add(string.Format(format, Resources.Summary.Owner, Parameters.Owner));
				// Enum settings are shown through the converters' EnumValues lookups rather than
				// the raw enum names.
				summary.Add(string.Format(format, Resources.Summary.ChannelSpacing, ChannelSpacingEnumConverter.EnumValues[Parameters.ChannelSpacing]));
				summary.Add(string.Format(format, Resources.Summary.AirlinkSpeed, AirlinkSpeedEnumConverter.EnumValues[Parameters.AirlinkSpeed]));
				summary.Add(string.Format(format, Resources.Summary.AirlinkModulation, AirlinkModulationEnumConverter.EnumValues[Parameters.AirlinkModulation]));
				summary.Add(string.Format(format, Resources.Summary.Protocol, Parameters.Protocol));
				summary.Add(string.Format(format, Resources.Summary.Scrambling, Parameters.Scrambling));
				summary.Add(string.Format(format, Resources.Summary.FEC, Parameters.ForwardErrorCorrection));
				summary.Add(string.Format(format, Resources.Summary.Digisquelch, Parameters.Digisquelch));
				summary.Add(string.Format(format, Resources.Summary.BaudRate, RadioParameters.BaudRateLevelConverter.EnumValues[Parameters.BaudRate]));
				summary.Add(string.Format(format, Resources.Summary.Channel, Parameters.ChannelNumber));
				summary.Add("");
				AddFrequencySummary();
			}
		}
		#endregion

		#region ResponseStatus
		/// <summary>
		/// Enables the binary adapter.
		/// </summary>
		public override ResponseStatus EnableBinaryAdapter(ProgrammingStatus status)
		{
			// The adapter wraps the same PacCrest helper that builds requests. Both branches
			// return SKIP, so no reply is awaited.
			if (status.Sending)
			{
				SetBinaryAdapter(new PacCrestBinaryAdapter(PacCrest));
				return ResponseStatus.SKIP;
			}
			else
			{
				return ResponseStatus.SKIP;
			}
		}

		/// <summary>
		/// Disables the binary adapter.
		/// </summary>
		public override ResponseStatus DisableBinaryAdapter(ProgrammingStatus status)
		{
			// Both branches return SKIP, so this step never waits on the radio.
			if (status.Sending)
			{
				SetBinaryAdapter(null); // Return to line terminated
				return ResponseStatus.SKIP;
			}
			else
			{
				return ResponseStatus.SKIP;
			}
		}

		///<summary>
		/// Selects the Pacific Crest radio.
		/// </summary>
		public override ResponseStatus UnitSelectRadio(ProgrammingStatus status)
		{
			// The unit is told which port and radio model to use. This call also passes 12000 to
			// SendRequest, unlike most steps.
			if (status.Sending)
			{
				OutputText(Resources.Unit.SelectRadio);
				// Do not flush command response
				DataBuffer = new DataBufferPashr("$PASHR,");
				SendRequest(12000, PM500.CommandS(string.Format("RDP,TYP,{0},{1}", PacCrest.PortName, PacCrest.RadioModel)));
				return ResponseStatus.PENDING;
			}
			else if (!CheckString(status.Response, "$PASHR,ACK"))
			{
				// Any reply CheckString does not match to "$PASHR,ACK" fails the step.
				return ResponseStatus.NOK;
			}
			else
			{
				return ResponseStatus.OK;
			}
		}

		///<summary>
		/// Checks the radio.
		/// </summary>
		public override ResponseStatus UnitCheckRadio(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				// The progress text is printed only on the first try of the first stage, so
				// retries do not repeat the message.
				OutputText(CurrentRequestTry == 1 && CurrentRequestStage == 1 ? Resources.Unit.CheckRadio : "");
				// Do not flush command response
				DataBuffer = new DataBufferPashr("$PASHR,");
				SendRequest(1000, PM500.CommandQ(string.Format("RDP,PAR,{0}", PacCrest.PortName)), 50000);
				return ResponseStatus.PENDING;
			}
			else if (CheckString(status.Response, "$PASHR,NAK") && CurrentRequestTry < 3)
			{
				// A NAK on tries 1 and 2 gives TRYAGAIN, and a NAK on try 3 or later gives NOK.
				// Any reply CheckString does not match to NAK counts as success.
				return ResponseStatus.TRYAGAIN;
			}
			else if (!CheckString(status.Response, "$PASHR,NAK"))
			{
				return ResponseStatus.OK;
			}
			else
			{
				return ResponseStatus.NOK;
			}
		}

		/// <summary>
		/// Gets the channel table from the radio.
		/// </summary>
		public override ResponseStatus RadioGetChannelTable(ProgrammingStatus status)
		{
			bool rxTable;
			byte code, baseReply;
			int index;

			try
			{
				// Stages 1 to Count read the RX table, and stages Count+1 to 2×Count read the TX
				// table. With 16 frequencies, stage 5 reads RX index 4 and stage 20 reads TX index
				// 3.
				rxTable = CurrentRequestStage <= frequencies.Count;
				code = (byte)(rxTable ? 0x3A : 0x38);
				baseReply = (byte)(rxTable ? 0xBA : 0xB8);
				index = rxTable ? CurrentRequestStage : CurrentRequestStage - frequencies.Count;
				// The stage number is one-based, so it is decremented to get the zero-based table
				// index sent with the command.
				index--;
				if (status.Sending)
				{
					OutputText(CurrentRequestStage == 1 ? Resources.Radio.GetChannelTable : "");
					// Do not flush command response
					DataBuffer = new DataBufferPashr("$PASHR,");
					SendRequest(PacCrest.Command(baseReply, 8, code, (byte)index));
					return ResponseStatus.PENDING;
				}
				else if (CheckString(status.Response, "$PASHR,NAK"))
				{
					return ResponseStatus.NOK;
				}
				else
				{
					// A parse failure only raises a warning naming the index, and the stage
					// sequence carries on.
					if (!PacCrest.ReadChannelTable(status.Response, index, ref frequencies, rxTable))
					{
						if (rxTable)
							SetWarning(string.Format(Resources.Radio.CannotGetRxChannel, index));
						else
							SetWarning(string.Format(Resources.Radio.CannotGetTxChannel, index));
					}
					// An Rx radio type stops after Count stages, so its TX table is never read.
					// With 16 frequencies, stage 16 returns OK; other types go on to stage 32.
					if (radioType == TxRxType.Rx)
						return CurrentRequestStage < frequencies.Count ? ResponseStatus.NEXTSTAGE : ResponseStatus.OK;
					else
						return CurrentRequestStage < frequencies.Count * 2 ? ResponseStatus.NEXTSTAGE : ResponseStatus.OK;
				}
			}
			catch (Exception)
			{
				// Any exception while building the request or parsing the reply ends the step with
				// NOK instead of propagating.
				return ResponseStatus.NOK;
			}
		}

		/// <summary>
		/// Sets the channel table on the radio.
		/// </summary>
		public override ResponseStatus RadioSetChannelTable(ProgrammingStatus status)
		{
			bool rxTable;
			byte code, baseReply;
			RadioFrequencyChannel frequency;
			PacificCrest.Channel channel;

			try
			{
				// The stages are split as in RadioGetChannelTable, but the write codes 0x39 and
				// 0x37 are used.
				rxTable = CurrentRequestStage <= frequencies.Count;
				code = (byte)(rxTable ? 0x39 : 0x37);
				baseReply = (byte)(rxTable ? 0xB9 : 0xB7);
				if (status.Sending)
				{
					OutputText(CurrentRequestStage == 1 ? Resources.Radio.SetFreqTable : "");
					// Do not flush command response
					DataBuffer = new DataBufferPashr("$PASHR,");
					if (rxTable)
					{
						frequency = frequencies[CurrentRequestStage - 1];
						// An entry with RX disabled is sent with the channel-only constructor, so
						// no frequency comes from the entry.
						channel = frequency.RXEnabled ? new PacificCrest.Channel(frequency.Channel, frequency.RX) : new PacificCrest.Channel(frequency.Channel);
						// The channel byte goes first, then the frequency bytes from FreqByte(3)
						// down to FreqByte(0).
						SendRequest(PacCrest.Command(baseReply, 4, code, channel.ChannelByte, channel.FreqByte(3), channel.FreqByte(2), channel.FreqByte(1), channel.FreqByte(0)));
					}
					else
					{
						// For end users, each TX stage returns SKIP from the send branch, so no TX
						// entry is ever written.
						if (User.CurrentUser.Level == UserLevelEnum.EndUser)
							return ResponseStatus.SKIP;
						// TX stages are offset by Count; with 16 frequencies, stage 17 writes
						// entry 0.
						frequency = frequencies[CurrentRequestStage - frequencies.Count - 1];
						channel = frequency.TXEnabled ? new PacificCrest.Channel(frequency.Channel, frequency.TX) : new PacificCrest.Channel(frequency.Channel);
						SendRequest(PacCrest.Command(baseReply, 4, code, channel.ChannelByte, channel.FreqByte(3), channel.FreqByte(2), channel.FreqByte(1), channel.FreqByte(0)));
					}
					return ResponseStatus.PENDING;
				}
				else if (CheckString(status.Response, "$PASHR,NAK"))
				{
					return ResponseStatus.NOK;
				}
				else
				{
					// A write is confirmed only by a reply with the echoed code and status 0.
					if (!CheckString(status.Response, PacCrest.Response(baseReply, 4, baseReply, 0)))
					{
						if (rxTable)
						{
							// An entry that was enabled but refused by the radio is disabled, so
							// CheckChannelNumber and the summary see it as unusable. An entry
							// already disabled produces no warning.
							if (frequencies[CurrentRequestStage - 1].RXEnabled)
							{
								SetWarning(string.Format(Resources.Radio.CannotSetRxChannel, frequencies[CurrentRequestStage - 1].Channel));
								frequencies[CurrentRequestStage - 1].RXEnabled = false;
							}
						}
						else if (frequencies[(CurrentRequestStage - 1) % frequencies.Count].TXEnabled)
						{
							// The modulo maps a TX stage back to its entry. With 16 frequencies,
							// stage 17 gives (17−1) % 16 = 0.
							SetWarning(string.Format(Resources.Radio.CannotSetTxChannel, frequencies[(CurrentRequestStage - 1) % frequencies.Count].Channel));
							frequencies[(CurrentRequestStage - 1) % frequencies.Count].TXEnabled = false;
						}
					}
					// Termination matches RadioGetChannelTable: Count stages for an Rx radio type,
					// 2×Count otherwise.
					if (radioType == TxRxType.Rx)
						return CurrentRequestStage < frequencies.Count ? ResponseStatus.NEXTSTAGE : ResponseStatus.OK;
					else
						return CurrentRequestStage < frequencies.Count * 2 ? ResponseStatus.NEXTSTAGE : ResponseStatus.OK;
				}
			}
			catch (Exception)
			{
				return ResponseStatus.NOK;
			}
		}

		///<summary>
		/// Sets the radio into command mode on the PPU.
		///</summary>
		public override ResponseStatus UnitSetRadioCommandMode(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.SetCommandMode);
				// Do not flush command response
				DataBuffer = new DataBufferPashr("$PASHR,");
				// The unit is asked to put the radio on PacCrest.PortName into command mode, and
				// success requires an ACK reply.
				SendRequest(PM500.CommandS(string.Format("RDP,CMD,{0},{1}", PacCrest.PortName, PacCrest.RadioModel)));
				return ResponseStatus.PENDING;
			}
			else if (!CheckString(status.Response, "$PASHR,ACK"))
			{
				return ResponseStatus.NOK;
			}
			else
			{
				return ResponseStatus.OK;
			}
		}

		///<summary>
		/// Sets the radio into command mode.
		///</summary>
		public override ResponseStatus RadioSetCommandMode(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.SetCommandMode);
				// The pauses come before, between and after the two "+++" sends, so the send
				// branch blocks the calling thread for about 4.5 seconds.
				Thread.Sleep(1500);
				// The line ending is cleared before each "+++" so that nothing is appended to the
				// escape sequence.
				SetEOL("");
				SendRequest("+++");
				Thread.Sleep(1500);
				SetEOL("");
				SendRequest("+++");
				Thread.Sleep(1500);
				// This only adds a line break to the visible output when an output manager is
				// attached.
				if (OutputManager != null) OutputManager.OutputText("\r\n", OutputType.Result);
				// Setting this flag is what makes Cancel try to restore normal mode.
				IsRadioSetCommandMode = true;
				// Both branches return SKIP, so no reply to "+++" is checked.
				return ResponseStatus.SKIP;
			}
			else
			{
				return ResponseStatus.SKIP;
			}
		}

		///<summary>
		/// Gets the radio version.
		///</summary>
		public override ResponseStatus RadioGetVersion(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.GetVersion);
				// Do not flush command response
				DataBuffer = new DataBufferPashr("$PASHR,");
				SendRequest(PacCrest.Command(0xB3, 5, (byte)'3'));
				return ResponseStatus.PENDING;
			}
			else
			{
				string output = "";
				// The version text is stored only if PacCrest.ReadVersion parses the reply;
				// otherwise the step fails and FirmwareRevision is left as it was.
				if (PacCrest.ReadVersion(status.Response, ref output))
				{
					Parameters.FirmwareRevision = output;
					return ResponseStatus.OK;
				}
				else
				{
					return ResponseStatus.NOK;
				}
			}
		}

		///<summary>
		/// Gets the owner string from the radio.
		/// </summary>
		public override ResponseStatus RadioGetOwner(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.GetOwner);
				// Do not flush command response
				DataBuffer = new DataBufferPashr("$PASHR,");
				SendRequest(PacCrest.Command(0xC1, 19, (byte)'A'));
				return ResponseStatus.PENDING;
			}
			else
			{
				string owner = "";
				// The owner string is stored only if PacCrest.ReadOwner parses the reply.
				if (PacCrest.ReadOwner(status.Response, ref owner))
				{
					Parameters.Owner = owner;
					return ResponseStatus.OK;
				}
				else
				{
					return ResponseStatus.NOK;
				}
			}
		}

		///<summary>
		/// Gets the Airlink speed from the radio
		///</summary>
		public override ResponseStatus RadioGetAirlinkSpeed(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.GetAirlinkSpeed);
				// Do not flush command response
				DataBuffer = new DataBufferPashr("$PASHR,");
				SendRequest(PacCrest.Command(0x86, 4, 0x06));
				return ResponseStatus.PENDING;
			}
			else
			{
				// Each enum value is turned into its expected reply through CtrlByte, and the
				// first match is stored. A reply that matches no value fails the step.
				foreach (AirlinkSpeedEnum speed in Enum.GetValues(typeof(AirlinkSpeedEnum)))
				{
					if (CheckString(status.Response, PacCrest.Response(0x86, 4, 0x86, PacCrest.CtrlByte(speed))))
					{
						Parameters.AirlinkSpeed = speed;
						return ResponseStatus.OK;
					}
				}
				return ResponseStatus.NOK;
			}
		}

		///<summary>
		/// Gets the Airlink modulation from the radio
		///</summary>
		public override ResponseStatus RadioGetAirlinkModulation(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.GetAirlinkModulation);
				// Do not flush command response
				DataBuffer = new DataBufferPashr("$PASHR,");
				SendRequest(PacCrest.Command(0xAC, 4, 0x2C));
				return ResponseStatus.PENDING;
			}
			else
			{
				// The decoding works as for airlink speed: each modulation value is tried in enum
				// order and the first match wins.
				foreach (AirlinkModulationEnum modulation in Enum.GetValues(typeof(AirlinkModulationEnum)))
				{
					if (CheckString(status.Response, PacCrest.Response(0xAC, 4, 0xAC, PacCrest.CtrlByte(modulation))))
					{
						Parameters.AirlinkModulation = modulation;
						return ResponseStatus.OK;
					}
				}
				return ResponseStatus.NOK;
			}
		}

		///<summary>
		/// Gets the protocol from the radio
		///</summary>
		public override ResponseStatus RadioGetProtocol(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.GetProtocol);
				// Do not flush command response
				DataBuffer = new DataBufferPashr("$PASHR,");
				SendRequest(PacCrest.Command(0x88, 4, 0x08));
				return ResponseStatus.PENDING;
			}
			else
			{
				// Protocol replies are decoded by the same try-every-enum-value loop.
				foreach (ProtocolEnum protocol in Enum.GetValues(typeof(ProtocolEnum)))
				{
					if (CheckString(status.Response, PacCrest.Response(0x88, 4, 0x88, PacCrest.CtrlByte(protocol))))
					{
						Parameters.Protocol = protocol;
						return ResponseStatus.OK;
					}
				}
				return ResponseStatus.NOK;
			}
		}

		///<summary>
		/// Gets the scrambling from the radio
		///</summary>
		public override ResponseStatus RadioGetScrambling(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.GetScrambling);
				// The flag is raised before sending; RadioSetScrambling sets the same flag.
				ContinueOnFailure = true;
				// Do not flush command response
				DataBuffer = new DataBufferPashr("$PASHR,");
				// 60000 is passed with this request, unlike the other reads, which pass no such
				// value.
				SendRequest(PacCrest.Command(0x8C, 4, 0x0C), 60000);
				return ResponseStatus.PENDING;
			}
			else
			{
				// Status byte 0 means Off and 1 means On; any other byte fails the step.
				if (CheckString(status.Response, PacCrest.Response(0x8C, 4, 0x8C, 0)))
				{
					Parameters.Scrambling = OnOff.Off;
					return ResponseStatus.OK;
				}
				else if (CheckString(status.Response, PacCrest.Response(0x8C, 4, 0x8C, 1)))
				{
					Parameters.Scrambling = OnOff.On;
					return ResponseStatus.OK;
				}
				return ResponseStatus.NOK;
			}
		}

		///<summary>
		/// Gets the digisquelch from the radio
		///</summary>
		public override ResponseStatus RadioGetSquelch(ProgrammingStatus status)
		{
			byte i;

			if (status.Sending)
			{
				OutputText(Resources.Radio.GetSquelch);
				// Do not flush command response
				DataBuffer = new DataBufferPashr("$PASHR,");
				SendRequest(PacCrest.Command(0xAA, 4, 0x2A));
				return ResponseStatus.PENDING;
			}
			else
			{
				// Only levels 0 to 3 are tried, and PacCrest.SquelchLevel maps the matching byte
				// to the stored setting.
				for (i = 0; i < 4; i++)
				{
					if (CheckString(status.Response, PacCrest.Response(0xAA, 4, 0xAA, i)))
					{
						Parameters.Digisquelch = PacCrest.SquelchLevel(i);
						return ResponseStatus.OK;
					}
				}
				return ResponseStatus.NOK;
			}
		}

		///<summary>
		/// Gets the FEC from the radio
		///</summary>
		public override ResponseStatus RadioGetFEC(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.GetFEC);
				// Do not flush command response
				DataBuffer = new DataBufferPashr("$PASHR,");
				SendRequest(PacCrest.Command(0x8A, 4, 0x0A));
				return ResponseStatus.PENDING;
			}
			else
			{
				// Byte 0 means Off, while bytes 1 and 2 both mean On, so which of the two the
				// radio reported is not kept.
				if (CheckString(status.Response, PacCrest.Response(0x8A, 4, 0x8A, 0)))
				{
					Parameters.ForwardErrorCorrection = OnOff.Off;
					return ResponseStatus.OK;
				}
				else if (CheckString(status.Response, PacCrest.Response(0x8A, 4, 0x8A, 0x01))
					|| CheckString(status.Response, PacCrest.Response(0x8A, 4, 0x8A, 0x02)))
				{
					Parameters.ForwardErrorCorrection = OnOff.On;
					return ResponseStatus.OK;
				}
				return ResponseStatus.NOK;
			}
		}

		/// <summary>
		/// Gets the channel spacing from the radio.
		/// </summary>
		public override ResponseStatus RadioGetChannelSpacing(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.GetChannelSpacing);
				// Do not flush command response
				DataBuffer = new DataBufferPashr("$PASHR,");
				SendRequest(PacCrest.Command(0xB6, 4, 0x36));
				return ResponseStatus.PENDING;
			}
			else
			{
				// Channel spacing is decoded by comparing the reply against each table entry's
				// StatusByte, and the first match is stored.
				foreach (PacificCrest.ChannelSpacing cs in PacCrest.ChannelSpacingTable)
				{
					if (CheckString(status.Response, PacCrest.Response(0xB6, 4, 0xB6, cs.StatusByte)))
					{
						Parameters.ChannelSpacing = cs.AsEnum;
						return ResponseStatus.OK;
					}
				}
				return ResponseStatus.NOK;
			}
		}

		/// <summary>
		/// Gets the frequency bandwidth from the radio.
		/// </summary>
		public override ResponseStatus RadioGetFrequencyBW(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.GetRfBand);
				// Do not flush command response
				DataBuffer = new DataBufferPashr("$PASHR,");
				SendRequest(PacCrest.Command(0xB5, 4, 0x35));
				return ResponseStatus.PENDING;
			}
			else
			{
				// The matching band sets lowestFrequency and highestFrequency; if no band matches,
				// neither is changed.
				foreach (PacificCrest.RFBand band in PacCrest.RFBandTable)
				{
					if (CheckString(status.Response, PacCrest.Response(0xB5, 4, 0xB5, band.StatusByte)))
					{
						lowestFrequency = band.Lowest;
						highestFrequency = band.Highest;
						return ResponseStatus.OK;
					}
				}
				return ResponseStatus.NOK;
			}
		}

		///<summary>
		/// Gets the channel number from the radio
		///</summary>
		public override ResponseStatus RadioGetChannelNumber(ProgrammingStatus status)
		{
			byte i;

			if (status.Sending)
			{
				OutputText(Resources.Radio.GetChannelNumber);
				// Do not flush command response
				DataBuffer = new DataBufferPashr("$PASHR,");
				SendRequest(PacCrest.Command(0x84, 4, 0x04));
				return ResponseStatus.PENDING;
			}
			else if (CheckString(status.Response, "$PASHR,ACK"))
			{
				return ResponseStatus.NOK;
			}
			else
			{
				// Channel numbers 0 to Count-1 are tried, so the channel table must already be
				// loaded for a match to be found.
				for (i = 0; i < frequencies.Count; i++)
				{
					if (CheckString(status.Response, PacCrest.Response(0x84, 4, 0x84, i)))
					{
						Parameters.ChannelNumber = i;
						return ResponseStatus.OK;
					}
				}
				return ResponseStatus.NOK;
			}
		}

		///<summary>
		/// Sets the scrambling on the radio
		///</summary>
		public override ResponseStatus RadioSetScrambling(ProgrammingStatus status)
		{
			int timeOut;

			if (status.Sending)
			{
				OutputText(Resources.Radio.SetScrambling);
				// Do not flush command response
				DataBuffer = new DataBufferPashr("$PASHR,");
				ContinueOnFailure = true;
				// Direct-to-radio use gets 15000 and any unit gets 80000. The value is compared by
				// equality with the static DirectToRadio instance.
				timeOut = (GNSSUnit == ConfRadio.GNSSUnit.DirectToRadio) ? 15000 : 80000;
				SendRequest(PacCrest.Command(0x8B, 4, 0x0B, PacCrest.CtrlByte(Parameters.Scrambling)), timeOut);
				return ResponseStatus.PENDING;
			}
			else
			{
				// As with the other writes, success requires a reply with status byte 0.
				if (!CheckString(status.Response, PacCrest.Response(0x8B, 4, 0x8B, 0)))
				{
					return ResponseStatus.NOK;
				}
				else
				{
					return ResponseStatus.OK;
				}
			}
		}

		///<summary>
		/// Sets the airlink speed on the radio
		///</summary>
		public override ResponseStatus RadioSetAirlinkSpeed(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.SetAirlinkSpeed);
				// Do not flush command response
				DataBuffer = new DataBufferPashr("$PASHR,");
				// The airlink speed is sent as the control byte for the value read earlier, or
				// changed since.
				SendRequest(PacCrest.Command(0x85, 4, 0x05, PacCrest.CtrlByte(Parameters.AirlinkSpeed)));
				return ResponseStatus.PENDING;
			}
			else
			{
				if (!CheckString(status.Response, PacCrest.Response(0x85, 4, 0x85, 0)))
				{
					return ResponseStatus.NOK;
				}
				return ResponseStatus.OK;
			}
		}

		///<summary>
		/// Sets the protocol on the radio
		///</summary>
		public override ResponseStatus RadioSetProtocol(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.SetProtocol);
				// Do not flush command response
				DataBuffer = new DataBufferPashr("$PASHR,");
				// The protocol control byte comes from Parameters.Protocol, the value
				// RadioGetProtocol stored.
				SendRequest(PacCrest.Command(0x87, 4, 0x07, PacCrest.CtrlByte(Parameters.Protocol)));
				return ResponseStatus.PENDING;
			}
			else
			{
				if (!CheckString(status.Response, PacCrest.Response(0x87, 4, 0x87, 0)))
				{
					return ResponseStatus.NOK;
				}
				return ResponseStatus.OK;
			}
		}

		///<summary>
		/// Sets the modulation on the radio
		///</summary>
		public override ResponseStatus RadioSetAirlinkModulation(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.SetAirlinkModulation);
				// Do not flush command response
				DataBuffer = new DataBufferPashr("$PASHR,");
				// The modulation is written before FEC, whose control byte depends on it.
				SendRequest(PacCrest.Command(0xAB, 4, 0x2B, PacCrest.CtrlByte(Parameters.AirlinkModulation)));
				return ResponseStatus.PENDING;
			}
			else
			{
				if (!CheckString(status.Response, PacCrest.Response(0xAB, 4, 0xAB, 0)))
				{
					return ResponseStatus.NOK;
				}
				return ResponseStatus.OK;
			}
		}

		///<summary>
		/// Sets the digisquelch level on the radio
		///</summary>
		public override ResponseStatus RadioSetSquelch(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.SetDigisquelch);
				// Do not flush command response
				DataBuffer = new DataBufferPashr("$PASHR,");
				// The squelch level goes through CtrlByte, the counterpart of the SquelchLevel
				// mapping used when reading.
				SendRequest(PacCrest.Command(0xA9, 4, 0x29, PacCrest.CtrlByte(Parameters.Digisquelch)));
				return ResponseStatus.PENDING;
			}
			else
			{
				if (!CheckString(status.Response, PacCrest.Response(0xA9, 4, 0xA9, 0)))
				{
					return ResponseStatus.NOK;
				}
				return ResponseStatus.OK;
			}
		}

		///<summary>
		/// Sets the FEC on the radio
		///</summary>
		public override ResponseStatus RadioSetFEC(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.SetFEC);
				// Do not flush command response
				DataBuffer = new DataBufferPashr("$PASHR,");
				// The FEC byte is rebuilt from FEC, modulation and protocol together, rather than
				// from the raw byte the radio reported.
				SendRequest(PacCrest.Command(0x89, 4, 0x09, PacCrest.CtrlByte(Parameters.ForwardErrorCorrection, Parameters.AirlinkModulation, Parameters.Protocol)));
				return ResponseStatus.PENDING;
			}
			else
			{
				if (!CheckString(status.Response, PacCrest.Response(0x89, 4, 0x89, 0)))
				{
					return ResponseStatus.NOK;
				}
				return ResponseStatus.OK;
			}
		}

		///<summary>
		/// Sets the Baudrate on the radio
		///</summary>
		public override ResponseStatus RadioSetPortBaudRate(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(CurrentRequestStage == 1 ? Resources.Radio.SetBaudRate : "");
				// Do not flush command response
				DataBuffer = new DataBufferPashr("$PASHR,");
				// Stage 1 sets the radio's port speed with a byte command. Stage 2 sends a PM500
				// PRT command setting the unit's port named PortName to the same rate.
				if (CurrentRequestStage == 1)
				{
					// setprtspeed
					SendRequest(PacCrest.Command(0x81, 4, 0x01, PacCrest.CtrlByte(Parameters.BaudRate)));
				}
				else
				{
					// programportx
					SendRequest(PM500.CommandS(String.Format("PRT,{0},{1}", PortName, PM500.BaudRate(Parameters.BaudRate))));
				}
				return ResponseStatus.PENDING;
			}
			else
			{
				if (CurrentRequestStage == 1)
				{
					if (!CheckString(status.Response, PacCrest.Response(0x81, 4, 0x81, 0)))
					{
						return ResponseStatus.NOK;
					}
					else
					{
						// The radio's acknowledgement moves on to the unit stage rather than
						// finishing the step.
						return ResponseStatus.NEXTSTAGE;
					}
				}
				else if (!CheckString(status.Response, "$PASHR,ACK"))
				{
					return ResponseStatus.NOK;
				}
				return ResponseStatus.OK;
			}
		}

		///<summary>
		/// Sets the owner string on the radio
		///</summary>
		public override ResponseStatus RadioSetOwner(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				// The owner is trimmed and cut to 15 characters, and the result is stored back so
				// the summary shows what was written. For example, "  Field Crew North 01 "
				// becomes "Field Crew Nort".
				Parameters.Owner = Parameters.Owner.Trim();
				if (Parameters.Owner.Length > 15)
					Parameters.Owner = Parameters.Owner.Remove(15);
				OutputText(Resources.Radio.SetOwner);
				// Do not flush command response
				DataBuffer = new DataBufferPashr("$PASHR,");
				// The owner is encoded by StringToCtrlBytes with a length of 15 and sent as one
				// command.
				SendRequest(
					PacCrest.Command(0xC0, 4, 0x40, PacCrest.StringToCtrlBytes(Parameters.Owner, 15))
				);
				return ResponseStatus.PENDING;
			}
			else
			{
				if (!CheckString(status.Response, PacCrest.Response(0xC0, 4, 0xC0, 0)))
				{
					return ResponseStatus.NOK;
				}
				return ResponseStatus.OK;
			}
		}

		///<summary>
		/// Sets the channel number on the radio
		///</summary>
		public override ResponseStatus RadioSetChannelNumber(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.SetChannel);
				// Do not flush command response
				DataBuffer = new DataBufferPashr("$PASHR,");
				// The channel number is cast to a single byte for the command.
				SendRequest(PacCrest.Command(0x83, 4, 0x03, (byte)Parameters.ChannelNumber));
				return ResponseStatus.PENDING;
			}
			else
			{
				if (!CheckString(status.Response, PacCrest.Response(0x83, 4, 0x83, 0)))
				{
					return ResponseStatus.NOK;
				}
				return ResponseStatus.OK;
			}
		}

		///<summary>
		/// Programs the radio
		///</summary>
		public override ResponseStatus RadioProgram(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.Program);
				// Do not flush command response
				DataBuffer = new DataBufferPashr("$PASHR,");
				// This is sent after every setting write, and success requires status byte 0.
				SendRequest(PacCrest.Command(0x9E, 4, 0x1E));
				return ResponseStatus.PENDING;
			}
			else
			{
				if (!CheckString(status.Response, PacCrest.Response(0x9E, 4, 0x9E, 0)))
				{
					return ResponseStatus.NOK;
				}
				return ResponseStatus.OK;
			}
		}
		///<summary>
		/// Sets radio out of command mode, back to normal operation
		///</summary>
		public override ResponseStatus RadioSetNormalMode(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.SetRadioDataMode);
				// Do not flush command response
				DataBuffer = new DataBufferPashr("$PASHR,");
				// Cancel also calls this through a synthetic status, and there the reply is not
				// checked.
				SendRequest(PacCrest.Command(0x9D, 4, 0x1D, 0));
				return ResponseStatus.PENDING;
			}
			else
			{
				if (!CheckString(status.Response, PacCrest.Response(0x9D, 4, 0x9D, 0)))
				{
					return ResponseStatus.NOK;
				}
				return ResponseStatus.OK;
			}
		}
		#endregion
	}
	#endregion
}
