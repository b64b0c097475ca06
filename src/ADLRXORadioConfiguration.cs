using System;

namespace ConfRadio
{
	/// <summary>
	/// Radio configuration
	/// </summary>
	public class ADLRXORadioConfiguration: PDLRXRadioConfiguration
	{
		/// <summary>
		/// This field hides the base parameters. GetParameters returns it, so Parameters refers to
		/// ADLRXO parameters.
		/// </summary>
		protected ADLRXORadioParameters adlRxoRadioParameters=new ADLRXORadioParameters();  //Replace PDLRXRadioParameters by ADLRXORadioParameters
		
	/**************************************************************/
		///<summary>
		/// ADLRXORadioConfiguration constructor 1
		///</summary>
		///<remarks>
		/// Constructor 
		///</remarks>
		public ADLRXORadioConfiguration(): base(Resources.ADL.RXName, TxRxType.Rx, 1, 32)
		{
			PacCrest = new ADL();
		}  

		/**************************************************************/
		///<summary>
		/// ADLRXORadioConfiguration constructor 2
		///</summary>
		///<param name="name">Radio configuration name</param>
		///<param name="type">Tx/Rx type</param>
		///<param name="channelMin">Channel min</param>
		///<param name="channelMax">Channel max</param>
		///<remarks>
		/// Constructor 
		///</remarks>
		public ADLRXORadioConfiguration(string name, TxRxType type, int channelMin, int channelMax): base(name, type, channelMin, channelMax)
		{
			PacCrest = new ADL();
		}  
	/**************************************************************/
		///<summary>
		/// SetHtmlHelp
		///</summary>
		///<remarks>
		/// Update the help target depending on the GNSS unit type
		///</remarks>
		protected override void SetHtmlHelp()
		{
			switch(GNSSUnit.Type)
			{
				case GNSSUnitType.PM800: htmlHelp="htdocs/ADLRXO_PM800.htm"; break;
				// PM500 and any unknown unit type share the PM500 help page.
				case GNSSUnitType.PM500:
				default: htmlHelp="htdocs/ADLRXO_PM500.htm"; break;
            }
		}			
	/**************************************************************/
		///<summary>
		/// IsSupportingUnit
		///</summary>
		///<param name="unit">GNSS unit</param>
		///<returns>True if the GNSS unit is supporting the radio configuration</returns>
		///<remarks>
		/// 
		///</remarks>
		public override bool IsSupportingUnit(GNSSUnit unit)
		{
			switch(unit.Type)
			{
				case GNSSUnitType.PM500:
				case GNSSUnitType.PM800: return true;
				default: return false;
			}
		}
	/**************************************************************/
		///<summary>
		/// SetPortNames
		///</summary>
		///<remarks>
		/// Set the port name to which the radio must be connected to
		///</remarks>
		protected override void SetPortNames()
		{
			portNames.Clear();
			switch(GNSSUnit.Type)
			{
				case GNSSUnitType.PM500: break;
				case GNSSUnitType.PM800: break;
			}
			// Both supported units use port "D", so the switch adds nothing.
			portNames.Add("D");
		}

        /**************************************************************/
		///<summary>
		/// GetParameters
		///</summary>
		///<returns>RadioParameters</returns>
		///<remarks>
		/// 
		///</remarks>
		protected override RadioParameters GetParameters()
		{
			return adlRxoRadioParameters;
		}

