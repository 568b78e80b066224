/*
 * Plays a global sound when the BaseWindow on the same object enters Intro, and another when it
 * enters Outro. Awake subscribes to the window's events only for cues that are not NONE, so unset
 * cues attach no handler.
 */
using UnityEngine;
using DRAVATRO.Audio;
using DRAVATRO.Attribute;

namespace DRAVATRO
{
    /// <summary>
    /// RequireComponent ensures that GetComponent in Awake finds a window.
    /// </summary>
    [RequireComponent(typeof(BaseWindow))]
    [AddComponentMenu("BaseWindow/AudioPlayer")]
    public sealed class BaseWindowAudioPlayer : MonoBehaviour
    {
        [SortedEnum(true)]
        public AudioID_Global m_AudioIn = AudioID_Global.NONE;

        [SortedEnum(true)]
        public AudioID_Global m_AudioOut = AudioID_Global.NONE;

        void Awake()
        {
            BaseWindow window = GetComponent<BaseWindow>();

            if (m_AudioIn != AudioID_Global.NONE)
            {
                window.OnIntroEnter += OnIntroEnter;
            }

            if (m_AudioOut != AudioID_Global.NONE)
            {
                window.OnOutroEnter += OnOutroEnter;
            }
        }

        void OnIntroEnter()
        {
            AudioManager.Instance.Play(m_AudioIn);
        }

        void OnOutroEnter()
        {
            AudioManager.Instance.Play(m_AudioOut);
        }
    }
}
