/*
 * Plays the title-screen background animation. Its intro starts on wake, and the object is kept
 * across scene loads until its exit animation finishes and it destroys itself. Callbacks timed to
 * the animation play the monster and logo sounds; the logo sound's handle is kept so it can be
 * stopped on destroy.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using UnityEngine;
using Attribute = DRAVATRO.Attribute;

public class AttractModeBackground : MonoBehaviour
{
    [SerializeField] Animator m_Animator;
    [SerializeField, Attribute.AnimatorParameter("m_Animator")] string m_TriggerIN;
    [SerializeField, Attribute.AnimatorParameter("m_Animator")] string m_TriggerOUT;

    AudioEventInterface m_FireSound;

    void Awake()
    {
        DontDestroyOnLoad(this);
        m_Animator.SetTrigger(m_TriggerIN);
    }

    public void PlayAnimOUT()
    {
        m_Animator.SetTrigger(m_TriggerOUT);
    }

    public void OnDestroy()
    {
        if (m_FireSound != null)
        {
            m_FireSound.Stop();
        }
    }

    /// <summary>
    /// None of these three methods is called from this class; Unity can invoke them by name, for
    /// example from animation events.
    /// </summary>
    void OnAnimOUTComplete()
    {
        Destroy(this.gameObject);
    }
    void OnMonstersAppear()
    {
        Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_title_monsters_fade_in, null);
    }
    void OnLogoAppear()
    {
        m_FireSound = Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_title_rampage_appears, null);
    }
}