        /**************************************************************/
		///<summary>
		/// ChannelSpacing
		///</summary>
		///<returns>Channel spacing in MHz</returns>
		///<remarks>
		/// 
		///</remarks>
		public override double ChannelSpacing
		{
			get 
			{
                switch (Parameters.ChannelSpacing)
                {
                    // Values are in MHz: 25 kHz gives 0.0250. Any value other than 25 kHz,
                    // including unknown ones, falls back to 12.5 kHz.
                    case ChannelSpacingEnum.KHZ25_0: return 0.0250;
                    case ChannelSpacingEnum.KHZ12_5:
                    default:                         return 0.0125;
                }
			}
		}
		/**************************************************************/
		///<summary>
		/// UnitComPortDefaultBaudRate
		///</summary>
		///<returns>Unit com port default baut rate</returns>
		///<remarks>
		/// 
		///</remarks>
		public override int UnitComPortDefaultBaudRate
		{
			get 
			{
				switch(GNSSUnit.Type)
				{
					// With no GNSS unit (upgrade mode) the PC port runs at 38400 baud. Every other
					// unit type uses the base default.
					case GNSSUnitType.None:   return 38400;   //Upgrade mode
					default:                  return base.UnitComPortDefaultBaudRate;
				}
			}
		}
		/**************************************************************/
		///<summary>
		/// SetProgrammingSteps
		///</summary>
		///<remarks>
		/// Fill the list of steps for the rx configuration to perform
		///</remarks>
		protected override void SetProgrammingSteps()
		{
			ClearProgrammingSteps();
			// {00/34} Set radio pass through
			AddProgrammingStep(ProgrammingStepEnum.UnitDisableChainToRadio);
			// {01/34} Get the current unit identification
			AddProgrammingStep(ProgrammingStepEnum.UnitGetIdentification);
			// {02/34} Get the port associated to the PC
			AddProgrammingStep(ProgrammingStepEnum.UnitGetPortToPC, ResponseStatus.CONNECTOK);
			// {03/34} Set the port associated to the radio
			AddProgrammingStep(ProgrammingStepEnum.UnitSetPortToRadio);
			// {04/34} Set the radio parameters
			AddProgrammingStep(ProgrammingStepEnum.UnitInitRadio);
			// {05/34} Select the radio
			AddProgrammingStep(ProgrammingStepEnum.UnitSelectRadio);
			// {06/34} Check the radio connectivity
			AddProgrammingStep(ProgrammingStepEnum.UnitCheckRadio);
			// {07/34} Enable radio command mode
			AddProgrammingStep(ProgrammingStepEnum.UnitSetRadioCommandMode);
			// {08/34} Get radio version
			AddProgrammingStep(ProgrammingStepEnum.RadioGetVersion);
			// {09/34} Get radio owner
			AddProgrammingStep(ProgrammingStepEnum.RadioGetOwner);
			// {10/34} Get radio country code
			AddProgrammingStep(ProgrammingStepEnum.RadioGetCountryCode);
			// {11/34} Get radio frequencies
			AddProgrammingStep(ProgrammingStepEnum.RadioGetChannelTable);
			// {12/34} Get radio airlink speed
			AddProgrammingStep(ProgrammingStepEnum.RadioGetAirlinkSpeed);
			// {13/34} Get radio airlink modulation
			AddProgrammingStep(ProgrammingStepEnum.RadioGetAirlinkModulation);
			// {14/34} Get radio protocol
			AddProgrammingStep(ProgrammingStepEnum.RadioGetProtocol);
			// {15/34} Get radio scrambling
			AddProgrammingStep(ProgrammingStepEnum.RadioGetScrambling);
			// {16/34} Get radio squelch
			AddProgrammingStep(ProgrammingStepEnum.RadioGetSquelch);
			// {17/34} Get radio forward error correction
			AddProgrammingStep(ProgrammingStepEnum.RadioGetFEC);
			// {18/34} Get radio frequency bandwidth
			AddProgrammingStep(ProgrammingStepEnum.RadioGetFrequencyBW);
			// {19/34} Get current channel
			AddProgrammingStep(ProgrammingStepEnum.RadioGetChannelNumber);
			// {20/34} Get channel spacing
			AddProgrammingStep(ProgrammingStepEnum.RadioGetChannelSpacing, ResponseStatus.DETECTOK);
			// {21/34} Set radio owner
			AddProgrammingStep(ProgrammingStepEnum.RadioSetOwner);
			// End users cannot change country code or channel spacing, so these two write steps
			// are only added for other user levels.
			if(User.CurrentUser.Level!=UserLevelEnum.EndUser) 
			{
			// {22/34} Set radio country code
			AddProgrammingStep(ProgrammingStepEnum.RadioSetCountryCode);
			// {23/34} Set radio channel spacing
			AddProgrammingStep(ProgrammingStepEnum.RadioSetChannelSpacing);				
			}
			// {24/34} Set radio protocol
			AddProgrammingStep(ProgrammingStepEnum.RadioSetProtocol);			
			// {25/34} Set radio airlink speed
			AddProgrammingStep(ProgrammingStepEnum.RadioSetAirlinkSpeed);
			// {26/34} Set radio modulation mode
			AddProgrammingStep(ProgrammingStepEnum.RadioSetAirlinkModulation);
			// {27/34} Set radio error correction mode
			AddProgrammingStep(ProgrammingStepEnum.RadioSetFEC);
			// {28/34} Set radio scrambling mode
			AddProgrammingStep(ProgrammingStepEnum.RadioSetScrambling);
			// {29/34} Set radio squelch mode
			AddProgrammingStep(ProgrammingStepEnum.RadioSetSquelch);
			// {30/34} Set radio frequencies
			AddProgrammingStep(ProgrammingStepEnum.RadioSetChannelTable);
			// {31/34} Set current channel
			AddProgrammingStep(ProgrammingStepEnum.RadioSetChannelNumber);			
			// {32/34} Set radio parameters in radio nvram
			AddProgrammingStep(ProgrammingStepEnum.RadioProgram);
			// {33/34} Quit command mode
			AddProgrammingStep(ProgrammingStepEnum.RadioSetNormalMode);
			// {34/34} Power off radio
			AddProgrammingStep(ProgrammingStepEnum.UnitPowerOffRadio, ResponseStatus.ENDOK);
		}

