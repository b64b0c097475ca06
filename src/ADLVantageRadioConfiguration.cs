/*
 * Configures the Vantage radio model: it picks the help page and serial port names from the
 * connected GNSS unit's type, and builds the ordered list of programming steps. The steps read
 * every radio setting and then write them back. Several unit-side steps are request/response
 * handlers. Each is called once with status.Sending set, to send the command for the current stage
 * and return PENDING. It is called again with the reply, and returns NEXTSTAGE, TRYAGAIN, OK or
 * NOK. The baudRateLoopPortX enumerator keeps its place between retries of UnitCheckRadio, and
 * Cancel undoes command mode and port changes according to the IsRadioSetCommandMode and
 * IsUnitSetPortToRadio flags.
 */
using System;

namespace ConfRadio
{
	internal class ADLVantageRadioConfiguration : ADLFoundationRadioConfiguration
	{
		/// <summary>
		/// Single parameter object handed out by GetParameters, created with the configuration.
		/// </summary>
		protected ADLVantageRadioParameters adlVantageRadioParameters = new ADLVantageRadioParameters();
		/// <summary>
		/// Default model setup: Vantage name, transmit and receive, channels 1 to 32, the same
		/// range as ChannelValueRange(1,32) on the parameters.
		/// </summary>
		public ADLVantageRadioConfiguration() : base(
			ConfRadio.Resources.ADL.VantageName,
			RadioConfiguration.TxRxType.TxRx,
			1,
			32)
		{
			// The PortName and RadioModel of this object are the values sent in the RDP commands
			// of UnitSelectRadio and UnitCheckRadio.
			this.PacCrest = new ADL();
		}

		/// <summary>
		/// Lets another name, type and channel range reuse this model's help, ports and step
		/// sequence.
		/// </summary>
		public ADLVantageRadioConfiguration(
			string name,
			RadioConfiguration.TxRxType type,
			int minChannel,
			int maxChannel) : base(
			name,
			type,
			minChannel,
			maxChannel)
		{
			this.PacCrest = new ADL();
		}
		#region overriden properties

		protected override void SetHtmlHelp()
		{
			// None and any type not listed fall back to the PC help page.
			switch(this.GNSSUnit.Type)
			{
				case GNSSUnitType.PM500 :
					htmlHelp = @"htdocs/ADLV_PM500.htm";
					break;
				case GNSSUnitType.PM800 :
					htmlHelp = @"htdocs/ADLV_PM800.htm";
					break;
				case GNSSUnitType.PF500 :
					htmlHelp = @"htdocs/ADLV_PF500.htm";
					break;
				case GNSSUnitType.PF800 :
					htmlHelp = @"htdocs/ADLV_PF800.htm";
					break;
				case GNSSUnitType.None :
				default :
					htmlHelp = @"htdocs/ADLV_PC.htm";
					break;
			}	
		}

		public override bool IsSupportingUnit( GNSSUnit unit ) 
		{
			// Only None and the four listed unit types are accepted; any other type returns false.
			switch(unit.Type)
			{
				case GNSSUnitType.None :
				case GNSSUnitType.PM500 :
				case GNSSUnitType.PM800 :
				case GNSSUnitType.PF500 :
				case GNSSUnitType.PF800 :
					return true;
				default :
					return false;
			}
		}

		protected override void SetPortNames()
		{
			// Cleared first so that repeated calls do not pile up duplicate names.
			portNames.Clear();
			switch(this.GNSSUnit.Type)
			{
				case GNSSUnitType.PF500 :
				case GNSSUnitType.PF800 :
					// PF units offer three ports and leave PortName as it is; every other type
					// offers only A and forces PortName to A.
					portNames.Add("A");
					portNames.Add("B");
					portNames.Add("F");
					break;
				case GNSSUnitType.PM800 :
				case GNSSUnitType.PM500 :
				default :
					portNames.Add("A");
					PortName = "A";
					break;
			}
		}

		protected override RadioParameters GetParameters()
		{
			return adlVantageRadioParameters;
		}

