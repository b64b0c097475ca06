namespace ConfRadio
{
    /// <summary>
    /// Values are fixed explicitly from 0 to 8, so reordering members keeps each number.
    /// </summary>
    public enum ProtocolEnum
    {

        Transparent    = 0,  // Transparent
        DSNP           = 1,  // DSNP
        TrimTalk450S   = 2,  // TrimTalk450S
        SATEL          = 3,  // SATEL
        TrimMarkII_IIe = 4,  // Trimmark IIe
        TT450S         = 5,  // TT450S
        TRIMMARK3      = 6,  // TRIMMARK3
        Transparent_FST= 7,  // Transparent FT
        U_Link         = 8   // U-Link format
    }
}
