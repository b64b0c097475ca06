/*
 * Programs an ADL Foundation radio connected to a PF800 GNSS unit, driven by an ordered list of
 * programming steps. The steps first prepare the unit's radio port and put the radio in command
 * mode, then read every radio setting into Parameters, write the chosen values back, and end by
 * restoring normal mode and powering the radio off. Each step method has two branches: with
 * status.Sending true it sends a request and returns PENDING, and otherwise it checks the received
 * reply and returns OK, NOK or TRYAGAIN. Unit commands are built as RDP strings through PM500, and
 * radio commands and the replies they expect are built by the ADL object stored in PacCrest.
 */
using System;
using System.Windows.Forms;

namespace ConfRadio
{
	/// <summary>
	/// Extends the RXO configuration and overrides its unit support, help page, port list, step
	/// list and the individual steps that differ for the Foundation radio.
	/// </summary>
	public class ADLFoundationRadioConfiguration: ADLRXORadioConfiguration
	{
        /// <summary>
        /// This instance is what GetParameters returns to the base class, so it is the parameter
        /// object this configuration works with.
        /// </summary>
        protected ADLFoundationRadioParameters adlFoundationRadioParameters = new ADLFoundationRadioParameters();

        /// <summary>
        /// Uses the Foundation display name, transmit and receive type, and channels 1 to 32.
        /// </summary>
        public ADLFoundationRadioConfiguration():
            base(ConfRadio.Resources.ADL.FoundationName, RadioConfiguration.TxRxType.TxRx, 1, 32)
        {
            // Every radio command and expected reply in this class is built through this ADL
            // instance, so it must be set before any step runs.
            this.PacCrest = new ADL();
        }

        /// <summary>
        /// Takes the same arguments as the base constructor and still uses an ADL command builder.
        /// </summary>
        public ADLFoundationRadioConfiguration(string name, RadioConfiguration.TxRxType type, int minChannel, int maxChannel):
			base(name, type, minChannel, maxChannel)
		{
            this.PacCrest = new ADL();
        }

        protected override void SetHtmlHelp()
        {
            // Only PF800 sets a help page, and any other unit type leaves htmlHelp unchanged.
            switch (GNSSUnit.Type)
            {
                case GNSSUnitType.PF800:
                    htmlHelp = "htdocs/ADLF_PF800.htm";
                    break;
            }
        }

        public override bool IsSupportingUnit(GNSSUnit unit)
        {
            // Accepts only the PF800 unit type, which matches the cases handled by SetHtmlHelp and
            // SetPortNames.
            return (unit.Type == GNSSUnitType.PF800);
        }

        protected override void SetPortNames()
        {
            // Clearing first means repeated calls do not duplicate entries, and a unit that is not
            // a PF800 ends up with an empty port list.
            portNames.Clear();
            if (GNSSUnit.Type == GNSSUnitType.PF800)
                portNames.Add("D");
        }

        protected override RadioParameters GetParameters()
        {
            return adlFoundationRadioParameters;
        }

        protected override void SetProgrammingSteps()
        {
            // The list is rebuilt from scratch, so it reflects the current user's level each time
            // it is called.
            ClearProgrammingSteps();

            // The unit phase runs up to and including RadioGetVersion: it identifies the unit,
            // routes a port to the radio, powers and selects the radio, then switches it to
            // command mode so that the radio commands that follow are accepted.
            AddProgrammingStep(ProgrammingStepEnum.UnitDisableChainToRadio);

            AddProgrammingStep(ProgrammingStepEnum.UnitGetIdentification);
            // Three steps carry an extra status: CONNECTOK here, DETECTOK on the last read, and
            // ENDOK on the final step. They close the unit setup, the read phase and the whole
            // sequence respectively.
            AddProgrammingStep(ProgrammingStepEnum.UnitGetPortToPC, ResponseStatus.CONNECTOK);
            AddProgrammingStep(ProgrammingStepEnum.UnitSetPortToRadio);
            AddProgrammingStep(ProgrammingStepEnum.UnitInitRadio);
            AddProgrammingStep(ProgrammingStepEnum.UnitPowerOnRadio);
            AddProgrammingStep(ProgrammingStepEnum.UnitSelectRadio);
            AddProgrammingStep(ProgrammingStepEnum.UnitCheckRadio);
            AddProgrammingStep(ProgrammingStepEnum.UnitSetRadioCommandMode);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetVersion);

