/*
 * Sets Animator parameters from serialized entries, each tagged with an id, so one call can drive
 * several animators. PlayAnimator applies every entry with the given id. A root instance also
 * applies m_FirstAnimator whenever it is enabled and when PoolOnStart runs, while Awake clears
 * m_FirstAnimator on non-root instances.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DRAVATRO.Animations
{
    public class EventAnimator : MonoBehaviour
    {
        [System.Serializable]
        public class AnimatorData
        {
            public int m_DataID;
            public Animator m_Animator;
            public string m_Parameter;
            /// <summary>
            /// Chooses which value field is written; the other value fields are ignored.
            /// </summary>
            public AnimatorControllerParameterType m_ParameterType;
            public float m_FloatValue;
            public int m_IntValue;
            public bool m_BoolValue;
        }

        public bool m_HideChildrenRendererAtStart = false;
        public bool m_Root = false;
        public AnimatorData m_FirstAnimator;
        public List<AnimatorData> m_Animators = new List<AnimatorData>();
        private void Awake()
        {
            if (m_HideChildrenRendererAtStart == true)
            {
                Renderer[] renderers = GetComponentsInChildren<Renderer>();
                foreach (var item in renderers)
                    item.enabled = false;
            }

            // Awake runs before this component's first OnEnable, so a non-root instance has no
            // first entry by then; the m_Root checks below keep it from being read.
            if (m_Root == false)
                m_FirstAnimator = null;
        }

        void OnEnable()
        {
            // Checked on every enable, not just the first, so re-enabling replays the first entry.
            if (m_Root == true && m_FirstAnimator.m_Animator != null)
            {
                PlaySubAnimator(m_FirstAnimator);
            }

        }

        void PoolOnStart()
        {
            if (m_Root == true && m_FirstAnimator.m_Animator != null)
            {
                PlaySubAnimator(m_FirstAnimator);
            }
        }

        void PlayAnimator(int i_ID)
        {
            foreach (var animData in m_Animators)
            {
                // All entries sharing the id are applied, in list order.
                if (animData.m_DataID == i_ID)
                    PlaySubAnimator(animData);
            }
        }

        void PlaySubAnimator(AnimatorData i_Data)
        {
            // An entry without a parameter name does nothing.
            if (string.IsNullOrEmpty(i_Data.m_Parameter) == false)
            {
                switch (i_Data.m_ParameterType)
                {
                    case AnimatorControllerParameterType.Float:
                        i_Data.m_Animator.SetFloat(i_Data.m_Parameter, i_Data.m_FloatValue);
                        break;
                    case AnimatorControllerParameterType.Int:
                        i_Data.m_Animator.SetInteger(i_Data.m_Parameter, i_Data.m_IntValue);
                        break;
                    case AnimatorControllerParameterType.Bool:
                        i_Data.m_Animator.SetBool(i_Data.m_Parameter, i_Data.m_BoolValue);
                        break;
                    // A trigger stays set until the animator consumes it.
                    case AnimatorControllerParameterType.Trigger:
                        i_Data.m_Animator.SetTrigger(i_Data.m_Parameter);
                        break;
                }
            }
        }

    }

}
