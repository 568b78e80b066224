/*
 * Drives the cabinet's attract screen: it creates a background object, shows localized collect and
 * bonus-ticket text, and displays a countdown that the gameplay manager pushes in through a
 * registered callback. Start registers handlers on the gameplay manager, arcade manager and
 * operator menu, and OnDestroy must remove the same handlers. Start presses from ready players
 * shorten the shared wait timer. Operator popups and arcade errors hide the canister until they
 * close, and on close the text is rebuilt. A keyboard shortcut in the idle state leaves demo mode
 * if needed, starts the game one frame later and removes this window.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using DRAVATRO;
using DRAVATRO.Attribute;
using DRAVATRO.Audio;

public class AttractModeWindow : BaseWindow
{
    private enum AttractMode
    {
        Menu,
        Demo,
        Menu_Forced
    }

    public TextMeshProUGUI m_CollectText;
    public GameObject m_CanisterObj;
    public TextMeshProUGUI m_BonusText;
    public GameObject m_PlayerMessages;

    public List<TextMeshProUGUI> m_WaitingCounter;

    [SerializeField] private GameObject m_BackgroundPrefab = null;
    [SerializeField] private Animator m_WaitingCounterAnimator = null;
    [SerializeField, AnimatorParameter("m_WaitingCounterAnimator")] private string m_WaitingCounterIdleTrigger = null;

    /// <summary>
    /// Stays null when no background was created, which CloseWindow checks before destroying it.
    /// </summary>
    private AttractModeBackground m_Background;

    /// <summary>
    /// Last whole second written to the counters; starting at -1 makes the first timer update
    /// always redraw, since floored timers are never negative.
    /// </summary>
    private int m_LastWaitTimerDisplayed = -1;

    [SerializeField] private GameObject m_TicketIcon = null;

    protected override void Awake()
    {
        base.Awake();

        // The background prefab is only instantiated outside on-the-fly mode.
        if (Singleton<ApplicationManager>.Instance.IsOnTheFly == false)
        {
            GameObject go = Instantiate(m_BackgroundPrefab);
            m_Background = go.GetComponent<AttractModeBackground>();
        }
    }

    protected override void Update()
    {
        base.Update();

        // Only players One to Three are polled here.
        CheckStartPress(ID.One);
        CheckStartPress(ID.Two);
        CheckStartPress(ID.Three);
    }

    /// <summary>
    /// A press counts only when that player's start cooldown has run out, the player key-down check
    /// passes and the player is ready; each such press takes time off the shared wait timer.
    /// </summary>
    private void CheckStartPress(ID i_ID)
    {
        if (Singleton<ArcadeGameplayManager>.Instance.PressStartCooldowns[(int)i_ID] <= 0f && Singleton<DRAVATROInputManager>.Instance.GetPlayerKeyDown(i_ID))
        {
            if (Singleton<ArcadeGameplayManager>.Instance.IsPlayerReady(i_ID))
            {
                Singleton<ArcadeGameplayManager>.Instance.RemoveTimeFromWaitTimer();
            }
        }
    }

    protected void Start()
    {
        // Register events
        Singleton<ArcadeGameplayManager>.Instance.RegisterOnAttractTimerChangeUpdate(UpdateWaitTimer);
        Singleton<ArcadeManager>.Instance.RegisterCoinReceived(OnCoinAdded);
        Singleton<ArcadeManager>.Instance.RegisterErrorOpen(OnOperatorOpen);
        Singleton<ArcadeManager>.Instance.RegisterErrorClose(OnOperatorClosed);
        Singleton<OperatorMenu>.Instance.RegisterOperatorPopupOpen(OnOperatorOpen);
        Singleton<OperatorMenu>.Instance.RegisterOperatorPopupClose(OnOperatorClosed);
        Singleton<OperatorMenu>.Instance.RegisterClearCredits(OnCreditsCleared);

        // Counters start blank, so nothing shows until the first timer update arrives.
        foreach (TextMeshProUGUI waitCounter in m_WaitingCounter)
        {
            waitCounter.text = string.Empty;
        }

        EventManager.TriggerEvent(MusicManager.BaseMessage.Menu.ToString());

        SetupText();
        // Covers an operator menu or error that was already active before the open handlers above
        // were registered.
        if (Singleton<OperatorMenu>.Instance.m_IsOperatorActive || Singleton<ArcadeManager>.Instance.ArcadeError != ArcadeManager.ErrorType.NONE)
        {
            m_CanisterObj.SetActive(false);
        }
    }

    protected void OnDestroy()
    {
        // Each manager is checked with Exists before unregistering, since a manager may already be
        // gone when this window is destroyed.
        if (Singleton<ArcadeGameplayManager>.Exists())
        {
            Singleton<ArcadeGameplayManager>.Instance.UnregisterOnAttractTimerChangeUpdate(UpdateWaitTimer);
        }

        if (Singleton<ArcadeManager>.Exists())
        {
            Singleton<ArcadeManager>.Instance.UnregisterCoinReceived(OnCoinAdded);
            Singleton<ArcadeManager>.Instance.UnregisterErrorOpen(OnOperatorOpen);
            Singleton<ArcadeManager>.Instance.UnregisterErrorClose(OnOperatorClosed);
        }

        if (Singleton<OperatorMenu>.Exists())
        {
            Singleton<OperatorMenu>.Instance.UnregisterOperatorPopupOpen(OnOperatorOpen);
            Singleton<OperatorMenu>.Instance.UnregisterOperatorPopupClose(OnOperatorClosed);
            Singleton<OperatorMenu>.Instance.UnregisterClearCredits(OnCreditsCleared);
        }
    }

    /// <summary>
    /// Called with the remaining wait time, which is clamped at zero and floored, so 3.7 shows 3
    /// and -0.2 shows 0. Counters and the sound change only when the whole second differs from the
    /// last one shown, and the whole update is skipped while the operator menu is active.
    /// </summary>
    private void UpdateWaitTimer(float i_Timer = -1f)
    {
        if (Singleton<OperatorMenu>.Instance.IsFreeGameMode == true)
        {
            m_PlayerMessages.SetActive(true);
        }
        if (Singleton<OperatorMenu>.Instance.m_IsOperatorActive == false)
        {
            int newTimer = Mathf.FloorToInt(Mathf.Max(i_Timer, 0f));

            if (newTimer != m_LastWaitTimerDisplayed)
            {
                m_LastWaitTimerDisplayed = newTimer;

                for(int i = 0; i < m_WaitingCounter.Count; i++)
                {
                    m_WaitingCounter[i].text = m_LastWaitTimerDisplayed.ToString();
                }

                // The idle trigger fires once when the display first reaches 0, because later
                // calls at 0 fail the change test above.
                if (m_LastWaitTimerDisplayed == 0)
                {
                    m_WaitingCounterAnimator.SetTrigger(m_WaitingCounterIdleTrigger);
                }

                Singleton<AudioManager>.Instance.Play(AudioID_Global.NONE, null);
            }
        }
    }

    private void OnCoinAdded(ushort i_CoinsP1, ushort i_CoinsP2, ushort i_CoinsP3, ushort i_CoinsP4)
    {
        m_PlayerMessages.SetActive(true);
    }

    /// <summary>
    /// Bonus text and ticket icon appear only in redemption mode without fixed tickets, and the
    /// bonus line appends the jackpot ticket count to the localized label. Player messages are
    /// shown when any coins are present but are never hidden here.
    /// </summary>
    private void SetupText()
    {
        m_CollectText.gameObject.SetActive(true);
        m_BonusText.gameObject.SetActive(Singleton<OperatorMenu>.Instance.IsRedemptionMode() && !Singleton<OperatorMenu>.Instance.FixedTicketsEnabled);
        m_TicketIcon.SetActive(Singleton<OperatorMenu>.Instance.IsRedemptionMode() && !Singleton<OperatorMenu>.Instance.FixedTicketsEnabled);
        m_CollectText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_AttractMode_Collect);
        m_BonusText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_AttractMode_Bonus) + " " + Singleton<OperatorMenu>.Instance.JackpotTicket.ToString();

        if (Singleton<ArcadeManager>.Instance.GetTotalCoinCount() > 0)
        {
            m_PlayerMessages.SetActive(true);
        }
    }

    /// <summary>
    /// Blanks the counters without resetting m_LastWaitTimerDisplayed, so they refill only when the
    /// floored timer next changes.
    /// </summary>
    private void OnCreditsCleared()
    {
        foreach (TextMeshProUGUI text in m_WaitingCounter)
        {
            text.text = string.Empty;
        }
    }

    private void OnOperatorOpen()
    {
        m_CanisterObj.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the text from the current operator settings before showing the canister again.
    /// </summary>
    private void OnOperatorClosed()
    {
        SetupText();
        m_CanisterObj.SetActive(true);
    }

    /// <summary>
    /// The background was instantiated without a parent, so it is destroyed separately before
    /// player messages are hidden and the window closes.
    /// </summary>
    public void CloseWindow()
    {
        if (m_Background != null)
        {
            Destroy(m_Background.gameObject);
        }

        m_PlayerMessages.SetActive(false);
        base.Close(false);
    }

    protected override void WindowIdle()
    {
        // Keyboard L or K act as a start shortcut; a demo state is switched back to the menu state
        // before the game is started.
        if (Input.GetKeyDown(KeyCode.L) || Input.GetKeyDown(KeyCode.K))
        {
            if (Singleton<ArcadeGameplayManager>.Instance.CurrentState == ArcadeGameplayManager.State.DemoState)
            {
                Singleton<ArcadeGameplayManager>.Instance.ChangeState(ArcadeGameplayManager.State.MenuState);
            }

            StartCoroutine(StartGameNextFrame());
        }
    }

    /// <summary>
    /// Runs the start one frame after the key press, after the state change made in WindowIdle. If
    /// nobody is ready, player One is marked ready so the game has a player, then the scene starts
    /// and this window is removed.
    /// </summary>
    private IEnumerator StartGameNextFrame()
    {
        yield return 0;

        if (!Singleton<ArcadeManager>.Instance.IsAnyPlayerReady())
        {
            Singleton<ArcadeManager>.Instance.SetPlayerReady(ID.One);
        }

        Singleton<ArcadeGameplayManager>.Instance.OnCheatStartScene(DRAVATRO.SceneID.ID.None);

        Singleton<WindowManager>.Instance.RemoveWindow(DRAVATRO.WindowID.ID.AttractModeWindow);
    }
}
