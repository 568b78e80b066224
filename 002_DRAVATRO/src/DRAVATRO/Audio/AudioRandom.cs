/*
 * Plays one event picked from a list each time it is triggered, either by weighted random draw or
 * by walking a shuffled order that is rebuilt once used up. The chosen entry's event is started
 * and this component subscribes to its end; when it ends, the end is forwarded to this event's own
 * listeners and, when looping, a random delay is armed that Update counts down before playing
 * again. m_CurrentPlayedAudio ties Play, Stop, Pause, volume and IsPlaying to the sound currently
 * running, and is cleared when that sound ends or is stopped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DRAVATRO.Audio
{
    [RequireComponent(typeof(AudioBank))]
    public class AudioRandom : AudioEventInterface
    {
        [Serializable]
        public class AudioEventCollection
        {
            /// <summary>
            /// In full-random mode this reference is replaced by the instance AudioManager returns.
            /// </summary>
            public AudioEventInterface m_AudioEvent;
            /// <summary>
            /// Weights are relative: entries of 100 and 50 are drawn with chances of two thirds and
            /// one third.
            /// </summary>
            public float m_Weight = 100f;
        }

        public const float m_SliderWeightMax = 100f;
        public List<AudioEventCollection> m_AudioEventList = new List<AudioEventCollection>();
        public enum RandomType
        {
            FullRandom,
            Shuffle
        };

        /// <summary>
        /// Sum of all weights, computed once in Awake, so later weight changes are not reflected.
        /// </summary>
        private float m_WeightMax = 0f;
        public RandomType m_RandomType;
        private AudioEventCollection m_CurrentPlayedAudio;
        private AudioEventCollection m_LastPlayedAudio;
        /// <summary>
        /// Shuffled order stored as byte indexes, so it can address at most 256 entries.
        /// </summary>
        private byte[] m_ShuffleIndexList;
        private int m_RandomShuffleIndex = 0;
        /// <summary>
        /// Target of the current play, kept so the looping replay from Update uses the same object.
        /// </summary>
        private GameObject m_TransformObject;

        public bool m_Loop;
        public bool m_NoRepeat;
        /// <summary>
        /// Set by Stop so that a sound ending afterwards does not arm the loop timer.
        /// </summary>
        private bool m_Stop;
        public float m_TimerMin;
        public float m_TimerMax = 2f;
        private float m_Timer;

        protected override void Awake()
        {
            base.Awake();

            // This event and every entry allow multiple instances, and the instance cap is the sum
            // of the entries' caps: caps of 2 and 3 give 5.
            m_AllowMultipleAudio = true;
            m_AudioInstanceMax = 0;
            foreach (var i_Event in m_AudioEventList)
            {
                i_Event.m_AudioEvent.m_AllowMultipleAudio = true;
                m_AudioInstanceMax += i_Event.m_AudioEvent.m_AudioInstanceMax;
            }

            m_CurrentPlayedAudio = null;
            CalculateWeight();
            enabled = false;
            // Builds a buffer only in Shuffle mode; with no buffer PlayShuffle plays nothing.
            PrepareShufflebuffer();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (m_CurrentPlayedAudio != null && m_CurrentPlayedAudio.m_AudioEvent != null)
                m_CurrentPlayedAudio.m_AudioEvent.m_AudioEnded -= CallbackAudioEnded;
            m_CurrentPlayedAudio = null;
        }

        public override AudioEventInterface Play(GameObject i_GameObject)
        {
            // Disabling Update first keeps a pending loop delay from firing a second play;
            // clearing m_Stop lets the loop rearm after this play.
            enabled = false;
            m_Stop = false;
            if (m_Pause)
            {
                Resume();
                // While paused with a current entry, the paused entry is resumed in place and
                // returned, skipping a new pick.
                if(m_CurrentPlayedAudio != null)
                {
                    m_CurrentPlayedAudio.m_AudioEvent.Play();
                    return m_CurrentPlayedAudio.m_AudioEvent;
                }
            }
            base.Play(i_GameObject);
            if(i_GameObject == null)
            {
                m_TransformObject = this.gameObject;
            }
            else
            {
                m_TransformObject = i_GameObject;
            }

            switch (m_RandomType)
            {
                default:
                case RandomType.FullRandom:
                    PlayFullRandom(m_TransformObject);
                    break;
                case RandomType.Shuffle:
                    PlayShuffle(m_TransformObject);
                    break;
            }

            // In Shuffle mode this is the list's own event, not a pooled instance.
            return m_CurrentPlayedAudio.m_AudioEvent;
        }

        public void Update()
        {
            // Runs only after CallbackAudioEnded arms the timer; the Play it triggers disables
            // Update again.
            m_Timer -= Time.deltaTime;

            if(m_Timer <= 0f)
            {
                Play(m_TransformObject);
            }
        }

        public override void Stop(GameObject i_GameObject = null)
        {
            // Only the current entry is stopped and forgotten; m_Stop keeps a later end callback
            // from looping.
            m_Stop = true;
            enabled = false;
            base.Stop(i_GameObject);

            if (m_CurrentPlayedAudio != null)
            {
                m_CurrentPlayedAudio.m_AudioEvent.Stop();
                m_CurrentPlayedAudio = null;
            }
        }

        public override bool IsPlaying()
        {
            if(m_CurrentPlayedAudio != null)
            {
                return m_CurrentPlayedAudio.m_AudioEvent.IsPlaying();
            }
            return false;        
        }

        public override void Pause()
        {
            base.Pause();

            if (m_CurrentPlayedAudio != null && m_CurrentPlayedAudio.m_AudioEvent.IsPlaying())
            {
                m_CurrentPlayedAudio.m_AudioEvent.Pause();
            }
        }

        public override void Mute(bool i_Enable)
        {
            base.Mute(i_Enable);
            if (i_Enable)
            {
                SetVolume(0f);
            }
        }

        public override void SetVolume(float i_Volume)
        {
            if (m_CurrentPlayedAudio == null) return;

            if (m_CurrentPlayedAudio.m_AudioEvent == null) return;

            m_CurrentPlayedAudio.m_AudioEvent.SetVolume(i_Volume);
        }

        public override void CreatePool()
        {
            for (int i = 0; i < m_AudioEventList.Count; i++)
            {
                m_AudioEventList[i].m_AudioEvent.CreatePool();
            }
            // Pools are created per entry, and this event then drops its own multiple-instance
            // flag so AudioManager plays this component directly rather than a pooled copy of it.
            m_AllowMultipleAudio = false;
        }

        private void PlayFullRandom(GameObject i_GameObject)
        {
            float l_CurrentWeight = 0f;
            // Trace with weights 100 and 50: a draw of 120 passes 100 at index 0, then reaches 150
            // at index 1, which is played.
            float l_RandomWeight = UnityEngine.Random.Range(0f, m_WeightMax);
            for (int i = 0; i < m_AudioEventList.Count; i++)
            {
                l_CurrentWeight += m_AudioEventList[i].m_Weight;
                if (l_CurrentWeight >= l_RandomWeight)
                {
                    // With no-repeat, landing on the entry that just played moves to the next
                    // entry, wrapping to 0 after the last.
                    if (m_NoRepeat && (m_CurrentPlayedAudio ?? m_LastPlayedAudio) == m_AudioEventList[i])
                    {
                        i = (i + 1) % m_AudioEventList.Count; //no check if only one sound on bank
                    }
                    var l_Event = AudioManager.Instance.Play(m_AudioEventList[i].m_AudioEvent.m_EventName, i_GameObject);
                    m_CurrentPlayedAudio = m_AudioEventList[i];
                    m_CurrentPlayedAudio.m_AudioEvent = l_Event;
                    m_CurrentPlayedAudio.m_AudioEvent.m_AudioEnded += CallbackAudioEnded;
                    break;
                }
            }
        }

        private void PlayShuffle(GameObject i_GameObject)
        {
            if (m_ShuffleIndexList != null)
            {
                // Once every index has been used the order is rebuilt, so each entry plays once
                // per round.
                if (m_RandomShuffleIndex >= m_ShuffleIndexList.Length)
                {
                    PrepareShufflebuffer();
                }
                // With no-repeat, an index that would replay the current entry swaps places with
                // the one after it.
                if (m_NoRepeat && (m_CurrentPlayedAudio ?? m_LastPlayedAudio) == m_AudioEventList[m_ShuffleIndexList[m_RandomShuffleIndex]] && m_ShuffleIndexList.Length > 1) // check if more than 1 SE in bank
                {
                    byte l_Temp = m_ShuffleIndexList[m_RandomShuffleIndex];
                    m_ShuffleIndexList[m_RandomShuffleIndex] = m_ShuffleIndexList[m_RandomShuffleIndex + 1];
                    m_ShuffleIndexList[m_RandomShuffleIndex + 1] = l_Temp;
                }
                m_CurrentPlayedAudio = m_AudioEventList[m_ShuffleIndexList[m_RandomShuffleIndex]];
                m_RandomShuffleIndex++;
                // Plays the list's own event directly instead of going through AudioManager.
                m_CurrentPlayedAudio.m_AudioEvent.Play(i_GameObject);
                m_CurrentPlayedAudio.m_AudioEvent.m_AudioEnded += CallbackAudioEnded;
            }
        }

        private void PrepareShufflebuffer()
        {
            if (m_RandomType != RandomType.Shuffle) return;

            m_ShuffleIndexList = new byte[m_AudioEventList.Count];

            for (int i = 0; i < m_AudioEventList.Count; i++)
            {
                m_ShuffleIndexList[i] = (byte)i;
            }

            Shuffle(m_ShuffleIndexList);
            m_RandomShuffleIndex = 0;
        }

        private void Shuffle(byte[] list)
        {
            // Walks from the end downward, swapping each position with a random position at or
            // below it.
            for (int i = list.Length - 1; i > 0; i--)
            {
                int l_Rnd = UnityEngine.Random.Range(0, i + 1);
                byte l_Value = list[l_Rnd];
                list[l_Rnd] = list[i];
                list[i] = l_Value;
            }
        }

        private void CallbackAudioEnded(AudioEventInterface i_Event)
        {
            // The end is forwarded to this event's listeners before the current entry is cleared;
            // when looping and not stopped, the next play waits a random m_TimerMin..m_TimerMax
            // seconds, 0..2 by default.
            i_Event.m_AudioEnded -= CallbackAudioEnded;
            this.SendAudioEnded();
            m_LastPlayedAudio = m_CurrentPlayedAudio;
            m_CurrentPlayedAudio = null;

            if (m_Loop && !m_Stop)
            {
                m_Timer = UnityEngine.Random.Range(m_TimerMin, m_TimerMax);
                enabled = true;
            }
        }

        private void CalculateWeight()
        {
            m_WeightMax = 0f;
            for (int i = 0; i < m_AudioEventList.Count; i++)
            {
                m_WeightMax += m_AudioEventList[i].m_Weight;
            }
        }
    }
}
