/*
 * Nests the mission type enum, in the same form as AchievementTypeID. A mission's type is saved as
 * its int value, and MissionManager.Notify updates the missions of the given type.
 */
namespace DRAVATRO
{
    public class MissionTypeID
    {
        public enum ID : int
        {
            NONE = 0,
            Type_01 = 1,
            Type_02 = 2,
        }
    }
}
