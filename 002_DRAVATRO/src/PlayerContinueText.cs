/*
 * Runs one player's continue screen. Every frame it counts down from the operator's replay
 * countdown, beeps on each whole second, and refreshes the credit, ticket and "almost there"
 * texts. If the player has enough credits, a key press continues the game: the monster is
 * restored, a coin is spent and a respawn event is sent. Without enough credits, a press skips
 * ahead to the next second. When the countdown runs out, the player's scaled tickets are paid and
 * the player exits; the last exit opens the result screen. Arriving coins restart the countdown,
 * and m_SpawnSoundPlayed is shared with PlayerHUD.
 */
using DRAVATRO.Audio;
using DRAVATRO.Attribute;
using UnityEngine;

public class PlayerContinueText : MonoBehaviour
{
    public ID           m_PlayerID;
    public TMPro.TextMeshProUGUI m_CreditsText;
    public TMPro.TextMeshProUGUI m_ContinueText;
    public TMPro.TextMeshProUGUI m_AlmostText;
    public TMPro.TextMeshProUGUI m_CounterText;

    public GameObject m_TicketObj;
    public TMPro.TextMeshProUGUI m_TicketText;

    [SerializeField]
    private Animator             m_AnimatorBounce;         // Animator used to bounce the text.
    [SerializeField]
    [AnimatorParameter("m_AnimatorBounce")]
    private string               m_TriggerBounce;          // Trigger used to play the bounce animation.

    /// <summary>
    /// True once the coins this player can use reach the operator's credits per game: the pooled
    /// total when credit sharing is on, the player's own coins otherwise.
    /// </summary>
    bool m_ReadyToPlay;
    /// <summary>
    /// Full countdown length in seconds, read once from the operator menu in Start.
    /// </summary>
    float m_TimeToRespawn_TODO;
    float m_TimeToRespawn_DONE;

    private const float SKIP_TIME_INCREMENT = 1;        // !< Number of seconds added on each user input.

    public bool IsActive { get; set; }

    /// <summary>
    /// Set by PlayerHUD.SetActive when the continue screen appears and cleared here when the player
    /// continues, so the appear sound plays once per death.
    /// </summary>
    public bool m_SpawnSoundPlayed = false;

    Monster m_Monster;

