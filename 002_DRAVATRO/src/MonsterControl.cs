/*
 * Chooses where a monster's movement and attack input comes from. An AIBehaviour on the same
 * object drives the monster outside the tutorial. Without one, the player's input is read through
 * InputManager for this ID. During a tutorial, AI is ignored and the current tutorial decides. It
 * can force a value, pass the player's input through for the one unlocked input, or block input
 * with false or 0. It also tracks whether exactly one player is active and refreshes that on join
 * and quit events.
 */
using UnityEngine;
using UnityEngine.Events;
using DRAVATRO;

public class MonsterControl : MonoBehaviour
{
    public ID m_ID;
    private Monster m_Monster;
    private AIBehaviour m_AIBehaviour;

    /// <summary>
    /// True when exactly one player is active, as counted on the last join or quit event while the
    /// monster was alive.
    /// </summary>
    private bool m_IsSingle = true;
    public bool IsSingle { get { return m_IsSingle; } }

    private void Awake()
    {
        m_Monster = gameObject.GetComponent<Monster>();
        m_AIBehaviour = gameObject.GetComponent<AIBehaviour>();
    }

    private void Start()
    {
        // The AI component is looked up again whenever the AI setting changes, so attaching or
        // removing AIBehaviour changes the input source.
        EventManager<bool>.StartListening(AIManager.BaseMessage.AISetting.ToString(), AISetting);
        EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerJoined.ToString(), OnNumberOfPlayersChanged);
        EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerQuit.ToString(), OnNumberOfPlayersChanged);
        // Called once here so m_IsSingle is correct before any join or quit event arrives.
        OnNumberOfPlayersChanged(m_ID);
    }

    private void OnDestroy()
    {
        EventManager<bool>.StopListening(AIManager.BaseMessage.AISetting.ToString(), AISetting);
        EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerJoined.ToString(), OnNumberOfPlayersChanged);
        EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerQuit.ToString(), OnNumberOfPlayersChanged);
    }

    void AISetting(bool active)
    {
        // The bool argument is ignored; only whether the component is present matters.
        m_AIBehaviour = gameObject.GetComponent<AIBehaviour>();
    }

    public bool AttackRequested
    {
        get
        {
            bool inTutorial = TutorialManager.Instance.InTutorial();

            // The AI wins only outside the tutorial; inside it this monster follows the tutorial
            // like a player's monster.
            if (m_AIBehaviour != null && !inTutorial )
            {
                return m_AIBehaviour.AttackRequested;
            }

            if (!inTutorial)
            {
                return InputManager.Instance.GetAttackBtn(m_ID);
            }

            BaseTutorial tutorial = TutorialManager.Instance.GetTutorial();

            // If the tutorial does not require input from this monster, every query returns false
            // or 0, so the monster stays still.
            if (tutorial.RequireInput(m_Monster))
            {
                if (tutorial.ForceInput == TutorialInput.Attack)
                {
                    return true;
                }
                else if (tutorial.UnlockInput == TutorialInput.Attack)
                {
                    return InputManager.Instance.GetAttackBtn(m_ID);
                }
            }

            return false;
        }
    }

    public bool JumpRequested
    {
        get
        {
            bool inTutorial = TutorialManager.Instance.InTutorial();

            if (m_AIBehaviour != null && !inTutorial)
            {
                return m_AIBehaviour.JumpRequested;
            }

            if (!inTutorial)
            {
                // A jump is the vertical axis at 0.5 or more, so pushing up half way or further
                // counts as a jump request.
                return InputManager.Instance.GetVerticalAxis(m_ID) >= 0.5f;
            }

            BaseTutorial tutorial = TutorialManager.Instance.GetTutorial();

            if (tutorial.RequireInput(m_Monster))
            {
                if (tutorial.ForceInput == TutorialInput.Jump)
                {
                    return true;
                }
                else if (tutorial.UnlockInput == TutorialInput.Jump)
                {
                    return InputManager.Instance.GetVerticalAxis(m_ID) >= 0.5f;
                }
            }

            return false;
        }
    }

    public float GetHorizontalAxis()
    {
        bool inTutorial = TutorialManager.Instance.InTutorial();

        if (m_AIBehaviour != null && !inTutorial)
        {
            return m_AIBehaviour.GetHorizontalAxis();
        }

        if (!inTutorial)
        {
            return InputManager.Instance.GetHorizontalAxis(m_ID);
        }

        BaseTutorial tutorial = TutorialManager.Instance.GetTutorial();

        if (tutorial.RequireInput(m_Monster))
        {
            // A forced direction returns a full -1 or 1 whatever the stick reads. If either
            // horizontal direction is unlocked, the real axis passes through in both directions.
            if (tutorial.ForceInput == TutorialInput.HorizontalLeft)
            {
                return -1;
            }
            else if (tutorial.ForceInput == TutorialInput.HorizontalRight)
            {
                return 1;
            }
            else if (tutorial.UnlockInput == TutorialInput.HorizontalLeft || tutorial.UnlockInput == TutorialInput.HorizontalRight)
            {
                return InputManager.Instance.GetHorizontalAxis(m_ID);
            }
        }

        return 0;
    }

    public float GetVerticalAxis()
    {
        bool inTutorial = TutorialManager.Instance.InTutorial();

        if (m_AIBehaviour != null && !inTutorial)
        {
            return m_AIBehaviour.GetVerticalAxis();
        }

        if (!inTutorial)
        {
            return InputManager.Instance.GetVerticalAxis(m_ID);
        }

        BaseTutorial tutorial = TutorialManager.Instance.GetTutorial();

        if (tutorial.RequireInput(m_Monster))
        {
            // Forced up or down gives 1 or -1. If either vertical direction is unlocked, the raw
            // axis passes through.
            if (tutorial.ForceInput == TutorialInput.VerticalUp)
            {
                return 1;
            }
            else if (tutorial.ForceInput == TutorialInput.VerticalDown)
            {
                return -1;
            }
            else if (tutorial.UnlockInput == TutorialInput.VerticalUp || tutorial.UnlockInput == TutorialInput.VerticalDown)
            {
                return InputManager.Instance.GetVerticalAxis(m_ID);
            }
        }

        return 0;
    }

    private void OnNumberOfPlayersChanged(ID i_PlayerID)
    {
        // The joining or quitting ID is ignored. While this monster is dead the previous value is
        // kept.
        if (m_Monster.Dead)
        {
            return;
        }

        m_IsSingle = ArcadeManager.Instance.ActivePlayerCount() == 1;
    }
}
