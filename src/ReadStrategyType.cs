/*
 * Response read modes; default(ReadStrategyType) is ToEOL, value 0.
 */
namespace ConfRadio
{
    public enum ReadStrategyType
    {
        ToEOL,
        OneChar,
        OneCharOrToEOL,
        OneCharUntilEnd,
        UntilChar, 
        DataBuffer
    }
}
