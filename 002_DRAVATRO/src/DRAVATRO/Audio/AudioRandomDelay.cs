/*
 * Plays one event after a randomized delay and can repeat it each time a playback ends. Play
 * stores the target object, sets the delay to m_StartTime plus a random extra up to m_RandomPart,
 * and enables Update, which counts down, plays the event through AudioManager and disables itself.
 * The end callback re-enables Update for the next delay when looping, unless Stop has set
 * m_SoundStopped.
 */
using UnityEngine;

namespace DRAVATRO.Audio
{
    [RequireComponent(typeof(AudioBank))]
    public class AudioRandomDelay : AudioEventInterface
    {
        public const float m_SliderWeightMax = 100f;
        public float m_SliderWeightMaxTime = 5f;

        public bool m_Loop;
        public AudioEventInterface m_AudioEvent;
        /// <summary>
        /// Delay is m_StartTime plus 0 to m_RandomPart seconds: values of 1 and 5 give 1 to 6
        /// seconds.
        /// </summary>
        public float m_StartTime;

        private GameObject m_PlayPosition;
        public float m_RandomPart = 5f;
        private float m_TimeToStart;

        /// <summary>
        /// Set by Stop so an end callback arriving later does not restart the loop.
        /// </summary>
        private bool m_SoundStopped;
        private bool m_CountdownPaused;
        private AudioEventInterface m_CurrentEvent;

        protected override void Awake()
        {
            base.Awake();
            enabled = false;
            m_SoundStopped = false;
        }

        protected void Update()
        {
            float l_DeltaTime = Time.deltaTime;
            m_TimeToStart -= l_DeltaTime;

            if (m_TimeToStart <= 0f)
            {
                // The next delay is drawn as soon as this one fires, so a looping end callback
                // resumes counting from a fresh value.
                m_TimeToStart = m_StartTime + UnityEngine.Random.Range(0f, m_RandomPart);
                if (m_AudioEvent != null && m_AudioEvent.m_EventName != null)
                {
                    m_CurrentEvent = AudioManager.Instance.Play(m_AudioEvent.m_EventName, m_PlayPosition);
                    m_CurrentEvent.m_AudioEnded += CallbackAudioEnded;
                }

                // Disabled after each fire; only the end callback or Play turns the countdown back
                // on.
                enabled = false;
            }
        }

        public override AudioEventInterface Play(GameObject i_GameObject = null)
        {
            // While paused, Play only resumes: the remaining delay goes on if the countdown was
            // running when paused, and no new delay is drawn.
            if (m_Pause)
            {
                Resume();
                if(m_CurrentEvent != null && m_CurrentEvent.IsPlaying()) m_CurrentEvent.Play();
                enabled = m_CountdownPaused;
                return this;
            }

            base.Play(i_GameObject);
            if (i_GameObject == null)
            {
                m_PlayPosition = this.gameObject;
            }
            else
            {
                m_PlayPosition = i_GameObject;
            }
            m_TimeToStart = m_StartTime + UnityEngine.Random.Range(0f, m_RandomPart);
            enabled = true;
            m_SoundStopped = false;
            return this;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (m_CurrentEvent != null)
                m_CurrentEvent.m_AudioEnded -= CallbackAudioEnded;
        }

        public override void Stop(GameObject i_GameObject)
        {
            base.Stop(i_GameObject);

            // A pending delay or a sounding instance is cancelled and further looping is blocked.
            if (m_CurrentEvent != null)
            {
                if (m_CurrentEvent.IsPlaying() || enabled)
                {
                    m_CurrentEvent.Stop();
                    enabled = false;
                    m_SoundStopped = true;
                }
            }
            else
            {
                enabled = false;
                m_SoundStopped = true;
            }
        }

        public override bool IsPlaying()
        {
            // True during the countdown, while the event sounds, or while paused.
            return enabled || (m_CurrentEvent != null && m_CurrentEvent.IsPlaying()) || m_Pause;
        }

        public override void Pause()
        {
            if (!m_Pause) m_CountdownPaused = enabled;
            base.Pause();
            if (m_CurrentEvent != null && m_CurrentEvent.IsPlaying())
            {
                m_CurrentEvent.Pause();
            }
            // Disabling Update freezes the remaining delay until Play resumes.
            enabled = false;
        }

        public override void Mute(bool i_Enable)
        {
            base.Mute(i_Enable);
            if (m_CurrentEvent != null && m_CurrentEvent.IsPlaying())
            {
                m_CurrentEvent.Mute(i_Enable);
            }
        }

        public override void SetVolume(float i_Volume)
        {
            base.SetVolume(i_Volume);
            if (m_CurrentEvent != null && m_CurrentEvent.IsPlaying())
            {
                m_CurrentEvent.SetVolume(i_Volume);
            }
        }

        private void CallbackAudioEnded(AudioEventInterface i_Event)
        {
            i_Event.m_AudioEnded -= CallbackAudioEnded;

            // Looping re-arms the countdown only if Stop has not been called since the last Play.
            if (m_Loop && !m_SoundStopped)
            {
                enabled = true;
            }
        }

    }
}