        /**************************************************************/
		///<summary>
		/// SendRequest
		///</summary>
		///<param name="requestID">Request identifier</param>
		///<remarks>
		/// 
		///</remarks>
		protected override RadioConfiguration.State SendRequest(int requestID)
		{
     		// The port name is copied to PacCrest before each send and check, so that commands
     		// built from PacCrest.PortName use the current port.
     		PacCrest.PortName = PortName;
            return SendProgrammingRequest(requestID);
		}
        /**************************************************************/
		///<summary>
		/// CheckResponse
		///</summary>
		///<param name="requestID">Request identifier</param>
		///<param name="response">Response</param>
		///<returns>Response status</returns>
		///<remarks>
		/// 
		///</remarks>
		protected override ResponseStatus CheckResponse(int requestID, string response)
		{
     		PacCrest.PortName = PortName;
			return CheckProgrammingResponse(requestID, response);
		}
	/**************************************************************/
		///<summary>
		/// Cancel
		///</summary>
		///<returns>Cancelled</returns>
		///<remarks>
		/// Cancel current operation
		///</remarks>
		public override RadioConfiguration.State Cancel()
		{
			// Cancel runs only once. Command mode is left only if it was entered, by sending the
			// normal-mode request without waiting for a reply.
			if(CurrentState!=State.Cancelled)
			{
				LogText("Cancel");
				SetState(State.Cancelled);
				ProgrammingStatus noResponse;
				noResponse.Sending   = true; 
				noResponse.Response  = string.Empty;
	            if(IsRadioSetCommandMode) RadioSetNormalMode(noResponse);
			}
			return State.Cancelled;
		}
        /**************************************************************/
        ///<summary>
        /// CheckChannelNumber
        ///</summary>
        ///<returns>True if channel number stored in radio is correct</returns>
        ///<remarks>
        /// Channel number is correct when the channel exists and RX is enabled
        ///</remarks>
        public override bool CheckChannelNumber()
        {
            // A channel is valid only if it exists in the table and has RX enabled. A negative id
            // means it was not found.
            int fId = GetFrequencyId(Frequencies, Parameters.ChannelNumber);
            return fId >= 0 && fId < Frequencies.Count && Frequencies[fId].RXEnabled;
        }

