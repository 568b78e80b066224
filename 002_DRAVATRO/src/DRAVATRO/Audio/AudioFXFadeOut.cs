/*
 * Delays an event's stop. Registering on the stop callback makes AudioEvent.Stop leave the sound
 * playing, and this effect then lowers the volume along a curve over m_FadingTime seconds before
 * calling ForceStop. Playing again while a fade is running cancels it.
 */
using UnityEngine;

namespace DRAVATRO.Audio
{
    public class AudioFXFadeOut : AudioFXBase
    {
        // Use to calculate how much time was done
        private float m_Timer = 0.0f;
        /// <summary>
        /// Scale for the fade, taken from the event's volume factor in Awake.
        /// </summary>
        private float m_InitialVolume;
        public float m_FadingTime = 1.0f;
        public AnimationCurve m_Curve = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 0.0f);

        protected override void Reset()
        {
            base.Reset();
            m_Curve = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 0.0f);
        }
        protected override void Awake()
        {
            base.Awake();

            // NOTE : To preserve the volume value it been initialize first. Imagine playing a low voice event.
            m_InitialVolume = m_AudioEvent.VolumeFactor;
        }
        void Update()
        {
            // Waiting for the sound to be played
            if (!m_AudioEvent.IsPlaying())
            {
                m_FxEnable = false;
                enabled = false;
                return;
            }

            m_Timer += Time.deltaTime;
            // If Fadeout started and finished
            if (m_Timer >= m_FadingTime && m_FxEnable)
            {
                // When the time is up, the event is stopped for real, which fires its ended
                // callback.
                m_AudioEvent.ForceStop();
                m_FxEnable = false;
                enabled = false;
                return;
            }

            // The curve is sampled at the fraction of the fade already done. With a 2 s fade and
            // the timer at 0.5 s, the default 1-to-0 curve gives 0.75, which is then multiplied by
            // m_InitialVolume.
            m_AudioEvent.SetVolume(Mathf.Clamp01(m_Curve.Evaluate(m_Timer / m_FadingTime)) * m_InitialVolume);
        }

        private void OnDestroy()
        {
        }

        protected override void PlayEvent(AudioEventInterface i_Audio)
        {
            // Only a running fade is cancelled, and full volume is restored.
            if (enabled)
            {
                m_Timer = 0.0f;
                m_AudioEvent.SetVolume(1.0f);
                m_FxEnable = false;
                enabled = false;
            }
        }
        protected override void StopEvent(AudioEventInterface i_Audio)
        {
            // Stop now only starts the fade; the sound ends when Update calls ForceStop.
            if (!m_FxEnable)
                m_Timer = 0.0f;
            m_FxEnable = true;
            enabled = true;
        }
        protected override void PauseEvent(AudioEventInterface i_Audio)
        {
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