		protected override void SetProgrammingSteps() 
		{
			this.ClearProgrammingSteps();
			
			// Through a unit, the unit's port to the radio must be set up before the radio can be
			// selected and checked; a direct link only has to put the radio in command mode.
			if(this.GNSSUnit != GNSSUnit.DirectToRadio)
			{
				// Set request sequence to communicate with radio
				AddProgrammingStep(ProgrammingStepEnum.DisableBinaryAdapter);
				AddProgrammingStep(ProgrammingStepEnum.UnitDisableChainToRadio);
				AddProgrammingStep(ProgrammingStepEnum.UnitGetIdentification);
				AddProgrammingStep(ProgrammingStepEnum.UnitGetPortToPC,ResponseStatus.CONNECTOK);
				AddProgrammingStep(ProgrammingStepEnum.UnitGetPortToRadio);
				AddProgrammingStep(ProgrammingStepEnum.UnitSetPortToRadio);
				AddProgrammingStep(ProgrammingStepEnum.UnitInitRadio);
				AddProgrammingStep(ProgrammingStepEnum.UnitSelectRadio);
				AddProgrammingStep(ProgrammingStepEnum.UnitCheckRadio);
				AddProgrammingStep(ProgrammingStepEnum.UnitSetRadioCommandMode);
			} // if
				else // Direct connection to radio
			{
				AddProgrammingStep(ProgrammingStepEnum.DisableBinaryAdapter);
				AddProgrammingStep(ProgrammingStepEnum.RadioSetCommandMode);
				AddProgrammingStep(ProgrammingStepEnum.EnableBinaryAdapter);
				AddProgrammingStep(ProgrammingStepEnum.RadioGetVersion,ResponseStatus.CONNECTOK);
				
			} // else

			// The read steps run before any write, so every setting is fetched from the radio
			// first; DETECTOK tags the last read.
			AddProgrammingStep(ProgrammingStepEnum.RadioGetVersion);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetOwner);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetCountryCode);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetChannelTable);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetAirlinkSpeed);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetAirlinkModulation);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetProtocol);			
			AddProgrammingStep(ProgrammingStepEnum.RadioGetScrambling);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetSquelch);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetFEC);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetFrequencyBW);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetChannelNumber);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetCSMA);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetCallSign);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetTxPowerLimit);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetTxPower);
			AddProgrammingStep(ProgrammingStepEnum.RadioGetChannelSpacing, ResponseStatus.DETECTOK);
			AddProgrammingStep(ProgrammingStepEnum.RadioSetOwner);
			// End users do not get country code or channel spacing written, just as Set does not
			// copy those two values for them.
			if(ConfRadio.User.CurrentUser.Level != UserLevelEnum.EndUser)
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
			// Likewise, the power limit is written only for users above EndUser.
			if(ConfRadio.User.CurrentUser.Level != UserLevelEnum.EndUser)
			{
				AddProgrammingStep(ProgrammingStepEnum.RadioSetTxPowerLimit);
			}
			AddProgrammingStep(ProgrammingStepEnum.RadioSetTxPower);
			AddProgrammingStep(ProgrammingStepEnum.RadioProgram);
			// The last step carries ENDOK; through a unit, the unit's port is restored after the
			// radio returns to normal mode.
			if(this.GNSSUnit != GNSSUnit.DirectToRadio)
			{
				AddProgrammingStep(ProgrammingStepEnum.RadioSetNormalMode);
				AddProgrammingStep(ProgrammingStepEnum.UnitResetPortToRadio,ResponseStatus.ENDOK);
			}
			else
			{
				AddProgrammingStep(ProgrammingStepEnum.RadioSetNormalMode,ResponseStatus.ENDOK);
			}
		}
		
		#endregion

		public override RadioConfiguration.State Cancel() 
		{
			// A second Cancel does nothing more and still returns Cancelled.
			if(CurrentState != RadioConfiguration.State.Cancelled) 
			{
				LogText("Cancel");
				SetState(RadioConfiguration.State.Cancelled);
				ProgrammingStatus Status;
				// Only the sending side of each handler is used, so replies to these undo commands
				// are not checked.
				Status.Sending = true;
				Status.Response = String.Empty;
				if(IsRadioSetCommandMode)
					RadioSetNormalMode(Status);
				if(IsUnitSetPortToRadio)
				{
					// Undoes the three stages of UnitSetPortToRadio: port mode, RTS/CTS handling
					// and baud rate.
					UnitResetPortModeToRadio(Status);
					UnitResetPortBaudRateToRadio(Status);
					UnitResetPortRtsCtsToRadio(Status);
				}
			}
			return(RadioConfiguration.State.Cancelled);
		}

		public override ResponseStatus  UnitSetPortToRadio(ProgrammingStatus status)
		{
			if(status.Sending)
			{
				
				// The progress text is shown only once, at stage 1.
				OutputText(CurrentRequestStage == 1 ? String.Format(Resources.Unit.SetPortToRadio, PortName) : "");
			
				this.DataBuffer = new DataBufferPashr("$PASHR,");

				// Stage 1 sets the port mode to 232, stage 2 turns CTS off, and stage 3 sets the
				// port to the 38400 rate code given by PM500.BaudRate.
				switch(CurrentRequestStage)
				{
					case 1 :
						SendRequest(PM500.CommandS(
							String.Format("MDP,{0},232", PortName) ));
						break;
					case 2 :
						SendRequest(PM500.CommandS(
							String.Format("CTS,{0},OFF", PortName) ));
						break;
					case 3 :
						SendRequest(PM500.CommandS(
							String.Format("PRT,{0},{1}", PortName, PM500.BaudRate(RadioParameters.BaudRateLevel.Rate38400)) ));
						break;
				}
				return(ResponseStatus.PENDING);
			}
			else
			{
				string receivedString = status.Response;
				switch(CurrentRequestStage)
				{
					case 1 :
					case 2 :
						// Each stage needs an ACK; stages 1 and 2 move on to the next stage, and
						// stage 3 ends the step with OK.
						if ( !CheckString(receivedString,"$PASHR,ACK") )
						{
							return(ResponseStatus.NOK);	
						}
						return(ResponseStatus.NEXTSTAGE);
					case 3 :
						if(!CheckString(receivedString,"$PASHR,ACK"))
							return(ResponseStatus.NOK);	
						return(ResponseStatus.OK);
				}
				// Any stage number other than 1 to 3 fails the step.
				return(ResponseStatus.NOK);
			}		
		}

		public override ResponseStatus UnitSelectRadio(ProgrammingStatus status)
		{
			if(status.Sending)
			{
				// Waits 5 s only before the very first send; retries and later stages go out at
				// once.
				if(CurrentRequestTry == 1 && CurrentRequestStage == 1) System.Threading.Thread.Sleep(5000);/*5s*/
				OutputText( Resources.Unit.SelectRadio );
			
				this.DataBuffer = new DataBufferPashr("$PASHR,");
				SendRequest(1000, PM500.CommandS(
					String.Format("RDP,TYP,{0},{1}", PacCrest.PortName, PacCrest.RadioModel) ) );
				
				return(ResponseStatus.PENDING);
			}
			else
			{
				if ( !CheckString(status.Response,"$PASHR,ACK") )
					return(ResponseStatus.NOK);	
				return(ResponseStatus.OK);
			}
		}

		public override ResponseStatus UnitCheckRadio(ProgrammingStatus status)
		{
			if(status.Sending)
			{
				// Text appears only on the first try of the first stage.
				OutputText(CurrentRequestTry == 1 && CurrentRequestStage == 1 ? Resources.Unit.CheckRadio : "");
				this.DataBuffer = new DataBufferPashr("$PASHR,");
				
				// The scan restarts from the first rate of the sequence only on try 1; later tries
				// keep the enumerator's position.
				if(CurrentRequestTry == 1) 
				{
					baudRateLoopPortX = GetBaudRateSequencePortX().GetEnumerator();
					baudRateLoopPortX.MoveNext();
				}
				
				if(CurrentRequestStage == 1)
				{
					SendRequest(PM500.CommandS(
						String.Format("PRT,{0},{1}", PacCrest.PortName, PM500.BaudRate(baudRateLoopPortX.Current)) ));
				}
				else
				{
					// Stage 2 asks the radio for its parameters at the rate just set in stage 1.
					SendRequest(1000, PM500.CommandQ(
						String.Format("RDP,PAR,{0}", PacCrest.PortName) ), 50000);	
				}
								
				return(ResponseStatus.PENDING);
			}
			else
			{
				string receivedString = status.Response;
				
				if(CurrentRequestStage == 1)
				{
					if ( !CheckString(receivedString,"$PASHR,ACK") )
						return(ResponseStatus.NOK);	
					else
						return(ResponseStatus.NEXTSTAGE);
				}
				else
				{
					// A NAK means no answer at this rate. The scan moves to the next rate and
					// retries; if the sequence is used up, for example after a NAK at the third
					// rate of a three-rate sequence, MoveNext returns false and the step fails.
					if ( CheckString(receivedString,"$PASHR,NAK") )
					{
						if(!baudRateLoopPortX.MoveNext()) 
							return(ResponseStatus.NOK);
						return(ResponseStatus.TRYAGAIN);
					}
					// Any reply other than NAK counts as success, and the rate that got it is
					// kept.
					Parameters.BaudRate = baudRateLoopPortX.Current;
					return(ResponseStatus.OK);
				}
			}
		}
	}
}