		/**************************************************************/
		///<summary>
		/// ComputeSummary
		///</summary>
		///<param name="state">Final state</param>
		///<remarks>
		/// Initialize the summary text
		///</remarks>
		protected override void ComputeSummary(State state)
		{   
			summary.Clear();
			AddDefaultSummary(state);
			// Configuration updated
			if(state==State.Successful)
			{
				// Labels are left-aligned in 30 columns so the values line up, for example "Owner"
				// followed by padding then " : value".
				string format="{0,-30} : {1}";
				summary.Add("");
				// Firmware revision
				summary.Add(string.Format(format,Resources.Summary.FirmwareRevision, Parameters.FirmwareRevision));
				// Owner
				summary.Add(string.Format(format,Resources.Summary.Owner, Parameters.Owner));
				// Country code
				if(Parameters.CountryCodeSupported())
				{
					// The country code line appears only when the radio supports country codes,
					// matching the get and set steps.
					summary.Add(string.Format(format,Resources.Summary.CountryCode, CountryCodeEnumConverter.EnumValues[Parameters.CountryCode]));
				}
				// Channel spacing
				summary.Add(string.Format(format,Resources.Summary.ChannelSpacing, ChannelSpacingEnumConverter.EnumValues[Parameters.ChannelSpacing]));
				// Airlink speed
				summary.Add(string.Format(format,Resources.Summary.AirlinkSpeed, AirlinkSpeedEnumConverter.EnumValues[Parameters.AirlinkSpeed]));
				// Airlink modulation
				summary.Add(string.Format(format,Resources.Summary.AirlinkModulation,AirlinkModulationEnumConverter.EnumValues[Parameters.AirlinkModulation]));
				// Protocol
				summary.Add(string.Format(format,Resources.Summary.Protocol,ProtocolEnumConverter.EnumValues[Parameters.Protocol]));
				// Scrambling
				summary.Add(string.Format(format,Resources.Summary.Scrambling,Parameters.Scrambling));
				// FEC
				summary.Add(string.Format(format,Resources.Summary.FEC,Parameters.ForwardErrorCorrection));
				// Digisquelch
				summary.Add(string.Format(format,Resources.Summary.Digisquelch,Parameters.Digisquelch));
				// Baud rate
				summary.Add(string.Format(format,Resources.Summary.BaudRate,RadioParameters.BaudRateLevelConverter.EnumValues[Parameters.BaudRate]));	
				// Current channel
				summary.Add(string.Format(format,Resources.Summary.Channel,Parameters.ChannelNumber));
				summary.Add("");
				AddFrequencySummary();
			}
		}
	   /*********************************************************/
		///<summary>
		/// UnitCheckRadio
		///</summary>
		///<param name="status">Programming status</param>
		///<returns>Response status</returns>
		///<remarks>
		/// Check radio status
		///</remarks>		
		public override ResponseStatus UnitCheckRadio(ProgrammingStatus status)
		{
			if(status.Sending) // Sending
			{				
				// The label is printed only on the first try of the first stage, so retries do not
				// repeat it in the output.
				OutputText(CurrentRequestTry==1 && CurrentRequestStage==1?Resources.Unit.CheckRadio : "");
				DataBuffer = new DataBufferPashr(new string[] { "$PASHR," });
				// The radio check goes through the unit with a 50000 ms timeout, far longer than
				// the other requests. The command carries the radio port name.
				SendRequest(1000, PM500.CommandQ(string.Format("RDP,PAR,{0}",PacCrest.PortName)), 50000);
				return ResponseStatus.PENDING;
			}
			else // Receiving
			{
				// A NAK is retried up to the third try and becomes NOK after that. Any reply
				// without NAK counts as success, whatever else it contains.
				if(CheckString(status.Response,"$PASHR,NAK") && CurrentRequestTry<3)
				{
					return ResponseStatus.TRYAGAIN;
				}
				else if(!CheckString(status.Response,"$PASHR,NAK"))
				{
					return ResponseStatus.OK;
				}
				else
				{
					return ResponseStatus.NOK;
				}
			}
		}
		/**************************************************************/
		///<summary>
		/// RadioGetVersion
		///</summary>
		///<param name="status">Programming status</param>
		///<returns>Response status</returns>
		///<remarks>
		/// Get radio version
		///</remarks>
		public override ResponseStatus RadioGetVersion(ProgrammingStatus status)
		{
			string version; 
			if(status.Sending) // Sending
			{
				OutputText(Resources.Radio.GetVersion);
				DataBuffer=new DataBufferPashr(new string[] { "$PASHR," });
				SendRequest(PacCrest.Command((byte)179,9,(byte)51));
				return ResponseStatus.PENDING;
			}
			else // Receiving
			{
				version="";
				if(PacCrest.ReadVersion(status.Response, ref version))
				{
					Parameters.FirmwareRevision=version;
					return ResponseStatus.OK;
				}				
				else
				{				
					return ResponseStatus.NOK;
				}
			}
		}

