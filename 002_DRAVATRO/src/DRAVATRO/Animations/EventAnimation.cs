/*
 * Plays legacy Animation clips grouped by a numeric sub id, and can hide every child renderer when
 * the object wakes. PlayBySubID goes through every AnimationData entry and plays each clip whose
 * sub id matches on that entry's Animation component, so one id can start clips on several
 * components.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DRAVATRO.Animations
{
    public class EventAnimation : MonoBehaviour
    {
        [System.Serializable]
        public class SubAnimationData
        {
            public int m_SubDataID;
            public AnimationClip m_Clip;
            public float m_Speed = 1;

            public void PlayClip(Animation i_Animation)
            {
                if (i_Animation != null && m_Clip != null)
                {
                    // Plays by clip name, so the clip must be registered on that Animation
                    // component under the same name; a null component or clip is skipped.
                    i_Animation.Play(m_Clip.name);
                }
            }
        }

        [System.Serializable]
        public class AnimationData
        {
            public Animation m_Animation;
            public List<SubAnimationData> m_Clips = new List<SubAnimationData>();
        }

        public bool m_HideChildrenRendererAtStart = false;
        public List<AnimationData> m_Animations = new List<AnimationData>();

        private void Awake()
        {
            if (m_HideChildrenRendererAtStart == true)
            {
                // Finds renderers on this object and its active children.
                Renderer[] renderers = GetComponentsInChildren<Renderer>();
                foreach (var item in renderers)
                    item.enabled = false;
            }
        }

        private void PlayBySubID(int i_Index)
        {
            foreach (var animData in m_Animations)
            {
                foreach (var clip in animData.m_Clips)
                {
                    if (clip.m_SubDataID == i_Index)
                    {
                        clip.PlayClip(animData.m_Animation);
                    }
                }
            }

        }
    }

}
