using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace ConfRadio
{
	/// <summary>
	/// <c>MDLRXRadioConfiguration</c> defines the data and methods to configure a MDL Rx
	/// </summary>
	public class MDLRXRadioConfiguration : RadioConfiguration
	{
		/// <summary>
		/// The current parameters
		/// </summary>
		protected MDLRXRadioParameters mdlRxRadioParameters = new MDLRXRadioParameters();


		/// <summary>
		/// Constructor
		/// </summary>
		public MDLRXRadioConfiguration()
			: base(Resources.MDL.RXName, TxRxType.Rx, 16)
		{ }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">a unique name for the radio type</param>
		/// <param name="type">the radio type</param>
		/// <param name="channelCount">the number of channel wanted</param>
		protected MDLRXRadioConfiguration(string name, TxRxType type, int channelCount)
			: base(name, type, channelCount)
		{ }


		/// <summary>
		/// Test if this radio configuration is the correct one for this unit
		/// </summary>
		/// <param name="unit">a unit</param>
		/// <returns>true if the radio configuration is supported</returns>
		public override bool IsSupportingUnit(GNSSUnit unit)
		{
			// Any unit type other than None is accepted.
			return unit.Type != GNSSUnitType.None;
		}

		/// <summary>
		/// Get the default baudrate used by the COM Port for this unit
		/// </summary>
		public override int UnitComPortDefaultBaudRate
		{
			get
			{
				// With no unit detected, 38400 is used instead of the base default.
				if (GNSSUnit.Type == GNSSUnitType.None)
					return 38400;
				return base.UnitComPortDefaultBaudRate;
			}
		}

		/// <summary>
		/// Set the HTML help
		/// </summary>
		protected override void SetHtmlHelp()
		{
			switch (GNSSUnit.Type)
			{
				case GNSSUnitType.PM800:
					htmlHelp = "htdocs/MDLRX_PM800.htm";
					break;
				case GNSSUnitType.PF500:
					htmlHelp = "htdocs/MDLRX_PF500.htm";
					break;
				case GNSSUnitType.PF800:
					htmlHelp = "htdocs/MDLRX_PF800.htm";
					break;
				case GNSSUnitType.PFLite:
					htmlHelp = "htdocs/MDLRX_PFLite.htm";
					break;
				case GNSSUnitType.PM500:
				default:
					htmlHelp = "htdocs/MDLRX_PM500.htm";
					break;
			}
		}

		/// <summary>
		/// Add the possible port by the unit to the list for this radio
		/// </summary>
		protected override void SetPortNames()
		{
			portNames.Clear();
			// PFLite uses port A; every other unit uses port D.
			portNames.Add(GNSSUnit == GNSSUnit.PFLite ? "A" : "D");
		}

		/// <summary>
		/// Get the parameter values from the part
		/// </summary>
		/// <returns>the parameters</returns>
		protected override RadioParameters GetParameters()
		{
			return mdlRxRadioParameters;
		}

		/// <summary>
		/// Get the lowest frequency
		/// </summary>
		public override double LowestFrequency
		{
			// The band spans the centre frequency plus or minus 3.0 MHz. For example, a centre of
			// 444.0 gives 441.0 to 447.0.
			get { return Parameters.CenterFrequency - MDL.HalfFrequencyBand; }
		}

		/// <summary>
		/// Get the highest frequency
		/// </summary>
		public override double HighestFrequency
		{
			get { return Parameters.CenterFrequency + MDL.HalfFrequencyBand; }
		}

		/// <summary>
		/// Get the spacing between channels
		/// </summary>
		public override double ChannelSpacing
		{
			// A spacing of 0.0125 MHz is 12.5 kHz. Over the 6 MHz band that gives 480 steps.
			get { return 0.0125; }
		}

		/// <summary>
		/// Set the steps involded in the programmation of the radio
		/// </summary>
		protected override void SetProgrammingSteps()
		{
			ClearProgrammingSteps();

			AddProgrammingStep(ProgrammingStepEnum.UnitDisableChainToRadio);
			AddProgrammingStep(ProgrammingStepEnum.UnitGetIdentification);
			AddProgrammingStep(ProgrammingStepEnum.UnitGetPortToPC, ResponseStatus.CONNECTOK);

			// PFLite connects to the radio directly and enters command mode with "+++". Other
			// units have to power, select and check the radio themselves and switch its command
			// mode over $PASHR first.
			if (GNSSUnit == GNSSUnit.PFLite)
			{
				// Auto program
				AddProgrammingStep(ProgrammingStepEnum.UnitSetPortToRadio);
				AddProgrammingStep(ProgrammingStepEnum.UnitEnableChainToRadio);
				AddProgrammingStep(ProgrammingStepEnum.RadioSetCommandMode);
			}
			else
			{
				// User program
				AddProgrammingStep(ProgrammingStepEnum.UnitPowerOnRadio);
				AddProgrammingStep(ProgrammingStepEnum.UnitInitRadio);
				AddProgrammingStep(ProgrammingStepEnum.UnitSelectRadio);
				AddProgrammingStep(ProgrammingStepEnum.UnitCheckRadio);
				AddProgrammingStep(ProgrammingStepEnum.UnitSetRadioCommandMode);

				AddProgrammingStep(ProgrammingStepEnum.UnitEnableChainToRadio);
			}

			// All Get steps run before any Set step, so the read values fill Parameters before the
			// writes send them back. RadioSetFrequencyBW relies on LastCenterFrequency having been
			// captured by RadioGetFrequencyBW.
			AddProgrammingStep(ProgrammingStepEnum.RadioGetChannelNumber);

			AddProgrammingStep(ProgrammingStepEnum.RadioGetVersion);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetFrequencyBW);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetChannelTable);

			AddProgrammingStep(ProgrammingStepEnum.RadioGetOwner);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetProtocol);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetAirlinkSpeed);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetSquelch);

			AddProgrammingStep(ProgrammingStepEnum.RadioGetIdentification);
			// DETECTOK is attached to the last read step, which separates the detection phase from
			// the write phase.
			AddProgrammingStep(ProgrammingStepEnum.RadioGetDateOfLastConfig, ResponseStatus.DETECTOK);


			// The order here matters. The frequency band goes before the channel table, and the
			// table goes before the channel number, so that the channel is chosen from the values
			// just written.
			AddProgrammingStep(ProgrammingStepEnum.RadioSetFrequencyBW);
			AddProgrammingStep(ProgrammingStepEnum.RadioSetChannelTable);
			AddProgrammingStep(ProgrammingStepEnum.RadioSetChannelNumber);

			AddProgrammingStep(ProgrammingStepEnum.RadioSetOwner);
			AddProgrammingStep(ProgrammingStepEnum.RadioSetProtocol);
			AddProgrammingStep(ProgrammingStepEnum.RadioSetAirlinkSpeed);
			AddProgrammingStep(ProgrammingStepEnum.RadioSetSquelch);

			AddProgrammingStep(ProgrammingStepEnum.RadioSetIdentification);
			AddProgrammingStep(ProgrammingStepEnum.RadioSetDateOfLastConfig);

			// RadioProgram stores the settings sent above into the radio. It must come after every
			// RadioSet step and before normal mode is restored, or the earlier writes are not
			// kept.
			AddProgrammingStep(ProgrammingStepEnum.RadioProgram);

			AddProgrammingStep(ProgrammingStepEnum.RadioSetNormalMode);

			// On PFLite the sequence ends by closing the chain. Other units must also re-init and
			// re-select the radio and then restart.
			if (GNSSUnit == GNSSUnit.PFLite)
				AddProgrammingStep(ProgrammingStepEnum.UnitDisableChainToRadio, ResponseStatus.ENDOK);
			else
			{
				AddProgrammingStep(ProgrammingStepEnum.UnitDisableChainToRadio);
				AddProgrammingStep(ProgrammingStepEnum.UnitInitRadio);
				AddProgrammingStep(ProgrammingStepEnum.UnitSelectRadio);
				AddProgrammingStep(ProgrammingStepEnum.UnitRestart, ResponseStatus.ENDOK);
			}
		}

		/// <summary>
		/// Send a general request regarding the current index
		/// </summary>
		/// <param name="requestID">the request id</param>
		/// <returns>PENDING in case of success, CANCELLED the operation has been interrupted, FAILED if wrong request id</returns>
		protected override State SendRequest(int requestID)
		{
			return SendProgrammingRequest(requestID);
		}

		/// <summary>
		/// Check if the received message is valid
		/// </summary>
		/// <param name="requestID">the request id</param>
		/// <param name="response">the message received</param>
		/// <returns>the response status regarding the request</returns>
		protected override ResponseStatus CheckResponse(int requestID, string response)
		{
			return CheckProgrammingResponse(requestID, response);
		}

		/// <summary>
		/// Cancel the current programming process
		/// </summary>
		/// <returns>the new state for this loop</returns>
		public override State Cancel()
		{
			// A second call does nothing, so teardown commands are never sent twice. Each step is
			// undone only if its flag shows it was reached, which leaves the radio back in normal
			// mode and the chain closed.
			if (CurrentState != State.Cancelled)
			{
				LogText("Cancel");
				SetState(State.Cancelled);

				// A fresh sending status is built so each teardown call issues its command
				// immediately; no response is awaited here.
				ProgrammingStatus progStatus = new ProgrammingStatus { Sending = true, Response = string.Empty };

				// Set normal mode if needed
				if (IsRadioSetCommandMode) RadioSetNormalMode(progStatus);
				// Disable chain to radio if needed
				if (IsUnitEnableChainToRadio) UnitDisableChainToRadio(progStatus);

				// Send restart if not PFLite
				if (GNSSUnit != GNSSUnit.PFLite) UnitRestart(progStatus);
			}

			return State.Cancelled;
		}

		/// <summary>
		/// Compute the summary of the programming radio
		/// </summary>
		/// <param name="state">the final state of the loop</param>
		protected override void ComputeSummary(State state)
		{
			summary.Clear();

			// Add the default information
			AddDefaultSummary(state);

			if (state == State.Successful)
			{
				// The label is left-aligned and padded to 30 characters so the values line up in a
				// column.
				string fmt = "{0,-30} : {1}";

				summary.Add("");

				// Add the owner value
				if (!string.IsNullOrEmpty(Parameters.Owner))
					summary.Add(string.Format(fmt, Resources.Summary.Owner, ProgrammingStepFailed(ProgrammingStepEnum.RadioSetOwner) ? Resources.Summary.Failed : Parameters.Owner));

				// Add the protocol value
				summary.Add(string.Format(fmt, Resources.Summary.Protocol, ProgrammingStepFailed(ProgrammingStepEnum.RadioSetProtocol) ? Resources.Summary.Failed : Parameters.Protocol.ToString()));
				// Add the airlink speed value
				summary.Add(string.Format(fmt, Resources.Summary.AirlinkSpeed, ProgrammingStepFailed(ProgrammingStepEnum.RadioSetAirlinkSpeed) ? Resources.Summary.Failed : AirlinkSpeedEnumConverter.EnumValues[Parameters.AirlinkSpeed]));
				// Add the channel number
				summary.Add(string.Format(fmt, Resources.Summary.Channel, ProgrammingStepFailed(ProgrammingStepEnum.RadioSetChannelNumber) ? Resources.Summary.Failed : Parameters.ChannelNumber.ToString()));
				// Add the Squelch
				summary.Add(string.Format(fmt, Resources.Summary.Squelch, ProgrammingStepFailed(ProgrammingStepEnum.RadioSetSquelch) ? Resources.Summary.Failed : Parameters.Squelch.ToString()));

				// Add the serial number if needed
				if (Parameters.SetSerialNumber)
					summary.Add(string.Format(fmt, Resources.Summary.SerialNumber, ProgrammingStepFailed(ProgrammingStepEnum.RadioSetIdentification) ? Resources.Summary.Failed : Parameters.SerialNumber));
				// Add the center frequency if modified
				if (Parameters.CenterFrequency != Parameters.LastCenterFrequency)
					summary.Add(string.Format(fmt, Resources.Summary.CenterFrequency, ProgrammingStepFailed(ProgrammingStepEnum.RadioSetFrequencyBW) ? Resources.Summary.Failed : Parameters.CenterFrequency.ToString()));

				// Add the Channel information
				summary.Add("");
				AddFrequencySummary();
			}
		}

		/// <summary>
		/// Check if the current channel number is valid (channel is Rx Enabled)
		/// </summary>
		/// <returns>true if the current channel number is valid</returns>
		public override bool CheckChannelNumber()
		{
			int index = GetFrequencyId(Frequencies, Parameters.ChannelNumber);
			// The channel counts as valid only if it maps to an existing table entry that is
			// enabled for reception.
			return index >= 0 && index < Frequencies.Count && Frequencies[index].RXEnabled;
		}

		/// <summary>
		/// Ask the unit :
		///		- if it's connected to the radio
		///		- what is the radio type (RX or TX)
		///	Set the DataBuffer to $PASHR base timeout configured for radio type detection
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> used to set the value on the unit</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus UnitSelectRadio(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Unit.SelectRadio);

				DataBuffer = new DataBufferPashr("$PASHR,");
				// The 1000 passed first to SendRequest is the time allowed for the radio type
				// reply.
				SendRequest(1000, PM500.CommandS(string.Format("RDP,TYP,{0},MDL", PortName))); // RX for MDL
				return ResponseStatus.PENDING;
			}

			string response = status.Response;

			// Check if ACK is received
			if (!CheckString(response, "$PASHR,ACK"))
				return ResponseStatus.NOK; // Send failed

			// Return the response status according to the current progress stage
			return ResponseStatus.OK;
		}

		/// <summary>
		/// Ask the unit to check the radio type : <see cref="MDLRadioConfiguration.UnitCheckRadio"/>
		/// Set the DataBuffer to $PASHR base timeout configured for radio type detection
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> used to set the value on the unit</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus UnitCheckRadio(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Unit.CheckRadio);

				DataBuffer = new DataBufferPashr("$PASHR,");
				// RX for MDL
				SendRequest(1000, PM500.CommandQ(string.Format("RDP,PAR,{0}", PortName)));
				return ResponseStatus.PENDING;
			}

			string response = status.Response;

			// Check if NACK is received
			if (CheckString(response, "$PASHR,NAK"))
				return ResponseStatus.NOK; // Send failed

			// Check if firmware version found in response
			string firmwareVersion = "";
			// The firmware revision read here may later be overwritten by RadioGetVersion.
			if (PM500.ReadRadioFirmwareVersion(response, ref firmwareVersion))
			{
				Parameters.FirmwareRevision = firmwareVersion;
				return ResponseStatus.OK;
			}

			return ResponseStatus.NOK;
		}

		/// <summary>
		/// Ask the unit to enable/disable the radio command mode by changing the DLD signal
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> used to set the value on the unit</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus UnitSetRadioCommandMode(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.SetCommandMode);

				DataBuffer = new DataBufferPashr("$PASHR,");
				SendRequest(PM500.CommandS(string.Format("RDP,CMD,{0},MDL", PortName))); // RX for MDL
				return ResponseStatus.PENDING;
			}

			string response = status.Response;

			// Check if ACK is received
			if (!CheckString(response, "$PASHR,ACK"))
				return ResponseStatus.NOK; // Send failed

			// Return the response status according to the current progress stage
			return ResponseStatus.OK;
		}

		/// <summary>
		/// Set/Unset the Radio Command mode by sending "+++" (to set) or "O" (to unset) <b>DIRECTLY to RADIO</b> after having set the Radio to Command Mode
		/// COM Port settings : BaudRate to 9600, Parity None, LineFeed \r
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> used to set the value on the unit</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus RadioSetCommandMode(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.SetCommandMode);

				// "+++" is sent with no line ending. After this, every radio step switches the EOL
				// back to "\r".
				SetEOL("");
				// A reply starting with "O" confirms command mode, and "E" marks an error.
				DataBuffer = new DataBufferAt("O", "E");

				// Set on the command mode
				SendRequest(1500, "+++");
				return ResponseStatus.PENDING;
			}

			string response = status.Response;

			if (!MDL.CheckString(response, "O")) return ResponseStatus.NOK;

			// Return the response status according to the current progress stage
			return ResponseStatus.OK;
		}

		/// <summary>
		/// Ask radio frequency bandwidth (in MHz) : <see cref="MDLRadioConfiguration.GetCommandFrequencyBandwidth"/>
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> with the response</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus RadioGetFrequencyBW(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.GetFrequencyBW);

				// Not the same behavior in RX or TX : keep continuing in any case.
				ContinueOnFailure = true;

				SetEOL("\r");
				DataBuffer = new DataBufferAt("S.=", "E");

				// Ask for Frequency bandwidth
				SendRequest(MDL.CommandGet(250));
				return ResponseStatus.PENDING;
			}

			string response = status.Response;
			if (MDL.CheckString(response, "E"))
				return ResponseStatus.NOK;

			// This initial value is always overwritten by the out parameter; only a successful
			// read stores anything.
			double value = 444.0;

			if (MDL.ReadValue(250, response, out value))
			{
				Parameters.CenterFrequency = value;
				// Recording the read value as the last one makes RadioSetFrequencyBW skip the
				// write unless the user changes the frequency.
				Parameters.LastCenterFrequency = Parameters.CenterFrequency;
				return ResponseStatus.OK;
			}

			return ResponseStatus.NOK;
		}

		/// <summary>
		/// Ask radio frequency channel table : <see cref="MDLRadioConfiguration.GetCommandFrequencyChannelTable"/>
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> with the response</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus RadioGetChannelTable(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.GetChannelTable);

				// Not the same behavior in RX or TX : keep continuing in any case.
				ContinueOnFailure = true;

				SetEOL("\r");
				DataBuffer = new DataBufferAt("S.=", "E");

				// Ask for Frequency channel table
				SendRequest(MDL.CommandGet(200));
				return ResponseStatus.PENDING;
			}

			string response = status.Response;
			if (MDL.CheckString(response, "E"))
				return ResponseStatus.NOK;

			// Get back the frequency values
			if (!MDL.ReadFrequencyTable(200, response, ref frequencies))
				SetWarning(Resources.ErrorMsg.WrongFrequencyTable);

			return ResponseStatus.OK;
		}

		/// <summary>
		/// Ask radio channel number (range [0-15]) : <see cref="MDLRadioConfiguration.GetCommandChannelNumber"/>
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> with the response</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus RadioGetChannelNumber(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.GetChannelNumber);

				// Not the same behavior in RX or TX : keep continuing in any case.
				ContinueOnFailure = true;

				SetEOL("\r");
				DataBuffer = new DataBufferAt("S.=", "E");

				// Ask for Frequency
				SendRequest(MDL.CommandGet(201));
				return ResponseStatus.PENDING;
			}

			string response = status.Response;
			if (MDL.CheckString(response, "E"))
				return ResponseStatus.NOK;

			int value = 0;

			// Channel numbers outside 0 to 15 are rejected and Parameters.ChannelNumber is left
			// unchanged.
			if (MDL.ReadValue(201, response, out value))
				if (value >= 0 && value <= 15)
				{
					Parameters.ChannelNumber = value;
					return ResponseStatus.OK;
				}
				else
					return ResponseStatus.NOK;

			// Continue in any case
			return ResponseStatus.NOK;
		}

		/// <summary>
		/// Ask owner (10 alphanum. char) : <see cref="MDLRadioConfiguration.GetCommandOwner"/>
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> with the response</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus RadioGetOwner(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.GetOwner);

				// Not the same behavior in RX or TX : keep continuing in any case.
				ContinueOnFailure = true;

				SetEOL("\r");
				DataBuffer = new DataBufferAt("S.=", "E");

				// Ask for Owner
				SendRequest(MDL.CommandGet(237));
				return ResponseStatus.PENDING;
			}

			string response = status.Response;
			if (MDL.CheckString(response, "E"))
				return ResponseStatus.NOK;

			string value = "";

			if (MDL.ReadValue(237, response, out value))
			{
				// Trailing spaces are removed from the owner, because the radio returns it padded
				// to a fixed field.
				Parameters.Owner = value.TrimEnd();

				return ResponseStatus.OK;
			}

			// Continue in any case
			return ResponseStatus.NOK;
		}

		/// <summary>
		/// Ask protocol : <see cref="MDLRadioConfiguration.GetCommandProtocol"/>
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> with the response</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus RadioGetProtocol(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.GetProtocol);

				// Not the same behavior in RX or TX : keep continuing in any case.
				ContinueOnFailure = true;

				SetEOL("\r");
				DataBuffer = new DataBufferAt("S.=", "E");

				// Ask for Protocol
				SendRequest(MDL.CommandGet(251));
				return ResponseStatus.PENDING;
			}

			string response = status.Response;
			if (MDL.CheckString(response, "E"))
				return ResponseStatus.NOK;

			int value = -1;

			if (MDL.ReadValue(251, response, out value))
			{
				// The raw register value is matched against the code MDL.GetValue maps to each
				// enum member. If nothing matches, NOK is returned and the protocol is left as it
				// was.
				foreach (ProtocolEnum enumValue in Enum.GetValues(typeof(ProtocolEnum)))
				{
					int enumID = MDL.GetValue(enumValue);
					if (enumID == value)
					{
						Parameters.Protocol = enumValue;
						return ResponseStatus.OK;
					}
				}

				return ResponseStatus.NOK;
			}

			return ResponseStatus.NOK;
		}

		/// <summary>
		/// Ask airlink speed : <see cref="MDLRadioConfiguration.GetCommandProtocol"/>
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> with the response</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus RadioGetAirlinkSpeed(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.GetAirlinkSpeed);

				// Not the same behavior in RX or TX : keep continuing in any case.
				ContinueOnFailure = true;

				SetEOL("\r");
				DataBuffer = new DataBufferAt("S.=", "E");

				// Ask for AirlinkSpeed
				SendRequest(MDL.CommandGet(254));
				return ResponseStatus.PENDING;
			}

			string response = status.Response;
			if (MDL.CheckString(response, "E"))
				return ResponseStatus.NOK;

			int value = -1;

			if (MDL.ReadValue(254, response, out value))
			{
				// The same reverse lookup is used as for the protocol. An unknown speed code
				// leaves AirlinkSpeed unchanged.
				foreach (AirlinkSpeedEnum enumValue in Enum.GetValues(typeof(AirlinkSpeedEnum)))
				{
					int enumID = MDL.GetValue(enumValue);
					if (enumID == value)
					{
						Parameters.AirlinkSpeed = enumValue;
						return ResponseStatus.OK;
					}
				}

				return ResponseStatus.NOK;
			}

			return ResponseStatus.NOK;
		}

		/// <summary>
		/// Ask squelch : <see cref="MDLRadioConfiguration.GetCommandSquelch"/>
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> with the response</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus RadioGetSquelch(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.GetSquelch);

				// Not the same behavior in RX or TX : keep continuing in any case.
				ContinueOnFailure = true;

				SetEOL("\r");
				DataBuffer = new DataBufferAt("S.=", "E");

				// Ask for Squelch
				SendRequest(MDL.CommandGet(255));
				return ResponseStatus.PENDING;
			}

			string response = status.Response;
			if (MDL.CheckString(response, "E"))
				return ResponseStatus.NOK;

			int value = 1;

			// Only 0, 1 and 2 are cast to SquelchLevel. Any other value returns NOK, so no
			// undefined enum value is stored.
			if (MDL.ReadValue(255, response, out value))
				if (value >= 0 && value <= 2)
				{
					Parameters.Squelch = (SquelchLevel)(value);
					return ResponseStatus.OK;
				}
				else
					return ResponseStatus.NOK;

			// Continue in any case
			return ResponseStatus.NOK;
		}

		/// <summary>
		/// Ask radio serial number : <see cref="MDLRadioConfiguration.GetCommandIdentification"/>
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> with the response</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus RadioGetIdentification(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.GetIdentification);

				// Not the same behavior in RX or TX : keep continuing in any case.
				ContinueOnFailure = true;

				SetEOL("\r");
				DataBuffer = new DataBufferAt("S.=", "E");

				// Ask for Identification
				SendRequest(MDL.CommandGet(235));
				return ResponseStatus.PENDING;
			}

			string response = status.Response;
			if (MDL.CheckString(response, "E"))
				return ResponseStatus.NOK;

			string value;

			if (MDL.ReadValue(235, response, out value))
			{
				Parameters.SerialNumber = value;
				// A serial number read from the radio clears SetSerialNumber, so
				// RadioSetIdentification skips unless the flag is set again.
				Parameters.SetSerialNumber = false;

				return ResponseStatus.OK;
			}

			// Continue in any case
			return ResponseStatus.NOK;
		}

		/// <summary>
		/// Ask radio version : <see cref="MDLRadioConfiguration.GetCommandRadioVersion"/>
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> with the response</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus RadioGetVersion(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.GetVersion);

				// Keep failure checking in any cases
				ContinueOnFailure = false;

				SetEOL("\r");
				// The version reply is recognised by its "Rx" or "Tx" prefix, depending on the
				// radio type.
				DataBuffer = new DataBufferAt(RadioType == TxRxType.Rx ? "Rx" : "Tx", "E");

				// Ask for version
				SendRequest(1500, MDL.Command("/V"));

				return ResponseStatus.PENDING;
			}

			string response = status.Response;
			if (MDL.CheckString(response, "E"))
				return ResponseStatus.NOK;

			// Look for version in answer
			string version;
			if (MDL.ReadSoftwareVersion(response, out version))
			{
				// Set the parameters value
				Parameters.FirmwareRevision = version;

				return ResponseStatus.OK;
			}

			return ResponseStatus.NOK;
		}

		/// <summary>
		/// Ask the unit date/time of last configuration : <see cref="MDLRadioConfiguration.GetCommandDateOfLastConfig"/>
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> used to set the value on the radio</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus RadioGetDateOfLastConfig(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.GetDateOfLastConfig);

				// Not the same behavior in RX or TX : keep continuing in any case.
				ContinueOnFailure = true;

				SetEOL("\r");
				DataBuffer = new DataBufferAt("S.=", "E");

				// Ask for date of last configuration
				SendRequest(MDL.CommandGet(236));
				return ResponseStatus.PENDING;
			}

			string response = status.Response;
			if (MDL.CheckString(response, "E"))
				return ResponseStatus.NOK;

			DateTime dateOfLastConfig;

			if (MDL.ReadValue(236, response, out dateOfLastConfig))
			{
				Parameters.DateOfLastConfiguration = dateOfLastConfig;

				return ResponseStatus.OK;
			}

			// Continue in any case
			return ResponseStatus.NOK;
		}

		/// <summary>
		/// Set radio frequency bandwidth (in MHz) : <see cref="MDLRadioConfiguration.SetCommandFrequencyBandwidth"/>
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> used to set the value on the radio</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus RadioSetFrequencyBW(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				// The frequency is written only when it differs from the value read. Otherwise the
				// step returns SKIP and no command goes out.
				if (Parameters.CenterFrequency != Parameters.LastCenterFrequency)
				{
					OutputText(Resources.Radio.SetFrequencyBW);

					// Keep failure checking in any cases
					ContinueOnFailure = true;

					SetEOL("\r");
					DataBuffer = new DataBufferAt("O", "E");

					// Set radio frenquency
					SendRequest(MDL.CommandSet(250, Parameters.CenterFrequency));
					return ResponseStatus.PENDING;
				}

				// Already reaching the right center frequency. Go to next parameter.
				return ResponseStatus.SKIP;
			}

			string response = status.Response;
			if (!MDL.CheckString(response, "O")) return ResponseStatus.NOK;

			return ResponseStatus.OK;
		}

		/// <summary>
		/// Set radio frequency channel table : <see cref="MDLRadioConfiguration.SetCommandFrequencyChannelEntry"/>
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> used to set the value on the radio</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus RadioSetChannelTable(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				// Stages count from 1, and each stage sends the entry at index CurrentRequestStage
				// - 1. Only stage 1 shows the progress text, so the table write appears once in
				// the output. A channel that is not enabled for this radio's direction goes out as
				// 0.0.
				OutputText(CurrentRequestStage == 1 ? Resources.Radio.SetChannelTable : "");

				// Get the Channel
				RadioFrequencyChannel frequencyChannel = frequencies[CurrentRequestStage - 1];

				// Null if not used
				double value = RadioType == TxRxType.Rx ?
						frequencyChannel.RXEnabled ? frequencyChannel.RX : 0.0
						: frequencyChannel.TXEnabled ? frequencyChannel.TX : 0.0;

				// Keep failure checking in any cases
				ContinueOnFailure = false;

				SetEOL("\r");
				// The radio answers "? " after each entry until the sixteenth, which is answered
				// with "O". Stage 16 therefore waits for "O" and ends the table with OK, while
				// earlier stages return NEXTSTAGE. This matches the 16 channels passed to the base
				// constructor; changing one count without the other desynchronises the exchange.
				DataBuffer = CurrentRequestStage >= 16 ?
					new DataBufferAt("O", "E") // In case of last one
					: new DataBufferAt("? ", "E"); // In other case : wait for '?' character

				// Only the first entry carries the full set command for register 200. Later
				// entries are sent as bare values, because the radio is already prompting for
				// them.
				SendRequest(CurrentRequestStage == 1 ? MDL.CommandSet(200, value) : MDL.Value(value));
				return ResponseStatus.PENDING;
			}

			string response = status.Response;
			if (MDL.CheckString(response, "E"))
				return ResponseStatus.NOK;

			// A "? " reply means the radio expects the next table entry, so the step advances a
			// stage instead of finishing.
			if (MDL.CheckString(response, "? "))
				return ResponseStatus.NEXTSTAGE;

			if (MDL.CheckString(response, "O"))
				return ResponseStatus.OK;

			return ResponseStatus.NOK;
		}

		/// <summary>
		/// Set radio frequency channel : <see cref="MDLRadioConfiguration.SetCommandChannelNumber"/>
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> used to set the value on the radio</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus RadioSetChannelNumber(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.SetChannelNumber);

				// Keep failure checking in any cases
				ContinueOnFailure = true;

				SetEOL("\r");
				DataBuffer = new DataBufferAt("O", "E");

				// Set radio frenquency
				SendRequest(MDL.CommandSet(201, Parameters.ChannelNumber));
				return ResponseStatus.PENDING;
			}

			string response = status.Response;
			if (!MDL.CheckString(response, "O")) return ResponseStatus.NOK;

			return ResponseStatus.OK;
		}

		/// <summary>
		/// Set radio frequency channel by default (the first Rx Enabled channel) : <see cref="MDLRadioConfiguration.SetCommandChannelNumber"/>
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> used to set the value on the radio</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus RadioSetChannelNumberByDefault(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				// If no channel is Rx-enabled, the step skips instead of sending a channel that
				// would be invalid.
				var channel = RadioFrequencyChannel.FindFirstRxEnabled(frequencies);
				if (channel != null)
				{
					OutputText(Resources.Radio.SetChannelNumberByDefault);

					// Keep failure checking in any cases
					ContinueOnFailure = true;

					SetEOL("\r");
					DataBuffer = new DataBufferAt("O", "E");

					// Set radio frenquency
					SendRequest(MDL.CommandSet(201, (double)channel.Channel, "00"));
					return ResponseStatus.PENDING;
				}

				// No Rx enabled channel. Go to next parameter.
				return ResponseStatus.SKIP;
			}

			var response = status.Response;
			if (!MDL.CheckString(response, "O")) return ResponseStatus.NOK;

			return ResponseStatus.OK;
		}

		/// <summary>
		/// Set radio owner : <see cref="MDLRadioConfiguration.SetCommandOwner"/>
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> used to set the value on the radio</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus RadioSetOwner(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				// Check the owner value
				Parameters.Owner = Parameters.Owner.Trim();
				if (Parameters.Owner.Length > 10) Parameters.Owner = Parameters.Owner.Remove(10);
				if (Parameters.Owner == string.Empty) Parameters.Owner = " ";

				OutputText(Resources.Radio.SetOwner);

				// Keep failure checking in any cases
				ContinueOnFailure = true;

				SetEOL("\r");
				DataBuffer = new DataBufferAt("O", "E");

				// Set Owner value
				SendRequest(MDL.CommandSet(237, Parameters.Owner));
				return ResponseStatus.PENDING;
			}

			string response = status.Response;
			if (!MDL.CheckString(response, "O")) return ResponseStatus.NOK;

			return ResponseStatus.OK;
		}

		/// <summary>
		/// Set radio protocol : <see cref="MDLRadioConfiguration.SetCommandProtocol"/>
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> used to set the value on the radio</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus RadioSetProtocol(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.SetProtocol);

				// Keep failure checking in any cases
				ContinueOnFailure = true;

				SetEOL("\r");
				DataBuffer = new DataBufferAt("O", "E");

				// Set Protocol value
				SendRequest(MDL.CommandSet(251, Parameters.Protocol));
				return ResponseStatus.PENDING;
			}

			string response = status.Response;
			if (!MDL.CheckString(response, "O")) return ResponseStatus.NOK;

			return ResponseStatus.OK;
		}

		/// <summary>
		/// Set radio airlink speed : <see cref="MDLRadioConfiguration.SetCommandAirlinkSpeed"/>
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> used to set the value on the radio</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus RadioSetAirlinkSpeed(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.SetAirlinkSpeed);

				// Keep failure checking in any cases
				ContinueOnFailure = true;

				SetEOL("\r");
				DataBuffer = new DataBufferAt("O", "E");

				// Set Airlink speed value
				SendRequest(MDL.CommandSet(254, Parameters.AirlinkSpeed));
				return ResponseStatus.PENDING;
			}

			string response = status.Response;
			if (!MDL.CheckString(response, "O")) return ResponseStatus.NOK;

			return ResponseStatus.OK;
		}

		/// <summary>
		/// Set radio squelch sensitivity : <see cref="MDLRadioConfiguration.SetCommandSquelch"/>
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> used to set the value on the radio</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus RadioSetSquelch(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.SetSquelch);

				// Keep failure checking in any cases
				ContinueOnFailure = true;

				SetEOL("\r");
				DataBuffer = new DataBufferAt("O", "E");

				// Set Squelch value
				SendRequest(MDL.CommandSet(255, (int)Parameters.Squelch));
				return ResponseStatus.PENDING;
			}

			string response = status.Response;
			if (!MDL.CheckString(response, "O")) return ResponseStatus.NOK;

			return ResponseStatus.OK;
		}

		/// <summary>
		/// Set radio identification number : <see cref="MDLRadioConfiguration.SetCommandIdentification"/>
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> used to set the value on the radio</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus RadioSetIdentification(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				// DataBuffer is not replaced here, so the reply is matched against whatever buffer
				// the previous step left in place.
				if (Parameters.SetSerialNumber)
				{
					OutputText(Resources.Radio.SetIdentification);

					// Keep failure checking in any cases
					ContinueOnFailure = true;

					SetEOL("\r");
					// Send back identification value
					SendRequest(MDL.CommandSet(235, Parameters.SerialNumber));
					return ResponseStatus.PENDING;
				}

				// No serial number to set.
				return ResponseStatus.SKIP;
			}

			string response = status.Response;
			if (!MDL.CheckString(response, "O")) return ResponseStatus.NOK;

			return ResponseStatus.OK;
		}

		/// <summary>
		/// Set radio date/time of last configuration : <see cref="MDLRadioConfiguration.SetCommandDateOfLastConfig"/>
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> used to set the value on the radio</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus RadioSetDateOfLastConfig(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.SetDateOfLastConfig);

				// Keep failure checking in any cases
				ContinueOnFailure = true;

				SetEOL("\r");
				DataBuffer = new DataBufferAt("O", "E");

				// Set the date of last configuration
				SendRequest(MDL.CommandSet(236, DateTime.Now));
				return ResponseStatus.PENDING;
			}

			string response = status.Response;
			if (!MDL.CheckString(response, "O")) return ResponseStatus.NOK;

			return ResponseStatus.OK;
		}

		/// <summary>
		/// Program radio : <see cref="MDLRadioConfiguration.SetCommandProgram"/>
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> used to set the value on the radio</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus RadioProgram(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.Program);

				// Keep failure checking in any cases
				ContinueOnFailure = false;

				SetEOL("\r");
				DataBuffer = new DataBufferAt("O", "E");

				// Write the settings into the radio
				SendRequest(MDL.Command("&W"));
				return ResponseStatus.PENDING;
			}

			string response = status.Response;
			if (!MDL.CheckString(response, "O")) return ResponseStatus.NOK;

			return ResponseStatus.OK;
		}

		/// <summary>
		/// Set normal mode : <see cref="MDLRadioConfiguration.SetCommandNormalMode"/>
		/// </summary>
		/// <param name="status"><see cref="ProgrammingStatus"/> used to set the value on the radio</param>
		/// <returns>the responseStatus</returns>
		public override ResponseStatus RadioSetNormalMode(ProgrammingStatus status)
		{
			if (status.Sending)
			{
				OutputText(Resources.Radio.SetNormalMode);

				// Keep failure checking in any cases
				ContinueOnFailure = false;

				SetEOL("\r");
				DataBuffer = new DataBufferAt("O", "E");

				// Set normal mode
				SendRequest(MDL.Command("O"));
				return ResponseStatus.PENDING;
			}

			string response = status.Response;
			if (!MDL.CheckString(response, "O")) return ResponseStatus.NOK;

			return ResponseStatus.OK;
		}
	}
}
