/*
 * Configures one radio model on top of ADLVantageRadioConfiguration by supplying its own parameter
 * object, a help page chosen by GNSS unit type, its own transmit power steps and a summary. The
 * Radio* steps work in two phases: when status.Sending is set they send a request and return
 * PENDING, and otherwise they check the reply in status.Response. Reading power fills Parameters
 * with four power levels and a current level, and writing power sends those same five values back.
 * The power limit steps send nothing. ComputeSummary lists the parameter values only after a
 * successful run.
 */
using System;

namespace ConfRadio
{
    class ADLVantageProRadioConfiguration : ADLVantageRadioConfiguration
    {
        /// <summary>
        /// Created with the configuration and handed to the base class through GetParameters.
        /// </summary>
        protected ADLVantageProRadioParameters adlVantageProRadioParameters = new ADLVantageProRadioParameters();

        public ADLVantageProRadioConfiguration()
            : base(Resources.ADL.VantageProName, TxRxType.TxRx, 1, 32)
        {
            // The ADL instance builds every request below and parses or checks the replies.
            PacCrest = new ADL();
        }

        /// <summary>
        /// Picks the help page from GNSSUnit.Type. GNSSUnitType.None and any type not listed fall
        /// back to the PC page.
        /// </summary>
        protected override void SetHtmlHelp()
        {
            switch( GNSSUnit.Type )
            {
                case GNSSUnitType.PM500:
                    htmlHelp = "htdocs/ADLVPro_PM500.htm";
                    break;
                case GNSSUnitType.PM800:
                    htmlHelp = "htdocs/ADLVPro_PM800.htm";
                    break;
                case GNSSUnitType.PF500:
                    htmlHelp = "htdocs/ADLVPro_PF500.htm";
                    break;
                case GNSSUnitType.PF800:
                    htmlHelp = "htdocs/ADLVPro_PF800.htm";
                    break;
                case GNSSUnitType.None:
                default:
                    htmlHelp = "htdocs/ADLVPro_PC.htm";
                    break;
            }
        }

        protected override RadioParameters GetParameters()
        {
            return adlVantageProRadioParameters;
        }

        /// <summary>
        /// Returning SKIP in the sending phase means no request goes out. The reply phase then
        /// reports OK without looking at status.Response.
        /// </summary>
        public override ResponseStatus RadioGetTxPowerLimit(ProgrammingStatus status)
        {
            if (status.Sending) return ResponseStatus.SKIP;
            return ResponseStatus.OK;
        }

        public override ResponseStatus RadioSetTxPowerLimit(ProgrammingStatus status)
        {
            if (status.Sending) return ResponseStatus.SKIP;
            return ResponseStatus.OK;
        }

        public override ResponseStatus RadioGetTxPower(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                OutputText(Resources.Radio.GetTxPower);
                // A fresh reply buffer for the "$PASHR," prefix is installed before the request is
                // sent.
                DataBuffer = new DataBufferPashr("$PASHR,");
                SendRequest(PacCrest.Command(0xf0,0x08,0x70,0x0e));
                return ResponseStatus.PENDING;
            }

            // Five bytes: value[0] to value[3] become power levels 2 to 5, and value[4] becomes
            // the current level.
            byte[] value = new byte[5];

            // A reply that cannot be parsed fails the step, and the parameters keep their old
            // values.
            if (PacCrest.ReadAdvancedPowerLevels(status.Response, ref value))
            {
                // Every byte must be a defined enum member before anything is assigned, so a bad
                // reply returns NOK and leaves all levels unchanged. For example, if value[4]
                // matches no AdvancedCurrentPowerEnum member, levels 2 to 5 are not stored either.
                if ( !Enum.IsDefined( typeof( AdvancedPowerEnum ), AdvancedPowerEnum.W2 ) ||
                    !Enum.IsDefined( typeof( AdvancedPowerEnum ), (AdvancedPowerEnum)value[0] ) ||
                    !Enum.IsDefined( typeof( AdvancedPowerEnum ), (AdvancedPowerEnum)value[1] ) ||
                    !Enum.IsDefined( typeof( AdvancedPowerEnum ), (AdvancedPowerEnum)value[2] ) ||
                    !Enum.IsDefined( typeof( AdvancedPowerEnum ), (AdvancedPowerEnum)value[3] ) ||
                    !Enum.IsDefined(typeof(AdvancedCurrentPowerEnum), (AdvancedCurrentPowerEnum)value[4]))
                    return ResponseStatus.NOK;

                // Level 1 does not come from the reply and is always set to W2.
                Parameters.AdvancedTxPowerLevel1 = AdvancedPowerEnum.W2;
                Parameters.AdvancedTxPowerLevel2 = (AdvancedPowerEnum)value[0];
                Parameters.AdvancedTxPowerLevel3 = (AdvancedPowerEnum)value[1];
                Parameters.AdvancedTxPowerLevel4 = (AdvancedPowerEnum)value[2];
                Parameters.AdvancedTxPowerLevel5 = (AdvancedPowerEnum)value[3];
                Parameters.AdvancedTxCurrentPowerLevel = (AdvancedCurrentPowerEnum)value[4];
            }
            else
                return ResponseStatus.NOK;

