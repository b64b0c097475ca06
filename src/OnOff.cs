/*
 * Two-state switch where On is 0 and Off is 1.
 */
namespace ConfRadio
{
    public enum OnOff
    {
        On = 0,
        Off = 1
    }
}
