/*
 * Configures an MDL radio in transmit mode, either directly from the PC or through a GNSS unit, by
 * overriding the parts of the receive configuration it extends. SetProgrammingSteps fixes the
 * order of the work: connect, read every radio setting into the shared Parameters object, write
 * settings back (some only for certain user levels), program the radio, then restore normal mode
 * and the unit. Each step handler has a sending branch and a reply branch. The sending branch
 * issues one request and returns PENDING or SKIP. The reply branch parses status.Response into
 * Parameters and returns OK, NOK or NEXTSTAGE. Cancel undoes the connection steps already reached,
 * and ComputeSummary reports the written values, showing Failed for any set step that failed.
 */
using System;

namespace ConfRadio
{
    /// <summary>Main class handling the MDL TX radio configuration.</summary>
    public class MDLTXRadioConfiguration : MDLRXRadioConfiguration
    {
        #region Properties

        /// <summary>
        /// GetParameters hands this single instance to the base class, so the values read and
        /// written by the steps persist for the life of the configuration object.
        /// </summary>
        protected MDLTXRadioParameters mdlTxParameters = new MDLTXRadioParameters();

        #endregion

        #region Overrided MDLRXRadioConfiguration member functions

        /// <summary>Constructor.</summary>
        public MDLTXRadioConfiguration() : base(Resources.MDL.TXName, RadioConfiguration.TxRxType.Tx, 16)
        {
        }

        /// <summary>Return if the unit supports this radio.</summary>
        /// <param name="unit">GNSS unit.</param>
        /// <returns>Is unit supported.</returns>
        public override bool IsSupportingUnit(GNSSUnit unit)
        {
            // Only PFLite is rejected; any other unit type, None included, returns true.
            switch (unit.Type)
            {
                case GNSSUnitType.PFLite:
                    return false;
            }
            return true;
        }

        /// <summary>Set the help url in htdocs.</summary>
        protected override void SetHtmlHelp()
        {
            // The help page follows the unit's type; None and any type not listed fall to the PC
            // page.
            switch (GNSSUnit.Type)
            {
                case GNSSUnitType.PM500: htmlHelp = "htdocs/MDLTX_PM500.htm"; break;
                case GNSSUnitType.PM800: htmlHelp = "htdocs/MDLTX_PM800.htm"; break;
                case GNSSUnitType.PF500: htmlHelp = "htdocs/MDLTX_PF500.htm"; break;
                case GNSSUnitType.PF800: htmlHelp = "htdocs/MDLTX_PF800.htm"; break;
                case GNSSUnitType.None:
                default: htmlHelp = "htdocs/MDLTX_PC.htm"; break;
            }
        }

        /// <summary>Set port names that are supported.</summary>
        protected override void SetPortNames()
        {
            // Clearing first means repeated calls still leave exactly one port, A.
            portNames.Clear();
            portNames.Add("A");
        }

        /// <summary>Return specific radio parameters.</summary>
        /// <returns>Specific radio parameters.</returns>
        protected override RadioParameters GetParameters() { return mdlTxParameters; }

        /// <summary>Lowest possible frequency.</summary>
        public override double LowestFrequency { get { return Parameters.CenterFrequency - MDL.HalfFrequencyBand; } }
        /// <summary>Highest possible frequency.</summary>
        public override double HighestFrequency { get { return Parameters.CenterFrequency + MDL.HalfFrequencyBand; } }