            return ResponseStatus.OK;
        }

        public override ResponseStatus RadioSetTxPower(ProgrammingStatus status)
        {
            if (status.Sending)
            {
                OutputText(Resources.Radio.SetTxPower);
                DataBuffer = new DataBufferPashr("$PASHR,");
                // Levels 2 to 5 and then the current level are sent in the same order they are
                // read back as value[0] to value[4]. Level 1 is not sent.
                SendRequest(PacCrest.Command(0xf0,0x04,0x70,0x0d,
                    PacCrest.CtrlByte(Parameters.AdvancedTxPowerLevel2),
                    PacCrest.CtrlByte(Parameters.AdvancedTxPowerLevel3),
                    PacCrest.CtrlByte(Parameters.AdvancedTxPowerLevel4),
                    PacCrest.CtrlByte(Parameters.AdvancedTxPowerLevel5),
                    PacCrest.CtrlByte(Parameters.AdvancedTxCurrentPowerLevel))
                    );
                return ResponseStatus.PENDING;
            }
            // Only the exact acknowledgement built by PacCrest.Response counts as success. Any
            // other reply returns NOK.
            if (!CheckString(status.Response, PacCrest.Response(0xf0,0x04,0xf0,0x00)))
                return ResponseStatus.NOK;

            return ResponseStatus.OK;
        }

        protected override void ComputeSummary(State state)
        {
            // The summary is rebuilt from scratch and gets the default lines in every state.
            summary.Clear();
            AddDefaultSummary(state);

            if (state == State.Successful)
            {
                // Pads each label to 30 characters, left aligned, so the colons line up. For
                // example, "Owner" is followed by 25 spaces and then " : ".
                string fmt = "{0,-30} : {1}";

                summary.Add("");
                summary.Add(String.Format(fmt, Resources.Summary.FirmwareRevision, Parameters.FirmwareRevision));
                summary.Add(String.Format(fmt, Resources.Summary.Owner, Parameters.Owner));
                summary.Add(String.Format(fmt, Resources.Summary.ChannelSpacing, ChannelSpacingEnumConverter.EnumValues[Parameters.ChannelSpacing]));
                // The country code line appears only when the parameters report that it is
                // supported.
                if( Parameters.CountryCodeSupported() )
                    summary.Add(String.Format(fmt, Resources.Summary.CountryCode, CountryCodeEnumConverter.EnumValues[Parameters.CountryCode]));
                summary.Add(String.Format(fmt, Resources.Summary.AirlinkSpeed, AirlinkSpeedEnumConverter.EnumValues[Parameters.AirlinkSpeed]));
                summary.Add(String.Format(fmt, Resources.Summary.AirlinkModulation, AirlinkModulationEnumConverter.EnumValues[Parameters.AirlinkModulation]));
                summary.Add(String.Format(fmt, Resources.Summary.Protocol, ProtocolEnumConverter.EnumValues[Parameters.Protocol]));
                summary.Add(String.Format(fmt, Resources.Summary.Scrambling, Parameters.Scrambling));
                summary.Add(String.Format(fmt, Resources.Summary.FEC, Parameters.ForwardErrorCorrection));
                summary.Add(String.Format(fmt, Resources.Summary.Digisquelch, Parameters.Digisquelch));
                summary.Add(String.Format(fmt, Resources.Summary.CSMA, Parameters.CSMA));
                summary.Add(String.Format(fmt, Resources.Summary.CallSign, Parameters.CallSign));
                // Each enum value is turned into display text by looking it up in its converter's
                // EnumValues table.
                summary.Add(String.Format(fmt, Resources.Summary.TxSettingLevel1, AdvancedPowerEnumConverter.EnumValues[Parameters.AdvancedTxPowerLevel1]));
                summary.Add(String.Format(fmt, Resources.Summary.TxSettingLevel2, AdvancedPowerEnumConverter.EnumValues[Parameters.AdvancedTxPowerLevel2]));
                summary.Add(String.Format(fmt, Resources.Summary.TxSettingLevel3, AdvancedPowerEnumConverter.EnumValues[Parameters.AdvancedTxPowerLevel3]));
                summary.Add(String.Format(fmt, Resources.Summary.TxSettingLevel4, AdvancedPowerEnumConverter.EnumValues[Parameters.AdvancedTxPowerLevel4]));
                summary.Add(String.Format(fmt, Resources.Summary.TxSettingLevel5, AdvancedPowerEnumConverter.EnumValues[Parameters.AdvancedTxPowerLevel5]));
                summary.Add(String.Format(fmt, Resources.Summary.TxPower, AdvancedCurrentPowerEnumConverter.EnumValues[Parameters.AdvancedTxCurrentPowerLevel]));
                summary.Add(String.Format(fmt, Resources.Summary.BaudRate, RadioParameters.BaudRateLevelConverter.EnumValues[Parameters.BaudRate]));
                summary.Add(String.Format(fmt, Resources.Summary.Channel, Parameters.ChannelNumber));
                summary.Add("");
                // The frequency lines follow a blank line after the parameter list.
                AddFrequencySummary();
            }
        }
    }
}
