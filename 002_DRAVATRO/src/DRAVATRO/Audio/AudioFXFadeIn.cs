/*
 * Ramps an event's volume up from silence each time it starts playing, following a curve over
 * m_FadingTime seconds.
 */
using UnityEngine;

namespace DRAVATRO.Audio
{
    public class AudioFXFadeIn : AudioFXBase
    {
        // Use to calculate how much time was done
        private float m_Timer = 0.0f;
        public float m_FadingTime = 1.0f;
        public AnimationCurve m_Curve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

        protected override void Reset()
        {
            base.Reset();
            m_Curve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
        }

        protected override void Awake()
        {
            base.Awake();
        }

        void Update()
        {
            // Waiting for the sound to be played
            if (!m_AudioEvent.IsPlaying())
            {
                // If the sound has stopped, the fade is dropped and the component stays disabled
                // until the next play.
                m_FxEnable = false;
                enabled = false;
                return;
            }

            m_Timer += Time.deltaTime;
            // If Fadein started and finished
            if (m_Timer >= m_FadingTime)
            {
                // Once the time is up, the volume is set to exactly 1 and the effect switches off.
                m_AudioEvent.SetVolume(1.0f);
                m_FxEnable = false;
                enabled = false;
                return;
            }

            // The curve is sampled at the elapsed fraction of the fading time: with the default linear
            // 0-to-1 curve, a quarter of the way in gives a volume of 0.25.
            m_AudioEvent.SetVolume(Mathf.Clamp01(m_Curve.Evaluate(m_Timer / m_FadingTime)));
        }

        private void OnDestroy()
        {
        }

        protected override void PlayEvent(AudioEventInterface i_Audio)
        {
            // Start to calculate fade in
            m_Timer = 0.0f;
            // Play callbacks run before AudioEvent applies its volume, so this 0 is the volume the
            // source starts at.
            m_AudioEvent.SetVolume(0.0f);
            m_FxEnable = true;
            enabled = true;
        }
        protected override void StopEvent(AudioEventInterface i_Audio)
        {
            m_FxEnable = false;
            enabled = false;
        }

        protected override void PauseEvent(AudioEventInterface i_Audio)
        {
            // Pausing stops the ramp; unpausing resumes it only if a fade was in progress.
            if (i_Audio.Paused)
                enabled = false;
            else
            {
                if (m_FxEnable)
                    enabled = true;
            }
        }

    }
}
