/*
 * Jumps a state to a random normalized start time on its first entry, so animators on the same
 * clip fall out of step. With m_ShareRoot set, the time is drawn once per scene root and kept in a
 * static dictionary shared by all instances, so every animator under one root gets the same
 * offset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DRAVATRO.AnimationStates
{
    public class RandomStart : StateMachineBehaviour
    {
        private static Dictionary<int, float> m_RandomTiming = new Dictionary<int, float>(); // Shared between animator to set all leds with the same random value
        public float m_MinStart = 0;
        public float m_MaxStart = 1;
        public bool m_ShareRoot;

        /// <summary>
        /// Set after the first jump; later entries play from the start.
        /// </summary>
        private bool m_Entered = false;
        private int m_ID;

        override public void OnStateEnter( Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex )
        {
            if( !m_Entered )
            {
                float Timing = 0;

                if( m_ShareRoot )
                {
                    // Keyed by the root's instance ID, which is kept so OnDisable can drop the
                    // shared entry.
                    m_ID = m_ShareRoot ? i_Animator.transform.root.GetInstanceID() : i_Animator.GetInstanceID();

                    if( !m_RandomTiming.TryGetValue( m_ID, out Timing ) )
                    {
                        Timing = Random.Range( m_MinStart, m_MaxStart );
                        m_RandomTiming.Add( m_ID, Timing );
                    }
                }
                else
                {
                    Timing = Random.Range( m_MinStart, m_MaxStart );
                }

                i_Animator.Play( i_StateInfo.fullPathHash, i_LayerIndex, Timing );
                m_Entered = true;
            }
        }

        public void OnDisable()
        {
            // m_ID stays zero when sharing is off, so nothing is removed then.
            if( m_ID != 0 )
            {
                m_RandomTiming.Remove( m_ID );
            }
        }
    }
}
