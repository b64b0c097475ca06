/*
 * Names each step of the programming sequence, one value per step, mostly matching the
 * IRadioProgramming method names. Values are implicit and numbered from 0 in declaration order.
 * Inserting or moving an entry therefore renumbers every entry after it.
 */
namespace ConfRadio
{
    public enum ProgrammingStepEnum
    {
        UnitGetIdentification,
        UnitGetPortToPC,
        UnitGetPortToRadio,
        UnitSetPortToRadio,
        UnitResetPortToRadio,
        UnitResetPortModeToRadio,
        UnitResetPortBaudRateToRadio,
        UnitResetPortRtsCtsToRadio,
        UnitEnableChainToRadio,
        UnitDisableChainToRadio,
        UnitPowerOnRadio,
        UnitPowerOffRadio,
        UnitInitRadio,
        UnitSelectRadio,
        UnitCheckRadio,
        UnitSetRadioPower,
        UnitRestart,
        EnableBinaryAdapter,
        DisableBinaryAdapter,
        UnitSetRadioCommandMode,

        // methods used in the Radio Programming Stages:

        // Get methods
        RadioSetCommandMode,
        /// <summary>
        /// The order here differs from the interface; for example, RadioGetChannelSpacing comes
        /// before RadioGetOperationMode, and the Set steps are ordered differently too.
        /// </summary>
        RadioGetChannelSpacing,
        RadioGetOperationMode,
        RadioGetFrequencyBW,
        RadioGetChannelTable,
        RadioGetChannelNumber,

        RadioGetOwner,
        RadioGetCallSign,
        RadioGetCallSignActivation,
        RadioGetProtocol,
        RadioGetAirlinkSpeed,
        RadioGetScrambling,
        RadioGetSquelch,
        RadioGetFEC,
        RadioGetTxPower,
        RadioGetTxPowerLimit,
        RadioGetCSMA,
        RadioGetAirlinkModulation,
        RadioGetRSSIThreshold,

        RadioGetIdentification,
        RadioGetVersion,
        /// <summary>
        /// RadioGetCountryCode, and RadioSetChannelSpacing and RadioSetCountryCode below, have no
        /// IRadioProgramming method of the same name.
        /// </summary>
        RadioGetCountryCode,
        RadioGetDateOfLastConfig,

        // Set methods
        RadioSetFrequencyBW,
        RadioSetScrambling,
        RadioSetOperationMode,
        RadioSetChannelSpacing,
        RadioSetAccessLevel,
        RadioSetChannelTable,
        RadioSetChannelNumber,
        RadioSetChannelNumberByDefault,

        RadioSetOwner,
        RadioSetCallSign,
        RadioSetCallSignActivation,
        RadioSetAirlinkSpeed,
        RadioSetProtocol,
        RadioSetSquelch,
        RadioSetFEC,
        RadioSetPortBaudRate,
        RadioSetTxPower,
        RadioSetTxPowerLimit,
        RadioSetCSMA,
        RadioSetAirlinkModulation,
        RadioSetRSSIThreshold,

        RadioSetIdentification,
        RadioSetCountryCode,
        RadioSetDateOfLastConfig,

        /// <summary>
        /// RadioSetNormalMode is last, so it holds the highest value.
        /// </summary>
        RadioProgram,
        RadioSetNormalMode
    }

    
}