            // The read phase fills Parameters with the radio's current values, so any setting the
            // user leaves untouched is written back unchanged in the write phase.
            AddProgrammingStep(ProgrammingStepEnum.RadioGetOwner);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetCountryCode);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetChannelTable);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetAirlinkSpeed);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetChannelSpacing);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetProtocol);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetAirlinkModulation);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetFEC);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetScrambling);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetSquelch);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetFrequencyBW);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetChannelNumber);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetCSMA);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetCallSign);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetTxPowerLimit);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetTxPower, ResponseStatus.DETECTOK);

            // Write phase. Channel table and channel number are written after the modulation
            // settings, and TxPowerLimit is written before TxPower.
            AddProgrammingStep(ProgrammingStepEnum.RadioSetOwner);
            // End users skip writing the country code, the channel spacing and the power limit.
            // They still read these values.
            if (User.CurrentUser.Level != UserLevelEnum.EndUser)
            {
                AddProgrammingStep(ProgrammingStepEnum.RadioSetCountryCode);
                AddProgrammingStep(ProgrammingStepEnum.RadioSetChannelSpacing);
            }
            AddProgrammingStep(ProgrammingStepEnum.RadioSetProtocol);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetAirlinkSpeed);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetAirlinkModulation);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetFEC);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetScrambling);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetSquelch);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetAccessLevel);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetChannelTable);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetChannelNumber);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetCallSign);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetCSMA);
            if (User.CurrentUser.Level != UserLevelEnum.EndUser)
                AddProgrammingStep(ProgrammingStepEnum.RadioSetTxPowerLimit);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetTxPower);
            // For users above end user, the country code is written a second time, after the power
            // settings.
            if (User.CurrentUser.Level != UserLevelEnum.EndUser)
                AddProgrammingStep(ProgrammingStepEnum.RadioSetCountryCode);
            // After RadioProgram and the return to normal mode, the unit checks the radio again,
            // then pushes channel and power to the unit before powering the radio off.
            AddProgrammingStep(ProgrammingStepEnum.RadioProgram);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetNormalMode);
            AddProgrammingStep(ProgrammingStepEnum.UnitCheckRadio);
            AddProgrammingStep(ProgrammingStepEnum.UnitSetRadioPower);
            AddProgrammingStep(ProgrammingStepEnum.UnitPowerOffRadio, ResponseStatus.ENDOK);
        }

        public override RadioConfiguration.State Cancel()
        {
            // Only the first call logs and changes state, and later calls just return Cancelled.
            if (CurrentState != State.Cancelled)
            {
                LogText("Cancel");
                SetState(State.Cancelled);
                // Builds a status in its sending state with an empty response, so
                // RadioSetNormalMode takes its request branch. Its result is not used here.
                ProgrammingStatus status = new ProgrammingStatus();
                status.Sending = true;
                status.Response = string.Empty;
                // Only needed if the radio was left in command mode. Otherwise nothing is sent.
                if (IsRadioSetCommandMode)
                    RadioSetNormalMode(status);
            }
            return State.Cancelled;
        }

        public override bool CheckChannelNumber()
        {
            	// GetFrequencyId maps the channel number to an index in Frequencies. The channel
            	// passes only when that index is in range and the entry allows receive, transmit
            	// or both. For example, an index of -1 or one equal to Frequencies.Count fails.
            	int id = GetFrequencyId(Frequencies, Parameters.ChannelNumber);
				return ((id >= 0) && (id < Frequencies.Count)
                    && (Frequencies[id].RXEnabled || Frequencies[id].TXEnabled));
        }

        public override bool CheckPower()
        {
            // Compares the two PowerEnum values by their underlying order, shows a warning and
            // returns false when the requested power is above the limit.
            if (Parameters.TxPower > Parameters.TxPowerLimit)
            {
                MessageBox.Show(ConfRadio.Resources.ErrorMsg.IncompatiblePowers,
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        protected override void ComputeSummary(RadioConfiguration.State state)
        {
            // The summary is rebuilt on every call. The radio details are added only after a
            // successful run.
            summary.Clear();

            AddDefaultSummary(state);

            if (state == State.Successful)
            {
                // Left-aligns each label in 30 characters, so a label "Owner" is followed by 25
                // spaces and then " : " and the value.
                string stringFormat = "{0,-30} : {1}";

                summary.Add(string.Empty);

                summary.Add(string.Format(stringFormat, ConfRadio.Resources.Summary.FirmwareRevision, Parameters.FirmwareRevision));
                summary.Add(string.Format(stringFormat, ConfRadio.Resources.Summary.Owner, Parameters.Owner));
                // The country code line appears only when the parameters report that the country
                // code is supported.
                if (Parameters.CountryCodeSupported())
                    summary.Add(string.Format(stringFormat, ConfRadio.Resources.Summary.CountryCode, CountryCodeEnumConverter.EnumValues[Parameters.CountryCode]));
                summary.Add(string.Format(stringFormat, ConfRadio.Resources.Summary.ChannelSpacing, ChannelSpacingEnumConverter.EnumValues[Parameters.ChannelSpacing]));
                summary.Add(string.Format(stringFormat, ConfRadio.Resources.Summary.AirlinkSpeed, AirlinkSpeedEnumConverter.EnumValues[Parameters.AirlinkSpeed]));
                summary.Add(string.Format(stringFormat, ConfRadio.Resources.Summary.AirlinkModulation, AirlinkModulationEnumConverter.EnumValues[Parameters.AirlinkModulation]));
                summary.Add(string.Format(stringFormat, ConfRadio.Resources.Summary.Protocol, ProtocolEnumConverter.EnumValues[Parameters.Protocol]));
                summary.Add(string.Format(stringFormat, ConfRadio.Resources.Summary.Scrambling, Parameters.Scrambling));
                summary.Add(string.Format(stringFormat, ConfRadio.Resources.Summary.FEC, Parameters.ForwardErrorCorrection));
                summary.Add(string.Format(stringFormat, ConfRadio.Resources.Summary.Digisquelch, Parameters.Digisquelch));
                summary.Add(string.Format(stringFormat, ConfRadio.Resources.Summary.CSMA, Parameters.CSMA));
                summary.Add(string.Format(stringFormat, ConfRadio.Resources.Summary.CallSign, Parameters.CallSign));
                summary.Add(string.Format(stringFormat, ConfRadio.Resources.Summary.TxPowerLimit, PowerEnumConverter.EnumValues[Parameters.TxPowerLimit]));
                summary.Add(string.Format(stringFormat, ConfRadio.Resources.Summary.TxPower, PowerEnumConverter.EnumValues[Parameters.TxPower]));
                summary.Add(string.Format(stringFormat, ConfRadio.Resources.Summary.BaudRate, RadioParameters.BaudRateLevelConverter.EnumValues[Parameters.BaudRate]));
                summary.Add(string.Format(stringFormat, ConfRadio.Resources.Summary.Channel, Parameters.ChannelNumber));

                summary.Add(string.Empty);

                // The frequency table follows a blank line after the parameter lines.
                AddFrequencySummary();
            }
        }

        public override ResponseStatus UnitSelectRadio(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                // Waits five seconds only on the first try of the first stage, so retries do not
                // pay the delay again.
                if (CurrentRequestTry == 1 && CurrentRequestStage == 1) System.Threading.Thread.Sleep(5000);

                OutputText(ConfRadio.Resources.Unit.SelectRadio);
                // Each request replaces DataBuffer with one keyed on the "$PASHR," prefix, which
                // is how the reply to this request is collected.
                DataBuffer = new DataBufferPashr("$PASHR,");
                // Sends the RDP,TYP set command with the port name and radio model.
                SendRequest(1000, PM500.CommandS(String.Format("RDP,TYP,{0},{1}", 
                    PacCrest.PortName, PacCrest.RadioModel)));
                return ResponseStatus.PENDING;
            }
            else
            {
                // Any reply without an ACK fails the step, and no retry is requested here.
                if (!CheckString(status.Response, "$PASHR,ACK"))
                    return ResponseStatus.NOK;
                return ResponseStatus.OK;
            }
        }

        public override ResponseStatus UnitCheckRadio(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                // The progress message is printed only on the first try of the first stage, so
                // retries add empty output rather than repeating it.
                OutputText((CurrentRequestTry == 1 && CurrentRequestStage == 1) ? ConfRadio.Resources.Unit.CheckRadio : string.Empty);
                DataBuffer = new DataBufferPashr("$PASHR,");
                // Sends the RDP,PAR query for the radio's port, passing 50000 as the extra
                // argument.
                SendRequest(1000, PM500.CommandQ(String.Format("RDP,PAR,{0}", PacCrest.PortName)), 50000);
                return ResponseStatus.PENDING;
            }
            else
            {
                // NAK is retried while the try count is below 3. Trace: a NAK on try 1 or 2
                // returns TRYAGAIN, and a NAK on try 3 returns NOK. Any reply that does not match
                // NAK is accepted as OK.
                if (CheckString(status.Response, "$PASHR,NAK") && CurrentRequestTry < 3)
                    return ResponseStatus.TRYAGAIN;
                if (!CheckString(status.Response, "$PASHR,NAK"))
                    return ResponseStatus.OK;
                return ResponseStatus.NOK;
            }
        }

        public override ResponseStatus UnitSetRadioCommandMode(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                // Same first-try-only message pattern as UnitCheckRadio.
                OutputText((CurrentRequestTry == 1 && CurrentRequestStage == 1) ? ConfRadio.Resources.Radio.SetCommandMode : string.Empty);
                DataBuffer = new DataBufferPashr("$PASHR,");
                SendRequest(2000, PM500.CommandS(String.Format("RDP,CMD,{0},{1}",
                    PacCrest.PortName, PacCrest.RadioModel)));
                return ResponseStatus.PENDING;
            }
            else
            {
                // Allows up to 10 tries on NAK, but afterwards an ACK is required, so a reply that
                // is neither NAK nor ACK fails at once.
                if (CheckString(status.Response, "$PASHR,NAK") && CurrentRequestTry < 10)
                    return ResponseStatus.TRYAGAIN;
                if (!CheckString(status.Response, "$PASHR,ACK"))
                    return ResponseStatus.NOK;
                return ResponseStatus.OK;
            }
        }

        public override ResponseStatus RadioGetScrambling(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                OutputText(ConfRadio.Resources.Radio.GetScrambling);
                // This is the only step in this class that sets ContinueOnFailure. It is set
                // before the request is sent.
                ContinueOnFailure = true;
                DataBuffer = new DataBufferPashr("$PASHR,");
                // The timeout depends on the link: 15000 when the unit is DirectToRadio, and 80000
                // otherwise. Parsing the reply is left to the base class.
                SendRequest(PacCrest.Command(140, 4, 0x0C), (GNSSUnit == GNSSUnit.DirectToRadio) ? 15000 : 80000);
                return ResponseStatus.PENDING;
            }
            else
            {
                return base.RadioGetScrambling(status);
            }
        }

        public override ResponseStatus RadioGetProtocol(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                OutputText(ConfRadio.Resources.Radio.GetProtocol);
                DataBuffer = new DataBufferPashr("$PASHR,");
                SendRequest(PacCrest.Command(136, 4, 0x08));
                return ResponseStatus.PENDING;
            }
            else
            {
                // Tries every ProtocolEnum value in enumeration order and stores the first whose
                // encoded reply matches. If no value matches, the step fails and
                // Parameters.Protocol is not changed. The CSMA, power limit and power reads below
                // follow the same pattern.
                foreach (ProtocolEnum protocol in Enum.GetValues(typeof(ProtocolEnum)))
                    if (CheckString(status.Response, PacCrest.Response(136, 4, 136, PacCrest.CtrlByte(protocol))))
                    {
                        Parameters.Protocol = protocol;
                        return ResponseStatus.OK;
                    }
                return ResponseStatus.NOK;
            }
        }

        public override ResponseStatus RadioGetCSMA(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                OutputText(ConfRadio.Resources.Radio.GetCSMA);
                DataBuffer = new DataBufferPashr("$PASHR,");
                SendRequest(PacCrest.Command(213, 4, 0x55));
                return ResponseStatus.PENDING;
            }
            else
            {
                foreach (OnOff csma in Enum.GetValues(typeof(OnOff)))
                    if (CheckString(status.Response, PacCrest.Response(213, 4, 213, PacCrest.CtrlByte(csma))))
                    {
                        Parameters.CSMA = csma;
                        return ResponseStatus.OK;
                    }
                return ResponseStatus.NOK;
            }
        }

        public override ResponseStatus RadioGetCallSign(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                OutputText(ConfRadio.Resources.Radio.GetCallSign);
                DataBuffer = new DataBufferPashr("$PASHR,");
                SendRequest(PacCrest.Command(191, 14, 0x3F));
                return ResponseStatus.PENDING;
            }
            else
            {
                string callSign = string.Empty;

                // A NAK is rejected before any parsing. Otherwise ReadCallSign extracts the call
                // sign, and a parse failure also returns NOK.
                if (CheckString(status.Response, "$PASHR,NAK"))
                    return ResponseStatus.NOK;

                if (PacCrest.ReadCallSign(status.Response, ref callSign))
                {
                    Parameters.CallSign = callSign;
                    return ResponseStatus.OK;
                }
                return ResponseStatus.NOK;
            }
        }

        public override ResponseStatus RadioGetTxPowerLimit(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                OutputText(ConfRadio.Resources.Radio.GetTxPowerLimit);
                DataBuffer = new DataBufferPashr("$PASHR,");
                // Reads with the same command number as RadioSetTxPowerLimit, but with 0x03 where
                // the write uses 0x02 followed by the value.
                SendRequest(PacCrest.Command(240, 4, 0x70, 0x03));
                return ResponseStatus.PENDING;
            }
            else
            {
                foreach (PowerEnum power in Enum.GetValues(typeof(PowerEnum)))
                    if (CheckString(status.Response, PacCrest.Response(240, 4, 240, PacCrest.CtrlByte(power))))
                    {
                        Parameters.TxPowerLimit = power;
                        return ResponseStatus.OK;
                    }
                return ResponseStatus.NOK;
            }
        }

        public override ResponseStatus RadioGetTxPower(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                OutputText(ConfRadio.Resources.Radio.GetTxPower);
                DataBuffer = new DataBufferPashr("$PASHR,");
                SendRequest(PacCrest.Command(242, 4, 0x72));
                return ResponseStatus.PENDING;
            }
            else
            {
                foreach (PowerEnum power in Enum.GetValues(typeof(PowerEnum)))
                    if (CheckString(status.Response, PacCrest.Response(242, 4, 242, PacCrest.CtrlByte(power))))
                    {
                        Parameters.TxPower = power;
                        return ResponseStatus.OK;
                    }
                return ResponseStatus.NOK;
            }
        }

        public override ResponseStatus RadioSetAccessLevel(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                OutputText(ConfRadio.Resources.Radio.SetAccessLevel);
                DataBuffer = new DataBufferPashr("$PASHR,");
                // Always requests the Dealer access level, whatever the current user's level.
                SendRequest(PacCrest.Command(196, 4, 0x44, PacCrest.CtrlByte(AccessLevel.Dealer)));
                return ResponseStatus.PENDING;
            }
            else
            {
                // The write steps succeed only when the reply matches the pattern for their
                // command number with a control value of 0.
                if (!CheckString(status.Response, PacCrest.Response(196, 4, 196, 0)))
                    return ResponseStatus.NOK;
                return ResponseStatus.OK;
            }
        }

        public override ResponseStatus RadioSetTxPowerLimit(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                OutputText(ConfRadio.Resources.Radio.SetTxPowerLimit);
                DataBuffer = new DataBufferPashr("$PASHR,");
                // This step is in the list only for users above end user.
                SendRequest(PacCrest.Command(240, 4, 0x70, 0x02, PacCrest.CtrlByte(Parameters.TxPowerLimit)));
                return ResponseStatus.PENDING;
            }
            else
            {
                if (!CheckString(status.Response, PacCrest.Response(240, 4, 240, 0)))
                    return ResponseStatus.NOK;
                return ResponseStatus.OK;
            }
        }

        public override ResponseStatus RadioSetTxPower(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                OutputText(ConfRadio.Resources.Radio.SetTxPower);
                DataBuffer = new DataBufferPashr("$PASHR,");
                SendRequest(PacCrest.Command(241, 4, 0x071, PacCrest.CtrlByte(Parameters.TxPower)));
                return ResponseStatus.PENDING;
            }
            else
            {
                if (!CheckString(status.Response, PacCrest.Response(241, 4, 241, 0)))
                    return ResponseStatus.NOK;
                return ResponseStatus.OK;
            }
        }

        public override ResponseStatus RadioSetProtocol(ProgrammingStatus status)
        {
            // Starts as the result of the plain acknowledgement check and can be widened for
            // U_Link.
            bool accepted;

            if (status.Sending)
            {
                OutputText(ConfRadio.Resources.Radio.SetProtocol);
                DataBuffer = new DataBufferPashr("$PASHR,");
                SendRequest(PacCrest.Command(135, 4, 0x07, PacCrest.CtrlByte(Parameters.Protocol)));
                return ResponseStatus.PENDING;
            }
            else
            {
                accepted = CheckString(status.Response, PacCrest.Response(135, 4, 135, 0));
                // For U_Link only, a reply carrying 1 instead of 0 is also accepted. Every other
                // protocol needs the 0 reply.
                if (!accepted && (Parameters.Protocol == ProtocolEnum.U_Link))
                    accepted = CheckString(status.Response, PacCrest.Response(135, 4, 135, 1));
                if (!accepted)
                    return ResponseStatus.NOK;
                return ResponseStatus.OK;
            }
        }

        public override ResponseStatus RadioSetCallSign(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                // The call sign is trimmed and cut to 10 characters in Parameters itself, so later
                // steps and the summary see the stored form. For example, "  ABCDEFGHIJKL "
                // becomes "ABCDEFGHIJ". StringToCtrlBytes is then given the same length of 10.
                Parameters.CallSign = Parameters.CallSign.Trim();
                if (Parameters.CallSign.Length > 10)
                    Parameters.CallSign = Parameters.CallSign.Remove(10);
                OutputText(ConfRadio.Resources.Radio.SetCallSign);
                DataBuffer = new DataBufferPashr("$PASHR,");
                SendRequest(PacCrest.Command(190, 4, 0x3E, PacCrest.StringToCtrlBytes(Parameters.CallSign, 10)));
                return ResponseStatus.PENDING;
            }
            else
            {
                if (!CheckString(status.Response, PacCrest.Response(190, 4, 190, 0)))
                    return ResponseStatus.NOK;
                return ResponseStatus.OK;
            }
        }

        public override ResponseStatus RadioSetCSMA(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                OutputText(ConfRadio.Resources.Radio.SetCSMA);
                DataBuffer = new DataBufferPashr("$PASHR,");
                // Writes the CSMA value held in Parameters, which the read phase filled unless the
                // user changed it.
                SendRequest(PacCrest.Command(212, 4, 0x54, PacCrest.CtrlByte(Parameters.CSMA)));
                return ResponseStatus.PENDING;
            }
            else
            {
                if (!CheckString(status.Response, PacCrest.Response(212, 4, 212, 0)))
                    return ResponseStatus.NOK;
                return ResponseStatus.OK;
            }
        }

        public override ResponseStatus UnitSetRadioPower(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                OutputText(ConfRadio.Resources.Unit.SetUnitRadioPower);
                DataBuffer = new DataBufferPashr("$PASHR,");
                // The RDP,PAR set command places port, model and channel in the first three
                // fields, leaves six fields empty, and puts the power computed from
                // Parameters.TxPower in the tenth field. It passes 100 as the first argument and
                // defaultTimeOut as the last.
                SendRequest(100, PM500.CommandS(String.Format("RDP,PAR,{0},{1},{2},,,,,,,{3}",
                    PacCrest.PortName, PacCrest.RadioModel, Parameters.ChannelNumber,
                    PacCrest.ComputeTxPower(Parameters.TxPower))), defaultTimeOut);
                return ResponseStatus.PENDING;
            }
            else
            {
                // The unit must answer with an ACK. Any other reply fails this last step before
                // the radio is powered off.
                if (!CheckString(status.Response, "$PASHR,ACK"))
                    return ResponseStatus.NOK;
                return ResponseStatus.OK;
            }
        }
	}
}
