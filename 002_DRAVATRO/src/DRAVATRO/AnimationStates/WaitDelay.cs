/*
 * Freezes the Animator for a random time on each entry into the state by zeroing its speed in a
 * coroutine, then restores the previous speed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DRAVATRO.AnimationStates
{
    public class WaitDelay : StateMachineBehaviour
    {
        public float m_MinDelay = 0.5f;
        public float m_MaxDelay = 1f;

        override public void OnStateEnter( Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex )
        {
            // A StateMachineBehaviour cannot run coroutines, so the first MonoBehaviour on the
            // Animator's object hosts it, and one is added if the object has none.
            MonoBehaviour Mono = i_Animator.GetComponent<MonoBehaviour>();
            if( Mono == null )
                Mono = i_Animator.gameObject.AddComponent<DelayHost>();

            float DelayTime = Random.Range( m_MinDelay, m_MaxDelay );
            Mono.StartCoroutine( Delay( i_Animator, DelayTime ) );
        }

        private IEnumerator Delay( Animator i_Animator, float i_Delay )
        {
            float PrevSpeed = i_Animator.speed;
            i_Animator.speed = 0;
            yield return new WaitForSeconds( i_Delay );
            i_Animator.speed = PrevSpeed;
        }

        private class DelayHost : MonoBehaviour
        {
        }
    }
}
