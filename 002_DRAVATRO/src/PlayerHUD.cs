/*
 * Drives one player's HUD. SetActive shows the score, health and mutation bars for a living
 * player; on death it swaps in the continue screen and dims the score and mutation bar. Short
 * pop-up blocks announce the red lady, bonus wins, bonus mode, evolving, ticket thresholds,
 * collectibles and hits; they start hidden and are hidden again when this player quits. Ticket
 * threshold events from PlayerScore and damage events from the monster are subscribed in Start and
 * removed in OnDestroy. Ticket visuals appear only in redemption mode with variable tickets.
 */
using DRAVATRO.Audio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerHUD : MonoBehaviour
{
    public ID                    m_ID;

    [SerializeField]
    private PlayerScore          m_PlayerScore;
    [SerializeField]
    private HealthBar            m_HealthBar;
    [SerializeField]
    private MutationBar          m_MutationBar;
    [SerializeField]
    private PlayerContinueText   m_Continue;
    [SerializeField]
    private GameObject           m_RedLadyBlock;
    [SerializeField]
    private GameObject           m_WinBonusBlock;
    [SerializeField]
    private GameObject           m_BonusActivatedBlock;
    [SerializeField]
    private GameObject           m_EvolveBlock;
    [SerializeField]
    private GameObject           m_TicketsBlock;
    [SerializeField]
    private GameObject           m_CrisprBlock;
    [SerializeField]
    private GameObject           m_DodgeBullet;

    [SerializeField]
    private TextMeshProUGUI      m_RedLadyLabel;
    [SerializeField]
    private TextMeshProUGUI      m_DevoredLabel;
    [SerializeField]
    private TextMeshProUGUI      m_EvolvedLabel;
    [SerializeField]
    private TextMeshProUGUI      m_WinLabel;
    [SerializeField]
    private TextMeshProUGUI      m_BonusWinLabel;
    [SerializeField]
    private TextMeshProUGUI      m_BonusGaugeLabel;
    [SerializeField]
    private TextMeshProUGUI      m_ActivatedLabel;
    [SerializeField]
    private TextMeshProUGUI      m_MonsterNameLabel;
    [SerializeField]
    private TextMeshProUGUI      m_CumulTicketsLabel;
    [SerializeField]
    private TextMeshProUGUI      m_BonusLabel;
    [SerializeField]
    private TextMeshProUGUI      m_JackpotAmountLabel;
    [SerializeField]
    private GameObject           m_JackpotTicketIcon;
    [SerializeField]
    private Image                m_TicketImage;
    [SerializeField]
    private GameObject           m_TicketLabel;

    Monster                      m_Monster;

    #region Function

    /// <summary> Start this instance. </summary>
    void Start()
    {
        m_Monster = DRAVATRO.Singleton<GameData>.Instance.GetMonsterByID(m_ID);
        DeactivateAllBlocks();
        // Both subscriptions are undone in OnDestroy; otherwise the score and the monster would
        // keep a reference to this destroyed component and call into it.
        m_PlayerScore.OnTicketThresholdReached += OnCumulTickets;       // subscribe to event that trigger when completing a ticket threshold
        m_Monster.OnDamageReceive += OnBulletCollision;

        EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerQuit.ToString(), OnPlayerExit);

        // This is the same redemption-with-variable-tickets condition used by the continue screen
        // and by OnWinBonus and OnCumulTickets.
        bool _thisActive = DRAVATRO.Singleton<OperatorMenu>.Instance.IsRedemptionMode()
                && !DRAVATRO.Singleton<OperatorMenu>.Instance.FixedTicketsEnabled;
        m_JackpotTicketIcon.SetActive(_thisActive);
        m_TicketImage.enabled = _thisActive;
        m_TicketLabel.SetActive(_thisActive);
    }

    /// <summary> Cleanup before destorying the component. </summary>
    void OnDestroy()
    {
        m_PlayerScore.OnTicketThresholdReached -= OnCumulTickets;       // unsubscribe
        m_Monster.OnDamageReceive -= OnBulletCollision;

        EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerQuit.ToString(), OnPlayerExit);
    }

    /// <summary>
    /// Sets the active.
    /// </summary>
    /// <param name="i_Active">If set to <c>true</c> enable the screen.</param>
    /// <param name="i_Alive">If set to <c>true</c> the player is alive.</param>
    public void SetActive(bool i_Active, bool i_Alive)
    {
        m_PlayerScore.gameObject.SetActive(i_Active);
        m_PlayerScore.SetAlpha(i_Alive);
        m_MutationBar.SetAlpha(i_Alive);

        // The health bar needs the player both active and alive, while the continue screen needs
        // active and dead, so at most one of them shows.
        m_HealthBar.gameObject.SetActive(i_Active && i_Alive);
        m_MutationBar.gameObject.SetActive(i_Active);

        // The shared flag makes the sound play once per death even though SetActive may be called
        // repeatedly; PlayerContinueText clears it when the player continues.
        if(!i_Alive && i_Active && !m_Continue.m_SpawnSoundPlayed)
        {
            m_Continue.m_SpawnSoundPlayed = true;
            DRAVATRO.Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_continue_appears);
        }
        
        m_Continue.gameObject.SetActive(i_Active && !i_Alive);
    }

    /// <summary>
    /// Deactivates all block.
    /// </summary>
    public void DeactivateAllBlocks()
    {
        m_RedLadyBlock.SetActive(false);
        m_BonusActivatedBlock.SetActive(false);
        m_WinBonusBlock.SetActive(false);
        m_EvolveBlock.SetActive(false);
        m_TicketsBlock.SetActive(false);
        m_CrisprBlock.SetActive(false);
        m_DodgeBullet.SetActive(false);
    }

    /// <summary>
    /// Called when red lady is captured.
    /// </summary>
    public void OnRedLadyDevored()
    {
        // The localized text must contain a line break: line one goes to the first label and line
        // two to the second. Without a break, _split[1] throws.
        string[] _split = DRAVATRO.Singleton<DRAVATRO.LocalizationManager>.Instance.GetString(LocID.id_General_LadyInRedDevoured).Split('\n');
        m_RedLadyLabel.text = _split[0];
        m_DevoredLabel.text = _split[1];
        // Turning the block off and on re-enables it even when it is already showing, so whatever
        // it plays on enable starts again for each event.
        m_RedLadyBlock.SetActive(false);
        m_RedLadyBlock.SetActive(true);
    }

    /// <summary>
    /// Called when player get bonus because bonus threshold was reached.
    /// </summary>
    public void OnWinBonus()
    {
        if(DRAVATRO.Singleton<OperatorMenu>.Instance.IsRedemptionMode() && !DRAVATRO.Singleton<OperatorMenu>.Instance.FixedTicketsEnabled)
        {
            string[] _split = DRAVATRO.Singleton<DRAVATRO.LocalizationManager>.Instance.GetString(LocID.id_General_BonusWin).Split('\n');
            m_WinLabel.text = _split[0];
            m_BonusWinLabel.text  = _split[1];

            // The bonus shown is the displayed ticket count minus the jackpot amount; for example,
            // 150 displayed and a jackpot of 100 give 50.
            m_BonusLabel.text = (DRAVATRO.Singleton<ScoreManager>.Instance.GetPlayerScoreInfos(m_ID).GetDisplayedTicket() - DRAVATRO.Singleton<OperatorMenu>.Instance.JackpotTicket).ToString();

            m_JackpotAmountLabel.text = DRAVATRO.Singleton<OperatorMenu>.Instance.JackpotTicket.ToString();
            m_WinBonusBlock.SetActive(false);
            m_WinBonusBlock.SetActive(true);
        }
    }

    /// <summary>
    /// Called when bonus mode activated (because of gauge filled).
    /// </summary>
    public void OnBonusActivated()
    {
        string[] _split = DRAVATRO.Singleton<DRAVATRO.LocalizationManager>.Instance.GetString(LocID.id_General_BonusModeActivated).Split('\n');
        m_BonusGaugeLabel.text = _split[0];
        m_ActivatedLabel.text = _split[1];
        m_BonusActivatedBlock.SetActive(false);
        m_BonusActivatedBlock.SetActive(true);
    }

    /// <summary>
    /// Called when evolving.
    /// </summary>
    public void OnEvolve()
    {
        string _txt = DRAVATRO.Singleton<DRAVATRO.LocalizationManager>.Instance.GetString(LocID.id_General_Evolved);
        // Uses the monster's Unity object name.
        m_MonsterNameLabel.text = m_Monster.name;
        m_EvolvedLabel.text = _txt;
        m_EvolveBlock.SetActive(false);
        m_EvolveBlock.SetActive(true);
    }

    /// <summary>
    /// Called when player gets tickets.
    /// </summary>
    /// <param name="i_Tickets">current ammount of tickets </param>
    public void OnCumulTickets(int i_Tickets)
    {
        // i_Tickets is the threshold PlayerScore has just crossed, for example 20 after the count
        // goes from 18 to 23. The pop-up is skipped once the jackpot level is reached.
        if(DRAVATRO.Singleton<OperatorMenu>.Instance.IsRedemptionMode()
                && !DRAVATRO.Singleton<OperatorMenu>.Instance.FixedTicketsEnabled
                && !m_Monster.MonsterLevel.JackpotLevelReached)
        {
            m_CumulTicketsLabel.text = i_Tickets.ToString();
            m_TicketsBlock.SetActive(false);
            m_TicketsBlock.SetActive(true);
        }
    }

    public void OnCrisprCollected()
    {
        m_CrisprBlock.SetActive(false);
        m_CrisprBlock.SetActive(true);
    }

    public void OnBulletCollision()
    {
        // Only switched on, with no off/on toggle, so repeated hits while it shows do not restart
        // it.
        m_DodgeBullet.SetActive(true);
    }

    private void OnPlayerExit(ID i_ID)
    {
        // PlayerQuit reaches every HUD, so only the quitting player's pop-ups are hidden.
        if( m_ID == i_ID)
        {
            DeactivateAllBlocks();
        }
    }

    #endregion
}
