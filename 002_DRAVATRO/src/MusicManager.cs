/*
 * Persistent singleton that plays the music through AudioManager, one music event at a time. It
 * listens to its BaseMessage events: Menu plays the menu music, Cutscene the cutscene and result
 * music, CountdownEnd starts the game music for the current threat level, and Treat stores the
 * threat level sent by the HUD (0 before the game starts, threat index + 1 after) and switches the
 * game music while it plays. ActivateMenuListener adds or removes the Menu listener, so the Menu
 * event is ignored while the game camera exists. StopMusic stops the music playing.
 */
using System.Collections.Generic;
using UnityEngine;
using DRAVATRO;
using DRAVATRO.Attribute;
using DRAVATRO.Audio;

public class MusicManager : Singleton<MusicManager>
{
    public enum BaseMessage
    {
        Menu = 0,
        Treat,
        Cutscene,
        CountdownEnd,
        ActivateMenuListener
    }

    [Enum(typeof(AudioID_Global), true)]
    public string m_MenuMusic;
    [Enum(typeof(AudioID_Global), true)]
    public string m_CutsceneMusic;
    /// <summary>
    /// Game music by threat index; a level past the end of the list uses the last entry.
    /// </summary>
    [Enum(typeof(AudioID_Global), true)]
    public List<string> m_ThreatMusic = new List<string>();

    /// <summary>
    /// Event name of the music playing, empty when none.
    /// </summary>
    private string m_CurrentMusic = string.Empty;
    private int m_ThreatLevel = 0;
    /// <summary>
    /// True from CountdownEnd until another music starts or StopMusic, while Treat switches music.
    /// </summary>
    private bool m_GameMusic = false;
    private bool m_MenuListenerActive = false;

    public override void Awake()
    {
        m_DontDestroyOnLoad = true;
        base.Awake();

        // Listeners are added here rather than in Start, because windows created in the same
        // frame send Menu from their own Awake.
        OnActivateMenuListener(true);
        EventManager.StartListening(BaseMessage.Cutscene.ToString(), OnCutscene);
        EventManager.StartListening(BaseMessage.CountdownEnd.ToString(), OnCountdownEnd);
        EventManager<int>.StartListening(BaseMessage.Treat.ToString(), OnTreat);
        EventManager<bool>.StartListening(BaseMessage.ActivateMenuListener.ToString(), OnActivateMenuListener);
    }

    public override void OnDestroy()
    {
        OnActivateMenuListener(false);
        EventManager.StopListening(BaseMessage.Cutscene.ToString(), OnCutscene);
        EventManager.StopListening(BaseMessage.CountdownEnd.ToString(), OnCountdownEnd);
        EventManager<int>.StopListening(BaseMessage.Treat.ToString(), OnTreat);
        EventManager<bool>.StopListening(BaseMessage.ActivateMenuListener.ToString(), OnActivateMenuListener);
        base.OnDestroy();
    }

    public void StopMusic()
    {
        m_GameMusic = false;
        if (!string.IsNullOrEmpty(m_CurrentMusic))
        {
            AudioManager.Instance.Stop(m_CurrentMusic);
            m_CurrentMusic = string.Empty;
        }
    }

    /// <summary>
    /// Asking for the music already playing leaves it running instead of restarting it.
    /// </summary>
    private void PlayMusic(string i_Music)
    {
        if (i_Music == m_CurrentMusic)
        {
            return;
        }

        if (!string.IsNullOrEmpty(m_CurrentMusic))
        {
            AudioManager.Instance.Stop(m_CurrentMusic);
        }

        // Play returns null when no loaded bank has the event; the music then counts as not
        // playing, so the next request tries again.
        m_CurrentMusic = AudioManager.Instance.Play(i_Music) != null ? i_Music : string.Empty;
    }

    private void PlayThreatMusic()
    {
        if (m_ThreatMusic.Count > 0)
        {
            // Level 0 (game not started) and level 1 both use the first entry.
            PlayMusic(m_ThreatMusic[Mathf.Clamp(m_ThreatLevel - 1, 0, m_ThreatMusic.Count - 1)]);
        }
    }

    private void OnMenu()
    {
        m_GameMusic = false;
        PlayMusic(m_MenuMusic);
    }

    private void OnCutscene()
    {
        m_GameMusic = false;
        PlayMusic(m_CutsceneMusic);
    }

    private void OnCountdownEnd()
    {
        m_GameMusic = true;
        PlayThreatMusic();
    }

    private void OnTreat(int i_ThreatLevel)
    {
        m_ThreatLevel = i_ThreatLevel;
        if (m_GameMusic)
        {
            PlayThreatMusic();
        }
    }

    private void OnActivateMenuListener(bool i_Active)
    {
        if (i_Active == m_MenuListenerActive)
        {
            return;
        }

        m_MenuListenerActive = i_Active;
        if (i_Active)
        {
            EventManager.StartListening(BaseMessage.Menu.ToString(), OnMenu);
        }
        else
        {
            EventManager.StopListening(BaseMessage.Menu.ToString(), OnMenu);
        }
    }
}
