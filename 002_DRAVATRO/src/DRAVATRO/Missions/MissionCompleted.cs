/*
 * Raised by MissionManager when a mission unlocks, with its name and description (localized when
 * the manager uses localization).
 */
namespace DRAVATRO.Missions
{
    public delegate void MissionCompleted(string i_Name, string i_Description);
}
