namespace ConfRadio
{
	/// <summary>
	/// SquelchLevel stores standard radio squelch levels.
	/// </summary>
    public enum SquelchLevel
    {
        /// <summary>
        /// High is 0, so a default squelch reads as High.
        /// </summary>
        High = 0,
        Medium = 1,
        Low = 2
    }
}
