/*
 * Runs the end-of-game results window. In the defeat case, Start sets the title, waits one frame
 * and opens the results. ShowPopup then enables Update and starts an unscaled countdown that
 * closes the window; in the other case it triggers the Menu music event instead. ClosePopup
 * broadcasts HideResult and calls Close unless a fade-out is already under way, and DisplayScore
 * starts the score roll on every active player panel.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DRAVATRO;

public class ArcadeResultWindow : BaseWindow
{
    public enum BaseMessage
    {
        ShowResult = 0,
        HideResult
    }

    public TextMeshProUGUI m_Title;

    public List<PlayerResultDisplay> m_PlayersResultDisplay;

    public TextMeshProUGUI m_CountdownDisplay;
    public GameObject m_DirectorRabbid;
    private GameObject m_DirectorInstance;

    /// <summary>
    /// This flag also gates base.Update, so the window's own update logic does not run until
    /// ShowPopup.
    /// </summary>
    private bool m_CanUpdate = false;

    private bool m_IsDefeat = false;

    /// <summary>
    /// Decremented in place and never reset, so it counts down only once per window instance.
    /// </summary>
    public float m_CountdownTime = 6;
    public float m_NeedFakeRollTreshhold = 10;
    private bool m_StartCountdown = false;

    private IEnumerator Start()
    {
        m_Title.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_ResultWindow_Title);

        if (m_IsDefeat)
        {
            yield return null;

            ShowPopup();
        }
    }

    protected override void Update()
    {
        if (m_CanUpdate)
        {
            base.Update();

            if (m_StartCountdown)
            {
                // Unscaled time keeps the countdown running even when timeScale is 0.
                m_CountdownTime -= Time.unscaledDeltaTime;
                if (m_CountdownTime <= 0)
                {
                    ClosePopup();
                    // Cleared after closing, so Update requests ClosePopup only once.
                    m_CanUpdate = false;
                }
            }
        }
    }

    private void OnDestroy()
    {
    }

    private void ShowPopup()
    {
        DisplayResults();

        m_CanUpdate = true;

        if (m_IsDefeat)
        {
            m_StartCountdown = true;
        }
        else
        {
            EventManager.TriggerEvent(MusicManager.BaseMessage.Menu.ToString());
        }

        EventManager.TriggerEvent(ArcadeResultWindow.BaseMessage.ShowResult.ToString());
    }

    void DisplayResults()
    {
    }

    public override void OnFadeInComplete()
    {
        base.OnFadeInComplete();
    }

    public override void OnFadeOutComplete()
    {
        base.OnFadeOutComplete();
    }

    private void ClosePopup()
    {
        // Skips the close when a fade-out is current or already queued, so HideResult is not
        // broadcast twice.
        if (m_WindowSM.CurrentState != (int)WindowState.Outro &&
            m_WindowSM.NextState != (int)WindowState.Outro)
        {
            EventManager.TriggerEvent(ArcadeResultWindow.BaseMessage.HideResult.ToString());

            if (m_IsDefeat)
            {
                // Restores normal time only in the defeat case.
                Time.timeScale = 1f;
            }

            Close();
        }
    }

    void DisplayHit()
    {
    }

    void DisplayAccuracy()
    {
    }

    void DisplayStreak()
    {
    }

    void DisplayScore()
    {
        for (int i = 0; i < m_PlayersResultDisplay.Count; i++)
        {
            // Inactive panels, such as those PlayerResultDisplay.Setup hides when it has no score
            // infos, are skipped.
            if (m_PlayersResultDisplay[i].gameObject.activeSelf)
            {
                m_PlayersResultDisplay[i].DisplayScoreAnim();
            }
        }
    }

    void DisplayTicket()
    {
    }

    public void ShowBestScore()
    {
    }
}
