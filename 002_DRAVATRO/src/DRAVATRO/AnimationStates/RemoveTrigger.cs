/*
 * Clears the listed triggers on every entry into the state, so a trigger set earlier cannot stay
 * pending and fire a later transition.
 */
using UnityEngine;
using DRAVATRO.Attribute;

namespace DRAVATRO.AnimationStates
{
    public class RemoveTrigger : StateMachineBehaviour
    {
        public string[] m_Triggers;

        override public void OnStateEnter( Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex )
        {
            for( int i = 0; i < m_Triggers.Length; ++i )
            {
                i_Animator.ResetTrigger( m_Triggers[ i ] );
            }
        }
    }
}
