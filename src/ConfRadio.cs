using System;
using System.ComponentModel;
using StepWizard;

namespace ConfRadio
{
	/// <summary>
	/// Access level of the configuration
	/// </summary>
	public enum AccessLevel
	{
		/// <summary>
		/// Members are numbered in declaration order from 0.
		/// </summary>
		User,
		Dealer,
		Factory,
		OEM
	}

	/// <summary>
	/// Channel spacing setting of the radio
	/// </summary>
	public enum ChannelSpacingEnum
	{
		/// <summary>
		/// 12.5 KHz
		/// </summary>
		KHZ12_5,

		/// <summary>
		/// 25.0 KHz
		/// </summary>
		KHZ25_0
	}

	/// <summary>
	///	AirLink bitrate setting of the radio
	/// </summary>
	public enum AirlinkSpeedEnum
	{
		/// <summary>
		/// 4800 bps
		/// </summary>
		RF4800,

		/// <summary>
		/// 7600 bps
		/// </summary>
		RF7600,

		/// <summary>
		/// 8000 bps
		/// </summary>
		RF8000,

		/// <summary>
		/// 9600 bps
		/// </summary>
		RF9600,

		/// <summary>
		/// 16000 bps
		/// </summary>
		RF16000,

		/// <summary>
		/// 19200 bps
		/// </summary>
		RF19200
	}

	/// <summary>
	///	Airlink modulation setting of the radio
	/// </summary>
	[TypeConverter(typeof(AirlinkModulationEnumConverter))]
	public enum AirlinkModulationEnum
	{
		/// <summary>
		/// Labels for these values come from AirlinkModulationEnumConverter.
		/// </summary>
		GMSK,
		FOUR_FSK,
		INVALID
	}

	/// <summary>
	/// Status for decoding data
	/// </summary>
	public enum DataStatusEnum
	{
		/// <summary>
		/// No start tag found
		/// </summary>
		None,

		/// <summary>
		/// Start tag found
		/// </summary>
		Found,

		/// <summary>
		/// Data is being decoded
		/// </summary>
		Running,

		/// <summary>
		/// Not handled data
		/// </summary>
		Wait
	}

	/// <summary>
	/// Type of the GNSS unit detected
	/// </summary>
	public enum GNSSUnitType
	{
		None,
		PM500,
		PM800,
		PF500,
		PF800,
		PFLite
	}

	/// <summary>
	/// Advanced Power levels
	/// </summary>
	public enum AdvancedPowerEnum
	{
		/// <summary>
		/// Numbering starts at 3, so W2 is 3 and W35 is 36; the numeric value is the name's watt
		/// figure plus 1.
		/// </summary>
		W2 = 3,
		W3,
		W4,
		W5,
		W6,
		W7,
		W8,
		W9,
		W10,
		W11,
		W12,
		W13,
		W14,
		W15,
		W16,
		W17,
		W18,
		W19,
		W20,
		W21,
		W22,
		W23,
		W24,
		W25,
		W26,
		W27,
		W28,
		W29,
		W30,
		W31,
		W32,
		W33,
		W34,
		W35,
	}

	/// <summary>
	/// Advanced Current levels
	/// </summary>
	public enum AdvancedCurrentPowerEnum
	{
		/// <summary>
		/// Numbering starts at 1, so Level1 is 1 and Level5 is 5.
		/// </summary>
		Level1 = 1,
		Level2,
		Level3,
		Level4,
		Level5
	}

	/// <summary>
	/// Interface to encapsulate an output of the current test
	/// </summary>
	public interface IOutputManager
	{
		/// <summary>
		/// Write the text to output
		/// </summary>
		/// <param name="text">Text to output</param>
		void OutputText(string text);

		/// <summary>
		/// Write the text to output with a specified output type
		/// </summary>
		/// <param name="text">Text to output</param>
		void OutputText(string text, OutputType type);
	}
}