		/**************************************************************/
		///<summary>
		/// RadioGetChannelTable
		///</summary>
		///<param name="status">Programming status</param>
		///<returns>Response status</returns>
		///<remarks>
		/// Get radio channel table
		///</remarks>
		public override ResponseStatus RadioGetChannelTable(ProgrammingStatus status)
		{	
			try
			{
				// Stages 1..Count read the RX table (read code 58, reply byte 186); later stages
				// read the TX table (56, 184). Example with 32 channels: stage 33 reads TX channel
				// 1.
				bool rx        = CurrentRequestStage<=frequencies.Count;
				byte command   = (byte)(rx?58:56);
				byte reply     = (byte)(rx?186:184);
				// The channel index is 1-based for both halves: stage 40 with 32 channels gives TX
				// index 8.
				int index = rx?CurrentRequestStage:CurrentRequestStage-frequencies.Count;
				if(status.Sending) // Sending
				{						
					if(rx)
					{
						OutputText(CurrentRequestStage==1?Resources.Radio.GetChannelTable:"");
					}
					else
					{
						OutputText(CurrentRequestStage==frequencies.Count+1?"\r\n":"");
					}
					DataBuffer=new DataBufferPashr(new string[] { "$PASHR," });
					SendRequest(PacCrest.Command(reply,8,command,(byte)index));
					return ResponseStatus.PENDING;
				}
				else // Receiving
				{
					if(CheckString(status.Response,"$PASHR,NAK"))
					{
						return ResponseStatus.NOK;
					}
					// A channel that cannot be decoded only raises a warning. The step goes on, so
					// one bad channel does not abort the read of the table.
					if(!PacCrest.ReadChannelTable(status.Response, index, ref frequencies, rx))
					{
						if(rx)
						{
							SetWarning(string.Format(Resources.Radio.CannotGetRxChannel,index));
						}
						else
						{
							SetWarning(string.Format(Resources.Radio.CannotGetTxChannel,index));
						}
					}
					if(radioType==TxRxType.Rx)
					{						
						// An Rx radio reads only the RX half, so the step ends after stage Count.
						// Any other type runs 2*Count stages to cover TX as well.
						return CurrentRequestStage<frequencies.Count?ResponseStatus.NEXTSTAGE:ResponseStatus.OK;
					}
					else
					{						
						return CurrentRequestStage<2*frequencies.Count?ResponseStatus.NEXTSTAGE:ResponseStatus.OK;
					}
				}
			}
			catch(Exception)
			{
				return ResponseStatus.NOK;
			}
		}

		/**************************************************************/
		///<summary>
		/// RadioGetChannelNumber
		///</summary>
		///<param name="status">Programming status</param>
		///<returns>Response status</returns>
		///<remarks>
		/// Get radio channel number
		///</remarks>
		public override ResponseStatus RadioGetChannelNumber(ProgrammingStatus status)
		{
			byte i, n;
			if(status.Sending) // Sending
			{
				OutputText(Resources.Radio.GetChannelNumber);
				DataBuffer = new DataBufferPashr(new string[] { "$PASHR," });
				SendRequest(PacCrest.Command((byte)132,4,(byte)4));
				return ResponseStatus.PENDING;
			}
			else // Receiving
			{
				if(CheckString(status.Response,"$PASHR,NAK"))
				{
					return ResponseStatus.NOK;
				}
				// 255 is tested first as a channel value that is accepted even though it lies
				// outside the channel list. Only then is each channel 1..Count tried. Any other
				// reply is NOK.
				n = 255; 			
				if(CheckString(status.Response, PacCrest.Response((byte)132,4,(byte)132,n)))
				{
					Parameters.ChannelNumber = n;
					return ResponseStatus.OK;
				}
				// i is a byte, so a table of 255 or more channels would wrap the counter and never
				// end the loop.
				for(i=1;i<=frequencies.Count;i++)
				{
					if(CheckString(status.Response, PacCrest.Response((byte)132,4,(byte)132,i)))
					{
						Parameters.ChannelNumber = i;
						return ResponseStatus.OK;
					}
				}
				return ResponseStatus.NOK;
			}
		}

