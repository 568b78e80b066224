/*
 * Staggers animators playing the same state. A static dictionary keyed by the state's full path
 * hash adds a random amount on each entry, and the state is replayed at that running normalized
 * time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DRAVATRO.AnimationStates
{
    public class SequenceAnims : StateMachineBehaviour
    {
        private static Dictionary<int, float> m_CurrentOffsets = new Dictionary<int, float>();
        public float m_MinOffset = 0;
        public float m_MaxOffset = 1;

        private int m_PathHash;
        private int m_ExitCount = -1;

        override public void OnStateEnter( Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex )
        {
            if( m_ExitCount <= 0 )
            { 
                // Starting at -1 makes the first pass wait for two exits before offsetting again
                // and later passes for one.
                m_ExitCount = m_ExitCount == -1 ? 2 : 1;

                m_PathHash = i_StateInfo.fullPathHash;
                if( !m_CurrentOffsets.ContainsKey( m_PathHash ) )
                {
                    m_CurrentOffsets.Add( m_PathHash, 0 );
                }

                // Offsets accumulate: draws of 0.3 then 0.5 start the first animator at 0.3 and
                // the next at 0.8.
                m_CurrentOffsets[ m_PathHash ] += Random.Range( m_MinOffset, m_MaxOffset );

                i_Animator.Play( m_PathHash, i_LayerIndex, m_CurrentOffsets[ m_PathHash ] );
            }
        }

        override public void OnStateExit( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
        {
            m_ExitCount--;
        }

        public void OnDisable()
        {
            if( m_PathHash != 0 )
            {
                m_CurrentOffsets.Remove( m_PathHash );
            }
        }
    }
}
