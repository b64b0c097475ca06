/*
 * Property-grid models of the Vantage radio's settings, each property carrying a display name, a
 * default and, in some cases, a read-only flag, a converter or a list of allowed values. Some
 * setters pass through the base class setter while the rest write their field directly. Set copies
 * settings from another instance of the same kind and leaves channel spacing, country code and
 * transmit power limits alone for end users. Clear resets part of the fields. The Pro variant
 * replaces the single power limit and power pair with five power levels plus a current-level
 * choice. Its GetProperties hides the two old power properties and makes levels 2 to 5 read-only
 * for end users.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ConfRadio
{
	public class ADLVantageRadioParameters : ADLFoundationRadioParameters
	{
		#region overriden properties
		/// <summary>
		/// ReadOnly only blocks editing in the grid; the public setter still lets code store the
		/// value.
		/// </summary>
		[DisplayName("FW Version")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DefaultValue("")]
		public override string FirmwareRevision { get{return firmwareVersion;} set{firmwareVersion = value;} }
		
		[DisplayName("Owner")]
		[DefaultValue("")]
		[Browsable(true)]
		public override string Owner { get{return owner;} set{owner = value;} }

		/// <summary>
		/// The getter reads the field, but the setter goes through the base class setter, so
		/// whatever that setter does also applies here.
		/// </summary>
		[DefaultValue(ChannelSpacingEnum.KHZ12_5)]
		[DisplayName("Channel Spacing")]
		[TypeConverter(typeof(ChannelSpacingEnumConverter))]
		[Browsable(true)]
		public override ChannelSpacingEnum ChannelSpacing { get{return channelSpacing;} set{base.ChannelSpacing = value;} }
		
		/// <summary>
		/// Attaches the eight protocols offered for this model to the property.
		/// </summary>
		[ProtocolEnumValues(new ProtocolEnum[] {
													ProtocolEnum.Transparent, 
													ProtocolEnum.TRIMMARK3, 
													ProtocolEnum.TrimMarkII_IIe,
													ProtocolEnum.TrimTalk450S,
													ProtocolEnum.TT450S,
													ProtocolEnum.Transparent_FST,
													ProtocolEnum.SATEL,
													ProtocolEnum.U_Link})]
		[Browsable(true)]
		[TypeConverter(typeof(ProtocolEnumConverter))]
		[DisplayName("Protocol")]
		[DefaultValue(ProtocolEnum.Transparent)]
		public override ProtocolEnum Protocol { get{return protocol;} set{base.Protocol = value;} }
		
		/// <summary>
		/// DefaultValue only affects the grid's default display and Reset; Clear sets RF4800 on its
		/// own.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(AirlinkSpeedEnum.RF9600)]
		[AirlinkSpeedEnumValues(new AirlinkSpeedEnum[] {
														AirlinkSpeedEnum.RF4800,
														AirlinkSpeedEnum.RF8000,
														AirlinkSpeedEnum.RF9600,
														AirlinkSpeedEnum.RF16000,
														AirlinkSpeedEnum.RF19200}) ]
		[DisplayName("Airlink Speed")]
		[TypeConverter(typeof(AirlinkSpeedEnumConverter))]
		public override AirlinkSpeedEnum AirlinkSpeed { get{return airlinkSpeed;} set{base.AirlinkSpeed = value;} }
		
		/// <summary>
		/// Shown but not editable in the grid; the setter passes through the base class setter.
		/// </summary>
		[Browsable(true)]
		[DisplayName("Airlink Modulation")]
		[DefaultValue(AirlinkModulationEnum.GMSK)]
		[ReadOnly(true)]
		public override AirlinkModulationEnum AirlinkModulation { get{return airlinkModulation;} set{base.AirlinkModulation = value;} }
		
		[DefaultValue(OnOff.Off)]
		[Browsable(true)]
		[DisplayName("FEC")]
		public override OnOff ForwardErrorCorrection { get{return forwardErrorCorrection;} set{forwardErrorCorrection = value;} }

		[DisplayName("Digisquelch")]
		[DefaultValue(RadioParameters.DigisquelchLevel.Low)]
		[Browsable(true)]
		public override RadioParameters.DigisquelchLevel Digisquelch { get{return digisquelch;} set{digisquelch = value;} }
		
		[DefaultValue(OnOff.Off)]
		[Browsable(true)]
		[DisplayName("Scrambling")]
		public override OnOff Scrambling { get{return scrambling;} set{scrambling = value;} }
		
		[DefaultValue(OnOff.Off)]
		[Browsable(true)]
		[DisplayName("CSMA Monitoring")]
		public override OnOff CSMA { get{return csma;} set{csma = value;} }
		
		[DefaultValue("")]
		[DisplayName("Call Sign")]
		[Browsable(true)]
		public override string CallSign { get{return callSign;} set{callSign = value;} }
        		
		/// <summary>
		/// Channels 1 to 32 are offered, while DefaultValue and Clear both use 0, which lies below
		/// that range.
		/// </summary>
		[DefaultValue(0)]
		[TypeConverter(typeof(ChannelValuesConverter))]
		[ChannelValueRange(1,32)]
		[DisplayName("Current channel")]
		[Browsable(true)]
		public override int ChannelNumber { get{return channelNumber;} set{channelNumber = value;} }
		
		/// <summary>
		/// Five power levels are attached; Set copies this one only for users above EndUser.
		/// </summary>
		[PowerEnumValues(new PowerEnum[] {
			PowerEnum.W01,
			PowerEnum.W05,
			PowerEnum.W1,
			PowerEnum.W2,
			PowerEnum.W4})]
		[Browsable(true)]
		[DisplayName("Tx Power limit")]
		[TypeConverter(typeof(PowerEnumConverter))]
		[DefaultValue(PowerEnum.W01)]
		public override PowerEnum TxPowerLimit { get{return txPowerLimit;} set{txPowerLimit = value;} }
		
		[DefaultValue(PowerEnum.W01)]
		[DisplayName("Tx Current power")]
		[PowerEnumValues(new PowerEnum[] {
											 PowerEnum.W01,
											 PowerEnum.W05,
											 PowerEnum.W1,
											 PowerEnum.W2,
											 PowerEnum.W4})]
		[TypeConverter(typeof(PowerEnumConverter))]
		[Browsable(true)]
		public override PowerEnum TxPower { get{return txPower;} set{txPower = value;} }
	
		/// <summary>
		/// Read-only in the grid, yet Set still copies it from the source instance.
		/// </summary>
		[ DefaultValue(RadioParameters.BaudRateLevel.Rate38400)]
		[DisplayName("Baud rate")]
		[ReadOnly(true)]
		[Browsable(true)]
		public override RadioParameters.BaudRateLevel BaudRate { get{return baudRate;} set{ baudRate = value;} }
		#endregion

		/// <summary>
		/// This resets only part of the fields. The channel number goes back to 0, the modulation
		/// follows the reset speed, and protocol, spacing, power, CSMA and call sign are left
		/// unchanged.
		/// </summary>
		public override void Clear()
		{
			owner = "";
			scrambling = OnOff.Off;
			airlinkSpeed = AirlinkSpeedEnum.RF4800;	
			channelNumber = 0;
			scrambling = OnOff.Off;
			forwardErrorCorrection = OnOff.Off;
			digisquelch = RadioParameters.DigisquelchLevel.Low;
			baudRate = RadioParameters.BaudRateLevel.Rate38400;
			UpdateModulation();
		}

		/// <summary>
		/// The is test also accepts the Pro subclass. A null or other type of parameters leaves
		/// every field as it was, without an exception. Assignments go through the properties, so
		/// the base setters behind ChannelSpacing, Protocol and AirlinkSpeed run. FirmwareRevision
		/// and AirlinkModulation are not copied.
		/// </summary>
		public override void Set(RadioParameters values)
		{
			if (values is ADLVantageRadioParameters)
			{
				ADLVantageRadioParameters parameters = values as ADLVantageRadioParameters;
				Owner = parameters.Owner;
				// An end user copying settings keeps the current channel spacing and country code.
				if(ConfRadio.User.CurrentUser.Level != UserLevelEnum.EndUser)
				{
					ChannelSpacing = parameters.ChannelSpacing;
					CountryCode = parameters.CountryCode;
				}
				AirlinkSpeed = parameters.AirlinkSpeed;				
				ForwardErrorCorrection = parameters.ForwardErrorCorrection;
				Protocol = parameters.Protocol;
				Digisquelch = parameters.Digisquelch;
				Scrambling = parameters.Scrambling;
				ChannelNumber = parameters.ChannelNumber;
				CSMA = parameters.CSMA;
				CallSign = parameters.CallSign;
				if(ConfRadio.User.CurrentUser.Level != UserLevelEnum.EndUser)
				{
					TxPowerLimit = parameters.TxPowerLimit;
				}
				TxPower = parameters.TxPower;
				BaudRate = parameters.BaudRate;
			}
		}
	}

	/// <summary>
	/// Adds five fixed power levels and a choice of current level. Level 1 is read-only, and levels
	/// 2 to 5 can be edited only by users above EndUser.
	/// </summary>
	public class ADLVantageProRadioParameters: ADLVantageRadioParameters
	{
		/// <summary>
		/// These starting values match the DefaultValue attributes on the matching properties.
		/// </summary>
		protected AdvancedPowerEnum txPowerLevel1 = AdvancedPowerEnum.W2;
		protected AdvancedPowerEnum advancedTxPowerLevel2 = AdvancedPowerEnum.W2;
		protected AdvancedPowerEnum advancedTxPowerLevel3 = AdvancedPowerEnum.W2;
		protected AdvancedPowerEnum advancedTxPowerLevel4 = AdvancedPowerEnum.W2;
		protected AdvancedPowerEnum advancedTxPowerLevel5 = AdvancedPowerEnum.W2;
		protected AdvancedCurrentPowerEnum advancedTxCurrentPowerLevel = AdvancedCurrentPowerEnum.Level1;
		
		#region overriden properties
		[Browsable(true)]
		[DisplayName("FW Version")]
		[ReadOnly(true)]
		[DefaultValue("")]
		public override string FirmwareRevision { get{return firmwareVersion;} set{firmwareVersion = value;} }
		
		[DefaultValue("")]
		[Browsable(true)]
		[DisplayName("Owner")]
		public override string Owner { get{return owner;} set{owner = value;} }

		[TypeConverter(typeof(ChannelSpacingEnumConverter))]
		[DefaultValue(ChannelSpacingEnum.KHZ12_5)]
		[Browsable(true)]
		[DisplayName("Channel Spacing")]
		public override ChannelSpacingEnum ChannelSpacing { get{return channelSpacing;} set{base.ChannelSpacing = value;} }
		
		[TypeConverter(typeof(ProtocolEnumConverter))]
		[ProtocolEnumValues(new ProtocolEnum[] {
													ProtocolEnum.Transparent, 
													ProtocolEnum.TRIMMARK3, 
													ProtocolEnum.TrimMarkII_IIe,
													ProtocolEnum.TrimTalk450S,
													ProtocolEnum.TT450S,
													ProtocolEnum.Transparent_FST,
													ProtocolEnum.SATEL,
													ProtocolEnum.U_Link})]
		[Browsable(true)]
		[DisplayName("Protocol")]
		[DefaultValue(ProtocolEnum.Transparent)]
		public override ProtocolEnum Protocol { get{return protocol;} set{base.Protocol = value;} }
		
		[DisplayName("Airlink Speed")]
		[TypeConverter(typeof(AirlinkSpeedEnumConverter))]
		[Browsable(true)]
		[DefaultValue(AirlinkSpeedEnum.RF9600)]
		[AirlinkSpeedEnumValues(new AirlinkSpeedEnum[] {
														   AirlinkSpeedEnum.RF4800,
														   AirlinkSpeedEnum.RF8000,
														   AirlinkSpeedEnum.RF9600,
														   AirlinkSpeedEnum.RF16000,
														   AirlinkSpeedEnum.RF19200}) ]
		public override AirlinkSpeedEnum AirlinkSpeed { get{return airlinkSpeed;} set{base.AirlinkSpeed = value;} }
		
		[DefaultValue(AirlinkModulationEnum.GMSK)]
		[Browsable(true)]
		[ReadOnly(true)]
		[DisplayName("Airlink Modulation")]
		public override AirlinkModulationEnum AirlinkModulation { get{return airlinkModulation;} set{base.AirlinkModulation = value;} }
		
		[DefaultValue(OnOff.Off)]
		[DisplayName("FEC")]
		[Browsable(true)]
		public override OnOff ForwardErrorCorrection { get{return forwardErrorCorrection;} set{forwardErrorCorrection = value;} }

		[DisplayName("Digisquelch")]
		[DefaultValue(RadioParameters.DigisquelchLevel.Low)]
		[Browsable(true)]
		public override RadioParameters.DigisquelchLevel Digisquelch { get{return digisquelch;} set{digisquelch = value;} }
		
		[DefaultValue(OnOff.Off)]
		[Browsable(true)]
		[DisplayName("Scrambling")]
		public override OnOff Scrambling { get{return scrambling;} set{scrambling = value;} }
		
		[DefaultValue(OnOff.Off)]
		[DisplayName("CSMA Monitoring")]
		[Browsable(true)]
		public override OnOff CSMA { get{return csma;} set{csma = value;} }
		
		[DefaultValue("")]
		[DisplayName("Call Sign")]
		[Browsable(true)]
		public override string CallSign { get{return callSign;} set{callSign = value;} }

		[DisplayName("Current channel")]
		[Browsable(true)]
		[DefaultValue(0)]
		[TypeConverter(typeof(ChannelValuesConverter))]
		[ChannelValueRange(1,32)]
		public override int ChannelNumber { get{return channelNumber;} set{channelNumber = value;} }

		/// <summary>
		/// Read-only in the grid, and Set never copies it, so it keeps W2 unless code sets it.
		/// </summary>
		[ReadOnly(true)]
		[Browsable(true)]
		[DisplayName("Power Level 1")]
		[TypeConverter(typeof(AdvancedPowerEnumConverter))]
		[DefaultValue(AdvancedPowerEnum.W2)]
		public override AdvancedPowerEnum AdvancedTxPowerLevel1 { get{return txPowerLevel1;} set{txPowerLevel1 = value;} }

		[Browsable(true)]
		[DisplayName("Power Level 2")]
		[TypeConverter(typeof(AdvancedPowerEnumConverter))]
		[DefaultValue(AdvancedPowerEnum.W2)]
		public override AdvancedPowerEnum AdvancedTxPowerLevel2 { get{return advancedTxPowerLevel2;} set{advancedTxPowerLevel2 = value;} }

		[DisplayName("Power Level 3")]
		[TypeConverter(typeof(AdvancedPowerEnumConverter))]
		[Browsable(true)]
		[DefaultValue(AdvancedPowerEnum.W2)]
		public override AdvancedPowerEnum AdvancedTxPowerLevel3 { get{return advancedTxPowerLevel3;} set{advancedTxPowerLevel3 = value;} }

		[DisplayName("Power Level 4")]
		[Browsable(true)]
		[DefaultValue(AdvancedPowerEnum.W2)]
		[TypeConverter(typeof(AdvancedPowerEnumConverter))]
		public override AdvancedPowerEnum AdvancedTxPowerLevel4 { get{return advancedTxPowerLevel4;} set{advancedTxPowerLevel4 = value;} }

		[DisplayName("Power Level 5")]
		[Browsable(true)]
		[DefaultValue(AdvancedPowerEnum.W2)]
		[TypeConverter(typeof(AdvancedPowerEnumConverter))]
		public override AdvancedPowerEnum AdvancedTxPowerLevel5 { get{return advancedTxPowerLevel5;} set{advancedTxPowerLevel5 = value;} }
	
		[DefaultValue(AdvancedCurrentPowerEnum.Level1)]
		[DisplayName("Tx Current power")]
		[TypeConverter(typeof(AdvancedCurrentPowerEnumConverter))]
		[Browsable(true)]
		public override AdvancedCurrentPowerEnum AdvancedTxCurrentPowerLevel { get{return advancedTxCurrentPowerLevel;} set{advancedTxCurrentPowerLevel = value;} }
	
		[ DefaultValue(RadioParameters.BaudRateLevel.Rate38400)]
		[DisplayName("Baud rate")]
		[Browsable(true)]
		[ReadOnly(true)]
		public override RadioParameters.BaudRateLevel BaudRate { get{return baudRate;} set{ baudRate = value;} }
		#endregion

		/// <summary>
		/// Clears the same fields as the parent's Clear; the power levels and the current level are
		/// left as they are.
		/// </summary>
		public override void Clear()
		{
			owner = "";
			scrambling = OnOff.Off;
			airlinkSpeed = AirlinkSpeedEnum.RF4800;	
			channelNumber = 0;
			scrambling = OnOff.Off;
			forwardErrorCorrection = OnOff.Off;
			digisquelch = RadioParameters.DigisquelchLevel.Low;
			baudRate = RadioParameters.BaudRateLevel.Rate38400;
			UpdateModulation();
		}

		public override void Set(RadioParameters values)
		{
			// Only a Pro instance is accepted; a plain Vantage instance, or null, changes nothing.
			// The cast to the parent type works because this class derives from it.
			if (values is ADLVantageProRadioParameters)
			{
				ADLVantageRadioParameters parameters = values as ADLVantageRadioParameters;
				Owner = parameters.Owner;
				if(ConfRadio.User.CurrentUser.Level != UserLevelEnum.EndUser)
				{
					ChannelSpacing = parameters.ChannelSpacing;
					CountryCode = parameters.CountryCode;
				}

				AirlinkSpeed = parameters.AirlinkSpeed;				
				ForwardErrorCorrection = parameters.ForwardErrorCorrection;
				Protocol = parameters.Protocol;
				Digisquelch = parameters.Digisquelch;
				Scrambling = parameters.Scrambling;
				ChannelNumber = parameters.ChannelNumber;
				CSMA = parameters.CSMA;
				CallSign = parameters.CallSign;
				// Levels 2 to 5 are copied only for users above EndUser; level 1 is never copied,
				// and the current level always is.
				if(ConfRadio.User.CurrentUser.Level != UserLevelEnum.EndUser)
				{

					AdvancedTxPowerLevel2 = parameters.AdvancedTxPowerLevel2;
					AdvancedTxPowerLevel3 = parameters.AdvancedTxPowerLevel3;
					AdvancedTxPowerLevel4 = parameters.AdvancedTxPowerLevel4;
					AdvancedTxPowerLevel5 = parameters.AdvancedTxPowerLevel5;
				}
				// TxPowerLimit and TxPower are not copied here; this model uses the advanced level
				// properties in their place.
				AdvancedTxCurrentPowerLevel = parameters.AdvancedTxCurrentPowerLevel;
				BaudRate = parameters.BaudRate;
			}
		}
		
		/// <summary>
		/// Builds a filtered copy of the base descriptor list; the order of the remaining
		/// properties is kept.
		/// </summary>
		public override PropertyDescriptorCollection GetProperties()
		{
			// Passing null gives an empty collection that can still be added to.
			PropertyDescriptorCollection col = new PropertyDescriptorCollection(null);
			RadioPropertyDecriptor descriptor = null;
			foreach(PropertyDescriptor prop in base.GetProperties())
			{
				switch(prop.Name)
				{
					case "AdvancedTxPowerLevel2" :
					case "AdvancedTxPowerLevel3" :
					case "AdvancedTxPowerLevel4" :
					case "AdvancedTxPowerLevel5" :
						// Levels 2 to 5 are wrapped so they can be marked read-only for end users
						// at run time; level 1 passes through the default branch with its ReadOnly
						// attribute.
						descriptor = new RadioParameters.RadioPropertyDecriptor(prop);
						descriptor.IsUserReadOnly = User.CurrentUser.Level == UserLevelEnum.EndUser;
						col.Add(descriptor);
						break;
					// The single power limit and power properties are left out of the returned
					// collection.
					case "TxPowerLimit" :
						break;
					case "TxPower" :
						break;
					default :
						col.Add(prop);
						break;
				}
			}
			return col;
		}
	}
}
