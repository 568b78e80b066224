/*
 * When an AnimatorCallback event fires: at a percentage of the clip, at its start or end, or when
 * its state is entered or left.
 */
namespace DRAVATRO.Animations
{
    public enum AnimatorCallbackType
    {
        Percentage,
        StartAnim,
        EndAnim,
        EnterState,
        ExitState,
    }
}
