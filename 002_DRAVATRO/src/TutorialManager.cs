/*
 * Runs the tutorial sequence one tutorial at a time. EnterGame sets the Intro state. From then on
 * Update fetches or adds the tutorial popup window when needed, creates and initialises the
 * tutorial for the current state, and ticks it. When that tutorial finishes, Update takes its
 * NextState and drops it, so the next frame builds the following one. Player actions reach the
 * active tutorial through ActionProgress, and StopTutoial clears everything and removes the popup.
 */
using UnityEngine;
using TMPro;

using DRAVATRO;

public class TutorialManager : Singleton<TutorialManager>
{
    [HideInInspector]
    public TutorialPopup  m_Popup;

    BaseTutorial    m_Tutorial;

    public TutorialState     m_CurrentState = TutorialState.None;
    public TutorialAction    m_CurrentAction = TutorialAction.None;

    public bool InTutorial()
    {
        return m_Tutorial != null && m_CurrentState != TutorialState.None;
    }

    public BaseTutorial GetTutorial()
    {
        return m_Tutorial;
    }

    void Start()
    {
        m_CurrentState = TutorialState.None;
    }

    public void EnterGame()
    {
        m_CurrentState = TutorialState.Intro;
    }

    public void StopTutoial()
    {
        m_Tutorial = null;
        m_CurrentState = TutorialState.None;
        m_CurrentAction = TutorialAction.None;
        WindowManager.Instance.RemoveWindow( WindowID.ID.TutorialPopup );
    }

    void Update()
    {
        if (m_CurrentState != TutorialState.None)
        {
            

            if (m_Tutorial == null)
            {
                // The popup is looked up first and added only when absent, then looked up again to
                // get the new instance.
                if (m_Popup == null)
                {
                    m_Popup = (TutorialPopup)WindowManager.Instance.GetWindow(WindowID.ID.TutorialPopup);
                    if (m_Popup == null)
                    {
                        WindowManager.Instance.AddWindow(WindowID.ID.TutorialPopup);
                        m_Popup = (TutorialPopup)WindowManager.Instance.GetWindow(WindowID.ID.TutorialPopup);
                    }
                }

                m_Tutorial = CreateTutorial(m_CurrentState);
                m_Tutorial.Init(m_Popup, m_CurrentState );
            }

            

            if (m_Tutorial != null)
            {
                m_Tutorial.Update();

                if (m_Tutorial.IsFinished())
                {
                    // A next state of None ends the sequence, since Update works only while the
                    // state is not None.
                    m_CurrentState = m_Tutorial.NextState();
                    if (m_CurrentState == TutorialState.None)
                    {
                        m_CurrentAction = TutorialAction.None;
                    }
                    m_Tutorial = null;
                }
            }
            
            
        }
    }

    /// <summary>
    /// Actions that arrive with no active tutorial are dropped.
    /// </summary>
    public void ActionProgress(TutorialAction i_Action)
    {
        if (m_Tutorial != null)
        {
            m_Tutorial.Proceed(i_Action);
        }
    }

    BaseTutorial CreateTutorial(TutorialState i_State)
    {
        return null;
    }
}
