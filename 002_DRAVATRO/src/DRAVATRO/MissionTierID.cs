/*
 * Nests the mission tier enum. A mission's tier is saved as its int value. MissionManager draws
 * missions tier by tier from 0 upward and stops below the last value, so the last member is the
 * end mark, not a tier.
 */
namespace DRAVATRO
{
    public class MissionTierID
    {
        public enum ID : int
        {
            Tier_01 = 0,
            Tier_02 = 1,
            Tier_03 = 2,
            Tier_Last = 3,
        }
    }
}
