/*
 * Runs a lab test that measures the received signal level (RSSI) of a radio on each frequency in a
 * user-supplied list. The base configuration engine calls SendRequest and then CheckResponse with
 * the same step number, and each step's helper is called twice: once with Sending set to issue the
 * command, and once with the response to judge it. The first steps connect, detect the radio and
 * read its settings. The steps from SetNextFrequency to EndFrequencyLoop then repeat once per
 * frequency. The frequencyLoopIndex field, shared by both methods, tells each pass which frequency
 * it is on and where its measurement belongs in the output file.
 */
using System;
using System.Collections.Generic;

using ConfRadio.Resources;

namespace ConfRadio
{
    public class ADLRXOLabTest : ADLRXORadioConfiguration
    {
        #region Attribs

        /// <summary>
        /// Step numbers double as request IDs, so the order of the members is the order the test
        /// runs in, and the jump back in EndFrequencyLoop depends on SetNextFrequency coming right
        /// after InitFrequencyLoop.
        /// </summary>
        private enum LabTestStep
        {
            TestConnection = 0,
            InitRadio,
            SelectRadio,
            CheckRadio,
            SetRadioCommandMode,
            GetBandWidth,
            GetChannelTable,
            GetChannelSpacing,
            BackToDataMode,
            InitFrequencyLoop,
            SetNextFrequency,
            SwitchToCommandMode,
            SetChannelTable,
            SetChannelNumber,
            SwitchToDataMode,
            Wait,
            GetRSSILevel,
            EndFrequencyLoop,
        };

        /// <summary>
        /// GetParameters hands out this instance, and both SendRequest and CheckResponse read the
        /// frequency list, channel number and wait count from the Parameters cast to this type.
        /// </summary>
        protected ADLRXOLabTestParameters adlRxoParameters = new ADLRXOLabTestParameters();
        /// <summary>
        /// Stays at -1 when no frequency list is given, which makes SetNextFrequency and the
        /// output-file write skip their work.
        /// </summary>
        private int frequencyLoopIndex = -1;

        /// <summary>
        /// List of measured values.
        /// </summary>
        private List<int> measures = new List<int>(10); 

        #endregion

        #region Constructor and other members

        public ADLRXOLabTest()
            : base()
        {
            Name = "[LAB] ADL RXO RSSI";
        }

        /// <summary>
        /// Builds a separate test object with an XDL device and its own name, and leaves the
        /// current instance unchanged.
        /// </summary>
        public ADLRXOLabTest AsXDL()
        {
            ADLRXOLabTest tmp = new ADLRXOLabTest();
            tmp.PacCrest = new XDL();
            tmp.Name = "[LAB] XDL RSSI";
            return tmp;
        }

        protected override RadioParameters GetParameters()
        {
            return adlRxoParameters;
        }

        #endregion

        #region RadioConfiguration implementation


