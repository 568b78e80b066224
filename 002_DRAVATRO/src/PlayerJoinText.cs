/*
 * Shows one player's join prompt. UpdateText chooses between start, ready, insert-credit and a
 * rotating set of swipe-to-join messages, based on the player's coins, the play state and the open
 * windows. It then colours the text and bounces it when the wording changes. The text refreshes on
 * join, quit, coin, coin-spend, credit UI and operator popup events. A self-restarting coroutine
 * blinks and advances the swipe message about every 1.8 s until the player is ready or playing,
 * and clearing the credits restarts it from the first message.
 */
using TMPro;
using UnityEngine;
using DRAVATRO;
using DRAVATRO.Attribute;

public class PlayerJoinText : MonoBehaviour
{
    public enum BaseMessage { Reset = 0 };

    #region Members
    public ID                     m_Player;                   // ID of the player who owns this text.
    public TextMeshProUGUI        m_JoinText;                 // Text with all informations.

    [SerializeField]
    private Animator              m_AnimatorBounce;           // Animator used to bounce the text.
    [SerializeField]
    [AnimatorParameter("m_AnimatorBounce")]
    private string                m_TriggerBounce;            // Trigger used to play the bounce animation. 
    /// <summary>
    /// Taken from this object in Awake, unlike the serialized bounce animator, and checked for null
    /// before use.
    /// </summary>
    private Animator              m_AnimatorBlink;            // Animator used to blink the text.
    private string                m_TriggerBlink = "ON";      // Trigger used to play the blink animation.
    /// <summary>
    /// Only set when credit sharing is off; while it is true, the swipe coroutine ends at its next
    /// step.
    /// </summary>
    private bool                  m_ReadyToPlay;              // True when the player has enough credit to play.

    /// <summary>
    /// Alternates the general message with variants 2 to 5. The index walks from 0 to 7 and wraps,
    /// so a full round takes about 8 × 1.8 = 14.4 s.
    /// </summary>
    private LocID[]               m_JoinTextID = new LocID[]  // List of IDs of text to display in the message.
    { 
            LocID.id_General_SwipeToJoin, 
            LocID.id_General_SwipeToJoin_2, 
            LocID.id_General_SwipeToJoin, 
            LocID.id_General_SwipeToJoin_3,
            LocID.id_General_SwipeToJoin, 
            LocID.id_General_SwipeToJoin_4, 
            LocID.id_General_SwipeToJoin, 
            LocID.id_General_SwipeToJoin_5
    };
    
    private int                   m_CurrentJoinText;          // Current text to display in the message.
    /// <summary>
    /// Kept so OnCreditsCleared can stop the running chain before starting a new one; it is null
    /// once the chain has ended itself.
    /// </summary>
    private Coroutine             m_SwipeTextCoroutine;       // Coroutine to display the text in the join message.
    #endregion

    #region Functions
    private void Awake()
    {
        m_AnimatorBlink = GetComponent<Animator>();
    }

