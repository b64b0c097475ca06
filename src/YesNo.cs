/*
 * Yes is 0 and No is 1, the reverse of bool-to-int.
 */
namespace ConfRadio
{
    public enum YesNo
    {
        Yes = 0,
        No = 1
    }
}
