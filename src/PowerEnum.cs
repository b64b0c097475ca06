namespace ConfRadio
{
    /// <summary>
    /// Numbers rise with power from 0 to 8, so comparing values compares power.
    /// </summary>
    public enum PowerEnum
    {
        W01 = 0,  // .1 W
        W05 = 1,  // .5 W
        W1 = 2,   // 1.0 W
        W2 = 3,   // 2.0 W
        W4 = 4,   // 4.0 W
        W8 = 5,   // 8.0 W
        W16 = 6,  // 16 W
        W25 = 7,  // 25 W
        W35 = 8   // 35 W
    };
}