        /// <summary>
        /// Issues the command for one step and returns Running, or Failed for a request ID outside
        /// the enum.
        /// </summary>
        protected override State SendRequest(int requestID)
        {
            ADLRXOLabTestParameters parameters = this.Parameters as ADLRXOLabTestParameters;
            LabTestStep step = (LabTestStep)requestID;
            ProgrammingStatus status = new ProgrammingStatus();

            status.Sending = true;

            switch (step)
            {
                case LabTestStep.TestConnection:
                    UnitGetPortToPC(status);
                    break;

                case LabTestStep.InitRadio:
                    UnitInitRadio(status);
                    break;

                case LabTestStep.SelectRadio:
                    UnitSelectRadio(status);
                    break;

                case LabTestStep.CheckRadio:
                    UnitCheckRadio(status);
                    break;

                case LabTestStep.SetRadioCommandMode:
                    UnitSetRadioCommandMode(status);
                    break;

                case LabTestStep.GetBandWidth:
                    RadioGetFrequencyBW(status);
                    break;

                case LabTestStep.GetChannelTable:
                    RadioGetChannelTable(status);
                    break;

                case LabTestStep.GetChannelSpacing:
                    RadioGetChannelSpacing(status);
                    break;

                case LabTestStep.BackToDataMode:
                    RadioSetNormalMode(status);
                    break;

                // Sends nothing to the radio: it sets the index to the first frequency and moves
                // straight on to the next step.
                case LabTestStep.InitFrequencyLoop:
                    if(parameters.Frequencies.Count > 0)
                    {
                        frequencyLoopIndex = 0;
                    }
                    SendRequest(++currentRequest);
                    break;

                case LabTestStep.SetNextFrequency:
                    // Copies the current loop frequency into the RX entry of the channel table,
                    // where ChannelNumber counts from 1 and the table from 0. For example, channel
                    // 2 with frequencies {A, B, C} at index 0 sets entry 1 to A and prints loop 1
                    // of 3.
                    if(frequencyLoopIndex >= 0 && frequencyLoopIndex < parameters.Frequencies.Count)
                    {
                        this.frequencies[parameters.ChannelNumber - 1].RX =
                            parameters.Frequencies[frequencyLoopIndex];
                        OutputText("\n" + String.Format(InfoMsg.LoopFrequencyChannel,
                                frequencyLoopIndex + 1,
                                parameters.Frequencies.Count,
                                parameters.Frequencies[frequencyLoopIndex],
                                parameters.ChannelNumber) + "\n", OutputType.Result);
                    }
                    SendRequest(++currentRequest);
                    break;

                // Once the RX frequency is set, the new channel table is written to the radio, the
                // channel is selected and the radio goes back to data mode before the level is
                // read.
                case LabTestStep.SwitchToCommandMode:
                    UnitSetRadioCommandMode(status);
                    break;

                case LabTestStep.SetChannelTable:
                    RadioSetChannelTable(status);
                    break;

                case LabTestStep.SetChannelNumber:
                    RadioSetChannelNumber(status);
                    break;

                case LabTestStep.SwitchToDataMode:
                    RadioSetNormalMode(status);
                    break;

                case LabTestStep.Wait:
                    // When Wait is positive, each stage sends a MEM query with 1000 passed along,
                    // and only the first stage prints "Waiting". When Wait is 0, the step is
                    // skipped at once.
                    if(parameters.Wait > 0)
                    {
                        OutputText(CurrentRequestStage == 1 ? "Waiting" : "");
                        DataBuffer = new DataBufferPashr("$PASHR,");
                        SendRequest(1000, PM500.CommandQ("MEM"));
                    }
                    else
                    {
                        SendRequest(++currentRequest);
                    }
                    break;

                case LabTestStep.GetRSSILevel:
                    OutputText("Get RSSI level");
                    DataBuffer = new DataBufferPashr("$PASHR,");
                    SendRequest(PM500.CommandQ("RDP,LVL,D"));
                    break;

                case LabTestStep.EndFrequencyLoop:
                    // With two frequencies, the index goes 0 to 1 after the first pass, which
                    // loops back. After the second pass it reaches 2, so the loop ends with a
                    // final MEM query.
                    if((++frequencyLoopIndex) < parameters.Frequencies.Count)
                    {
                        // Warnings from this pass, such as a failed file write, are flushed before
                        // the next frequency starts.
                        SendWarnings();

                        // Go back to the first loop operation
                        SendRequest(currentRequest = (int)LabTestStep.SetNextFrequency);
                    }
                    else
                    { 
                        DataBuffer = new DataBufferPashr("$PASHR,");
                        SendRequest(PM500.CommandQ("MEM"));
                    }
                    break;

                default:
                    return State.Failed;
            }
            return State.Running;
        }

