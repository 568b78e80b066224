/*
 * Values of the operator setting RedemptionMode, stored as an int in the operator menu save; any
 * other value than ENABLED turns ticket redemption off.
 */
namespace DRAVATRO
{
    public enum RedemptionMode
    {
        ENABLED = 1,
    }
}
