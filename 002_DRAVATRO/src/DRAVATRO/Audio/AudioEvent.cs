/*
 * Plays one sound event through the AudioSource on the same object, and can follow a target
 * object's position while it plays. The component is enabled only while a sound is active, so
 * Update can detect the end of the clip, raise the ended callback and return a pooled clone. Play
 * and Stop first run the base class's actions and callbacks, which lets attached effects change
 * volume or pitch, or take over stopping, before the source is touched. Pooled copies mark
 * themselves as clones and subscribe to the ForceStop message while in use.
 */
using UnityEngine;

namespace DRAVATRO.Audio
{
    [RequireComponent(typeof(AudioSource))]
    // NOTE : Manage original prefab event
    public class AudioEvent : AudioEventInterface
    {
        public AudioSource m_MySource;

        // NOTE : Volume Factor is the FX multiplication factor
        public float Volume { get { return m_Volume; } }
        public float VolumeFactor { get { return m_VolumeFactor; } }
        public float Pitch { get { return m_Pitch; } }

        /// <summary>
        /// Baseline volume and pitch, read from the source in Awake and rewritten by SetVolume and
        /// SetPitch; Play reapplies them to the source each time.
        /// </summary>
        private float m_Volume;
        private float m_VolumeFactor = 1.0f;
        private float m_Pitch;

        // NOTE : Use for MP3 sample precision
        private float m_SampleSecond;

        /// <summary>
        /// Object whose position the sound copies every frame while playing; null means the sound
        /// stays where it is.
        /// </summary>
        private GameObject m_3DPosition;

        public enum BaseMessage
        {
            ForceStop
        }

        protected override void Awake()
        {
            base.Awake();

            m_MySource = GetComponent<AudioSource>();
            m_Volume = m_MySource.volume;
            m_Pitch = m_MySource.pitch;
            m_3DPosition = null;

            if (m_MySource != null)
            {
                enabled = true;
                m_MySource.enabled = false;
            }

            // An original that allows several instances always gets a pool size of at least one.
            if (!m_Clone && m_AllowMultipleAudio && m_AudioInstanceMax <= 0)
                m_AudioInstanceMax = 1;
            // Samples per second of the clip, which is its sample rate: a 44100 Hz clip gives
            // 44100. Update uses it to turn its end margin into samples.
            m_SampleSecond = m_MySource.clip.samples / m_MySource.clip.length;
        }

        protected override void Start()
        {
            base.Start();
            if (m_MySource != null && !m_MySource.isPlaying)
                enabled = false;
        }
        private void Update()
        {
            if (m_MySource != null)
            {
                // Test if sound has ended (rounding up with 2 frame precision)
                if (m_3DPosition != null)
                    transform.position = m_3DPosition.transform.position;
                // Update position before Stopping
                if (!m_MySource.isPlaying || m_MySource.timeSamples + (int)(m_SampleSecond * 0.0333f) >= m_MySource.clip.samples)
                {
                    // The clip counts as ended when the source has stopped or is within 0.0333 s
                    // of the last sample, about two frames at 60 fps. At 44100 Hz that margin is
                    // (int)(44100 * 0.0333) = 1468 samples. A paused or looping sound is left
                    // running.
                    if (!m_Pause && !m_MySource.loop)
                    {
                        enabled = false;
                        m_MySource.enabled = false;
                        SendAudioEnded();
                        ReturnToPool();
                    }
                }
            }
        }

        // NOTE : Called each time the audio get getting in the pool ready to be reused
        void PoolOnStart()
        {
            // Runs each time a pooled copy is taken for use: it re-enables Update, clears the
            // follow target and listens for the ForceStop message.
            enabled = true;
            m_3DPosition = null;
            EventManager<string>.StartListening(BaseMessage.ForceStop.ToString(), ForceStopAll);
        }

        // NOTE : Called only when the instance is created when in the pool
        void PoolOnAwake()
        {
            m_Clone = true;
        }
        /// <summary>
        /// Returns true only for a clone. A clone is handed back to the pool when a PoolManager
        /// exists, while an original is left alone so the caller can stop it instead.
        /// </summary>
        private bool ReturnToPool()
        {
            if (m_Clone && Singleton<PoolManager>.Exists())
            {
                Singleton<PoolManager>.Instance.PoolObject(gameObject);
            }
            return m_Clone;
        }

