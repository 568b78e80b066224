/*
 * Base class shared by sound events: it holds the event name, pooling settings, pause and mute
 * flags, and a list of trigger rules. Play and Stop run every rule whose trigger matches, which
 * can play, stop or pause other events through AudioManager. They also raise the C# events that
 * effect components subscribe to. Subclasses override the virtual methods to drive a real audio
 * source and call back into these helpers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DRAVATRO.Audio
{
    [ExecuteInEditMode]
    public class AudioEventInterface : MonoBehaviour
    {
        public string m_EventName = string.Empty;

        public delegate void AudioCallback(AudioEventInterface i_Event);
        /// <summary>
        /// Effect components subscribe to these. m_AudioStop listeners also change how
        /// AudioEvent.Stop behaves, because SendAudioStop reports whether any exist.
        /// </summary>
        public event AudioCallback m_AudioEnded, m_AudioStop, m_AudioPlay, m_AudioPause;

        public bool m_Clone;
        public bool m_AllowMultipleAudio;
        public int m_AudioInstanceMax;

        public List<ActionInfo> m_ActionList;

        protected bool m_Pause = false;
        protected bool m_Mute = false;

        [System.Serializable]
        public class ActionInfo
        {
            public ActionIf m_If;
            public ActionThen m_Then;
            public AudioEventReference m_AudioRef;

            /// <summary>
            /// Does nothing unless the trigger equals m_If; it then forwards m_Then to AudioManager
            /// for the referenced ID, passing the follow object only for Play.
            /// </summary>
            public void Action(ActionIf i_Action, GameObject i_GameObject = null)
            {
                if (i_Action != m_If)
                    return;

                switch (m_Then)
                {
                    case ActionThen.NONE:
                        return;
                    case ActionThen.Play:
                        AudioManager.Instance.Play(m_AudioRef.ID, i_GameObject);
                        break;
                    case ActionThen.Stop:
                        AudioManager.Instance.Stop(m_AudioRef.ID);
                        break;
                    case ActionThen.Pause:
                        AudioManager.Instance.Pause(m_AudioRef.ID);
                        break;
                    default:
                        break;
                }
            }
        }

        public enum ActionIf
        {
            NONE,
            Play,
            Stop,
            Pause
        }

        public enum ActionThen
        {
            NONE,
            Play,
            Stop,
            Pause
        }

        public bool Paused { get { return m_Pause; } }
        public bool Muted { get { return m_Mute; } }

        protected virtual void Awake()
        {
            // Starts disabled, in play mode and in the editor alike; subclasses enable it when a
            // sound becomes active.
            enabled = false;
        }
        protected virtual void Start() { }
        protected virtual void OnDestroy() { }

        public virtual AudioEventInterface Play(GameObject i_GameObject = null)
        {
            UpdateAction(ActionIf.Play, i_GameObject);
            if (m_AudioPlay != null)
                m_AudioPlay(this);
            return this;
        }
        public virtual void Stop(GameObject i_GameObject = null)
        {
            UpdateAction(ActionIf.Stop, i_GameObject);
            m_Pause = false;
        }
        /// <summary>
        /// Pause and Resume don't run the rule list; Pause only sets the flag and raises
        /// m_AudioPause.
        /// </summary>
        public virtual void Pause()
        {
            m_Pause = true;
            if (m_AudioPause != null)
                m_AudioPause(this);
        }
        public virtual void Resume()
        {
            m_Pause = false;
        }
        public virtual bool IsPlaying()
        {
            return false;
        }
        public virtual bool IsLooping()
        {
            return false;
        }
        public virtual bool IsMuted()
        {
            return false;
        }
        public virtual void Mute(bool i_Enable)
        {
            m_Mute = i_Enable;
        }

        public virtual void SetVolume(float i_Volume) { }
        public virtual void SetTime(float i_Time) { }

        public virtual void CreatePool()
        {
            // Only events allowing several instances get a pool, sized by m_AudioInstanceMax.
            if (m_AllowMultipleAudio)
            {
                Singleton<PoolManager>.Instance.AddLoadedPrefabToPool(gameObject, m_EventName, null, m_AudioInstanceMax);
            }
        }
        /// <summary>
        /// Always returns false, whether or not anyone listened.
        /// </summary>
        protected bool SendAudioEnded()
        {
            if (m_AudioEnded != null)
                m_AudioEnded(this);
            return false;
        }
        /// <summary>
        /// Returns true only when at least one stop listener was called.
        /// </summary>
        protected bool SendAudioStop()
        {
            if (m_AudioStop != null)
            {
                m_AudioStop(this);
                return true;
            }
            return false;
        }
        private void UpdateAction(ActionIf i_Action, GameObject i_GameObject = null)
        {
            // A null list means the event has no actions.
            if (m_ActionList == null)
                return;

            // Need to iterate reverse if we destroy object that has reference to it
            for (int index = m_ActionList.Count - 1; index >= 0; --index)
                m_ActionList[index].Action(i_Action, i_GameObject);
        }
    }

}
