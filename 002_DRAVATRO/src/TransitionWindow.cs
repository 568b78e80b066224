/*
 * Full-screen fade used between the menu and the demo. FadeOut covers the screen and FadeIn
 * uncovers it; both reuse the transition window already open or open one through WindowManager,
 * and call their callback once the image has reached its target opacity. The image alpha moves
 * by frame time over m_FadeDuration seconds while the window is idle. A finished fade in closes
 * the window; a finished fade out keeps it open, covering the screen, until the next FadeIn or a
 * RemoveWindow. If the window cannot be opened (no asset), WindowManager creates nothing and the
 * callback is not called.
 */
using System;
using DRAVATRO;
using UnityEngine;
using UnityEngine.UI;

public class TransitionWindow : BaseWindow
{
    /// <summary>
    /// Must be assigned, since every fade step sets its alpha.
    /// </summary>
    public Image m_BG = null;

    /// <summary>
    /// Seconds for a fade from clear to covered, or back.
    /// </summary>
    public float m_FadeDuration = 0.5f;

    private float m_Alpha = 0f;
    private float m_TargetAlpha = 0f;
    private bool m_IsFading = false;
    private Action m_OnFadeDone;

    public static void FadeOut(Action i_OnFadeDone)
    {
        Fade(1f, i_OnFadeDone);
    }

    public static void FadeIn(Action i_OnFadeDone)
    {
        Fade(0f, i_OnFadeDone);
    }

    /// <summary>
    /// An open window fades on from its current alpha, and its pending callback is replaced; a new
    /// window starts from the opposite end (clear for a fade out, covered for a fade in).
    /// </summary>
    private static void Fade(float i_TargetAlpha, Action i_OnFadeDone)
    {
        TransitionWindow l_Window = WindowManager.Instance.GetWindow(WindowID.ID.TransitionWindow) as TransitionWindow;
        if (l_Window != null)
        {
            l_Window.StartFade(i_TargetAlpha, i_OnFadeDone);
        }
        else
        {
            // AddWindow invokes this before it returns, right after the window is instantiated.
            WindowManager.Instance.AddWindow(WindowID.ID.TransitionWindow, i_Window =>
            {
                TransitionWindow l_NewWindow = (TransitionWindow)i_Window;
                l_NewWindow.SetAlpha(1f - i_TargetAlpha);
                l_NewWindow.StartFade(i_TargetAlpha, i_OnFadeDone);
            });
        }
    }

    private void StartFade(float i_TargetAlpha, Action i_OnFadeDone)
    {
        m_TargetAlpha = i_TargetAlpha;
        m_OnFadeDone = i_OnFadeDone;
        m_IsFading = true;
    }

    protected override void WindowIdle()
    {
        if (!m_IsFading)
        {
            return;
        }

        // A fade that starts at its target still ends on this frame, so its callback is called.
        SetAlpha(Mathf.MoveTowards(m_Alpha, m_TargetAlpha, Time.deltaTime / m_FadeDuration));

        if (m_Alpha == m_TargetAlpha)
        {
            m_IsFading = false;

            // Cleared before the call, so a callback that starts another fade keeps its own.
            Action l_OnFadeDone = m_OnFadeDone;
            m_OnFadeDone = null;

            if (m_TargetAlpha == 0f)
            {
                Close(false);
            }

            if (l_OnFadeDone != null)
            {
                l_OnFadeDone();
            }
        }
    }

    private void SetAlpha(float i_Alpha)
    {
        m_Alpha = i_Alpha;
        // Only alpha changes; the image's set colour is kept.
        m_BG.color = new Color(m_BG.color.r, m_BG.color.g, m_BG.color.b, m_Alpha);
    }
}
