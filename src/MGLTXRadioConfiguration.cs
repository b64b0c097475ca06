/*
 * Drives a GNSS unit, over its command link, to set up an attached transmitter radio on one of the
 * unit's ports, one numbered step at a time. SendRequest builds and sends the command for a step
 * and its current stage, and CheckResponse reads the reply and returns a status that says whether
 * to stay on the step, move on, retry or stop. The step number is the ConfigurationStep value, so
 * the enum order is the run order. The baudRateLoopPortX enumerator is shared between both methods
 * while the radio's speed is being searched for, and the frequencies list read from the radio
 * feeds the later channel steps.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ConfRadio
{
    /// <summary>
    /// Configures a transmitter (TxRxType.Tx) and reports its frequency range from the center
    /// frequency in its parameters, not from the 410.0 to 470.0 limits set in the constructor.
    /// </summary>
    class MGLTXRadioConfiguration : RadioConfiguration
    {
        /// <summary>
        /// The one parameter object that GetParameters hands out, so every caller shares this
        /// instance.
        /// </summary>
        protected MGLTXRadioParameters parameters = new MGLTXRadioParameters();
        /// <summary>
        /// Created on the first try of CheckRadio and advanced on each NAK, so a later try keeps
        /// its place in the rate list.
        /// </summary>
        private IEnumerator<RadioParameters.BaudRateLevel> baudRateLoopPortX;

        public MGLTXRadioConfiguration()
            : base(Resources.MGL.Name, TxRxType.Tx, 16)
        {
            lowestFrequency = 410.0;
            highestFrequency = 470.0;
        }

        /// <summary>
        /// PM500 shares its help page with every unit type not listed, through the combined case
        /// labels.
        /// </summary>
        protected override void SetHtmlHelp()
        {
            switch (GNSSUnit.Type)
            {
                case GNSSUnitType.PM500:
                default:
                    htmlHelp = @"htdocs/MGLTX_PM500.htm";
                    break;
                case GNSSUnitType.PM800:
                    htmlHelp = @"htdocs/MGLTX_PM800.htm";
                    break;
                case GNSSUnitType.PF500:
                    htmlHelp = @"htdocs/MGLTX_PF500.htm";
                    break;
                case GNSSUnitType.PF800:
                    htmlHelp = @"htdocs/MGLTX_PF800.htm";
                    break;
            }
        }

        /// <summary>
        /// Only port "A" is offered, so PortName in the commands below can only be that port.
        /// </summary>
        protected override void SetPortNames()
        {
            portNames.Clear();
            portNames.Add("A");
        }

        protected override RadioParameters GetParameters()
        {
            return parameters;
        }

        public override double LowestFrequency
        {
            // Worked example with made-up numbers: a center of 440.0 and a half band of 2.0 gives
            // 438.0 here and 442.0 in HighestFrequency.
            get { return parameters.CenterFrequency - MGL.HalfFrequencyBand; }
        }

        public override double HighestFrequency
        {
            get { return parameters.CenterFrequency + MGL.HalfFrequencyBand; }
        }

        public override double ChannelSpacing
        {
            // The spacing is fixed at 0.0125, in the same unit as the 410.0 to 470.0 limits.
            get { return 0.0125; }
        }

        /// <summary>
        /// Gives the order in which port speeds are tried when the radio is probed: six rates,
        /// starting at 19200 and then 38400 before falling through the slower ones.
        /// </summary>
        IEnumerable<RadioParameters.BaudRateLevel> GetBaudRateSequencePortX()
        {
            yield return RadioParameters.BaudRateLevel.Rate19200;
            yield return RadioParameters.BaudRateLevel.Rate38400;
            yield return RadioParameters.BaudRateLevel.Rate9600;
            yield return RadioParameters.BaudRateLevel.Rate4800;
            yield return RadioParameters.BaudRateLevel.Rate2400;
            yield return RadioParameters.BaudRateLevel.Rate1200;
        }

        /// <summary>
        /// The numeric values of these members are the request IDs, and Cancel compares against
        /// them, so inserting or reordering members changes both the sequence and which steps
        /// Cancel undoes.
        /// </summary>
        private enum ConfigurationStep
        {
            ClosePendingConnection,
            GetUnitSerialNumber,
            QueryComPort,
            SetRS422PortX,
            SetCtsOffPortX,
            InitRadioDetection,
            SelectRadio,
            CheckRadio,
            ReadFreqTable,
            SetTxFreqByChNum,
            SetChannel,
            SetFreeMode,
            ResetPortX
        }

        protected override State SendRequest(int requestID)
        {
            switch ((ConfigurationStep)requestID)
            {
                case ConfigurationStep.ClosePendingConnection:
                    // Both line endings are set before the first command, so every later text
                    // request and reply uses CR LF.
                    SetEOL("\r\n", "\r\n");
                    OutputText(Resources.Unit.DisableChainToRadio);
                    SendRequest(PM500.CommandS("DSY,OFF"), 15000);
                    break;
                case ConfigurationStep.GetUnitSerialNumber:
                    OutputText(Resources.Unit.GetIdentification);
                    SendRequest(PM500.CommandQ("RID"));
                    break;
                case ConfigurationStep.QueryComPort:
                    OutputText(Resources.Unit.GetPortToPC);
                    SendRequest(1000, PM500.CommandQ("PRT"));
                    break;
                case ConfigurationStep.SetRS422PortX:
                    OutputText(string.Format(Resources.PM500.SetRS422PortX, PortName));
                    SendRequest(PM500.CommandS(string.Format("MDP,{0},422", PortName)));
                    break;
                case ConfigurationStep.SetCtsOffPortX:
                    OutputText(string.Format(Resources.PM500.SetCtsOffPortX, PortName));
                    SendRequest(PM500.CommandS(string.Format("CTS,{0},OFF", PortName)));
                    break;
                case ConfigurationStep.InitRadioDetection:
                    OutputText(Resources.Unit.InitRadio);
                    SendRequest(1000, PM500.CommandS(string.Format("RDP,TYP,{0},NONE", PortName)));
                    break;
                case ConfigurationStep.SelectRadio:
                    OutputText(Resources.Unit.SelectRadio);
                    SendRequest(2000, PM500.CommandS(string.Format("RDP,TYP,{0},MGL", PortName)));
                    break;
                case ConfigurationStep.CheckRadio:
                    // The progress text is shown only on the very first send of this step; later
                    // stages and retries print an empty string, so the log is not repeated for
                    // each baud rate.
                    OutputText(CurrentRequestTry == 1 && CurrentRequestStage == 1 ? Resources.Unit.CheckRadio : "");
                    // On the first try the enumerator is rebuilt and moved to its first element
                    // (19200); on later tries it is left where CheckResponse advanced it.
                    if (CurrentRequestTry == 1)
                    {
                        baudRateLoopPortX = GetBaudRateSequencePortX().GetEnumerator();
                        baudRateLoopPortX.MoveNext();
                    }
                    // Stage 1 sets the port to the current candidate rate; stage 2 asks the unit
                    // for the radio's parameters at that rate.
                    if (CurrentRequestStage == 1)
                        SendRequest(PM500.CommandS(string.Format("PRT,{0},{1}", PortName, PM500.BaudRate(baudRateLoopPortX.Current))));
                    else
                        SendRequest(1000, PM500.CommandQ(string.Format("RDP,PAR,{0}", PortName)));
                    break;
                case ConfigurationStep.ReadFreqTable:
                    OutputText(Resources.MGL.ReadFreqTable);
                    SendRequest(PM500.CommandQ(string.Format("RDP,CHT,{0}", PortName)));
                    break;
                case ConfigurationStep.SetTxFreqByChNum:
                    OutputText(CurrentRequestStage == 1 ? Resources.MGL.SetTxFreqByChNum : "");
                    // Stage N programs entry N-1 of the list read in ReadFreqTable, so one stage
                    // runs per channel.
                    RadioFrequencyChannel channel = frequencies[CurrentRequestStage - 1];
                    // A channel that is not TX enabled is sent with only its channel number.
                    MGL.Channel radiochannel = (channel.TXEnabled) ? new MGL.Channel(channel.Channel, channel.TX) : new MGL.Channel(channel.Channel);
                    // The frame is byte 0x37, the channel byte, then the four frequency bytes from
                    // index 3 down to 0.
                    SendRequest(MGL.Command(new byte[] {0x37,
                        radiochannel.ChannelByte,
                        radiochannel.FreqByte(3), radiochannel.FreqByte(2), radiochannel.FreqByte(1), radiochannel.FreqByte(0)}));
                    break;
                case ConfigurationStep.SetChannel:
                    // Only the first TX-enabled channel is selected, and channels may already have
                    // been disabled by SetTxFreqByChNum.
                    RadioFrequencyChannel radioChannel = RadioFrequencyChannel.FindFirstTxEnabled(frequencies);
                    if (radioChannel != null)
                    {
                        OutputText(Resources.MGL.SetChannel);
                        SendRequest(PM500.CommandS(string.Format("RDP,PAR,{0},MGL,{1}", PortName, radioChannel.Channel)));
                    }
                    else
                        SendRequest(++currentRequest);
                    break;
                case ConfigurationStep.SetFreeMode:
                    OutputText(CurrentRequestStage == 1 ? Resources.MGL.SetFreeMode : "");
                    // Stage 1 links the unit's own port to the radio port; stage 2 sends the free
                    // mode sentence through that link and then closes it.
                    if (CurrentRequestStage == 1)
                        SendRequest(100, PM500.CommandS(string.Format("DSY,{0},{1}", PM500.PortName, PortName)));
                    else
                    {
                        // The page holds one delayed request at a time, so the free mode sentence
                        // goes out at once, with no reply awaited, and DSY,OFF follows it.
                        SendRequest("$PDAS,TDMODE,1", 0);
                        SendRequest(100, PM500.CommandS("DSY,OFF"));
                    }
                    break;
                case ConfigurationStep.ResetPortX:
                    // These three stages undo SetRS422PortX and SetCtsOffPortX and set the port
                    // back to 19200.
                    OutputText(CurrentRequestStage == 1 ? string.Format(Resources.Unit.ResetPortToRadio, PortName) : "");
                    switch (CurrentRequestStage)
                    {
                        case 1:
                            SendRequest(PM500.CommandS(string.Format("MDP,{0},232", PortName)));
                            break;
                        case 2:
                            SendRequest(PM500.CommandS(string.Format("PRT,{0},{1}", PortName, PM500.BaudRate(RadioParameters.BaudRateLevel.Rate19200))));
                            break;
                        case 3:
                            SendRequest(PM500.CommandS(string.Format("CTS,{0},ON", PortName)));
                            break;
                    }
                    break;
                default:
                    // An ID outside the enum ends the run as failed.
                    return State.Failed;
            }
            return State.Running;
        }

        protected override ResponseStatus CheckResponse(int requestID, string response)
        {
            string value;
            switch ((ConfigurationStep)requestID)
            {
                case ConfigurationStep.ClosePendingConnection:
                    // An ACK is required here; any other reply, NAK included, fails the step.
                    if (CheckString(response, "$PASHR,ACK"))
                        return ResponseStatus.OK;
                    return ResponseStatus.NOK;
                case ConfigurationStep.GetUnitSerialNumber:
                    if (CheckString(response, "$PASHR,NAK"))
                        return ResponseStatus.NOK;
                    value = "";
                    // The serial number is stored on GNSSUnit only when it can be parsed from the
                    // reply.
                    if (PM500.ReadSerialNumber(response, ref value))
                    {
                        GNSSUnit.SerialNumber = value;
                        return ResponseStatus.OK;
                    }
                    return ResponseStatus.NOK;
                case ConfigurationStep.QueryComPort:
                    if (CheckString(response, "$PASHR,NAK"))
                        return ResponseStatus.NOK;
                    if (!PM500.ReadComPortInfo(response))
                        return ResponseStatus.NOK;
                    // A readable port reply gives CONNECTOK rather than OK.
                    return ResponseStatus.CONNECTOK;
                case ConfigurationStep.SetRS422PortX:
                case ConfigurationStep.SetCtsOffPortX:
                    if (!CheckString(response, "$PASHR,ACK"))
                        return ResponseStatus.NOK;
                    return ResponseStatus.OK;
                case ConfigurationStep.InitRadioDetection:
                    if (!CheckString(response, "$PASHR,ACK"))
                        return ResponseStatus.NOK;
                    return ResponseStatus.OK;
                case ConfigurationStep.SelectRadio:
                    if (!CheckString(response, "$PASHR,ACK"))
                        return ResponseStatus.NOK;
                    return ResponseStatus.OK;
                case ConfigurationStep.CheckRadio:
                    // Stage 1 only confirms that the speed change was accepted, and then moves to
                    // the query stage.
                    if (CurrentRequestStage == 1)
                    {
                        if (!CheckString(response, "$PASHR,ACK"))
                            return ResponseStatus.NOK;
                        return ResponseStatus.NEXTSTAGE;
                    }
                    // A NAK to the query means no radio answered at this speed. The next rate is
                    // taken, and the step is tried again until all six rates are used up. Example:
                    // NAKs at 19200 and 38400 lead to a third try at 9600.
                    if (CheckString(response, "$PASHR,NAK"))
                    {
                        if (!baudRateLoopPortX.MoveNext())
                            return ResponseStatus.NOK;
                        return ResponseStatus.TRYAGAIN;
                    }
                    // Any reply other than NAK counts as the radio being found at the current
                    // rate.
                    return ResponseStatus.OK;
                case ConfigurationStep.ReadFreqTable:
                    if (CheckString(response, "$PASHR,NAK"))
                        return ResponseStatus.NOK;
                    // A table that cannot be parsed only raises a warning, and the run still goes
                    // on with DETECTOK.
                    if (!PM500.ReadFrequencyTable(response, ref frequencies))
                        SetWarning(Resources.ErrorMsg.WrongFrequencyTable);
                    return ResponseStatus.DETECTOK;
                case ConfigurationStep.SetTxFreqByChNum:
                    if (CheckString(response, "$PASHR,NAK"))
                        return ResponseStatus.NOK;
                    // When the radio does not answer with the B7 00 frame, the channel is kept but
                    // marked not TX enabled, so SetChannel will skip it. Channels that were
                    // already disabled raise no warning.
                    if ((!CheckString(response, MGL.Response(new byte[] { 0xB7, 0x00 }))) && frequencies[CurrentRequestStage - 1].TXEnabled)
                    {
                        SetWarning(string.Format(Resources.MGL.CannotSetTxChannel, frequencies[CurrentRequestStage - 1].Channel));
                        frequencies[CurrentRequestStage - 1].TXEnabled = false;
                    }
                    // With three channels, stages 1 and 2 return NEXTSTAGE and stage 3 returns OK.
                    if (CurrentRequestStage < frequencies.Count)
                        return ResponseStatus.NEXTSTAGE;
                    else
                        return ResponseStatus.OK;
                case ConfigurationStep.SetChannel:
                    if (!CheckString(response, "$PASHR,ACK"))
                        return ResponseStatus.NOK;
                    return ResponseStatus.OK;
                case ConfigurationStep.SetFreeMode:
                    if (CurrentRequestStage == 1)
                    {
                        if (!CheckString(response, "$PASHR,ACK"))
                            return ResponseStatus.NOK;
                        return ResponseStatus.NEXTSTAGE;
                    }
                    // The reply checked in stage 2 is an ACK.
                    if ((!CheckString(response, "$PASHR,ACK")))
                        return ResponseStatus.NOK;
                    return ResponseStatus.OK;
                case ConfigurationStep.ResetPortX:
                    // Stages 1 and 2 move on after an ACK, and the ACK to stage 3 ends the whole
                    // run with ENDOK.
                    if (CurrentRequestStage < 3)
                    {
                        if (!CheckString(response, "$PASHR,ACK"))
                            return ResponseStatus.NOK;
                        return ResponseStatus.NEXTSTAGE;
                    }
                    if (!CheckString(response, "$PASHR,ACK"))
                        return ResponseStatus.NOK;
                    return ResponseStatus.ENDOK;
                default:
                    return ResponseStatus.NOK;
            }
        }

        public override State Cancel()
        {
            // From SetRS422PortX onward the port may already be in RS422 mode with CTS off, so the
            // three reset commands of ResetPortX are sent in the same order before the base cancel
            // runs. Setting currentRequest to -1 marks that no step is active.
            if (currentRequest >= (int)ConfigurationStep.SetRS422PortX)
            {
                LogText("Cancel");
                SendRequest(PM500.CommandS(string.Format("MDP,{0},232", PortName)), 0);
                SendRequest(PM500.CommandS(string.Format("PRT,{0},{1}", PortName, PM500.BaudRate(RadioParameters.BaudRateLevel.Rate19200))), 0);
                SendRequest(PM500.CommandS(string.Format("CTS,{0},ON", PortName)), 0);
                currentRequest = -1;
            }
            return base.Cancel();
        }

        /// <summary>
        /// The summary is rebuilt from empty on each call; the frequency lines, after a blank line,
        /// appear only when the run succeeded.
        /// </summary>
        protected override void ComputeSummary(State state)
        {
            summary.Clear();

            AddDefaultSummary(state);
            if (state == State.Successful)
            {
                summary.Add("");
                AddFrequencySummary();
            }
        }
    }
}
