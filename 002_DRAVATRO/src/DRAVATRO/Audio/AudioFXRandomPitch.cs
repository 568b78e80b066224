/*
 * On every play, adds a random offset between the min and max fields to the pitch the event
 * currently holds.
 */
using DRAVATRO.Audio;
using System;
using UnityEngine;

namespace DRAVATRO.Audio
{
    public class AudioFXRandomPitch : AudioFXBase
    {
        public float m_RandomPichRangeMin = 0.1f;
        public float m_RandomPichRangeMax = 0.1f;

        protected override void Awake()
        {
            base.Awake();
        }
        protected override void PlayEvent(AudioEventInterface i_Audio)
        {
            // Both bounds default to 0.1, so by default the offset is always 0.1 and a pitch of 1
            // becomes 1.1.
            float l_PitchFactor = UnityEngine.Random.Range(m_RandomPichRangeMin, m_RandomPichRangeMax);
            m_AudioEvent.SetPitch(m_AudioEvent.Pitch + l_PitchFactor);
        }
    }
}
