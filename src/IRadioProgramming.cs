/*
 * Contract for a step-by-step radio programming sequence. Each method performs one step, takes a
 * ProgrammingStatus, and reports its outcome as a ResponseStatus such as OK, NOK, TRYAGAIN or
 * NEXTSTAGE. The first group works on the unit itself: its ports, chain, power and binary adapter.
 * The second group reads and writes the radio's own settings. ProgrammingStatus is a struct passed
 * by value, so a step gets a copy, and changes made to it do not reach the caller. The interface
 * does not enforce any call order.
 */
namespace ConfRadio
{
    /// <summary>
    /// Declared with no access modifier, so it is internal: only code in the same assembly can
    /// implement or call it.
    /// </summary>
    interface IRadioProgramming
    {
        // Methods used in the Unit Stages

        ResponseStatus UnitGetIdentification(ProgrammingStatus status);
        ResponseStatus UnitGetPortToPC(ProgrammingStatus status);
        ResponseStatus UnitGetPortToRadio(ProgrammingStatus status);
        ResponseStatus UnitSetPortToRadio(ProgrammingStatus status);
        /// <summary>
        /// The reset is split into a whole-port reset plus separate mode, baud-rate and RTS/CTS
        /// variants, each its own step with its own result.
        /// </summary>
        ResponseStatus UnitResetPortToRadio(ProgrammingStatus status);
        ResponseStatus UnitResetPortModeToRadio(ProgrammingStatus status);
        ResponseStatus UnitResetPortBaudRateToRadio(ProgrammingStatus status);
        ResponseStatus UnitResetPortRtsCtsToRadio(ProgrammingStatus status);

        /// <summary>
        /// Enable and disable are separate steps, as are power on and off and the binary adapter
        /// pair below, so each half returns its own status.
        /// </summary>
        ResponseStatus UnitEnableChainToRadio(ProgrammingStatus status);
        ResponseStatus UnitDisableChainToRadio(ProgrammingStatus status);

        ResponseStatus UnitPowerOnRadio(ProgrammingStatus status);
        ResponseStatus UnitPowerOffRadio(ProgrammingStatus status);

        ResponseStatus UnitInitRadio(ProgrammingStatus status);
        ResponseStatus UnitSelectRadio(ProgrammingStatus status);
        ResponseStatus UnitCheckRadio(ProgrammingStatus status);
        ResponseStatus UnitSetRadioPower(ProgrammingStatus status);

        ResponseStatus UnitRestart(ProgrammingStatus status);

        ResponseStatus EnableBinaryAdapter(ProgrammingStatus status);
        ResponseStatus DisableBinaryAdapter(ProgrammingStatus status);

        /// <summary>
        /// This is a unit step and is distinct from RadioSetCommandMode, which is listed first
        /// among the radio steps below.
        /// </summary>
        ResponseStatus UnitSetRadioCommandMode(ProgrammingStatus status);

        // methods used in the Radio Programming Stages:

        // Get methods
        ResponseStatus RadioSetCommandMode(ProgrammingStatus status);

        /// <summary>
        /// Each Get step reads one setting, and most have a matching Set step further down;
        /// RadioGetChannelSpacing and RadioGetVersion have none in this interface.
        /// </summary>
        ResponseStatus RadioGetOperationMode(ProgrammingStatus status);
        ResponseStatus RadioGetFrequencyBW(ProgrammingStatus status);
        ResponseStatus RadioGetChannelSpacing(ProgrammingStatus status);
        ResponseStatus RadioGetChannelTable(ProgrammingStatus status);
        ResponseStatus RadioGetChannelNumber(ProgrammingStatus status);

        ResponseStatus RadioGetOwner(ProgrammingStatus status);
        ResponseStatus RadioGetCallSign(ProgrammingStatus status);
        ResponseStatus RadioGetCallSignActivation(ProgrammingStatus status);
        ResponseStatus RadioGetProtocol(ProgrammingStatus status);
        ResponseStatus RadioGetAirlinkSpeed(ProgrammingStatus status);
        ResponseStatus RadioGetScrambling(ProgrammingStatus status);
        ResponseStatus RadioGetSquelch(ProgrammingStatus status);
        ResponseStatus RadioGetFEC(ProgrammingStatus status);
        ResponseStatus RadioGetTxPower(ProgrammingStatus status);
        ResponseStatus RadioGetTxPowerLimit(ProgrammingStatus status);
        ResponseStatus RadioGetCSMA(ProgrammingStatus status);
        ResponseStatus RadioGetAirlinkModulation(ProgrammingStatus status);
        ResponseStatus RadioGetRSSIThreshold(ProgrammingStatus status);

        ResponseStatus RadioGetIdentification(ProgrammingStatus status);
        ResponseStatus RadioGetVersion(ProgrammingStatus status);
        ResponseStatus RadioGetDateOfLastConfig(ProgrammingStatus status);

        // Set methods
        ResponseStatus RadioSetOperationMode(ProgrammingStatus status);
        /// <summary>
        /// Some Set steps have no getter here: RadioSetAccessLevel, RadioSetChannelNumberByDefault
        /// and RadioSetPortBaudRate.
        /// </summary>
        ResponseStatus RadioSetFrequencyBW(ProgrammingStatus status);
        ResponseStatus RadioSetScrambling(ProgrammingStatus status);
        ResponseStatus RadioSetAccessLevel(ProgrammingStatus status);
        ResponseStatus RadioSetChannelTable(ProgrammingStatus status);
        ResponseStatus RadioSetChannelNumber(ProgrammingStatus status);
        ResponseStatus RadioSetChannelNumberByDefault(ProgrammingStatus status);

        ResponseStatus RadioSetOwner(ProgrammingStatus status);
        ResponseStatus RadioSetCallSign(ProgrammingStatus status);
        ResponseStatus RadioSetCallSignActivation(ProgrammingStatus status);
        ResponseStatus RadioSetProtocol(ProgrammingStatus status);
        ResponseStatus RadioSetAirlinkSpeed(ProgrammingStatus status);
        ResponseStatus RadioSetSquelch(ProgrammingStatus status);
        ResponseStatus RadioSetFEC(ProgrammingStatus status);
        ResponseStatus RadioSetPortBaudRate(ProgrammingStatus status);
        ResponseStatus RadioSetTxPower(ProgrammingStatus status);
        ResponseStatus RadioSetTxPowerLimit(ProgrammingStatus status);
        ResponseStatus RadioSetCSMA(ProgrammingStatus status);
        ResponseStatus RadioSetAirlinkModulation(ProgrammingStatus status);
        ResponseStatus RadioSetRSSIThreshold(ProgrammingStatus status);

        ResponseStatus RadioSetIdentification(ProgrammingStatus status);
        ResponseStatus RadioSetDateOfLastConfig(ProgrammingStatus status);

        /// <summary>
        /// Declared after all Set steps; nothing here fixes when they are called.
        /// </summary>
        ResponseStatus RadioProgram(ProgrammingStatus status);
        ResponseStatus RadioSetNormalMode(ProgrammingStatus status);
    }

}