    /// <summary> Start this instance. </summary>
    void Start()
    {
        m_Monster = DRAVATRO.Singleton<GameData>.Instance.GetMonsterByID(m_PlayerID);

        m_TimeToRespawn_TODO = DRAVATRO.Singleton<OperatorMenu>.Instance.ReplayCountdown;

        // The ticket display shows only in redemption mode with variable tickets, the same
        // condition PlayerHUD uses.
        m_TicketObj.gameObject.SetActive(DRAVATRO.Singleton<OperatorMenu>.Instance.IsRedemptionMode() && !DRAVATRO.Singleton<OperatorMenu>.Instance.FixedTicketsEnabled);

        // Update the text.
        UpdateText();

        // Register coin and joining events.
        DRAVATRO.Singleton<ArcadeManager>.Instance.RegisterCoinReceived(OnCoinAdded);
        EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerJoined.ToString(), PlayerJoin);
    }

    /// <summary> Cleanup before destorying the component. </summary>
    private void OnDestroy()
    {
        // Unregistering is skipped when the arcade manager no longer exists, for example when it
        // was destroyed first during teardown.
        if(DRAVATRO.Singleton<ArcadeManager>.Exists())
        {
            DRAVATRO.Singleton<ArcadeManager>.Instance.UnregisterCoinReceived(OnCoinAdded);
        }
        EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerJoined.ToString(), PlayerJoin);
    }

    /// <summary> Update this instance. </summary>
    void Update()
    {
        UpdateText();

        // UpdateText has already added this frame's time, so this check sees the current elapsed
        // value. Tickets are paid before SetPlayerExit, while the player is still registered. DONE
        // is reset so that a later reactivation starts a full countdown.
        if(m_TimeToRespawn_DONE >= m_TimeToRespawn_TODO)
        {
            m_TimeToRespawn_DONE = 0;
            GiveTickets();

            DRAVATRO.Singleton<ArcadeManager>.Instance.SetPlayerExit(m_PlayerID);

            if(DRAVATRO.Singleton<ArcadeManager>.Instance.ActivePlayerCount() == 0)
            {
                DRAVATRO.Singleton<ArcadeGameplayManager>.Instance.GotoResultScreen();

                DRAVATRO.Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_game_over);
            }
        }
        else if(m_ReadyToPlay && DRAVATRO.Singleton<DRAVATROInputManager>.Instance.GetPlayerKeyDown(m_PlayerID))
        {
            // Restarts the countdown for the next death and clears the sound flag so the next
            // continue screen plays its sound again.
            m_TimeToRespawn_DONE = 0;
            
            m_Monster.Restore();
            m_SpawnSoundPlayed = false;

            DRAVATRO.Singleton<ScoreManager>.Instance.AddToContinue(m_PlayerID);
            DRAVATRO.Singleton<ArcadeManager>.Instance.AddContinueTakenToStats( m_Monster.MonsterControl.IsSingle );

            DRAVATRO.Singleton<ArcadeManager>.Instance.DecrementCoins(m_PlayerID);

            EventManager<ID>.TriggerEvent(ArcadeManager.BaseMessage.PlayerRespawn.ToString(), m_PlayerID);
        }
        else if(DRAVATRO.Singleton<DRAVATROInputManager>.Instance.GetPlayerKeyDown(m_PlayerID)) // when a player touch the credit, we add seconds to his timer
        {
            // Jumps to the next whole second. For example, with a 10 s countdown and 3.4 s
            // elapsed, DONE becomes 4.0; the counter still reads 6 but drops to 5, with a beep, on
            // the next frame instead of 0.6 s later.
            m_TimeToRespawn_DONE = Mathf.Floor(m_TimeToRespawn_DONE + SKIP_TIME_INCREMENT);
        }
    }

    /// <summary>
    /// Updates the text.
    /// </summary>
    void UpdateText()
    {
        // Update the countdown.
        //
        int _PreviousTimeToRespawn = (int)Mathf.Clamp(Mathf.FloorToInt(m_TimeToRespawn_TODO - m_TimeToRespawn_DONE), 0, m_TimeToRespawn_TODO);
        m_TimeToRespawn_DONE += Time.unscaledDeltaTime;
        int _CurrentTimeToRespawn = (int)Mathf.Clamp(Mathf.FloorToInt(m_TimeToRespawn_TODO - m_TimeToRespawn_DONE), 0, m_TimeToRespawn_TODO);

        // Play the beep if needed.
        if(_PreviousTimeToRespawn != _CurrentTimeToRespawn && DRAVATRO.Singleton<ArcadeManager>.Instance.IsPlayerPlaying(m_PlayerID))
        {
            DRAVATRO.Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_continue_countdown);
        }

        m_CounterText.text = "" + _CurrentTimeToRespawn;
      
        // Update tickets.
        //
        string _OldText = m_CreditsText.text;

        // The ticket text shows the operator's jackpot ticket amount, not the player's own count,
        // and only when the player has score data.
        if (DRAVATRO.Singleton<ScoreManager>.Instance.GetPlayerScoreInfos(m_PlayerID) != null)
        {
            m_TicketText.text = (DRAVATRO.Singleton<OperatorMenu>.Instance.JackpotTicket).ToString();
        }


        // Update the credits.
        //
        m_AlmostText.text = DRAVATRO.Singleton<DRAVATRO.LocalizationManager>.Instance.GetString(LocID.id_ResultWindow_GameOver_almostthere);
        // The "almost there" hint shows only while the monster's level is exactly 2.
        m_AlmostText.gameObject.SetActive(DRAVATRO.Singleton<GameData>.Instance.GetMonsterByID(m_PlayerID).MonsterLevel.Level == 2);

        int _Coins = 0;
        if (DRAVATRO.Singleton<OperatorMenu>.Instance.IsCreditsSharingEnabled)
        {
            _Coins = DRAVATRO.Singleton<ArcadeManager>.Instance.GetTotalCoinCount();
        }
        else
        {
            _Coins = DRAVATRO.Singleton<ArcadeManager>.Instance.GetPlayerCoinAmount(m_PlayerID);
        }
        m_ReadyToPlay = _Coins >= DRAVATRO.Singleton<OperatorMenu>.Instance.CreditsPerGame;

        m_ContinueText.text = DRAVATRO.Singleton<DRAVATRO.LocalizationManager>.Instance.GetString(LocID.id_ResultWindow_GameOver);
        m_ContinueText.gameObject.SetActive(DRAVATRO.Singleton<OperatorMenu>.Instance.IsRedemptionMode()
            && !DRAVATRO.Singleton<OperatorMenu>.Instance.FixedTicketsEnabled);

        // When ready, the continue message is shown. Otherwise the localized insert-credit or
        // insert-cash format receives the coin count, floored at zero, and the credits per game as
        // arguments 0 and 1.
        if (m_ReadyToPlay)
        {
            m_CreditsText.text = DRAVATRO.Singleton<DRAVATRO.LocalizationManager>.Instance.GetString(LocID.id_HUD_ContinueMessage);
        }
        else
        {
            string _Format = DRAVATRO.Singleton<DRAVATRO.LocalizationManager>.Instance.GetString(
                DRAVATRO.Singleton<OperatorMenu>.Instance.IsCreditsPaymentType ? LocID.id_General_InsertCreditToContinue : LocID.id_General_InsertCashToContinue);

            string _CoinsText = Mathf.Max(_Coins, 0).ToString();
            string _CreditsPerPlay = DRAVATRO.Singleton<OperatorMenu>.Instance.CreditsPerGame.ToString();

            m_CreditsText.text = string.Format(_Format, _CoinsText, _CreditsPerPlay);
        }

        // Start animation if text changed.
        if (m_AnimatorBounce != null && _OldText != m_CreditsText.text)
        {
            m_AnimatorBounce.SetTrigger(m_TriggerBounce);
        }
    }

    /// <summary>
    /// Gives the tickets.
    /// </summary>
    void GiveTickets()
    {
        ScoreManager.ScoreInfos _ScoreInfos = DRAVATRO.Singleton<ScoreManager>.Instance.GetPlayerScoreInfos(m_PlayerID);

        if(_ScoreInfos != null)
        {
            DRAVATRO.Singleton<ArcadeManager>.Instance.GiveTicket(m_PlayerID, _ScoreInfos.ScaledTicket);
        }
    }

    #region CallBacks

    /// <summary> Callback for coin received. </summary>
    /// <param name="i_CoinsP1"> Coins received for P1. </param>
    /// <param name="i_CoinsP2"> Coins received for P2. </param>
    /// <param name="i_CoinsP3"> Coins received for P3. </param>
    private void OnCoinAdded(ushort i_CoinsP1, ushort i_CoinsP2, ushort i_CoinsP3, ushort i_CoinsP4)
    {
        // A coin for this player restarts the countdown from its full length, giving them the
        // whole time to press after paying.
        if ((m_PlayerID == ID.One && i_CoinsP1 > 0) || (m_PlayerID == ID.Two && i_CoinsP2 > 0) || (m_PlayerID == ID.Three && i_CoinsP3 > 0))
        {
            m_TimeToRespawn_DONE = 0;
            UpdateText();
        }
    }

    /// <summary> Callback for player joined. </summary>
    /// <param name="i_ID"> ID of the player who joined. </param>
    private void PlayerJoin(ID i_ID)
    {
        UpdateText();
    }

    #endregion
}
