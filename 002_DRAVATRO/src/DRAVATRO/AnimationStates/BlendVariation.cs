/*
 * On every entry into the state, picks a random whole number in the inclusive range and writes it
 * to the named float parameter.
 */
using UnityEngine;
using DRAVATRO.Attribute;

namespace DRAVATRO.AnimationStates
{
    public class BlendVariation : StateMachineBehaviour
    {
        [AnimatorParameter]
        public string m_BlendName;
        [Tooltip( "Inclusif value" )]
        public int m_MinBlend;
        [Tooltip( "Inclusif value" )]
        public int m_MaxBlend;

        private void Reset()
        {
        }

        override public void OnStateEnter( Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex )
        {
            // Integer Random.Range excludes its upper bound, hence the +1: min 0 and max 2 yields
            // 0, 1 or 2.
            int Blend = Random.Range( m_MinBlend, m_MaxBlend + 1 );
            i_Animator.SetFloat( m_BlendName, Blend );
        }
    }
}
