/*
 * Plays a legacy Animation clip given as the clip itself rather than by name (PlayAnimation's idle
 * step); the clip must be one of the component's clips, looked up by its name.
 */
using UnityEngine;

namespace DRAVATRO.Utils
{
    public static class AnimationExtensions
    {
        public static bool Play(this Animation i_Animation, AnimationClip i_Clip)
        {
            return i_Animation.Play(i_Clip.name);
        }
    }
}
