/*
 * Message categories, implicitly numbered 0 to 5 in declaration order.
 */
namespace ConfRadio
{
    public enum OutputType
    {
        Info = 0,
        Warning,
        Error,
        Success,
        Result,
        Alert
    };
}
