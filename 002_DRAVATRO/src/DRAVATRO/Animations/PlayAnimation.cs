/*
 * Plays legacy Animation clips for a list of entries, each holding an Animation component, up to
 * three clips and a group number. PlayIn and PlayOut act on every entry, while the _Group variants
 * act only on entries whose group matches. PlayIn also chains each intro into its idle clip
 * through a coroutine. PlayIn runs on enable when m_PlayOnEnable is set, so the list must be
 * filled before the object is enabled. position and rotation forward to the transform cached in
 * Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DRAVATRO;
using DRAVATRO.Utils;

namespace DRAVATRO.Animations
{
    public class PlayAnimation : MonoBehaviour
    {
        #region Inner Classes

        [System.Serializable]
        public class AnimInfo
        {
            public Animation m_Anim;
            public AnimationClip m_AnimIn;
            public AnimationClip m_AnimIdle;
            public AnimationClip m_AnimOut;

            /// <summary>
            /// Entries sharing this number are played together by PlayIn_Group and PlayOut_Group.
            /// </summary>
            public int m_GroupNumber;

            /// <summary>
            /// Assigns clips in the order the Animation component enumerates its states. One clip
            /// becomes the intro only, two give intro and outro, and three or more give intro, idle
            /// and outro, ignoring any others. With no clips or a null component, the clip fields
            /// keep their previous values.
            /// </summary>
            public void FeedClips( Animation i_Anim )
            {
                m_Anim = i_Anim;

                if( m_Anim != null )
                {
                    List<AnimationClip> AnimationClips = new List<AnimationClip>();

                    foreach( AnimationState State in m_Anim )
                    {
                        AnimationClips.Add( State.clip );
                    }

                    if( AnimationClips.Count >= 1 )
                    {
                        m_AnimIn = AnimationClips[ 0 ];

                        if( AnimationClips.Count == 2 )
                        {
                            m_AnimOut = AnimationClips[ 1 ];
                        }
                        else if( AnimationClips.Count >= 3 )
                        {
                            m_AnimIdle = AnimationClips[ 1 ];
                            m_AnimOut = AnimationClips[ 2 ];
                        }
                    }
                }
            }
        }

        #endregion

        public List<AnimInfo> m_Anims = new List<AnimInfo>();
        public bool m_PlayOnEnable = false;
        private Transform m_Transform;

        private void Awake()
        {
            // Cached here, so the position and rotation properties only work after Awake has run.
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

        /// <summary>
        /// Plays each entry's intro clip by name. For entries with an idle clip, it also starts a
        /// coroutine on this component that switches to idle when the intro ends, unless PlayOut
        /// stops it first. Entries with no Animation are logged and skipped.
        /// </summary>
        public void PlayIn()
        {
            foreach( AnimInfo Info in m_Anims )
            {
                if( Info.m_Anim == null )
                {
                    Debug.LogError( "ERROR: PlayAnimation.PlayIn : Animation is null" );
                    continue;
                }

                Info.m_Anim.Play( Info.m_AnimIn.name );
                if( Info.m_AnimIdle != null )
                {
                    StartCoroutine( PlayIdle( Info ) );
                }
            }
        }

        /// <summary>
        /// Unlike PlayIn, this plays only the intro and never schedules the idle clip.
        /// </summary>
        public void PlayIn_Group( int i_Group )
        {
            foreach( AnimInfo Info in m_Anims )
            {
                if( Info.m_Anim == null )
                {
                    Debug.LogWarning( "WARNING: PlayAnimation.PlayIn : Animation is null" );
                    continue;
                }

                if( Info.m_GroupNumber == i_Group )
                {
                    Info.m_Anim.Play( Info.m_AnimIn.name );
                }
            }
        }

        public void PlayOut()
        {
            StopAllCoroutines();

            foreach( AnimInfo Info in m_Anims )
            {
                if( Info.m_Anim == null)
                {
                    Debug.LogWarning( "WARNING: PlayAnimation.PlayOut : Animation is null" );
                    continue;
                }

                if( Info.m_Anim != null && Info.m_AnimOut != null )
                {
                    Info.m_Anim.Play( Info.m_AnimOut.name );
                }
            }
        }

        public void PlayOut_Group( int i_Group )
        {
            foreach( AnimInfo Info in m_Anims )
            {
                if( Info.m_Anim == null )
                {
                    Debug.LogWarning( "WARNING: PlayAnimation.PlayOut : Animation is null" );
                    continue;
                }

                if( Info.m_GroupNumber == i_Group && Info.m_Anim != null && Info.m_AnimOut != null )
                {
                    Info.m_Anim.Play( Info.m_AnimOut.name );
                }
            }
        }

        private IEnumerator PlayIdle( AnimInfo i_Info )
        {
            // Waits the intro clip's length in scaled seconds, so a 2 s intro switches to idle 2 s
            // after PlayIn.
            yield return new WaitForSeconds( i_Info.m_AnimIn.length );

            i_Info.m_Anim.Play( i_Info.m_AnimIdle );
        }
    }
}
