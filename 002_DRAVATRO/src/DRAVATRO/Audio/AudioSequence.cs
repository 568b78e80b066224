/*
 * Chains audio events into three lists: an intro played once in order, a loop that repeats, and an
 * outro played on Stop. The sequence moves forward each time the event now playing raises
 * m_AudioEnded. Play starts from the first non-empty list, and SoundEnded unhooks itself from the
 * finished event and calls HandleSequence, which advances m_CurrentIndex and m_CurrentType and
 * starts the next item. Each item's m_AudioEvent is overwritten with the instance AudioManager
 * returns, so Stop, Pause and SetVolume act on the live event. IsPlaying only reports whether the
 * state is other than NONE.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DRAVATRO.Audio
{
    [RequireComponent(typeof(AudioBank))]
    public class AudioSequence : AudioEventInterface
    {
        [Serializable]
        public class SequenceItem
        {
            public AudioEventInterface m_AudioEvent;
        }

        public enum SequenceType 
        { 
            NONE = 0, 
            INTRO, 
            LOOP, 
            OUTRO 
        };

        /// <summary>
        /// Item whose event is playing now; null before the first Play and after the outro
        /// finishes.
        /// </summary>
        private SequenceItem m_CurrentSequenceItem;
        private SequenceType m_CurrentType;
        /// <summary>
        /// Position in whichever list m_CurrentType names; reset to 0 on every Play and Stop.
        /// </summary>
        private int m_CurrentIndex;

        /// <summary>
        /// Owner object passed to AudioManager for every clip, kept from the last non-null Play
        /// argument so later clips (loop steps, outro, resume) play at the same place.
        /// </summary>
        private GameObject m_TransformObject;

        /// <summary>
        /// When true, the next clip end does not advance the sequence; SoundEnded then clears it,
        /// so it suppresses only one step.
        /// </summary>
        public bool m_StopSequence;
        public List<SequenceItem> m_SequenceIntro = new List<SequenceItem>();
        public List<SequenceItem> m_SequenceLoop = new List<SequenceItem>();
        public List<SequenceItem> m_SequenceOutro = new List<SequenceItem>();

        /// <summary>
        /// Raised for every finished sub-clip, with the event that ended, after the next clip (if
        /// any) has already been started.
        /// </summary>
        public Action<AudioEventInterface> m_SequenceClipEnded;

        protected override void Awake()
        {
            base.Awake();
            m_TransformObject = null;
            m_CurrentSequenceItem = null;
            m_CurrentType = SequenceType.NONE;
            m_CurrentIndex = 0;
            enabled = false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (m_CurrentSequenceItem != null && m_CurrentSequenceItem.m_AudioEvent != null)
            {
                m_CurrentSequenceItem.m_AudioEvent.m_AudioEnded -= SoundEnded;
            }
            m_CurrentSequenceItem = null;
        }

        public override AudioEventInterface Play(GameObject i_GameObject = null)
        {
            if (i_GameObject != null)
            {
                m_TransformObject = i_GameObject;
            }


            // Resume path: the paused current item is resumed in place, so it keeps its end
            // listener, and the method returns before the index reset, so the sequence keeps its place.
            if (m_Pause == true)
            {
                base.Resume();

                if (m_CurrentSequenceItem != null)
                {
                    m_CurrentSequenceItem.m_AudioEvent.Play();
                }

                return this;
            }

            base.Play(i_GameObject);
           m_CurrentIndex = 0;

            // SoundEnded is unhooked before Stop so no end notification from the old event reaches
            // this sequence.
            if (m_CurrentSequenceItem != null)
            {
                m_CurrentType = SequenceType.INTRO;
                m_CurrentSequenceItem.m_AudioEvent.m_AudioEnded -= SoundEnded;
                m_CurrentSequenceItem.m_AudioEvent.Stop();
            }

            // The first non-empty list wins. For example, with no intro and two loop items,
            // playback starts at m_SequenceLoop[0] in LOOP state. With all lists empty the state
            // is NONE and IsPlaying returns false.
            if (m_SequenceIntro.Count > 0)
            {
                m_CurrentType = SequenceType.INTRO;
                PlayAudio(m_SequenceIntro[m_CurrentIndex]);
            }
            else if (m_SequenceLoop.Count > 0)
            {
                m_CurrentType = SequenceType.LOOP;
                PlayAudio(m_SequenceLoop[m_CurrentIndex]);
            }
            else if (m_SequenceOutro.Count > 0)
            {
                m_CurrentType = SequenceType.OUTRO;
                PlayAudio(m_SequenceOutro[m_CurrentIndex]);
            }
            else
            {
                m_CurrentType = SequenceType.NONE;
            }

            return this;
        }

        public override void Stop(GameObject i_GameObject = null)
        {
            m_CurrentIndex = 0;

            base.Stop(i_GameObject);

            if (m_CurrentSequenceItem != null)
            {
                m_CurrentType = SequenceType.NONE;
                m_CurrentSequenceItem.m_AudioEvent.Stop();
            }

            // With an outro, the state stays OUTRO (IsPlaying true) until HandleSequence passes
            // the last outro item and reports the end; without one, the end is reported at once.
            if (m_SequenceOutro.Count > 0)
            {
                m_CurrentType = SequenceType.OUTRO;
                PlayAudio(m_SequenceOutro[m_CurrentIndex]);
            }
            else
            {
                m_CurrentType = SequenceType.NONE;
                SendAudioEnded();

                if (m_CurrentSequenceItem != null && m_CurrentSequenceItem.m_AudioEvent.IsPlaying())
                {
                    m_CurrentSequenceItem.m_AudioEvent.Stop();
                }
            }
        }

        public override bool IsPlaying()
        {
            // Any state but NONE counts, so an outro still running after Stop reports as playing.
            return m_CurrentType != SequenceType.NONE;
        }

        public override void Pause()
        {
            base.Pause();

            // Only the current sub-event is paused; Play later takes its m_Pause branch to resume
            // it.
            if (IsPlaying())
            {
                m_CurrentSequenceItem.m_AudioEvent.Pause();
            }
        }

        public override void Mute(bool i_Enable)
        {
            base.Mute(i_Enable);

            // Muting sends volume 0 to the current sub-event; unmuting sets no volume here.
            if (i_Enable)
            {
                SetVolume(0.0f);
            }
        }

        public override void SetVolume(float i_Volume)
        {
            // Nothing has been started yet, or the outro finished and cleared the item.
            if (m_CurrentSequenceItem == null || m_CurrentSequenceItem.m_AudioEvent == null)
            {
                return;
            }

            m_CurrentSequenceItem.m_AudioEvent.SetVolume(i_Volume);
        }

        private void SoundEnded(AudioEventInterface i_Event)
        {
            // Unsubscribing first makes each played event advance the sequence at most once, even
            // though the same SequenceItem is played again on later loop passes.
            i_Event.m_AudioEnded -= SoundEnded;

            if (!m_StopSequence)
            {
                HandleSequence();
            }

            if (m_SequenceClipEnded != null)
            {
                m_SequenceClipEnded(i_Event);
            }


            m_StopSequence = false;
        }

        /// <summary>
        /// Starts an item by event name, stores the returned instance back in the item, then
        /// listens for its end.
        /// </summary>
        private void PlayAudio(SequenceItem i_SequenceItem)
        {
            m_CurrentSequenceItem = i_SequenceItem;
            AudioEventInterface l_Event = AudioManager.Instance.Play(m_CurrentSequenceItem.m_AudioEvent.m_EventName, m_TransformObject);
            if (l_Event != null)
            {
                m_CurrentSequenceItem.m_AudioEvent = l_Event;
                m_CurrentSequenceItem.m_AudioEvent.m_AudioEnded += SoundEnded;
            }
        }

        private void HandleSequence()
        {
            switch (m_CurrentType)
            {
                case SequenceType.NONE:
                    m_CurrentSequenceItem = null;
                    enabled = false;
                    break;
                case SequenceType.INTRO:
                     // Pre-increment then compare. With 2 intro items, item 0 ending makes the
                     // index 1 and item 1 plays. Item 1 ending makes it 2, past the end, so
                     // control moves to loop item 0, or the sequence ends if there is no loop.
                     if (++m_CurrentIndex >= m_SequenceIntro.Count)
                    {
                        if (m_SequenceLoop.Count > 0)
                        {
                            m_CurrentIndex = 0;
                            PlayAudio(m_SequenceLoop[0]);
                            m_CurrentType = SequenceType.LOOP;
                        }
                        else
                        {
                            m_CurrentType = SequenceType.NONE;
                            SendAudioEnded();
                        }

                    } 
                   else
                    {
                        PlayAudio(m_SequenceIntro[m_CurrentIndex]);
                    }
                    break;
                case SequenceType.LOOP:
                    // The loop wraps, so 3 items play 0,1,2,0,1,… and never leave LOOP on their
                    // own; only Stop switches to OUTRO or NONE.
                    if (++m_CurrentIndex >= m_SequenceLoop.Count)
                    {
                        m_CurrentIndex = 0;
                    }

                    PlayAudio(m_SequenceLoop[m_CurrentIndex]);
                    break;
                case SequenceType.OUTRO:
                    // After the last outro item, the item is cleared and the state returns to NONE
                    // before listeners receive SendAudioEnded.
                    if (++m_CurrentIndex >= m_SequenceOutro.Count)
                    {
                        m_CurrentIndex = 0;
                        m_CurrentSequenceItem = null;
                        m_CurrentType = SequenceType.NONE;

                        SendAudioEnded();
                    }
                    else
                    {
                        PlayAudio(m_SequenceOutro[m_CurrentIndex]);
                    }
                    break;
            }
        }
    }
}
