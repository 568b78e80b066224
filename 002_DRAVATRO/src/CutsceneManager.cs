/*
 * Plays the intro and trailer cutscenes in the cutscene window and reports their end. PlayCutscene
 * opens the window and starts a timer set to that cutscene's length in m_CutsceneDurations. When
 * the timer runs out, or when StopCutscene names the cutscene that is playing, the window is
 * removed and CutsceneFinished is raised. A window that cannot be opened does not hold the
 * cutscene back: the timer alone ends it.
 */
using System;
using System.Collections.Generic;
using DRAVATRO;
using DRAVATRO.Attribute;
using UnityEngine;

public class CutsceneManager : Singleton<CutsceneManager>
{
    public enum Cutscenes
    {
        Intro,
        Trailer,
    }

    /// <summary>
    /// Length in seconds of each cutscene, in Cutscenes order.
    /// </summary>
    [FollowEnum(typeof(Cutscenes))]
    public List<float> m_CutsceneDurations = new List<float> { 5f, 30f };

    /// <summary>
    /// Raised once per cutscene, when it runs out or is stopped.
    /// </summary>
    public event Action CutsceneFinished;

    private bool m_IsPlaying = false;
    private Cutscenes m_CurrentCutscene;
    private float m_TimeLeft;

    public void PlayCutscene(Cutscenes i_Cutscene)
    {
        m_CurrentCutscene = i_Cutscene;
        m_TimeLeft = m_CutsceneDurations[(int)i_Cutscene];
        m_IsPlaying = true;

        WindowManager.Instance.AddWindow(WindowID.ID.CutsceneWindow);
    }

    /// <summary>
    /// Does nothing unless the named cutscene is the one playing.
    /// </summary>
    public void StopCutscene(Cutscenes i_Cutscene)
    {
        if (m_IsPlaying && m_CurrentCutscene == i_Cutscene)
        {
            EndCutscene();
        }
    }

    private void Update()
    {
        if (m_IsPlaying)
        {
            m_TimeLeft -= Time.deltaTime;
            if (m_TimeLeft <= 0f)
            {
                EndCutscene();
            }
        }
    }

    private void EndCutscene()
    {
        m_IsPlaying = false;

        WindowManager.Instance.RemoveWindow(WindowID.ID.CutsceneWindow);

        if (CutsceneFinished != null)
        {
            CutsceneFinished();
        }
    }
}
