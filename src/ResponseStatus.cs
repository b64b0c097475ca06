/*
 * Step outcomes; PENDING is 0, so default(ResponseStatus) is PENDING.
 */
namespace ConfRadio
{
    public enum ResponseStatus
    {
        PENDING = 0,  
        SKIP,
        OK,
        CONNECTOK,
        DETECTOK,
        ENDOK,
        NOK,
        TRYAGAIN,
        NEXTSTAGE
    }
}
