/*
 * Programs a PDL radio for transmit and receive, either through a GNSS receiver's serial port
 * using `$PASHR` commands or with the radio connected directly (`DirectToRadio`).
 * `SetProgrammingSteps` builds the ordered step list, and the base class runs each step action.
 * Every action is called first with `status.Sending` true, when it clears `DataBuffer`, sends one
 * request and returns PENDING. It is then called again with the reply and returns OK, NOK,
 * NEXTSTAGE or TRYAGAIN. Values read and written go through `Parameters`, backed by
 * `pdlTxParameters`. `Cancel` uses the `IsRadioSetCommandMode` and `IsUnitSetPortToRadio` flags to
 * undo the radio and port changes made so far.
 */
#region Using directives

using System;
using System.Collections.Generic;

using ConfRadio.Resources;


using StepWizard;

#endregion

namespace ConfRadio
{
    /// <summary>
    /// Extends the receive-only configuration with transmit support: call sign, CSMA and channel
    /// writes, and a channel check that also accepts TX-enabled entries.
    /// </summary>
    public class PDLTXRadioConfiguration : PDLRXRadioConfiguration
    {
        /// <summary>
        /// Backing store for every value read from or written to the radio; the base class reaches
        /// it through `GetParameters`.
        /// </summary>
        protected PDLTXRadioParameters pdlTxParameters = new PDLTXRadioParameters();

        public PDLTXRadioConfiguration() : base(ConfRadio.Resources.PDL.TXName, TxRxType.TxRx, 0, 15)
        {
            // `PacCrest` builds the radio command frames and the expected reply strings that the
            // radio actions below compare against.
            PacCrest = new PDL();
        }

        /// <summary>
        /// Chooses the help page for the attached unit; every type not listed, including `None`,
        /// falls back to the PC page.
        /// </summary>
        protected override void SetHtmlHelp()
        {
            switch (GNSSUnit.Type)
            {
                case GNSSUnitType.PM500:
                    htmlHelp = "htdocs/PDLTX_PM500.htm";
                    break;
                case GNSSUnitType.PM800:
                    htmlHelp = "htdocs/PDLTX_PM800.htm";
                    break;
                case GNSSUnitType.PF500:
                    htmlHelp = "htdocs/PDLTX_PF500.htm";
                    break;
                case GNSSUnitType.PF800:
                    htmlHelp = "htdocs/PDLTX_PF800.htm";
                    break;
                default:
                    htmlHelp = "htdocs/PDLTX_PC.htm";
                    break;
            }
        }

        /// <summary>
        /// Accepts the four PM/PF models and `GNSSUnitType.None`; any other unit type is rejected.
        /// </summary>
        public override bool IsSupportingUnit(GNSSUnit unit)
        {
            switch (unit.Type)
            {
                case GNSSUnitType.PM500:
                case GNSSUnitType.PM800:
                case GNSSUnitType.PF500:
                case GNSSUnitType.PF800:
                case GNSSUnitType.None:
                    return true;
            }
            return (false);
        }

        /// <summary>
        /// PF units offer ports A, B and F and leave `PortName` for the user to pick. PM units and
        /// every other type get only port A, which is also selected, so `PortName` is never left
        /// unset for them.
        /// </summary>
        protected override void SetPortNames()
        {
            // Cleared first so that calling this again after a unit change does not pile up stale
            // port names.
            portNames.Clear();
            switch (GNSSUnit.Type)
            {
                case GNSSUnitType.PF500:
                case GNSSUnitType.PF800:
                    portNames.Add("A");
                    portNames.Add("B");
                    portNames.Add("F");
                    break;
                case GNSSUnitType.PM500:
                case GNSSUnitType.PM800:
                default:
                    portNames.Add("A");
                    PortName = "A";
                    break;
            }
        }

        protected override RadioParameters GetParameters()
        {
            return (pdlTxParameters);
        }

        #region Steps functions

