/*
 * Access levels numbered 0 to 2, from Manufacturer to EndUser.
 */
namespace ConfRadio
{
    public enum UserLevelEnum
    {
        Manufacturer = 0,
        Dealer,
        EndUser
    }
}
