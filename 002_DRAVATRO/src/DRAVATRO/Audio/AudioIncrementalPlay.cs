/*
 * Plays the entries of a sequence one step further on each call, so repeated triggers climb
 * through the list and then stay on its last entry. Each Play asks AudioManager to play the
 * current entry by event name, keeps the returned instance and listens for its end. While enabled,
 * Update runs two optional countdowns shared with Play: the decrement timer steps the index back
 * one entry per elapsed interval, and the reset timer returns it to the start and stops a step
 * that is still looping. Play reloads both countdowns, so only time since the latest trigger
 * counts toward them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DRAVATRO.Audio
{
    [RequireComponent(typeof(AudioBank))]
    public class AudioIncrementalPlay : AudioEventInterface
    {
        /// <summary>
        /// One step of the sequence; its event reference is overwritten with the instance
        /// AudioManager returns when the step plays, so later calls query that instance.
        /// </summary>
        [System.Serializable]
        public class SequenceItem
        {
            public AudioEventInterface m_AudioEvent;
        }

        /// <summary>
        /// Must hold at least one item before Play, which indexes it directly and clamps the index
        /// to Count - 1.
        /// </summary>
        public List<SequenceItem> m_Sequence = new List<SequenceItem>();
        public bool m_UseDecrementTimer;
        public float m_TimeBeforeDecrement = 2f;
        public bool m_UseResetTimer;
        public float m_TimeBeforeReset = 10f;

        private SequenceItem m_CurrentSequenceItem;
        /// <summary>
        /// Index of the step the next Play uses; Play raises it and Update lowers it.
        /// </summary>
        private int m_CurrentIndex = 0;
        /// <summary>
        /// Live countdowns lowered by frame time in Update and reloaded from the configured lengths
        /// by Play and by the timers themselves.
        /// </summary>
        private float m_WorkTimeBeforeDecrement = 0f;
        private float m_WorkTimeBeforeReset = 0f;

        protected override void Awake()
        {
            base.Awake();
            m_WorkTimeBeforeDecrement = m_TimeBeforeDecrement;
            m_WorkTimeBeforeReset = m_TimeBeforeReset;
            m_CurrentSequenceItem = null;
            m_CurrentIndex = 0;
            // Stays disabled so Update runs only after PlayAudio enables it with a timer in use.
            enabled = false;
        }

        protected void Update()
        {
            float l_DeltaTime = Time.deltaTime;
            if (m_UseDecrementTimer)
            {
                m_WorkTimeBeforeDecrement -= l_DeltaTime;
                if (m_WorkTimeBeforeDecrement <= 0f)
                {
                    // Pre-decrement: from index 3 an expired interval gives 2; reaching 0 ends
                    // stepping back, reloads the reset countdown and disables Update until the
                    // next Play.
                    if (--m_CurrentIndex <= 0)
                    {
                        m_CurrentIndex = 0;
                        m_WorkTimeBeforeReset = m_TimeBeforeReset;
                        enabled = false;
                    }
                    m_WorkTimeBeforeDecrement = m_TimeBeforeDecrement;
                }
            }

            if (m_UseResetTimer)
            {
                m_WorkTimeBeforeReset -= l_DeltaTime;
                if (m_WorkTimeBeforeReset <= 0f)
                {
                    // Expiry returns to the first step and reloads both countdowns; a step still
                    // playing and looping is stopped here.
                    m_CurrentIndex = 0;
                    m_WorkTimeBeforeReset = m_TimeBeforeReset;
                    m_WorkTimeBeforeDecrement = m_TimeBeforeDecrement;
                    enabled = false;
                    if (m_CurrentSequenceItem.m_AudioEvent.IsPlaying() && m_CurrentSequenceItem.m_AudioEvent.IsLooping())
                    {
                        m_CurrentSequenceItem.m_AudioEvent.Stop();
                    }
                    m_CurrentSequenceItem = null;
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_CurrentSequenceItem = null;
        }

        public override AudioEventInterface Play(GameObject i_GameObject = null)
        {
            // While paused, Play acts as a resume: entries reported as playing are sent Play
            // again, timers restart, and the index is left unchanged.
            if (m_Pause)
            {
                for (int cnt = 0; cnt < m_Sequence.Count; cnt++)
                {
                    if (m_Sequence[cnt].m_AudioEvent.IsPlaying()) m_Sequence[cnt].m_AudioEvent.Play();
                }
                Resume();
                enabled = true;
                return this;
            }

            base.Play(i_GameObject);

            if (i_GameObject == null) i_GameObject = this.gameObject;

            // Only a looping previous step is cut; a one-shot step is left to finish while the
            // next one starts.
            if (m_CurrentSequenceItem != null && m_CurrentSequenceItem.m_AudioEvent.IsLooping())
            {
                m_CurrentSequenceItem.m_AudioEvent.Stop(i_GameObject);
            }

            m_CurrentSequenceItem = m_Sequence[m_CurrentIndex];
            PlayAudio(m_CurrentSequenceItem, i_GameObject);

            // Advance with clamping: with 3 items the steps played are 0, 1, 2, 2, 2, so further
            // calls repeat the last entry.
            if (++m_CurrentIndex >= m_Sequence.Count) m_CurrentIndex = m_Sequence.Count - 1;
            m_WorkTimeBeforeDecrement = m_TimeBeforeDecrement;
            m_WorkTimeBeforeReset = m_TimeBeforeReset;
            return this;
        }

        public override void Stop(GameObject i_GameObject = null)
        {
            // Returns to the first step and halts the timers before stopping every entry that is
            // still playing.
            m_CurrentIndex = 0;
            enabled = false;
            base.Stop(i_GameObject);

            if (m_CurrentSequenceItem != null)
            {
                for (int cnt = 0; cnt < m_Sequence.Count; cnt++)
                {
                    if (m_Sequence[cnt].m_AudioEvent.IsPlaying()) m_Sequence[cnt].m_AudioEvent.Stop();
                }
            }

            m_CurrentSequenceItem = null;
        }

        public override bool IsPlaying()
        {
            for (int cnt = 0; cnt < m_Sequence.Count; cnt++)
            {
                if (m_Sequence[cnt].m_AudioEvent.IsPlaying()) return true;
            }
            // Also true while a countdown runs or while paused, even if no entry is sounding.
            return enabled || m_Pause;
        }

        public override void Pause()
        {
            if (IsPlaying())
            {
                for (int cnt = 0; cnt < m_Sequence.Count; cnt++)
                {
                    if (m_Sequence[cnt].m_AudioEvent.IsPlaying()) m_Sequence[cnt].m_AudioEvent.Pause();
                }
                base.Pause();
                // Disabling Update freezes both countdowns until Play resumes.
                enabled = false;
            }
        }

        public override void Mute(bool i_Enable)
        {
            base.Mute(i_Enable);
            // Muting also sets the current step's volume to 0; unmuting leaves its volume as it
            // is.
            if (i_Enable)
            {
                SetVolume(0f);
            }
        }

        public override void SetVolume(float i_Volume)
        {
            // Volume reaches only the current step; nothing happens before the first Play or after
            // Stop.
            if (m_CurrentSequenceItem == null) return;

            if (m_CurrentSequenceItem.m_AudioEvent == null) return;

            m_CurrentSequenceItem.m_AudioEvent.SetVolume(i_Volume);
        }

        private void SoundEnded(AudioEventInterface i_Event)
        {
            // Unsubscribes itself so each playback reports its end once; with no timer in use
            // Update has nothing left to do.
            i_Event.m_AudioEnded -= SoundEnded;

            if (!m_UseDecrementTimer && !m_UseResetTimer)
            {
                enabled = false;
            }
        }

        private void PlayAudio(SequenceItem i_SequenceItem, GameObject i_GameObject)
        {
            m_CurrentSequenceItem = i_SequenceItem;
            // The name is resolved against all registered banks, and the entry keeps the
            // instance that comes back, if any, which may be a pooled copy.
            AudioEventInterface l_Event = AudioManager.Instance.Play(m_CurrentSequenceItem.m_AudioEvent.m_EventName, i_GameObject);
            if (l_Event != null)
            {
                m_CurrentSequenceItem.m_AudioEvent = l_Event;
                m_CurrentSequenceItem.m_AudioEvent.m_AudioEnded += SoundEnded;
            }

            // Update is enabled only when a countdown has work to do.
            if (m_UseDecrementTimer || m_UseResetTimer) enabled = true;
        }
    }
}