        /// <summary>
        /// Judges the radio's reply for the step that was just sent and returns the status that
        /// decides what the engine does next. Steps with no case here, such as InitFrequencyLoop
        /// and SetNextFrequency, answer NOK.
        /// </summary>
        protected override ResponseStatus CheckResponse(int requestID, String response)
        {
            ADLRXOLabTestParameters parameters = this.Parameters as ADLRXOLabTestParameters;
            LabTestStep step = (LabTestStep)requestID;
            ProgrammingStatus status = new ProgrammingStatus();

            status.Sending = false;
            status.Response = response;

            switch (step)
            {
                case LabTestStep.TestConnection:
                    // A successful connection or detection is reported as CONNECTOK or DETECTOK
                    // instead of the plain status from the helper.
                    if (!Succeeded(UnitGetPortToPC(status)))
                        return ResponseStatus.NOK;
                    return ResponseStatus.CONNECTOK;

                case LabTestStep.InitRadio:
                    return UnitInitRadio(status);

                case LabTestStep.SelectRadio:
                    return UnitSelectRadio(status);

                case LabTestStep.CheckRadio:
                    return UnitCheckRadio(status);

                case LabTestStep.SetRadioCommandMode:
                    return UnitSetRadioCommandMode(status);

                case LabTestStep.GetBandWidth:
                    return RadioGetFrequencyBW(status);

                case LabTestStep.GetChannelTable:
                    return RadioGetChannelTable(status);

                case LabTestStep.GetChannelSpacing:
                    return RadioGetChannelSpacing(status);

                case LabTestStep.BackToDataMode:
                    if (!Succeeded(RadioSetNormalMode(status)))
                        return ResponseStatus.NOK;
                    return ResponseStatus.DETECTOK;

                case LabTestStep.SwitchToCommandMode:
                    return UnitSetRadioCommandMode(status);

                case LabTestStep.SetChannelTable:
                    return RadioSetChannelTable(status);

                case LabTestStep.SetChannelNumber:
                    return RadioSetChannelNumber(status);

                case LabTestStep.SwitchToDataMode:
                    return RadioSetNormalMode(status);

                case LabTestStep.Wait:
                    // The stage counter is compared with Wait, so with Wait 3 the stages below 3
                    // return NEXTSTAGE and stage 3 returns OK.
                    if(CurrentRequestStage >= parameters.Wait)
                        return ResponseStatus.OK;
                    return ResponseStatus.NEXTSTAGE;

                case LabTestStep.GetRSSILevel:
                    
                    // Is buffer different from NAK
                    string msg = PM500.CheckResponse(status.Response);
                    if (msg == null || msg == "$PASHR,NAK")
                        return ResponseStatus.NOK;

                    // The level is the fifth comma-separated field, so a reply split into
                    // $PASHR,a,b,c,-85 gives -85. Fewer than five fields, or a value outside the
                    // short range, fails the step.
                    string[] fields = msg.Split(',');
                    if (fields.Length < 5)
                        return ResponseStatus.NOK;
                    short level = 0;
                    if(!Int16.TryParse(fields[4], out level))
                        return ResponseStatus.NOK;

                    OutputText(String.Format("[{0}] ", level.ToString()), OutputType.Result);

                    // Write output file
                    if (frequencyLoopIndex >= 0 &&
                        frequencyLoopIndex < parameters.Frequencies.Count &&
                        !parameters.WriteOutputFile(parameters.Frequencies[frequencyLoopIndex], level, frequencyLoopIndex > 0))
                        SetWarning(ErrorMsg.CannotWriteOutputFile);

                    return ResponseStatus.OK;

                case LabTestStep.EndFrequencyLoop:
                    return ResponseStatus.ENDOK;
            }
            return ResponseStatus.NOK;
        }

        #endregion

        #region Host behaviour

        /// <summary>
        /// Ignores the final state and always reports the single end-of-test line.
        /// </summary>
        protected override void ComputeSummary(State state)
        {
            summary.Clear();
            summary.Add(Resources.Summary.EndOfTest);
        }

        #endregion
    }
}
