/*
 * Runs the whole Animator at a random speed while this state is active, then restores the speed it
 * had on entry.
 */
using UnityEngine;

namespace DRAVATRO.AnimationStates
{
    public class RandomSpeed : StateMachineBehaviour
    {
        public float m_MinSpeed = 0.95f;
        public float m_MaxSpeed = 1.05f;
        private float m_PrevSpeed;

        override public void OnStateEnter( Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex )
        {
            m_PrevSpeed = i_Animator.speed;
            // Float Random.Range includes both ends, so the defaults give 0.95 to 1.05.
            float Speed = Random.Range( m_MinSpeed, m_MaxSpeed );
            i_Animator.speed = Speed;
        }

        override public void OnStateExit( Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex )
        {
            i_Animator.speed = m_PrevSpeed;
        }
    }
}