        /// <summary>
        /// Order matters: connect and identify, read every radio setting, write the settings, then
        /// program and restore normal mode. The second argument tags the step that ends connection
        /// (CONNECTOK), the last read (DETECTOK) and the final step (ENDOK).
        /// </summary>
        protected override void SetProgrammingSteps()
        {
            ClearProgrammingSteps();

            // Through a unit: the port toward the radio is read, reconfigured and checked
            // (`UnitCheckRadio` finds the baud rate) before the radio is put into command mode.
            if (GNSSUnit != GNSSUnit.DirectToRadio)
            {
                AddProgrammingStep(ProgrammingStepEnum.DisableBinaryAdapter);
                AddProgrammingStep(ProgrammingStepEnum.UnitDisableChainToRadio);
                AddProgrammingStep(ProgrammingStepEnum.UnitGetIdentification);
                AddProgrammingStep(ProgrammingStepEnum.UnitGetPortToPC, ResponseStatus.CONNECTOK);
                AddProgrammingStep(ProgrammingStepEnum.UnitGetPortToRadio);
                AddProgrammingStep(ProgrammingStepEnum.UnitSetPortToRadio);
                AddProgrammingStep(ProgrammingStepEnum.UnitInitRadio);
                AddProgrammingStep(ProgrammingStepEnum.UnitSelectRadio);
                AddProgrammingStep(ProgrammingStepEnum.UnitCheckRadio);
                AddProgrammingStep(ProgrammingStepEnum.UnitSetRadioCommandMode);
                AddProgrammingStep(ProgrammingStepEnum.RadioGetVersion);
            }
            else
            {
                // Direct link: the binary adapter is turned off only around the command-mode
                // switch and then turned back on.
                AddProgrammingStep(ProgrammingStepEnum.DisableBinaryAdapter);
                AddProgrammingStep(ProgrammingStepEnum.RadioSetCommandMode);
                AddProgrammingStep(ProgrammingStepEnum.EnableBinaryAdapter);
                AddProgrammingStep(ProgrammingStepEnum.RadioGetVersion, ResponseStatus.CONNECTOK);
            }

            // All current settings are read before any write, so values not changed by the user
            // are known and shown.
            AddProgrammingStep(ProgrammingStepEnum.RadioGetOwner);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetChannelTable);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetAirlinkSpeed);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetAirlinkModulation);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetProtocol);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetScrambling);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetSquelch);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetFEC);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetCSMA);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetCallSign);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetFrequencyBW);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetChannelNumber);
            AddProgrammingStep(ProgrammingStepEnum.RadioGetChannelSpacing, ResponseStatus.DETECTOK);
            // Owner, airlink speed and protocol are written in command mode, then command mode is
            // entered again before the remaining writes.
            AddProgrammingStep(ProgrammingStepEnum.RadioSetOwner);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetAirlinkSpeed);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetProtocol);
            if (GNSSUnit != GNSSUnit.DirectToRadio)
            {
                AddProgrammingStep(ProgrammingStepEnum.UnitSetRadioCommandMode);
            }
            else
            {
                AddProgrammingStep(ProgrammingStepEnum.DisableBinaryAdapter);
                AddProgrammingStep(ProgrammingStepEnum.RadioSetCommandMode);
                AddProgrammingStep(ProgrammingStepEnum.EnableBinaryAdapter);
            }
            AddProgrammingStep(ProgrammingStepEnum.RadioSetAirlinkModulation);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetFEC);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetScrambling);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetCallSign);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetCSMA);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetSquelch);
            // The channel table is written before the channel number, so `RadioSetChannelNumber`
            // checks against the table being programmed.
            AddProgrammingStep(ProgrammingStepEnum.RadioSetChannelTable);
            AddProgrammingStep(ProgrammingStepEnum.RadioSetChannelNumber);
            // `RadioProgram` comes after every set step; normal mode is restored afterwards on
            // both paths.
            AddProgrammingStep(ProgrammingStepEnum.RadioProgram);
            if (GNSSUnit != GNSSUnit.DirectToRadio)
            {
                AddProgrammingStep(ProgrammingStepEnum.RadioSetNormalMode);
                // On the unit path the port settings changed in `UnitSetPortToRadio` are reset
                // last, and this step carries ENDOK.
                AddProgrammingStep(ProgrammingStepEnum.UnitResetPortToRadio, ResponseStatus.ENDOK);
            }
            else
            {
                AddProgrammingStep(ProgrammingStepEnum.RadioSetNormalMode, ResponseStatus.ENDOK);
            }
        }

        #endregion

        #region Actions functions

        /// <summary>
        /// Only acts on the first call; later calls just return Cancelled without sending anything
        /// again.
        /// </summary>
        public override State Cancel()
        {
            if (CurrentState != State.Cancelled)
            {
                LogText("Cancel");
                SetState(State.Cancelled);

                // A fresh status with `Sending` true and an empty response makes each restore
                // action send its request rather than parse a reply.
                ProgrammingStatus status = new ProgrammingStatus();
                status.Sending = true;
                status.Response = String.Empty;

                // The radio is returned to normal mode before the unit port is restored, while the
                // port still talks to the radio at the working settings.
                if (IsRadioSetCommandMode)
                {
                    RadioSetNormalMode(status);
                }

                if (IsUnitSetPortToRadio)
                {
                    UnitResetPortModeToRadio(status);
                    UnitResetPortBaudRateToRadio(status);
                    UnitResetPortRtsCtsToRadio(status);
                }
            }
            return (State.Cancelled);
        }

        /// <summary>
        /// Valid when the channel's table entry exists and has RX or TX enabled. The lower bound
        /// also rejects the -1 returned for an unknown channel.
        /// </summary>
        public override bool CheckChannelNumber()
        {
            int id = RadioConfiguration.GetFrequencyId(Frequencies, Parameters.ChannelNumber);
            return ((id >= 0) && (id < Frequencies.Count) && (Frequencies[id].RXEnabled || Frequencies[id].TXEnabled));
        }

        /// <summary>
        /// The default summary is always written; the radio details and the frequency table are
        /// added only when programming succeeded.
        /// </summary>
        protected override void ComputeSummary(State state)
        {
            summary.Clear();
            AddDefaultSummary(state);
            if (state == State.Successful)
            {
                // Left-aligns each label in a 30-character column before the colon so the values
                // line up.
                string fmt = "{0,-30} : {1}";
                summary.Add("");
                summary.Add(String.Format(fmt, Resources.Summary.FirmwareRevision, Parameters.FirmwareRevision));
                summary.Add(String.Format(fmt, Resources.Summary.Owner, Parameters.Owner));
                // Enum settings are shown through their converter's `EnumValues` entry rather than
                // the raw enum name.
                summary.Add(String.Format(fmt, Resources.Summary.ChannelSpacing, ChannelSpacingEnumConverter.EnumValues[Parameters.ChannelSpacing]));
                summary.Add(String.Format(fmt, Resources.Summary.AirlinkSpeed, AirlinkSpeedEnumConverter.EnumValues[Parameters.AirlinkSpeed]));
                summary.Add(String.Format(fmt, Resources.Summary.AirlinkModulation, AirlinkModulationEnumConverter.EnumValues[Parameters.AirlinkModulation]));
                summary.Add(String.Format(fmt, Resources.Summary.Protocol, ProtocolEnumConverter.EnumValues[Parameters.Protocol]));
                summary.Add(String.Format(fmt, Resources.Summary.Scrambling, Parameters.Scrambling));
                summary.Add(String.Format(fmt, Resources.Summary.FEC, Parameters.ForwardErrorCorrection));
                summary.Add(String.Format(fmt, Resources.Summary.Digisquelch, Parameters.Digisquelch));
                summary.Add(String.Format(fmt, Resources.Summary.CSMA, Parameters.CSMA));
                summary.Add(String.Format(fmt, Resources.Summary.CallSign, Parameters.CallSign));
                summary.Add(String.Format(fmt, Resources.Summary.BaudRate, RadioParameters.BaudRateLevelConverter.EnumValues[Parameters.BaudRate]));
                summary.Add(String.Format(fmt, Resources.Summary.Channel, Parameters.ChannelNumber));
                summary.Add("");
                AddFrequencySummary();
            }
        }

        #endregion

        #region Overloaded unit action functions

        /// <summary>
        /// Three stages on the unit's `PortName`, each needing `$PASHR,ACK`: MDP with 232, CTS OFF,
        /// then PRT at the 38400 rate. Stages 1 and 2 return NEXTSTAGE; stage 3 returns OK.
        /// </summary>
        public override ResponseStatus UnitSetPortToRadio(ProgrammingStatus status)
        {
            string response;

            if (status.Sending)
            {
                // The progress text is printed only at stage 1, so one line covers all three
                // requests.
                OutputText((CurrentRequestStage == 1 ?
                    String.Format(Unit.SetPortToRadio, PortName) : ""));
                DataBuffer = new DataBufferPashr("$PASHR,");
                switch (CurrentRequestStage)
                {
                    case 1:
                        SendRequest(PM500.CommandS(String.Format("MDP,{0},232", PortName)));
                        break;
                    case 2:
                        SendRequest(PM500.CommandS(String.Format("CTS,{0},OFF", PortName)));
                        break;
                    case 3:
                        SendRequest(PM500.CommandS(String.Format("PRT,{0},{1}", PortName, PM500.BaudRate(RadioParameters.BaudRateLevel.Rate38400))));
                        break;
                }
                return (ResponseStatus.PENDING);
            }
            response = status.Response;
            switch (CurrentRequestStage)
            {
                case 1:
                case 2:
                    if (!CheckString(response, "$PASHR,ACK"))
                    {
                        return (ResponseStatus.NOK);
                    }
                    return (ResponseStatus.NEXTSTAGE);
                case 3:
                    if (!CheckString(response, "$PASHR,ACK"))
                    {
                        return (ResponseStatus.NOK);
                    }
                    return (ResponseStatus.OK);
            }
            // Any stage number other than 1 to 3 is treated as a failure.
            return (ResponseStatus.NOK);
        }

        /// <summary>
        /// Scans baud rates for the radio port. Stage 1 sets the port to the current candidate;
        /// stage 2 queries the radio. A NAK moves to the next candidate and returns TRYAGAIN; NOK
        /// comes only when the sequence is exhausted.
        /// </summary>
        public override ResponseStatus UnitCheckRadio(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                OutputText((CurrentRequestTry == 1 && CurrentRequestStage == 1 ? Unit.CheckRadio : ""));
                DataBuffer = new DataBufferPashr("$PASHR,");
                // The enumerator is recreated only on try 1, so each TRYAGAIN keeps the position
                // advanced below instead of starting over.
                if (CurrentRequestTry == 1)
                {
                    baudRateLoopPortX = GetBaudRateSequencePortX().GetEnumerator();
                    baudRateLoopPortX.MoveNext();
                }
                if (CurrentRequestStage == 1)
                {
                    SendRequest(PM500.CommandS(String.Format("PRT,{0},{1}", PacCrest.PortName, PM500.BaudRate(baudRateLoopPortX.Current))));
                }
                else
                {
                    SendRequest(1000, PM500.CommandQ(String.Format("RDP,PAR,{0}", PacCrest.PortName)));
                }
                return (ResponseStatus.PENDING);
            }
            if (CurrentRequestStage == 1)
            {
                if (!CheckString(status.Response, "$PASHR,ACK"))
                {
                    return (ResponseStatus.NOK);
                }
                return (ResponseStatus.NEXTSTAGE);
            }
            // Any reply other than NAK counts as the radio answering. For example, if the first
            // candidate gets NAK and the second does not, `Parameters.BaudRate` becomes the second
            // candidate.
            if (CheckString(status.Response, "$PASHR,NAK"))
            {
                if (!baudRateLoopPortX.MoveNext())
                {
                    return (ResponseStatus.NOK);
                }
                return (ResponseStatus.TRYAGAIN);
            }
            else
            {
                Parameters.BaudRate = baudRateLoopPortX.Current;
                return (ResponseStatus.OK);
            }
        }

        #endregion

        #region Overloaded radio action functions

        /// <summary>
        /// Reads CSMA by building the expected reply for each `OnOff` value and taking the first
        /// that matches the response; no match gives NOK.
        /// </summary>
        public override ResponseStatus RadioGetCSMA(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                OutputText(Radio.GetCSMA);
                DataBuffer = new DataBufferPashr("$PASHR,");
                SendRequest(PacCrest.Command(0xD5, 4, 0x55));
                return (ResponseStatus.PENDING);
            }
            foreach (OnOff onOff in Enum.GetValues(typeof(OnOff)))
            {
                if (CheckString(status.Response, PacCrest.Response(0xD5, 4, 0xD5, PacCrest.CtrlByte(onOff))))
                {
                    Parameters.CSMA = onOff;
                    return (ResponseStatus.OK);
                }
            }
            return (ResponseStatus.NOK);
        }

        public override ResponseStatus RadioGetCallSign(ProgrammingStatus status)
        {
            string callSign;

            if (status.Sending)
            {
                OutputText(Radio.GetCallSign);
                DataBuffer = new DataBufferPashr("$PASHR,");
                SendRequest(PacCrest.Command(0xBF, 14, 0x3F));
                return (ResponseStatus.PENDING);
            }
            callSign = "";
            // A NAK from the unit fails at once, before `ReadCallSign` tries to parse the reply.
            if (CheckString(status.Response, "$PASHR,NAK"))
            {
                return (ResponseStatus.NOK);
            }
            // `ReadCallSign` fills `callSign` through the ref argument; `Parameters` is changed
            // only when it reports success.
            if (PacCrest.ReadCallSign(status.Response, ref callSign))
            {
                Parameters.CallSign = callSign;
                return (ResponseStatus.OK);
            }
            return (ResponseStatus.NOK);
        }

        /// <summary>
        /// Normalises the call sign in `Parameters` itself before sending, so the summary shows
        /// what was written. For example, " ab12cd34ef56 " becomes "AB12CD34EF" (12 characters cut
        /// to 10).
        /// </summary>
        public override ResponseStatus RadioSetCallSign(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                Parameters.CallSign = Parameters.CallSign.Trim().ToUpper();
                if (Parameters.CallSign.Length > 10)
                {
                    Parameters.CallSign = Parameters.CallSign.Remove(10);
                }
                OutputText(Radio.SetCallSign);
                DataBuffer = new DataBufferPashr("$PASHR,");
                // The normalised text goes through `CtrlBytesAsMorse` with a length of 10,
                // matching the truncation above.
                SendRequest(PacCrest.Command(0xBE, 4, 0x3E, PacCrest.CtrlBytesAsMorse(Parameters.CallSign, 10)));
                return (ResponseStatus.PENDING);
            }
            // The write is confirmed only by the exact reply frame for 0xBE with a zero data byte.
            if (!CheckString(status.Response, PacCrest.Response(0xBE, 4, 0xBE, 0)))
            {
                return (ResponseStatus.NOK);
            }
            return (ResponseStatus.OK);
        }

        public override ResponseStatus RadioSetCSMA(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                OutputText(Radio.SetCSMA);
                DataBuffer = new DataBufferPashr("$PASHR,");
                // The chosen `OnOff` value goes out as one control byte; success is the 0xD4 reply
                // frame with a zero data byte.
                SendRequest(PacCrest.Command(0xD4, 4, 0x54, PacCrest.CtrlByte(Parameters.CSMA)));
                return (ResponseStatus.PENDING);
            }
            if (!CheckString(status.Response, PacCrest.Response(0xD4, 4, 0xD4, 0)))
            {
                return (ResponseStatus.NOK);
            }
            return (ResponseStatus.OK);
        }

        public override ResponseStatus RadioSetChannelNumber(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                OutputText(Radio.SetChannel);
                // A channel that is not in the table, or has no TX frequency, is refused before
                // anything is sent.
                int id = GetFrequencyId(frequencies, Parameters.ChannelNumber);
                if (id == -1 || frequencies[id].TX == 0)
                {
                    return (ResponseStatus.NOK);
                }
                DataBuffer = new DataBufferPashr("$PASHR,");
                // The channel number is sent as a single byte after the checks above.
                SendRequest(PacCrest.Command(0x83, 4, 0x03, (byte)Parameters.ChannelNumber));
                return (ResponseStatus.PENDING);
            }
            // As with the other writes, only the exact 0x83 reply frame with a zero data byte
            // counts as success.
            if (!CheckString(status.Response, PacCrest.Response(0x83, 4, 0x83, 0)))
            {
                return (ResponseStatus.NOK);
            }
            return (ResponseStatus.OK);
        }

        #endregion
    }
}