        /// <summary>Set the TX list of programming steps.</summary>
        protected override void SetProgrammingSteps()
        {
            // The list is rebuilt from empty, so each call yields one complete sequence. With a
            // unit in between, the unit stops chaining and is identified, its ports are read and
            // set, and the radio is initialised, selected, checked and put in command mode before
            // chaining is re-enabled.
            ClearProgrammingSteps();
            // On the DirectToRadio path no Unit steps are queued at all; the radio is put in
            // command mode and its version read.
            if (GNSSUnit == GNSSUnit.DirectToRadio)
            {
                AddProgrammingStep(ProgrammingStepEnum.RadioSetCommandMode);
                AddProgrammingStep(ProgrammingStepEnum.RadioGetVersion, ResponseStatus.CONNECTOK);
            }
            else
            {
                AddProgrammingStep(ProgrammingStepEnum.UnitDisableChainToRadio);
                AddProgrammingStep(ProgrammingStepEnum.UnitGetIdentification);
                AddProgrammingStep(ProgrammingStepEnum.UnitGetPortToPC, ResponseStatus.CONNECTOK);
                AddProgrammingStep(ProgrammingStepEnum.UnitGetPortToRadio);
                AddProgrammingStep(ProgrammingStepEnum.UnitSetPortToRadio);
                AddProgrammingStep(ProgrammingStepEnum.UnitInitRadio);
                AddProgrammingStep(ProgrammingStepEnum.UnitSelectRadio);
                AddProgrammingStep(ProgrammingStepEnum.UnitCheckRadio);
                AddProgrammingStep(ProgrammingStepEnum.UnitSetRadioCommandMode);
                AddProgrammingStep(ProgrammingStepEnum.UnitEnableChainToRadio);
            }
            // Every read step precedes every write step, so Parameters holds the radio's current
            // values before the set steps send them. The DETECTOK tag on the last read marks the
            // end of detection.
            AddProgrammingStep(ProgrammingStepEnum.RadioGetChannelNumber);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetVersion);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetOperationMode);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetFrequencyBW);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetChannelTable);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetTxPower);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetCSMA);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetRSSIThreshold);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetCallSign);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetCallSignActivation);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetOwner);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetProtocol);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetAirlinkSpeed);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetSquelch);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetIdentification);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetDateOfLastConfig, ResponseStatus.DETECTOK);
            // Frequency and bandwidth are written only for Manufacturer users. The channel table
            // and TX power are written for every level except EndUser.
            if (User.CurrentUser.Level == UserLevelEnum.Manufacturer)
                AddProgrammingStep(ProgrammingStepEnum.RadioSetFrequencyBW);
            if (User.CurrentUser.Level != UserLevelEnum.EndUser)
                AddProgrammingStep(ProgrammingStepEnum.RadioSetChannelTable);
            // Channel number, CSMA, RSSI, call sign and the rest are queued at every user level,
            // though RadioSetCSMA, RadioSetRSSIThreshold and RadioSetCallSign may still return
            // SKIP on their own conditions.
            AddProgrammingStep(ProgrammingStepEnum.RadioSetChannelNumber);
            if (User.CurrentUser.Level != UserLevelEnum.EndUser)
                AddProgrammingStep(ProgrammingStepEnum.RadioSetTxPower);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetCSMA);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetRSSIThreshold);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetCallSign);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetCallSignActivation);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetOwner);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetProtocol);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetAirlinkSpeed);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetSquelch);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetIdentification);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetDateOfLastConfig);
            // RadioProgram follows all the set steps, and only after it is normal mode restored.
            AddProgrammingStep(ProgrammingStepEnum.RadioProgram);
            if (GNSSUnit == GNSSUnit.DirectToRadio)
            {
                // With no unit, leaving command mode is the final step and carries ENDOK.
                AddProgrammingStep(ProgrammingStepEnum.RadioSetNormalMode, ResponseStatus.ENDOK);
            }
            else
            {
                // Through a unit, the teardown mirrors setup: the radio leaves command mode,
                // chaining stops, the unit's radio port is reset, the radio is initialised again,
                // and the unit restarts as the ENDOK step.
                AddProgrammingStep(ProgrammingStepEnum.RadioSetNormalMode);
                AddProgrammingStep(ProgrammingStepEnum.UnitDisableChainToRadio);
                AddProgrammingStep(ProgrammingStepEnum.UnitResetPortToRadio);
                AddProgrammingStep(ProgrammingStepEnum.UnitInitRadio);
                AddProgrammingStep(ProgrammingStepEnum.UnitRestart, ResponseStatus.ENDOK);
            }
        }

        /// <summary>Cancel radio programming.</summary>
        /// <returns>Current state, Cancelled if everything is OK.</returns>
        public override State Cancel()
        {
            // A second Cancel does nothing but return Cancelled again.
            if (CurrentState != State.Cancelled)
            {
                LogText("Cancel");
                SetState(State.Cancelled);
                // Each undo call below gets a status with Sending true and an empty Response, and
                // its return value is discarded, so Cancel returns Cancelled whatever the radio or
                // unit does.
                ProgrammingStatus status = new ProgrammingStatus();
                status.Sending = true; status.Response = string.Empty;
                // The undo calls run in the reverse of setup order, each guarded by its own Is
                // flag: leave command mode, stop chaining, then reset the port.
                if (IsRadioSetCommandMode) RadioSetNormalMode(status);
                if (IsUnitEnableChainToRadio) UnitDisableChainToRadio(status);
                if (IsUnitSetPortToRadio) UnitResetPortToRadio(status);
                // The unit is restarted unless there is none or it is a PFLite, which
                // IsSupportingUnit rejects for this radio anyway.
                if (GNSSUnit != GNSSUnit.PFLite && GNSSUnit != GNSSUnit.DirectToRadio) UnitRestart(status);
            }
            return State.Cancelled;
        }

        /// <summary>Check the channel number.</summary>
        /// <returns>Is current ChannelNumber valid (false will set an error).</returns>
        public override bool CheckChannelNumber()
        {
            // GetFrequencyId turns the channel number into an index into Frequencies. A negative
            // or out-of-range index, or an entry with neither RX nor TX enabled, makes the channel
            // invalid.
            int channelId = RadioConfiguration.GetFrequencyId(Frequencies, Parameters.ChannelNumber);
            return (channelId >= 0 && channelId < Frequencies.Count && (Frequencies[channelId].RXEnabled || Frequencies[channelId].TXEnabled));
        }

        /// <summary>Compute the summary.</summary>
        /// <param name="state">Final state, can be different than CurrentState.</param>
        protected override void ComputeSummary(State state)
        {
            // The summary is rebuilt from scratch on each call; only a Successful state adds the
            // detailed lines after the default ones.
            summary.Clear();
            AddDefaultSummary(state);
            if (state == State.Successful)
            {
                // Labels are left-aligned in a 30-character field, so a five-character label is
                // followed by 25 spaces, then " : " and the value.
                string formatting = "{0,-30} : {1}";
                summary.Add("");
                summary.Add(string.Format(formatting, Resources.Summary.FirmwareRevision, Parameters.FirmwareRevision));
                // Each line shows the configured value, or Failed if that step failed. The serial
                // number and owner lines appear only when there is something to write.
                if (Parameters.SetSerialNumber)
                    summary.Add(string.Format(formatting, Resources.Summary.SerialNumber, ProgrammingStepFailed(ProgrammingStepEnum.RadioSetIdentification) ? Resources.Summary.Failed : Parameters.SerialNumber));
                if (!string.IsNullOrEmpty(Parameters.Owner))
                    summary.Add(string.Format(formatting, Resources.Summary.Owner, ProgrammingStepFailed(ProgrammingStepEnum.RadioSetOwner) ? Resources.Summary.Failed : Parameters.Owner));
                // The CSMA, RSSI threshold and two call sign lines are listed only when USAOnly is
                // No, the same condition under which RadioSetCSMA and RadioSetRSSIThreshold send
                // anything.
                if (Parameters.USAOnly == YesNo.No)
                {
                    summary.Add(string.Format(formatting, Resources.Summary.CSMA, ProgrammingStepFailed(ProgrammingStepEnum.RadioSetCSMA) ? Resources.Summary.Failed : Parameters.CSMA.ToString()));
                    summary.Add(string.Format(formatting, Resources.Summary.RSSIThreshold, ProgrammingStepFailed(ProgrammingStepEnum.RadioSetRSSIThreshold) ? Resources.Summary.Failed : Parameters.RSSIThreshold.ToString()));
                    summary.Add(string.Format(formatting, Resources.Summary.CallSign, ProgrammingStepFailed(ProgrammingStepEnum.RadioSetCallSign) ? Resources.Summary.Failed : Parameters.CallSign));
                    summary.Add(string.Format(formatting, Resources.Summary.CallSignActivation, ProgrammingStepFailed(ProgrammingStepEnum.RadioSetCallSignActivation) ? Resources.Summary.Failed : (Parameters.EnableCallSign ? YesNo.Yes : YesNo.No).ToString()));
                }
                // RF output level and airlink speed are shown through the converters' EnumValues
                // tables, indexed by the stored enum value.
                summary.Add(string.Format(formatting, Resources.Summary.RFOutputLevel, ProgrammingStepFailed(ProgrammingStepEnum.RadioSetTxPower) ? Resources.Summary.Failed : RFOutputLevelTypeConverter.EnumValues[Parameters.RFOutputLevel]));
                summary.Add(string.Format(formatting, Resources.Summary.AirlinkSpeed, ProgrammingStepFailed(ProgrammingStepEnum.RadioSetAirlinkSpeed) ? Resources.Summary.Failed : AirlinkSpeedEnumConverter.EnumValues[Parameters.AirlinkSpeed]));
                summary.Add(string.Format(formatting, Resources.Summary.Protocol, ProgrammingStepFailed(ProgrammingStepEnum.RadioSetProtocol) ? Resources.Summary.Failed : Parameters.Protocol.ToString()));
                summary.Add(string.Format(formatting, Resources.Summary.Channel, ProgrammingStepFailed(ProgrammingStepEnum.RadioSetChannelNumber) ? Resources.Summary.Failed : Parameters.ChannelNumber.ToString()));
                summary.Add(string.Format(formatting, Resources.Summary.Squelch, ProgrammingStepFailed(ProgrammingStepEnum.RadioSetSquelch) ? Resources.Summary.Failed : Parameters.Squelch.ToString()));
                // Center frequency is listed only when it differs from LastCenterFrequency; its
                // set step is queued only for Manufacturer users.
                if (Parameters.CenterFrequency != Parameters.LastCenterFrequency)
                    summary.Add(string.Format(formatting, Resources.Summary.CenterFrequency, ProgrammingStepFailed(ProgrammingStepEnum.RadioSetFrequencyBW) ? Resources.Summary.Failed : Parameters.CenterFrequency.ToString()));
                summary.Add("");
                AddFrequencySummary();
            }
        }

        #endregion

        #region Programming steps

        /// <summary>Set the port it is attached to radio.</summary>
        /// <param name="status">Programming status.</param>
        /// <returns>Response status.</returns>
        public override ResponseStatus UnitSetPortToRadio(ProgrammingStatus status)
        {
            // Three request stages share this handler. The progress text is printed only at stage
            // 1, and each stage sends one PM500.CommandS command naming PortName.
            if (status.Sending)
            {
                OutputText(CurrentRequestStage == 1 ? string.Format(Resources.Unit.SetPortToRadio, PortName) : "");
                // A new DataBufferPashr built with the $PASHR, prefix replaces the buffer at every
                // stage.
                DataBuffer = new DataBufferPashr("$PASHR,");
                switch (CurrentRequestStage)
                {
                    case 1: SendRequest(PM500.CommandS(string.Format("MDP,{0},422", PortName))); break;
                    case 2: SendRequest(PM500.CommandS(string.Format("CTS,{0},OFF", PortName))); break;
                    // The port rate is set from the Rate38400 level of
                    // RadioParameters.BaudRateLevel.
                    case 3: SendRequest(PM500.CommandS(string.Format("PRT,{0},{1}", PortName, PM500.BaudRate(RadioParameters.BaudRateLevel.Rate38400)))); break;
                }
                return ResponseStatus.PENDING;
            }
            else
            {
                string response = status.Response;
                // Stages 1 and 2 return NEXTSTAGE on an ACK so that the next command follows, and
                // stage 3 returns OK. A missing ACK, or any stage other than 1 to 3, gives NOK.
                switch (CurrentRequestStage)
                {
                    case 1:
                    case 2: 
                        if (!CheckString(response, "$PASHR,ACK")) return ResponseStatus.NOK;
                        return ResponseStatus.NEXTSTAGE;
                    case 3: 
                        if (!CheckString(response, "$PASHR,ACK")) return ResponseStatus.NOK;
                        return ResponseStatus.OK;
                }
                return ResponseStatus.NOK;
            }
        }

        /// <summary>Get the operation mode.</summary>
        /// <param name="status">Programming status.</param>
        /// <returns>Response status.</returns>
        public override ResponseStatus RadioGetOperationMode(ProgrammingStatus status)
        {
            // Operation mode is read only from firmware at or above MDL.RepeaterMinVersion. If
            // FirmwareRevision cannot be parsed, or is older, the step returns SKIP without
            // sending.
            if (status.Sending)
            {
                float version;
                if (MDL.GetSoftwareVersionNumber(Parameters.FirmwareRevision, out version) && version >= MDL.RepeaterMinVersion)
                {
                    OutputText(Resources.Radio.GetOperationMode);
                    // Every radio step in this class sets ContinueOnFailure before sending;
                    // ComputeSummary then reports each failed set step separately as Failed.
                    ContinueOnFailure = true;
                    // Get requests use the "\r" and "\r\n" line endings and a DataBufferAt built
                    // with S.= and E. The set steps instead use "\r" alone and O and E.
                    SetEOL("\r", "\r\n");
                    DataBuffer = new DataBufferAt("S.=", "E");
                    // Address 249 is the one RadioSetOperationMode writes.
                    SendRequest(MDL.CommandGet(249));
                    return ResponseStatus.PENDING;
                }
                return ResponseStatus.SKIP;
            }
            else
            {
                const int AddressId = 249;
                string response = status.Response;
                // When MDL.CheckString matches E in the reply, the step fails before any parsing.
                if (MDL.CheckString(response, "E")) return ResponseStatus.NOK;
                int value;
                if (MDL.ReadValue(AddressId, response, out value))
                {
                    // The raw integer read at address 249 is cast to OperationModeType as it
                    // stands.
                    Parameters.OperationMode = (OperationModeType)value;
                    return ResponseStatus.OK;
                }
                return ResponseStatus.NOK;
            }
        }

        /// <summary>Get CallSign.</summary>
        /// <param name="status">Programming status.</param>
        /// <returns>Response status.</returns>
        public override ResponseStatus RadioGetCallSign(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                OutputText(Resources.Radio.GetCallSign);
                ContinueOnFailure = true;
                SetEOL("\r", "\r\n");
                DataBuffer = new DataBufferAt("S.=", "E");
                // Address 233 holds the call sign text; RadioSetCallSign writes the same address.
                SendRequest(MDL.CommandGet(233));
                return ResponseStatus.PENDING;
            }
            else
            {
                const int AddressId = 233;
                string response = status.Response;
                if (MDL.CheckString(response, "E")) return ResponseStatus.NOK;
                string value;

                if (MDL.ReadValue(AddressId, response, out value))
                {
                    // Unlike the other getters, this one stores the value as a string.
                    Parameters.CallSign = value;
                    return ResponseStatus.OK;
                }
                return ResponseStatus.NOK;
            }
        }

        /// <summary>Get CallSign Activation.</summary>
        /// <param name="status">Programming status.</param>
        /// <returns>Response status.</returns>
        public override ResponseStatus RadioGetCallSignActivation(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                OutputText(Resources.Radio.GetCallSignActivation);
                ContinueOnFailure = true;
                SetEOL("\r", "\r\n");
                DataBuffer = new DataBufferAt("S.=", "E");
                // Address 234 is the activation flag that RadioSetCallSignActivation writes as 1
                // or 0.
                SendRequest(MDL.CommandGet(234));
                return ResponseStatus.PENDING;
            }
            else
            {
                const int AddressId = 234;
                string response = status.Response;
                if (MDL.CheckString(response, "E")) return ResponseStatus.NOK;
                int value;
                if (MDL.ReadValue(AddressId, response, out value))
                {
                    // Any nonzero value enables the call sign, so 1 and 2 both give true.
                    Parameters.EnableCallSign = (value != 0);
                    return ResponseStatus.OK;
                }
                return ResponseStatus.NOK;
            }
        }

        /// <summary>Get RF output level.</summary>
        /// <param name="status">Programming status.</param>
        /// <returns>Response status.</returns>
        public override ResponseStatus RadioGetTxPower(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                OutputText(Resources.Radio.GetRFOutputLevel);
                ContinueOnFailure = true;
                SetEOL("\r", "\r\n");
                DataBuffer = new DataBufferAt("S.=", "E");
                // Address 231 is the RF output level, written back by RadioSetTxPower.
                SendRequest(MDL.CommandGet(231));
                return ResponseStatus.PENDING;
            }
            else
            {
                const int AddressId = 231;
                string response = status.Response;
                if (MDL.CheckString(response, "E")) return ResponseStatus.NOK;
                int value;
                if (MDL.ReadValue(AddressId, response, out value))
                {
                    // The raw value becomes an RFOutputLevelType; ComputeSummary later displays it
                    // through RFOutputLevelTypeConverter.EnumValues.
                    Parameters.RFOutputLevel = (RFOutputLevelType)value;
                    return ResponseStatus.OK;
                }
                return ResponseStatus.NOK;
            }
        }

        /// <summary>Get CSMA.</summary>
        /// <param name="status">Programming status.</param>
        /// <returns>Response status.</returns>
        public override ResponseStatus RadioGetCSMA(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                OutputText(Resources.Radio.GetCSMA);
                ContinueOnFailure = true;
                SetEOL("\r", "\r\n");
                DataBuffer = new DataBufferAt("S.=", "E");
                // Address 252 is the one RadioSetCSMA writes.
                SendRequest(MDL.CommandGet(252));
                return ResponseStatus.PENDING;
            }
            else
            {
                const int AddressId = 252;
                string response = status.Response;
                int value;
                // Here the reply goes straight to ReadValue, without the E test the other getters
                // make. Only USAOnly is set, Yes for nonzero and No for zero, so a read of 1 gives
                // Yes; Parameters.CSMA is left unchanged.
                if (MDL.ReadValue(AddressId, response, out value))
                {
                    // The address holds CSMA as RadioSetCSMA writes it: a nonzero value turns
                    // CSMA and the call sign on through USAOnly, and zero turns both off. The call
                    // sign flag is then read on its own by RadioGetCallSignActivation.
                    Parameters.USAOnly = (value != 0) ? YesNo.Yes : YesNo.No;
                    return ResponseStatus.OK;
                }
                return ResponseStatus.NOK;
            }
        }

        /// <summary>Get RSSI threshold.</summary>
        /// <param name="status">Programming status.</param>
        /// <returns>Response status.</returns>
        public override ResponseStatus RadioGetRSSIThreshold(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                OutputText(Resources.Radio.GetRSSIThreshold);
                ContinueOnFailure = true;
                SetEOL("\r", "\r\n");
                DataBuffer = new DataBufferAt("S.=", "E");
                // Address 253 holds the RSSI threshold magnitude.
                SendRequest(MDL.CommandGet(253));
                return ResponseStatus.PENDING;
            }
            else
            {
                const int AddressId = 253;
                string response = status.Response;
                if (MDL.CheckString(response, "E")) return ResponseStatus.NOK;
                int value;

                if (MDL.ReadValue(AddressId, response, out value))
                {
                    // The stored threshold is always zero or negative: a read of 90 or of -90 both
                    // become -90, and 0 stays 0.
                    Parameters.RSSIThreshold = -Math.Abs(value);
                    return ResponseStatus.OK;
                }
                return ResponseStatus.NOK;
            }
        }

        /// <summary>Set operation mode.</summary>
        /// <param name="status">Programming status.</param>
        /// <returns>Response status.</returns>
        public override ResponseStatus RadioSetOperationMode(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                float version;
                if (MDL.GetSoftwareVersionNumber(Parameters.FirmwareRevision, out version) && version >= MDL.RepeaterMinVersion)
                {
                    OutputText(Resources.Radio.SetOperationMode);
                    ContinueOnFailure = true;
                    // A reply matching O counts as success; anything else, including an E reply,
                    // falls through to NOK below.
                    SetEOL("\r");
                    DataBuffer = new DataBufferAt("O", "E");
                    // The mode is written as its integer at address 249, under the same firmware
                    // version gate as RadioGetOperationMode.
                    SendRequest(MDL.CommandSet(249, (int)Parameters.OperationMode));
                    return ResponseStatus.PENDING;
                }
                return ResponseStatus.SKIP;
            }
            else
            {
                if (MDL.CheckString(status.Response, "O")) return ResponseStatus.OK;
            }
            return ResponseStatus.NOK;
        }

        /// <summary>Set CallSign.</summary>
        /// <param name="status">Programming status.</param>
        /// <returns>Response status.</returns>
        public override ResponseStatus RadioSetCallSign(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                // With the call sign disabled, the step returns SKIP and the radio's call sign
                // text is not written.
                if (Parameters.EnableCallSign)
                {
                    OutputText(Resources.Radio.SetCallSign);
                    ContinueOnFailure = true;
                    SetEOL("\r");
                    DataBuffer = new DataBufferAt("O", "E");
                    SendRequest(MDL.CommandSet(233, Parameters.CallSign));
                    return ResponseStatus.PENDING;
                }
                else return ResponseStatus.SKIP;
            }
            else
            {
                if (MDL.CheckString(status.Response, "O")) return ResponseStatus.OK;
            }
            return ResponseStatus.NOK;
        }

        /// <summary>Set CallSign Activation.</summary>
        /// <param name="status">Programming status.</param>
        /// <returns>Response status.</returns>
        public override ResponseStatus RadioSetCallSignActivation(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                OutputText(Resources.Radio.SetCallSignActivation);
                ContinueOnFailure = true;
                SetEOL("\r");
                DataBuffer = new DataBufferAt("O", "E");
                // Activation is always written, 1 for enabled and 0 for disabled, even when
                // RadioSetCallSign skipped.
                SendRequest(MDL.CommandSet(234, Parameters.EnableCallSign ? 1 : 0));
                return ResponseStatus.PENDING;
            }
            else
            {
                if (MDL.CheckString(status.Response, "O")) return ResponseStatus.OK;
            }
            return ResponseStatus.NOK;
        }

        /// <summary>Set RF output level.</summary>
        /// <param name="status">Programming status.</param>
        /// <returns>Response status.</returns>
        public override ResponseStatus RadioSetTxPower(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                OutputText(Resources.Radio.SetRFOutputLevel);
                ContinueOnFailure = true;
                SetEOL("\r");
                DataBuffer = new DataBufferAt("O", "E");
                // The level is sent as its integer at address 231. SetProgrammingSteps queues this
                // step only for users above EndUser.
                SendRequest(MDL.CommandSet(231, (int)Parameters.RFOutputLevel));
                return ResponseStatus.PENDING;
            }
            else
            {
                if (MDL.CheckString(status.Response, "O")) return ResponseStatus.OK;
            }
            return ResponseStatus.NOK;
        }

        /// <summary>Set CSMA.</summary>
        /// <param name="status">Programming status.</param>
        /// <returns>Response status.</returns>
        public override ResponseStatus RadioSetCSMA(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                // The value is written only when USAOnly is No; otherwise the step returns SKIP
                // and the radio's value is left alone.
                if (Parameters.USAOnly == YesNo.No)
                {
                    OutputText(Resources.Radio.SetCSMA);
                    ContinueOnFailure = true;
                    SetEOL("\r");
                    DataBuffer = new DataBufferAt("O", "E");
                    // Off is written as 0, and any other OnOff value as 1.
                    SendRequest(MDL.CommandSet(252, Parameters.CSMA == OnOff.Off ? 0 : 1));
                    return ResponseStatus.PENDING;
                }
                else return ResponseStatus.SKIP;
            }
            else
            {
                if (MDL.CheckString(status.Response, "O")) return ResponseStatus.OK;
            }
            return ResponseStatus.NOK;
        }

        /// <summary>Set RSSI threshold.</summary>
        /// <param name="status">Programming status.</param>
        /// <returns>Response status.</returns>
        public override ResponseStatus RadioSetRSSIThreshold(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                // The same USAOnly gate as RadioSetCSMA applies, so both values are written
                // together or both skipped.
                if (Parameters.USAOnly == YesNo.No)
                {
                    OutputText(Resources.Radio.SetRSSIThreshold);
                    ContinueOnFailure = true;
                    SetEOL("\r");
                    DataBuffer = new DataBufferAt("O", "E");
                    // Only the magnitude is sent, 90 for a threshold of -90, with "000" as the
                    // extra CommandSet argument; RadioGetRSSIThreshold restores the sign when
                    // reading.
                    SendRequest(MDL.CommandSet(253, Math.Abs(Parameters.RSSIThreshold), "000"));
                    return ResponseStatus.PENDING;
                }
                else return ResponseStatus.SKIP;
            }
            else
            {
                if (MDL.CheckString(status.Response, "O")) return ResponseStatus.OK;
            }
            return ResponseStatus.NOK;
        }

        #endregion
    }
}