		/**************************************************************/
		///<summary>
		/// RadioGetChannelSpacing
		///</summary>
		///<param name="status">Programming status</param>
		///<returns>Response status</returns>
		///<remarks>
		/// Get channel spacing
		///</remarks>
		public override ResponseStatus RadioGetChannelSpacing(ProgrammingStatus status)
		{	
			if(status.Sending) // Sending
			{
				OutputText(Resources.Radio.GetChannelSpacing);
				DataBuffer=new DataBufferPashr(new string[] { "$PASHR," });
				SendRequest(PacCrest.Command((byte)182,4,(byte)0x36));				
				return ResponseStatus.PENDING;
			}
			else // Receiving
			{
				// Every channel spacing value is tried as an expected reply. A reply matching none
				// of them gives NOK and leaves the stored spacing unchanged.
				foreach(ChannelSpacingEnum b in Enum.GetValues(typeof(ChannelSpacingEnum)))
				{
					if(CheckString(status.Response, PacCrest.Response((byte)182,4,(byte)182, PacCrest.CtrlByte(b))))
					{
						Parameters.ChannelSpacing=b;
						return ResponseStatus.OK;
					}
				}
				return ResponseStatus.NOK;
			}
		}

		/**************************************************************/
		///<summary>
		/// RadioGetFrequencyBW
		///</summary>
		///<param name="status">Programming status</param>
		///<returns>Response status</returns>
		///<remarks>
		/// Get RF band
		///</remarks>		
		public override ResponseStatus RadioGetFrequencyBW(ProgrammingStatus status)
		{
			if(status.Sending) // Sending
			{
				OutputText(Resources.Radio.GetRfBand);
				DataBuffer=new DataBufferPashr(new string[] { "$PASHR," });
				SendRequest(PacCrest.Command((byte)181,4,(byte)0x35)); 
				return ResponseStatus.PENDING;
			}
			else // Receiving
			{
				// The reply byte is matched against each band entry. The first match sets the
				// lowest and highest frequency limits.
				foreach(PacificCrest.RFBand rfBand in PacCrest.RFBandTable)
				{
					if(CheckString(status.Response, PacCrest.Response((byte)181,4,(byte)181, rfBand.StatusByte))) 
					{
						lowestFrequency  = rfBand.Lowest;
						highestFrequency = rfBand.Highest;
						return ResponseStatus.OK;
					}
				}		
				return ResponseStatus.NOK;
			}
		}
		/**************************************************************/
		///<summary>
		/// RadioGetCountryCode
		///</summary>
		///<param name="status">Programming status</param>
		///<returns>Response status</returns>
		///<remarks>
		/// Get country code
		///</remarks>		
		public override ResponseStatus RadioGetCountryCode(ProgrammingStatus status)
		{
			// When the radio parameters report no country code support, the step returns SKIP
			// before anything is sent. RadioSetCountryCode and the summary follow the same rule.
			if(!Parameters.CountryCodeSupported())
			{
				return ResponseStatus.SKIP;
			}
			if(status.Sending) // Sending
			{
				OutputText(Resources.Radio.GetCountryCode);
				DataBuffer=new DataBufferPashr(new string[] { "$PASHR," });
				// Talking straight to the radio gets a 5000 ms timeout. Going through a GNSS unit
				// gets 10000 ms. The test compares references, not values.
				SendRequest(PacCrest.Command((byte)240,4,(byte)112,(byte)34),GNSSUnit==GNSSUnit.DirectToRadio?5000:10000);
				return ResponseStatus.PENDING;
			}
			else // Receiving
			{
				foreach(CountryCodeEnum b in Enum.GetValues(typeof(CountryCodeEnum)))
				{
					if(CheckString(status.Response, PacCrest.Response((byte)240,4,(byte)240, PacCrest.CtrlByte(b))))
					{
						Parameters.CountryCode=b;
						return ResponseStatus.OK;
					}
				}
				return ResponseStatus.NOK;
			}
		}	
		/**************************************************************/
		///<summary>
		/// RadioSetOwner
		///</summary>
		///<param name="status">Programming status</param>
		///<returns>Response status</returns>
		///<remarks>
		/// Set owner
		///</remarks>
		public override ResponseStatus RadioSetOwner(ProgrammingStatus status)
		{
			if(status.Sending) // Sending
			{
				// The owner is trimmed and cut to at most 15 characters before sending, and it is
				// written back to Parameters. The summary therefore shows what was actually sent.
				Parameters.Owner=Parameters.Owner.Trim();
				if(Parameters.Owner.Length>15)
				{
					Parameters.Owner=Parameters.Owner.Remove(15);
				}
				OutputText(Resources.Radio.SetOwner);
				DataBuffer=new DataBufferPashr(new string[] { "$PASHR," });
				SendRequest(PacCrest.Command((byte)192,4,(byte)64,PacCrest.StringToCtrlBytes(Parameters.Owner,15)));	 
				return ResponseStatus.PENDING;
			}
			else // Receiving
			{
				if(CheckString(status.Response, PacCrest.Response((byte)192,4,(byte)192,(byte)0)))
				{
					return ResponseStatus.OK;
				}
				else
				{
					return ResponseStatus.NOK;
				}
			}
		}
		/**************************************************************/
		///<summary>
		/// RadioSetChannelSpacing
		///</summary>
		///<param name="status">Programming status</param>
		///<returns>Response status</returns>
		///<remarks>
		/// Set channel spacing
		///</remarks>
		public override ResponseStatus RadioSetChannelSpacing(ProgrammingStatus status)
		{
			if(status.Sending) // Sending
			{
				OutputText(Resources.Radio.SetChannelSpacing);
				DataBuffer=new DataBufferPashr(new string[] { "$PASHR," });
                // Channel spacing and country code share command 240/112 and differ only in the
                // subcommand byte (4 or 0x21). The success reply is 240 followed by 0 for both.
                SendRequest(PacCrest.Command((byte)240, 4, (byte)112, (byte)4, PacCrest.CtrlByte(Parameters.ChannelSpacing)));
				return ResponseStatus.PENDING;
			}
			else // Receiving
			{
				if(CheckString(status.Response, PacCrest.Response((byte)240, 4, (byte)240, (byte)0)))
				{
					return ResponseStatus.OK;
				}
				else
				{
					return ResponseStatus.NOK;
				}
			}
		}

