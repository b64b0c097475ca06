/*
 * Runs a receive lab test on an MDL radio as a numbered sequence of steps. For each configured
 * test frequency it programs that frequency into the selected channel, switches to data mode,
 * averages RSSI readings, optionally waits, and returns to command mode. SendRequest issues the
 * command for a step id and CheckResponse judges the radio's reply. Steps that need no exchange
 * with the radio re-enter SendRequest with the next id. The channel table, the loop index and the
 * RSSI list are shared between these calls, so the steps depend on running in LabTestStep order.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using StepWizard;

namespace ConfRadio
{
	/// <summary>
	/// Class to encapsulate a MDL configuration
	/// </summary>
	public class MDLRXLabTest : MDLRXRadioConfiguration
	{
		protected MDLRXLabTestParameters mdlRxParameters = new MDLRXLabTestParameters();
		
		/// <summary>
		/// Constructor of the MDLLabTest class
		/// </summary>
		public MDLRXLabTest() : base()
		{
			Name = ConfRadio.Resources.MDL.RXLabTestName;
		}

		// MDL labtest implement steps identification
		private enum LabTestStep
		{
			/// <summary>
			/// These values are the request ids used by SendRequest and CheckResponse, so member
			/// order is execution order; EndFrequencyLoop jumps back to SetNextFrequency.
			/// </summary>
			TestConnection = 0,
			SetRadioCommandMode,
			GetRxFrequencyBW,
			GetChannelTable,
			InitFrequencyLoop,
			SetNextFrequency,
			SetChannelTable,
			SetChannelNumber,
			SwitchToDataMode,
			GetRSSILevel,
			Wait,
			SwitchToCommandMode,
			EndFrequencyLoop,
			SetRadioNormalMode
		}

		/// <summary>
		/// A value of -1 means no loop frequency is active. With an empty frequency list it stays
		/// -1, and the loop body then runs once without changing the channel or writing the output
		/// file.
		/// </summary>
		private int frequencyLoopIndex = -1;
		private List<int> measures = new List<int>(10);

		/// <summary>
		/// Overrides RadioConfiguration GetParameters method
		/// </summary>
		/// <returns></returns>
		protected override RadioParameters GetParameters()
		{
			return mdlRxParameters;
		}

		/// <summary>
		/// Overrides RadioConfiguration SendRequest method
		/// </summary>
		/// <param name="requestId">The request identifier</param>
		/// <returns>RadioConfiguration.STATE</returns>
		protected override RadioConfiguration.State SendRequest(int requestID)
		{
			LabTestStep labtestStep = (LabTestStep)requestID;

			switch (labtestStep)
			{
				case LabTestStep.TestConnection:
					ContinueOnFailure = false;
					// Test connection with radio
					OutputText("Test connection");
					SetEOL("\r", ReadStrategyType.OneCharOrToEOL);
					SendRequest(MDL.Command("O"));
					break;

				case LabTestStep.SetRadioCommandMode:
					//Switch to command mode
					OutputText(ConfRadio.Resources.Radio.SetCommandMode);
					// The reply to "+++" is read until an 'O' arrives, which CheckResponse
					// requires; the escape string is sent between two 500 ms pauses.
					SetEOL("", "O", ReadStrategyType.UntilChar);
					Thread.Sleep(500);
					SendRequest("+++");
					Thread.Sleep(500);
					break;

				case LabTestStep.GetRxFrequencyBW:
					ContinueOnFailure = true;
					SetEOL("\r", "\r\n", ReadStrategyType.OneCharOrToEOL);
					OutputText(ConfRadio.Resources.Radio.GetFrequencyBW);
					SendRequest(MDL.CommandGet(250));
					break;
				
				case LabTestStep.GetChannelTable:
					// Get channel table
					OutputText(ConfRadio.Resources.Radio.GetChannelTable);
					SendRequest(MDL.CommandGet(200));
					break;

				case LabTestStep.InitFrequencyLoop:
					if (mdlRxParameters.Frequencies.Count > 0)
					{
						frequencyLoopIndex = 0;
					}
					// Nothing is sent to the radio here, so CheckResponse has no case for this
					// step; the call moves straight on to SetNextFrequency.
					SendRequest(++currentRequest);
					break;

				case LabTestStep.SetNextFrequency:
					if (frequencyLoopIndex >= 0 && frequencyLoopIndex < mdlRxParameters.Frequencies.Count)
					{
						// Overwrites the RX frequency of the selected channel in the table read by
						// GetChannelTable, so SetChannelTable then programs the loop frequency
						// into that channel.
						frequencies[mdlRxParameters.Channel].RX = mdlRxParameters.Frequencies[frequencyLoopIndex];
						OutputText("\n" + string.Format(ConfRadio.Resources.InfoMsg.LoopFrequencyChannel, frequencyLoopIndex + 1, mdlRxParameters.Frequencies.Count, mdlRxParameters.Frequencies[frequencyLoopIndex], mdlRxParameters.Channel) + "\n", OutputType.Result);
					}
					SendRequest(++currentRequest);	// Next step
					break;

				case LabTestStep.SetChannelTable:
					// Set channel table
					SetEOL("\r", CurrentRequestStage < 16 ? "?E" : "OE", ReadStrategyType.UntilChar);
					OutputText((CurrentRequestStage == 1 ? ConfRadio.Resources.Radio.SetChannelTable : ""));
					RadioFrequencyChannel channel = frequencies[CurrentRequestStage - 1];
					double frequency = channel.RXEnabled ? channel.RX : 0;
					SendRequest((CurrentRequestStage == 1) ? MDL.CommandSet(200, frequency) : MDL.Value(frequency));	// Only the first request need a full command
					break;

				case LabTestStep.SetChannelNumber:
					SetEOL("\r", ReadStrategyType.OneChar);
					OutputText(ConfRadio.Resources.Radio.SetChannelNumber);
					SendRequest(MDL.CommandSet(201, mdlRxParameters.Channel, "00"));
					break;

				case LabTestStep.SwitchToDataMode:
					//Switch to data mode
					OutputText("Switch to data mode");
					SetEOL("\r", ReadStrategyType.OneCharOrToEOL);
					SendRequest(MDL.Command("O"));
					break;

				case LabTestStep.GetRSSILevel:
					// The empty request writes nothing (the request EOL is empty) but waits for the
					// RSSI lines that the radio outputs while in data mode.
					SetEOL("", "\r\n", ReadStrategyType.ToEOL);
					OutputText(CurrentRequestStage == 1 ? "Get RSSI level" : "");
					SendRequest("");
					break;

				case LabTestStep.Wait:
					// Wait is counted in stages: with Wait 3 the step sends three empty requests
					// and CheckResponse returns OK at stage 3. A value of zero or less skips the
					// step.
					if (mdlRxParameters.Wait > 0)
					{
						OutputText(CurrentRequestStage == 1 ? "Waiting" : "");
						SendRequest("");
					}
					else
					{
						SendRequest(++currentRequest);	// Next step
					}
					break;

				case LabTestStep.SwitchToCommandMode:
					//Switch to command mode
					OutputText("Switch to command mode");
					SetEOL("", "O", ReadStrategyType.UntilChar);
					SendRequest(1500, "+++");
					break;

				case LabTestStep.EndFrequencyLoop:
					// The index is advanced before the test. With three frequencies the loop runs
					// for indexes 0, 1 and 2 and exits at 3; with none, -1 becomes 0 and the loop
					// ends after one pass.
					if (++frequencyLoopIndex < mdlRxParameters.Frequencies.Count)
					{
						SendWarnings();
						SendRequest(currentRequest = (int)LabTestStep.SetNextFrequency);
					}
					else
					{
						SendRequest(++currentRequest);	// Next step
					}
					break;

				case LabTestStep.SetRadioNormalMode:
					ContinueOnFailure = false;
					OutputText(ConfRadio.Resources.Radio.SetNormalMode);
					SetEOL("\r", ReadStrategyType.OneCharOrToEOL);
					SendRequest(MDL.Command("O"));
					break;

				default:
					return RadioConfiguration.State.Failed;
			}
			return RadioConfiguration.State.Running;
		}

		/// <summary>
		/// Overrides RadioConfiguration CheckResponse method
		/// </summary>
		/// <param name="requestId">The request identifier</param>
		/// <param name="response">The response from radio</param>
		/// <returns>ResponseStatus</returns>
		protected override ResponseStatus CheckResponse(int requestID, string response)
		{
			LabTestStep labtestStep = (LabTestStep)requestID;

			switch (labtestStep)
			{
				case LabTestStep.TestConnection:
					return ResponseStatus.CONNECTOK;

				case LabTestStep.SetRadioCommandMode:
					if (!MDL.CheckString(response, "O"))// Error while configuring the radio
						return ResponseStatus.NOK;
					return ResponseStatus.OK;

				case LabTestStep.GetRxFrequencyBW:
					if (MDL.CheckString(response, "E"))		// Unrecognized command...
						return ResponseStatus.NOK;
					{
						double frequency;
						if (MDL.ReadValue(250, response, out frequency))
						{
							mdlRxParameters.CenterFrequency = frequency;
							// A center frequency of 0 is replaced by 440 before the band limits
							// are set to center ± MDL.HalfFrequencyBand.
							if (mdlRxParameters.CenterFrequency == 0)
							{
								mdlRxParameters.CenterFrequency = 440;
							}
							lowestFrequency = mdlRxParameters.CenterFrequency - MDL.HalfFrequencyBand;
							highestFrequency = mdlRxParameters.CenterFrequency + MDL.HalfFrequencyBand;
							return ResponseStatus.OK;
						}
					}
					return ResponseStatus.NOK;

				case LabTestStep.GetChannelTable:
					if (MDL.CheckString(response, "E"))		// Unrecognized command...
						return ResponseStatus.NOK;
					// A table that cannot be parsed only raises a warning; the step still
					// succeeds.
					if(!MDL.ReadFrequencyTable(200, response, ref frequencies))
					{
						SetWarning(ConfRadio.Resources.ErrorMsg.WrongFrequencyTable);
					}
					return ResponseStatus.DETECTOK;

				case LabTestStep.SetChannelTable:
					if (MDL.CheckString(response, "E"))	// Unrecognized command...
						return ResponseStatus.NOK;
					if (MDL.CheckString(response, "?"))
						return ResponseStatus.NEXTSTAGE;
					if (MDL.CheckString(response, "O"))	// Valid channel
						return ResponseStatus.OK;
					return ResponseStatus.NOK;

				case LabTestStep.SetChannelNumber:
					if (!MDL.CheckString(response, "O"))		// Invalid data to set !
					{
						return ResponseStatus.NOK;
					}
					return ResponseStatus.OK;

				case LabTestStep.SwitchToDataMode:
					return ResponseStatus.OK;

				case LabTestStep.GetRSSILevel:
					if (MDL.CheckString(response, "E"))
					{
						return ResponseStatus.NOK;
					}
					// The first stage starts a new measurement by dropping the readings from the
					// previous frequency.
					if (CurrentRequestStage == 1)
					{
						measures.Clear();
					}
					{
						int rssi;
						// A line without a readable RSSI value is not counted but still uses up a
						// stage.
						if (MDL.ReadRSSILevel(230, response, out rssi))
						{
							measures.Add(rssi);
						}
						if (measures.Count == mdlRxParameters.Average)
						{
							int sum = 0;
							foreach (int measure in measures)
							{
								sum += measure;
							}
							// Integer average: with Average 4 and readings -80, -82, -81, -83, the
							// sum -326 gives -81, because division truncates toward zero.
							rssi = sum / mdlRxParameters.Average;
							OutputText(string.Format("[{0}] ", rssi.ToString()), OutputType.Result);
							// The third argument is false only for the first loop frequency and
							// true for later ones; nothing is written when no loop frequency is
							// active.
							if (frequencyLoopIndex >= 0 && frequencyLoopIndex < mdlRxParameters.Frequencies.Count && !mdlRxParameters.WriteOutputFile(mdlRxParameters.Frequencies[frequencyLoopIndex], rssi, frequencyLoopIndex > 0))
							{
								SetWarning(ConfRadio.Resources.ErrorMsg.CannotWriteOutputFile);
							}
							return ResponseStatus.OK;
						}
						else if (CurrentRequestStage < 2 * mdlRxParameters.Average)
						{
							return ResponseStatus.NEXTSTAGE;
						}
					}
					return ResponseStatus.NOK;

				case LabTestStep.Wait:
					if (CurrentRequestStage >= mdlRxParameters.Wait)
					{
						return ResponseStatus.OK;
					}
					return ResponseStatus.NEXTSTAGE;

				case LabTestStep.SwitchToCommandMode:
					if (!MDL.CheckString(response, "O"))		// Error while configuring the radio
						return ResponseStatus.NOK;
					return ResponseStatus.OK;

				case LabTestStep.SetRadioNormalMode:
					return ResponseStatus.ENDOK;
			}

			// default means command is invalid
			return ResponseStatus.NOK;
		}

		/// <summary>
		/// Overrides RadioConfiguration Cancel method
		/// </summary>
		/// <returns>RadioConfiguration.State</returns>
		public override RadioConfiguration.State Cancel()
		{
			LogText("Cancel");
			// Set radio back normal mode
			SetEOL("\r", ReadStrategyType.OneChar);
			// Sends the same command as the normal-mode step, then sets currentRequest to -1 so
			// that no further step id follows.
			SendRequest(MDL.Command("O"), 0);
			currentRequest = -1;
			return SetState(RadioConfiguration.State.Cancelled);
		}

		/// <summary>
		/// Overrides RadioConfiguration ComputeSummary method
		/// </summary>
		/// <param name="state"></param>
		protected override void ComputeSummary(RadioConfiguration.State state)
		{
			// The state argument is ignored, and the summary holds only the end-of-test line.
			summary.Clear();
			summary.Add(ConfRadio.Resources.Summary.EndOfTest);
		}
	}
}
