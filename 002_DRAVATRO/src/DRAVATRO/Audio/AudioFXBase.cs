/*
 * Base for effects attached next to an AudioEvent. Awake subscribes the virtual handlers to the
 * event's play, stop and pause callbacks and leaves the effect disabled until a handler turns it
 * on.
 */
using UnityEngine;

namespace DRAVATRO.Audio
{
    [RequireComponent(typeof(AudioSource), typeof(AudioEvent))]
    public abstract class AudioFXBase : MonoBehaviour
    {
        public AudioEvent m_AudioEvent;
        protected bool m_FxEnable = false;

        protected virtual void Awake()
        {
            m_FxEnable = false;
            enabled = false;

            // m_AudioEvent must already be assigned, as Reset does in the editor, or these
            // subscriptions fail.
            m_AudioEvent.m_AudioPlay += PlayEvent;
            m_AudioEvent.m_AudioStop += StopEvent;
            m_AudioEvent.m_AudioPause += PauseEvent;
        }

        protected virtual void Reset()
        {
            m_AudioEvent = GetComponent<AudioEvent>();
            enabled = false;
        }

        protected virtual void PlayEvent(AudioEventInterface i_Audio)
        {

        }
        protected virtual void StopEvent(AudioEventInterface i_Audio)
        {

        }
        protected virtual void PauseEvent(AudioEventInterface i_Audio)
        {

        }
    }
}