        void PoolOnDestroy()
        {
            // Undoes PoolOnStart when a copy goes back to the pool, including the message
            // subscription, so idle copies don't react to ForceStop.
            m_MySource.Stop();
            enabled = false;
            m_3DPosition = null;
            EventManager<string>.StopListening(BaseMessage.ForceStop.ToString(), ForceStopAll);
        }

        protected override void OnDestroy()
        {
            // Only an original that registered a pool removes it, and only while the PoolManager
            // is still alive.
            if (!m_Clone && m_AllowMultipleAudio && m_AudioInstanceMax > 0)
                if (!Singleton<PoolManager>.IsDestroyed())
                    Singleton<PoolManager>.Instance.RemovePrefabFromPool(m_EventName, gameObject);
        }

        public override AudioEventInterface Play(GameObject i_GameObject = null)
        {
            enabled = true;
            // Cancel to resume the sound
            if (m_Pause)
            {
                // Playing a paused event resumes it where it stopped and returns early, without
                // running play actions or callbacks again.
                Resume();
                return this;
            }

            m_3DPosition = i_GameObject;
            if (m_3DPosition != null)
                transform.position = m_3DPosition.transform.position;
            // base.Play runs before the source is set up because play callbacks, such as fade-in
            // or random pitch, call SetVolume or SetPitch. Those calls change m_Volume and
            // m_Pitch, which the next lines apply.
            base.Play(i_GameObject);

            if (m_MySource != null)
            {
                m_VolumeFactor = 1.0f;
                m_MySource.volume = m_Volume;
                m_MySource.pitch = m_Pitch;
                enabled = true;
                m_MySource.enabled = true;
                // On an inactive object the source is enabled but not started.
                if (gameObject.activeInHierarchy)
                    m_MySource.Play();
                return this;
            }
            return null;
        }

        public override void Stop(GameObject i_GameObject = null)
        {
            // After the stop actions run, a stop listener such as a fade-out takes over and the
            // sound keeps playing. Without one, a clone goes back to the pool and an original is
            // stopped at once.
            base.Stop(i_GameObject);
            if (SendAudioStop()) return;
            if (ReturnToPool()) return;
            ForceStop();
        }

        public void ForceStopAll(string i_EventName)
        {
            if (m_EventName == i_EventName)
            {
                Stop();
                ReturnToPool();
            }
        }

        public void ForceStop()
        {
            if (m_MySource != null)
            {
                m_MySource.Stop();
                enabled = false;
                SendAudioEnded();
            }
            // Only originals disable the source here; a clone keeps it enabled.
            if (!m_Clone)
                m_MySource.enabled = false;
            m_3DPosition = null;
        }

        public override void Pause()
        {
            base.Pause();
            if (m_MySource != null && m_MySource.isPlaying)
                m_MySource.Pause();
        }

        public override void Resume()
        {
            base.Resume();
            if (m_MySource != null)
            {
                // base.Resume has already cleared m_Pause, so the source is unpaused when it isn't
                // currently playing.
                if (!m_MySource.isPlaying || m_Pause)
                    m_MySource.UnPause();
            }
        }

        public override bool IsPlaying()
        {
            // A paused sound counts as playing, so effects polling IsPlaying don't end their fades
            // while it is paused.
            if (m_MySource != null)
                return m_MySource.isPlaying || m_Pause;
            return false;
        }

        public override bool IsLooping()
        {
            if (m_MySource != null)
            {
                return m_MySource.loop;
            }
            return false;
        }

        public override bool IsMuted()
        {
            if (m_MySource != null)
                return m_MySource.mute;
            return false;
        }

        public override void Mute(bool i_Enable)
        {
            base.Mute(i_Enable);
            if (m_MySource != null)
                m_MySource.mute = i_Enable;
        }
        public override void SetVolume(float i_Volume)
        {
            m_Volume = i_Volume;
            base.SetVolume(m_Volume);
            // Source volume is the factor times the stored volume: with the factor at 1, as after
            // Play, SetVolume(0.5f) gives 0.5.
            if (m_MySource != null)
                // FX will use volume factor
                m_MySource.volume = m_VolumeFactor * m_Volume;
        }
        public void SetPitch(float i_Pitch)
        {
            m_Pitch = i_Pitch;
            if (m_MySource != null)
                m_MySource.pitch = i_Pitch;
        }
    }
}
