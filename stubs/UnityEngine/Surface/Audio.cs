// Part of the Unity engine stand-in: stands in for Unity's audio (AudioSource, AudioClip, AudioListener, UnityEngine.Audio mixers).
// Nothing is heard: sources and mixers keep the values set on them; a source plays from Play until Stop.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		[SerializeField] private float m_Length;
		[SerializeField] private int m_Samples;

		public float length { get { return m_Length; } }
		public int samples { get { return m_Samples; } }
	}

	public sealed class AudioListener : Behaviour
	{
		public static bool pause { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		[SerializeField] private AudioClip m_Clip;
		[SerializeField] private float m_Volume = 1f;
		[SerializeField] private float m_Pitch = 1f;
		[SerializeField] private bool m_Loop;
		[SerializeField] private bool m_Mute;
		[SerializeField] private bool m_IgnoreListenerPause;
		private bool m_Playing;
		private bool m_Paused;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool mute { get { return m_Mute; } set { m_Mute = value; } }
		public bool ignoreListenerPause { get { return m_IgnoreListenerPause; } set { m_IgnoreListenerPause = value; } }
		public bool isPlaying { get { return m_Playing && !m_Paused; } }
		// No sample is ever played, so the play head stays at the start.
		public int timeSamples { get { return 0; } }

		public void Play() { m_Playing = true; m_Paused = false; }
		public void Stop() { m_Playing = false; m_Paused = false; }
		public void Pause() { m_Paused = true; }
		public void UnPause() { m_Paused = false; }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		private readonly Dictionary<string, AudioMixerSnapshot> m_Snapshots = new Dictionary<string, AudioMixerSnapshot>();

		public bool SetFloat(string name, float value)
		{
			m_Floats[name] = value;
			return true;
		}

		// Every snapshot name is known: the mixer makes the snapshot on first use.
		public AudioMixerSnapshot FindSnapshot(string name)
		{
			AudioMixerSnapshot l_Snapshot;
			if (!m_Snapshots.TryGetValue(name, out l_Snapshot))
				m_Snapshots[name] = l_Snapshot = new AudioMixerSnapshot { name = name };
			return l_Snapshot;
		}
	}

	public class AudioMixerGroup : Object
	{
		[SerializeField] private AudioMixer m_AudioMixer;
		// A group always belongs to a mixer; one without a mixer set gets its own.
		public AudioMixer audioMixer { get { return m_AudioMixer != null ? m_AudioMixer : (m_AudioMixer = new AudioMixer()); } }
	}

	public class AudioMixerSnapshot : Object
	{
		public void TransitionTo(float timeToReach) { }
	}
}
