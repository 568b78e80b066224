/*
 * Base for one tutorial's sequence of steps, driven by a StateMachine that subclasses build in
 * InitStateMachine. TutorialManager calls Init once, then Update and LateUpdate every frame. A
 * timer armed in Init forces a switch to state m_Next after the GameSettings maximum step
 * duration. The manager polls IsFinished and then moves on through NextState.
 */
using UnityEngine;

using DRAVATRO;

public abstract class BaseTutorial
{
    public enum BaseState
    {
        Deactivated = -1,
    };

    /// <summary>
    /// -1 means the timer is disarmed.
    /// </summary>
    float       m_Timer = -1;
    int         m_Next;
    TutorialInput m_UnlockInput = TutorialInput.None;
    TutorialInput m_ForceInput = TutorialInput.None;

    protected bool              m_Finished = false;
    protected int               m_CurrentStep;
    protected StateMachine      m_SM;

    public TutorialInput UnlockInput
    {
        get { return m_UnlockInput; }
    }

    public TutorialInput ForceInput
    {
        get { return m_ForceInput; }
    }

    public void Init( TutorialPopup i_Popup, TutorialState i_State )
    {
        Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.None;

        m_Popup = i_Popup;
        m_State = i_State;

        m_Timer = Singleton<GameSettings>.Instance.m_TutorialStepMaxDuration;

        m_Next = 0;

        InitStateMachine();
    }

    /// <summary>
    /// Overrides should call this base so that the Deactivated state exists.
    /// </summary>
    protected virtual void InitStateMachine()
    {
        m_SM = new StateMachine();

        m_SM.AddState( (int)BaseState.Deactivated );
    }

    public void Update()
    {
        m_SM.OnUpdate();

        if (m_Timer != -1)
        {
            // When the countdown reaches zero the timer is disarmed, so the forced state change
            // happens only once per Init.
            if ((m_Timer -= Time.deltaTime) <= 0)
            {
                m_Timer = -1;

                m_SM.SetState(m_Next);
            }
        }
    }

    public virtual bool RequireInput(Monster i_Monster)
    {
        return false;
    }

    public void LateUpdate()
    {
        m_SM.OnLateUpdate();
    }

    #region TutorialState

    TutorialState   m_State;
    TutorialPopup    m_Popup;

    public abstract void Proceed(TutorialAction i_Action);

    public TutorialState CurrentState() { return m_State; }

    public virtual TutorialState NextState()
    {
        return TutorialState.None;
    }

    public bool IsFinished()
    {
        return m_Finished;
    }

    protected void FinishTutorial()
    {
        m_Finished = true;
    }

    public void RemoveText()
    {
        m_Popup.RemoveText();
    }

    #endregion
}
