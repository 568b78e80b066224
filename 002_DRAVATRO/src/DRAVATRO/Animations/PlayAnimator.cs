/*
 * Sets Animator triggers for a list of entries, each pairing an Animator with an intro trigger
 * name, an outro trigger name and a group number. PlayIn and PlayOut set the trigger on every
 * entry, the _Group variants only on entries whose group matches. PlayIn runs on enable when
 * m_PlayOnEnable is set. Entries without an Animator are logged and skipped, and position and
 * rotation forward to the transform cached in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using DRAVATRO;
using DRAVATRO.Utils;
using DRAVATRO.Attribute;

namespace DRAVATRO.Animations
{
    public class PlayAnimator : MonoBehaviour
    {
        #region Inner Classes

        [System.Serializable]
        public class AnimInfo
        {
            public Animator m_Anim;

            /// <summary>
            /// The string names the sibling field holding the Animator, so it must stay equal to
            /// that field's name if m_Anim is renamed.
            /// </summary>
            [AnimatorParameter( "m_Anim" )]
            public string m_AnimIn;
            [AnimatorParameter( "m_Anim" )]
            public string m_AnimOut;

            /// <summary>
            /// Entries with equal numbers are triggered together by the _Group methods.
            /// </summary>
            public int m_GroupNumber;
        }

        #endregion

        public bool m_PlayOnEnable = false;
        private Transform m_Transform;
        public List<AnimInfo> m_Anims = new List<AnimInfo>();

        private void Awake()
        {
            m_Transform = transform;
        }

        private void OnEnable()
        {
            if( m_PlayOnEnable )
            {
                PlayIn();
            }
        }

        #region Properties

        public Vector3 position
        {
            get { return m_Transform.position; }
            set { m_Transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return m_Transform.rotation; }
            set { m_Transform.rotation = value; }
        }

        #endregion

        public void PlayIn()
        {
            foreach( AnimInfo Info in m_Anims )
            {
                if( Info.m_Anim == null )
                {
                    Debug.LogWarning( "WARNING: PlayAnimator.PlayIn : Animator is null" );
                    continue;
                }

                // A trigger stays set until a transition consumes it, so calling PlayIn then
                // PlayOut quickly can leave both pending.
                Info.m_Anim.SetTrigger( Info.m_AnimIn );
            }
        }

        public void PlayIn_Group( int i_Group )
        {
            foreach( AnimInfo Info in m_Anims )
            {
                if( Info.m_Anim == null )
                {
                    Debug.LogWarning( "WARNING: PlayAnimator.PlayIn_Group : Animator is null" );
                    continue;
                }

                if( Info.m_GroupNumber == i_Group )
                {
                    Info.m_Anim.SetTrigger( Info.m_AnimIn );
                }
            }
        }

        public void PlayOut()
        {
            foreach( AnimInfo Info in m_Anims )
            {
                if( Info.m_Anim == null )
                {
                    Debug.LogWarning( "WARNING: PlayAnimator.PlayOut : Animator is null" );
                    continue;
                }

                Info.m_Anim.SetTrigger( Info.m_AnimOut );
            }
        }

        public void PlayOut_Group( int i_Group )
        {
            foreach( AnimInfo Info in m_Anims )
            {
                if( Info.m_Anim == null )
                {
                    Debug.LogWarning( "WARNING: PlayAnimator.PlayOut_Group : Animator is null" );
                    continue;
                }

                if( Info.m_GroupNumber == i_Group )
                {
                    Info.m_Anim.SetTrigger( Info.m_AnimOut );
                }
            }
        }
    }
}