        /**************************************************************/
		///<summary>
		/// RadioSetCountryCode
		///</summary>
		///<param name="status">Programming status</param>
		///<returns>Response status</returns>
		///<remarks>
		/// Set country code
		///</remarks>
		public override ResponseStatus RadioSetCountryCode(ProgrammingStatus status)
		{
			if(!Parameters.CountryCodeSupported())
			{
				return ResponseStatus.SKIP;
			}
			if(status.Sending) // Sending
			{
				OutputText(Resources.Radio.SetCountryCode);
				DataBuffer = new DataBufferPashr(new string[] { "$PASHR," });
                SendRequest(PacCrest.Command((byte)240, 4, (byte)112, (byte)0x21, PacCrest.CtrlByte(Parameters.CountryCode)));
				return ResponseStatus.PENDING;
			}
			else // Receiving
			{
                if (CheckString(status.Response, PacCrest.Response((byte)240, 4, (byte)240, (byte)0)))
				{
					return ResponseStatus.OK;
				}
				else
				{
					return ResponseStatus.NOK;
				}
			}
		}	
		/**************************************************************/
		///<summary>
		/// RadioSetChannelTable
		///</summary>
		///<param name="status">Programming status</param>
		///<returns>Response status</returns>
		///<remarks>
		/// Set RX frequency table
		///</remarks>
		public override ResponseStatus RadioSetChannelTable(ProgrammingStatus status)
		{
			try
			{
				bool rx; 

				// Stage layout matches RadioGetChannelTable: stages 1..Count write RX channels
				// (57/185), later stages write TX channels (55/183).
				rx = CurrentRequestStage<=frequencies.Count;

				byte cmd= (byte)(rx? 57 : 55);
				byte reply= (byte)(rx? 185 : 183);
				if(status.Sending) // Sending
				{
					DataBuffer = new DataBufferPashr(new string[] { "$PASHR," });
					if(rx)
					{
						OutputText(CurrentRequestStage==1?Resources.Radio.SetFreqTable:"");
						RadioFrequencyChannel freqNfo=frequencies[CurrentRequestStage-1];
						PacificCrest.Channel ch=freqNfo.RXEnabled?new PacificCrest.Channel(freqNfo.Channel,freqNfo.RX):new PacificCrest.Channel(freqNfo.Channel);

						// Change the command to clear all the channels if there are no RX channel
						if(rx && ch.FreqByte(0)==0 && ch.FreqByte(1)==0 && ch.FreqByte(2)==0 && ch.FreqByte(3)==0)
						{
							cmd=0x70;
							reply=0xF0;
							SendRequest(PacCrest.Command(reply,4,cmd,(byte)1,(byte)CurrentRequestStage));
						}
						else
						{
						SendRequest(PacCrest.Command(reply,4,cmd,ch.ChannelByte,ch.FreqByte(3),ch.FreqByte(2),ch.FreqByte(1),ch.FreqByte(0)));
						}
					}
					else
					{
						// End users never write TX frequencies. Each TX stage reports success and
						// returns SKIP instead of sending.
						if(User.CurrentUser.Level==UserLevelEnum.EndUser) 
						{
							OutputText(Resources.Output.OK,OutputType.Success);
							OutputText("\r\n",OutputType.Result);
							return ResponseStatus.SKIP;
						}
						OutputText(CurrentRequestStage==frequencies.Count+1?"\r\n":"");
						// The TX half maps stage Count+1 to list entry 0, so stage 33 with 32
						// channels writes entry 0.
						RadioFrequencyChannel freqNfo=frequencies[CurrentRequestStage-frequencies.Count-1];
						PacificCrest.Channel ch=freqNfo.TXEnabled?new PacificCrest.Channel(freqNfo.Channel,freqNfo.TX):new PacificCrest.Channel(freqNfo.Channel);
						SendRequest(PacCrest.Command(reply,4,cmd,ch.ChannelByte,ch.FreqByte(3),ch.FreqByte(2),ch.FreqByte(1),ch.FreqByte(0)));
					}
					return ResponseStatus.PENDING;
				}
				else // Receiving
				{
					if(CheckString(status.Response,"$PASHR,NAK"))
					{
						return ResponseStatus.NOK;
					}
					// A rejected write is not fatal. The channel is disabled in the local table
					// after a warning, so the later summary and CheckChannelNumber do not show it
					// as usable.
					if(!CheckString(status.Response, PacCrest.Response(reply,4,reply,(byte)0)))
					{
						if(rx)
						{
							if(frequencies[CurrentRequestStage-1].RXEnabled)
							{
								SetWarning(string.Format(Resources.Radio.CannotSetRxChannel,frequencies[CurrentRequestStage-1].Channel));
								frequencies[CurrentRequestStage-1].RXEnabled=false;
							}
						}
						else
						{
							// The modulo maps a TX stage back to its list entry. With 32 channels,
							// stage 33 gives (33-1)%32 = 0.
							if(frequencies[(CurrentRequestStage-1)%(frequencies.Count)].TXEnabled)
							{
								SetWarning(string.Format(Resources.Radio.CannotSetTxChannel,frequencies[(CurrentRequestStage-1)%(frequencies.Count)].Channel));
								frequencies[(CurrentRequestStage-1)%(frequencies.Count)].TXEnabled=false;
							}
						}
					}
					// The stage count rule is the same as for reading: Count stages for an Rx
					// radio, 2*Count otherwise.
					if(radioType==TxRxType.Rx)
					{						
						return CurrentRequestStage<frequencies.Count?ResponseStatus.NEXTSTAGE:ResponseStatus.OK;
					}
					else
					{						
						return CurrentRequestStage<2*frequencies.Count?ResponseStatus.NEXTSTAGE:ResponseStatus.OK;
					}
				}
			}
			catch(Exception)
			{
				return ResponseStatus.NOK;
			}
		}

		/**************************************************************/
		///<summary>
		/// RadioSetFEC
		///</summary>
		///<param name="status">Programming status</param>
		///<returns>Response status</returns>
		///<remarks>
		/// Set forward error correction
		///		0 Enhanced NON-FEC Data Mode, 
		///		1 FEC enabled
		///</remarks>
		public override ResponseStatus RadioSetFEC(ProgrammingStatus status)
		{
			if(status.Sending) // Sending
			{
				OutputText(Resources.Radio.SetFEC);
				DataBuffer=new DataBufferPashr(new string[] { "$PASHR," });
				// The FEC control byte also encodes airlink modulation and protocol. Those values
				// must be settled before this step, as SetProgrammingSteps orders it.
				SendRequest(PacCrest.Command((byte)137,4,(byte)9,PacCrest.CtrlByte(Parameters.ForwardErrorCorrection,Parameters.AirlinkModulation,Parameters.Protocol)));
				return ResponseStatus.PENDING;
			}
			else // Receiving
			{
				if(CheckString(status.Response,PacCrest.Response((byte)137,4,(byte)137,(byte)0)))
				{
					return ResponseStatus.OK;
				}
				else
				{
					return ResponseStatus.NOK;
				}
			}
		}
	}
}
