/*
 * Turns Animator playback on layer 0 into named messages sent to this GameObject. Each Update
 * reads the current and next state; UpdateStates retires entries and UpdateStateInfo adds or
 * refreshes one StateInfo per active state hash, holding its previous and current normalized time.
 * Every configured event is then checked against the tracked states. Events fire when a percentage
 * is crossed, at the start or end of the clip, or when a state is entered or left. Checks use the
 * span between the previous and current frame, so a point stepped over in one frame still fires.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DRAVATRO.Animations
{
    [System.Serializable]
    public struct AnimatorCallbackEvent
    {
        public string m_Method;
        /// <summary>
        /// Compared with the state's full path hash.
        /// </summary>
        public int m_StateHash;
        public AnimatorCallbackType m_EventType;
        [Range(0f, 1f)]
        public float m_Percentage;

        public void SendMessage(GameObject i_Obj)
        {
            // Calls the method named m_Method on the object's components; DontRequireReceiver
            // makes a missing method silent.
            i_Obj.SendMessage(m_Method, SendMessageOptions.DontRequireReceiver);
        }
    }

    public class AnimatorCallback : MonoBehaviour
    {
        public struct StateInfo
        {
            public int m_Hash;
            public bool m_Loop;
            public float m_NormalizedTime;
            public float m_PrevNormalizedTime;
            /// <summary>
            /// Started on the first Update a hash is seen, Playing while it stays current or next,
            /// and Stopped on the Update it is neither; Stopped entries are removed on the
            /// following Update.
            /// </summary>
            public State m_State;

            public enum State
            {
                Started,
                Playing,
                Ended,
                Stopped
            };
        }

        public Animator m_Animator;
        public List<AnimatorCallbackEvent> m_Events = new List<AnimatorCallbackEvent>();

        private AnimatorStateInfo m_CurrentStateInfo;
        private AnimatorStateInfo m_NextStateInfo;

        /// <summary>
        /// Hashes that were current or next on the previous Update.
        /// </summary>
        private List<int> m_Hashes = new List<int>();
        private List<StateInfo> m_Pool = new List<StateInfo>();
        private List<StateInfo> m_CurrentAnims = new List<StateInfo>();

        private void Update()
        {
            // Tracking pauses while the animator's object is inactive, and entries keep their last
            // values.
            if (!m_Animator.gameObject.activeInHierarchy || !m_Animator.gameObject.activeSelf)
                return;
            m_CurrentStateInfo = m_Animator.GetCurrentAnimatorStateInfo(0);
            m_NextStateInfo = m_Animator.GetNextAnimatorStateInfo(0);

            int currentHash = m_CurrentStateInfo.fullPathHash;
            int nextHash = m_NextStateInfo.fullPathHash;

            UpdateStates(currentHash, nextHash);

            UpdateStateInfo(m_CurrentStateInfo);
            UpdateStateInfo(m_NextStateInfo);

            // A state transitioning out and one transitioning in can both match events on the same
            // Update.
            for (int i = 0; i < m_Events.Count; ++i)
            {
                var animEvent = m_Events[i];
                for (int j = 0; j < m_CurrentAnims.Count; ++j)
                {
                    var animState = m_CurrentAnims[j];
                    if (animEvent.m_StateHash == animState.m_Hash)
                    {
                        switch (animEvent.m_EventType)
                        {
                            case AnimatorCallbackType.Percentage:
                                if (ComparePercentage(animEvent.m_Percentage, animState) == true)
                                    animEvent.SendMessage(gameObject);
                                break;
                            case AnimatorCallbackType.StartAnim:
                                if (ComparePercentage(0, animState) == true)
                                    animEvent.SendMessage(gameObject);
                                break;
                            case AnimatorCallbackType.EndAnim:
                                // Fires when the clip crosses its end, or on the Update the state
                                // leaves the animator.
                                if (ComparePercentage(1, animState) == true || animState.m_State == StateInfo.State.Stopped || animState.m_State == StateInfo.State.Ended)
                                    animEvent.SendMessage(gameObject);
                                break;
                            case AnimatorCallbackType.EnterState:
                                if (animState.m_State == StateInfo.State.Started)
                                    animEvent.SendMessage(gameObject);
                                break;
                            case AnimatorCallbackType.ExitState:
                                if (animState.m_State == StateInfo.State.Stopped)
                                    animEvent.SendMessage(gameObject);
                                break;
                        }
                    }
                    m_CurrentAnims[j] = animState;
                }
                m_Events[i] = animEvent;
            }
        }

        private void UpdateStates(int i_CurrentHash, int i_NextHash)
        {
            // Iterates backwards so that RemoveAt does not skip entries.
            for (int i = m_CurrentAnims.Count - 1; i >= 0; --i)
            {
                if (m_CurrentAnims[i].m_State == StateInfo.State.Stopped || m_CurrentAnims[i].m_State == StateInfo.State.Ended)
                {
                    m_CurrentAnims.RemoveAt(i);
                    continue;
                }

                // Any state active last Update is provisionally Stopped; UpdateStateInfo sets it
                // back to Playing if it is still current or next.
                if (m_Hashes.Contains(m_CurrentAnims[i].m_Hash) == true)
                {
                    var temp = m_CurrentAnims[i];
                    temp.m_State = StateInfo.State.Stopped;
                    m_CurrentAnims[i] = temp;
                }

            }
            m_Hashes.Clear();
            // Hash 0 means no state, as for the next state when no transition is running.
            if (i_CurrentHash != 0)
                m_Hashes.Add(i_CurrentHash);
            if (i_NextHash != 0)
                m_Hashes.Add(i_NextHash);
        }

        private void UpdateStateInfo(AnimatorStateInfo i_Info)
        {
            var index = -1;
            StateInfo animState = new StateInfo();
            if (i_Info.fullPathHash != 0)
            {

                for (int i = 0; i < m_CurrentAnims.Count; ++i)
                {
                    if (m_CurrentAnims[i].m_Hash == i_Info.fullPathHash)
                    {
                        animState = m_CurrentAnims[i];
                        index = i;
                        break;
                    }
                }

                // An unknown hash gets a new entry marked Started, reusing a pooled one when
                // available.
                if (index == -1)
                {
                    if (m_Pool.Count > 0)
                    {
                        animState = m_Pool[0];
                        m_Pool.RemoveAt(0);
                    }
                    else
                    {
                        animState = new StateInfo();
                    }
                    animState.m_Hash = i_Info.fullPathHash;
                    animState.m_State = StateInfo.State.Started;
                    m_CurrentAnims.Add(animState);
                    index = m_CurrentAnims.Count - 1;
                }
                else
                {
                    animState.m_State = StateInfo.State.Playing;
                }

                // Zero time sets the previous time to -1 so a percentage of 0 still counts as
                // crossed: 0 lies in (-1, 0].
                if (i_Info.normalizedTime == 0)
                {
                    animState.m_PrevNormalizedTime = -1.0f;
                    animState.m_NormalizedTime = 0;
                }
                else
                {
                    animState.m_PrevNormalizedTime = animState.m_NormalizedTime;
                    animState.m_NormalizedTime = i_Info.normalizedTime;
                }
                // Looping states keep counting past 1; the integer part is the number of completed
                // loops.
                animState.m_Loop = i_Info.loop;
                m_CurrentAnims[index] = animState;
            }
        }

        private bool ComparePercentage(float i_Percentage, StateInfo i_Info)
        {

            float time = i_Percentage;

            // For a looping state the target moves into the current loop: 0.3 with previous 2.25
            // and current 2.4 gives 2.3, inside the step. Percentages that round to 1, above one
            // half, use the previous loop count, so 1.0 with previous 1.95 and current 2.05 gives
            // 2.0.
            if (i_Info.m_Loop == true && i_Info.m_PrevNormalizedTime > 0)
            {
                if (Mathf.Round(i_Percentage) >= 1.0f)
                {
                    time += Mathf.Floor(i_Info.m_PrevNormalizedTime);
                }
                else
                {
                    time += Mathf.Floor(i_Info.m_NormalizedTime);
                }
            }

            // True when the target lies in (previous, current] or [previous, current); a state
            // whose time has not changed never matches.
            return (time <= i_Info.m_NormalizedTime && time > i_Info.m_PrevNormalizedTime) ||
                    (time < i_Info.m_NormalizedTime && time >= i_Info.m_PrevNormalizedTime);
        }
    }

}