    private void Start()
    {
        UpdateText();
        m_SwipeTextCoroutine = StartCoroutine(ChangeSwipeText());
        // The coroutine waits 1.5 s before it first reads the index, so resetting the index after
        // starting it is still in time.
        m_CurrentJoinText = 0;

        EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerJoined.ToString(), PlayerModeReset);
        EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerQuit.ToString(), PlayerModeReset);
        EventManager.StartListening(ArcadeManager.BaseMessage.DecrementCoins.ToString(), UpdateText);
        EventManager.StartListening(ArcadeManager.BaseMessage.UpdateCreditsUI.ToString(), UpdateText);
        DRAVATRO.Singleton<OperatorMenu>.Instance.RegisterOperatorPopupClose(UpdateText);
        DRAVATRO.Singleton<OperatorMenu>.Instance.RegisterClearCredits(OnCreditsCleared);
        DRAVATRO.Singleton<ArcadeManager>.Instance.RegisterCoinReceived(OnCoinAdded);
    }

    /// <summary> Cleanup before destorying the component. </summary>
    private void OnDestroy()
    {
        EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerJoined.ToString(), PlayerModeReset);
        EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerQuit.ToString(), PlayerModeReset);
        EventManager.StopListening(ArcadeManager.BaseMessage.DecrementCoins.ToString(), UpdateText);
        EventManager.StopListening(ArcadeManager.BaseMessage.UpdateCreditsUI.ToString(), UpdateText);
        if (Singleton<OperatorMenu>.Exists())
        {
            DRAVATRO.Singleton<OperatorMenu>.Instance.UnregisterOperatorPopupClose(UpdateText);
            DRAVATRO.Singleton<OperatorMenu>.Instance.UnregisterClearCredits(OnCreditsCleared);
        }
        if (DRAVATRO.Singleton<ArcadeManager>.Exists())
        {
            DRAVATRO.Singleton<ArcadeManager>.Instance.UnregisterCoinReceived(OnCoinAdded);
        }
    }

    /// <summary> Called when the credits are cleared. </summary>
    private void OnCreditsCleared()
    {
        // The object is activated first because Unity cannot start a coroutine on an inactive
        // GameObject.
        gameObject.SetActive(true);
        m_CurrentJoinText = 0;
        UpdateText();
        // Stopping the old chain keeps two chains from each advancing the index.
        if(m_SwipeTextCoroutine != null)
        {
            StopCoroutine(m_SwipeTextCoroutine);
            m_SwipeTextCoroutine = null;
        }
        m_SwipeTextCoroutine = StartCoroutine(ChangeSwipeText());
    }

    /// <summary> Updates the text. </summary>
    public void UpdateText()
    {
        int _Coins = 0;
        string _BeforeText = m_JoinText.text;
        bool _ReadyText = false;
        if (DRAVATRO.Singleton<OperatorMenu>.Instance.IsCreditsSharingEnabled)
        {
            if(m_Player == ID.One || m_Player == ID.Two)
            {
                SetLeftPlayersCredits(out _Coins);
            }
            else
            {
                SetRightPlayersCredits(out _Coins);
            }
        }
        else
        {
            _Coins = DRAVATRO.Singleton<ArcadeManager>.Instance.GetPlayerCoinAmount(m_Player);
            m_ReadyToPlay = _Coins >= DRAVATRO.Singleton<OperatorMenu>.Instance.CreditsPerGame;
        }

        // Shows the start prompt when the player can pay or the game is free, and the player
        // either is not yet playing or a demo is loaded. The shoot-to-start wording is used while
        // the attract, world selector or demo window is open. For example, with 2 credits per
        // game, 3 coins, not playing and none of those windows open, the prompt is press to start.
        if ((_Coins >= DRAVATRO.Singleton<OperatorMenu>.Instance.CreditsPerGame || m_ReadyToPlay || DRAVATRO.Singleton<OperatorMenu>.Instance.IsFreeGameMode)
            && (!DRAVATRO.Singleton<ArcadeManager>.Instance.IsPlayerPlaying(m_Player) || DRAVATRO.Singleton<ArcadeGameplayManager>.Instance.DemoModeloaded))
        {
            if (DRAVATRO.Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.AttractModeWindow) != null ||
                DRAVATRO.Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.WorldSelectorWindow) != null ||
                DRAVATRO.Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.DemoModeWindow) != null)
            {
                m_JoinText.text = DRAVATRO.Singleton<DRAVATRO.LocalizationManager>.Instance.GetString(LocID.id_General_ShootToStart);
            }
            else
            {
                m_JoinText.text = DRAVATRO.Singleton<DRAVATRO.LocalizationManager>.Instance.GetString(LocID.id_General_PressToStart);
            }
        }
        else if(DRAVATRO.Singleton<ArcadeManager>.Instance.IsPlayerPlaying(m_Player) && DRAVATRO.Singleton<ArcadeGameplayManager>.Instance.CurrentState != ArcadeGameplayManager.State.DemoState)
        {
            // While the player is playing outside the demo, the ready notice shows before play
            // begins and is flagged for the ready colour and material; during play the text is
            // empty.
            if(DRAVATRO.Singleton<ArcadeGameplayManager>.Instance.CurrentState != ArcadeGameplayManager.State.PlayState)
            {
                m_JoinText.text = DRAVATRO.Singleton<LocalizationManager>.Instance.GetString(LocID.id_AttractMode_PlayerReady);
                _ReadyText = true;
            }
            else
            {
                m_JoinText.text = string.Empty;
            }
        }
        else if (DRAVATRO.Singleton<OperatorMenu>.Instance.IsCreditsPaymentType)
        {
            // Coins are clamped to 0 to 1000 for display. Format arguments 0 and 1 are the coins
            // and the credits per game, for example "1" and "2".
            m_JoinText.text = string.Format(DRAVATRO.Singleton<LocalizationManager>.Instance.GetString(LocID.id_General_InsertCreditToJoin), Mathf.Clamp(_Coins, 0, 1000).ToString(), DRAVATRO.Singleton<OperatorMenu>.Instance.CreditsPerGame.ToString());
        }
        else
        {
            // In cash payment mode, the rotating message at the current index is used with the
            // same arguments.
            m_JoinText.text = string.Format(DRAVATRO.Singleton<LocalizationManager>.Instance.GetString(m_JoinTextID[m_CurrentJoinText]), Mathf.Clamp(_Coins, 0, 1000).ToString(), DRAVATRO.Singleton<OperatorMenu>.Instance.CreditsPerGame.ToString());
        }

        // apply color
        m_JoinText.color = DRAVATRO.Singleton<DataRefs>.Instance.UiDisplayData.GetPlayerJoinColor(_ReadyText);
        m_JoinText.fontMaterial = DRAVATRO.Singleton<DataRefs>.Instance.UiDisplayData.GetPlayerJoinMaterial(_ReadyText);


        // Start animation if new text.
        if(m_AnimatorBounce != null && _BeforeText != m_JoinText.text)
        {
            m_AnimatorBounce.SetTrigger(m_TriggerBounce);
        }
    }
    

    /// <summary>
    /// Animate and change the text.
    /// </summary>
    /// <returns>Sequence of actions.</returns>
    private System.Collections.IEnumerator ChangeSwipeText()
    {
        // Each step waits 1.5 s, triggers the blink, waits 0.3 s, advances the index, redraws and
        // starts a fresh copy. The chain stops when the player is ready, or is playing while the
        // AI manager is inactive.
        yield return new WaitForSeconds(1.5f);

        if (!m_ReadyToPlay && (!DRAVATRO.Singleton<ArcadeManager>.Instance.IsPlayerPlaying(m_Player)|| DRAVATRO.Singleton<AIManager>.Instance.IsActive))
        {
            if (m_AnimatorBlink != null)
            {
                m_AnimatorBlink.SetTrigger(m_TriggerBlink);
            }
            yield return new WaitForSeconds(0.3f);
            m_CurrentJoinText++;
            if (m_CurrentJoinText >= m_JoinTextID.Length)
            {
                m_CurrentJoinText = 0;
            }
            UpdateText();
            // Each step starts a new coroutine rather than looping and stores its handle, so the
            // latest step is the one that can be stopped.
            m_SwipeTextCoroutine = StartCoroutine(ChangeSwipeText());
        }
        else
        {
            // Once the chain has ended, only OnCreditsCleared starts it again.
            m_SwipeTextCoroutine = null;
        }
    }

    /// <summary>
    /// Manage the actions to set the text if the player on the left is ready.
    /// </summary>
    /// <param name="i_Coins">Out var, coins of the player to display.</param>
    private void SetLeftPlayersCredits(out int i_Coins)
    {
        i_Coins = 0;
    }

    /// <summary>
    /// Manage the actions to set the text if the player on the right is ready.
    /// </summary>
    /// <param name="i_Coins">Out var, coins of the player to display.</param>
    private void SetRightPlayersCredits(out int i_Coins)
    {
        i_Coins = 0;
    }
    #endregion

    #region CallBacks
    /// <summary>
    /// Reset of this instance.
    /// </summary>
    /// <param name="i_Player">ID of the player.</param>
    private void PlayerModeReset(ID i_Player)
    {
        UpdateText();
    }

    /// <summary> Callback for coin received. </summary>
    /// <param name="i_CoinsP1"> Coins received for P1. </param>
    /// <param name="i_CoinsP2"> Coins received for P2. </param>
    /// <param name="i_CoinsP3"> Coins received for P3. </param>
    private void OnCoinAdded(ushort i_CoinsP1, ushort i_CoinsP2, ushort i_CoinsP3, ushort i_CoinsP4)
    {
        // The per-player amounts are ignored, so any coin for any player refreshes this text.
        UpdateText();
    }
    #endregion
}
