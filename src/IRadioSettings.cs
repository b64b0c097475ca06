/*
 * Read-write configuration model of one radio. It covers frequency and channel, operating mode,
 * power, squelch, protocol and airlink settings, call sign and owner, and identity data such as
 * firmware revision, serial number and date of last configuration.
 */
namespace ConfRadio
{
    
    interface IRadioSettings
    {
        /// <summary>
        /// Frequencies are plain doubles, and the interface sets no unit or range.
        /// </summary>
        double CenterFrequency { get; set; }
        double LastCenterFrequency { get; set; }
        ChannelSpacingEnum ChannelSpacing { get; set; }
        OperationModeType OperationMode { get; set; }
        RFOutputLevelType RFOutputLevel { get; set; }
        YesNo USAOnly { get; set; }
        OnOff CSMA { get; set; }
        int RSSIThreshold { get; set; }
        string CallSign { get; set;}
        bool EnableCallSign { get; set; }
        string Owner { get; set; }
        SquelchLevel Squelch { get; set; }
        ProtocolEnum Protocol { get; set; }
        AirlinkSpeedEnum AirlinkSpeed { get; set; }
        PowerEnum TxPowerLimit { get; set; }
        PowerEnum TxPower { get; set; }
        CountryCodeEnum CountryCode { get; set; }
        int ChannelNumber { get; set; }

        string FirmwareRevision { get; set; }
        string SerialNumber { get; set; }
        bool SetSerialNumber { get; set; }
        System.DateTime DateOfLastConfiguration { get; set; }
    }
}
