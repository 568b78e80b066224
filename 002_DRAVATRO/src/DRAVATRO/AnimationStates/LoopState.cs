/*
 * Counts entries into a repeating state and sets an exit trigger once a randomly drawn number of
 * entries has passed.
 */
using UnityEngine;
using DRAVATRO.Attribute;

namespace DRAVATRO.AnimationStates
{
    public class LoopState : StateMachineBehaviour
    {
        [Tooltip( "Inclusif value" )]
        public int m_MinLoop;
        [Tooltip( "Inclusif value" )]
        public int m_MaxLoop;
        private int m_CurrentLoop = 0;
        [AnimatorParameter]
        public string m_ExitTrigger;

        override public void OnStateEnter( Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex )
        {
            // The counter starts at zero, so the first entry sets the trigger at once. With min 2
            // and max 3, the next 2 or 3 entries only decrement, and the entry after that sets it
            // again.
            if( m_CurrentLoop <= 0 )
            {
                i_Animator.SetTrigger( m_ExitTrigger );
                m_CurrentLoop = Random.Range( m_MinLoop, m_MaxLoop + 1 );
            }
            else
            {
                m_CurrentLoop--;
            }
        }
    }
}
