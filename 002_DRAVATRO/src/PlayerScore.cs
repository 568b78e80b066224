/*
 * Shows one player's score and displayed tickets, refreshing on every ScoreManager score change
 * and on joins. When the ticket count rises it plays a ticket animation. When the count crosses a
 * multiple of m_TicketsThreshold it raises OnTicketThresholdReached with that multiple, which
 * PlayerHUD shows as a pop-up. A join by this player zeroes its ticket count and makes the panel
 * fully visible.
 */
using System;
using TMPro;
using UnityEngine;

public class PlayerScore : MonoBehaviour
{
    public ID               m_ID;
    public TextMeshProUGUI  m_Score;
    public TextMeshProUGUI  m_Ticket;

    [SerializeField]
    private CanvasGroup     m_CanvasGroup;
    [SerializeField]
    [Range(0,1)]
    private float           m_AlphaOut;
    /// <summary>
    /// Step for OnTicketThresholdReached. It divides ticket counts, so it must not be zero.
    /// </summary>
    [SerializeField]
    private int m_TicketsThreshold = 10;
    [SerializeField]
    private Animator       m_TicketsAnimator;
    [SerializeField]
    [DRAVATRO.Attribute.AnimatorParameter("m_TicketsAnimator")]
    private int      m_TicketsTrigger;

    private string          m_LastFX;
    /// <summary>
    /// Highest displayed ticket count seen so far. It only rises, and it is reset to zero when this
    /// player joins.
    /// </summary>
    private int             m_LastTickets;

    #region Events

    public event Action<int> OnTicketThresholdReached;

    #endregion

    #region Function

    /// <summary> Start this instance. </summary>
    private void Start()
    {
        UpdateScore();
        ScoreManager.OnScoreChanged += UpdateScore;
        m_Ticket.transform.parent.gameObject.SetActive(true);
        EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerJoined.ToString(), PlayerRespawn);
        // Both handlers listen to the same join event: one redraws and restores full alpha, the
        // other resets the tickets.
        EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerJoined.ToString(), OnPlayerJoined);
    }

    /// <summary> Cleanup before destorying the component. </summary>
    private void OnDestroy()
    {
        if(DRAVATRO.Singleton<ScoreManager>.Exists())
        {
            ScoreManager.OnScoreChanged -= UpdateScore;
        }
        EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerJoined.ToString(), PlayerRespawn);
        EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerJoined.ToString(), OnPlayerJoined);
    }

    /// <summary>
    /// Updates the score.
    /// </summary>
    public void UpdateScore()
    {
        ScoreManager.ScoreInfos _ScoreInfos = DRAVATRO.Singleton<ScoreManager>.Instance.GetPlayerScoreInfos(m_ID);

        if(m_Score != null && _ScoreInfos != null)
        {
            // For example, 5 shows as "$ 005" and 1234567 as "$ 1,234,567", using the culture's
            // group separator.
            m_Score.text = "$ " + _ScoreInfos.Score.ToString("###,###,000");

            if(m_Ticket != null)
            {
                int _iTicket = _ScoreInfos.GetDisplayedTicket();
                m_Ticket.text = _iTicket.ToString();

                // Only increases animate and are remembered; a lower value updates the text but
                // leaves m_LastTickets unchanged.
                if(_iTicket > m_LastTickets)
                {
                    OnTicketsIncreased(_iTicket);
                    m_LastTickets = _iTicket;
                }
            }
        }
    }

    /// <summary> Handle the respawn of a player. </summary>
    /// <param name="i_Player">Id of the player.</param>
    private void PlayerRespawn(ID i_Player)
    {
        if(i_Player == m_ID)
        {
            m_Ticket.transform.parent.gameObject.SetActive(true);
            
            SetAlpha(true);
            UpdateScore();
        }
    }

    /// <summary>
    /// Sets the alpha. Inactive by default
    /// </summary>
    /// <param name="i_bActive">If set to <c>true</c> the screen is alive.</param>
    public void SetAlpha(bool i_bActive)
    {
        m_CanvasGroup.alpha = (i_bActive) ? 1 : m_AlphaOut;
    }

    /// <summary>
    /// Called when the ticket amount increased.
    /// </summary>
    /// <param name="i_Tickets">Ticket amount.</param>
    private void OnTicketsIncreased(int i_Tickets)
    {
        m_TicketsAnimator.SetTrigger(m_TicketsTrigger);

        // Integer division counts the thresholds passed. With a threshold of 10, going from 18 to
        // 23 gives 2 against 1 and raises 20; 18 to 19 raises nothing; 8 to 31 raises once, with
        // 30.
        if(i_Tickets / m_TicketsThreshold > m_LastTickets / m_TicketsThreshold)
        {
            int _iTicketThreshold = (i_Tickets / m_TicketsThreshold) * m_TicketsThreshold;
            OnTicketThresholdReached?.Invoke(_iTicketThreshold);
        }
    }

    /// <summary> Called when a player joins. </summary>
    /// <param name="i_PlayerID">ID of the player.</param>
    private void OnPlayerJoined(ID i_PlayerID)
    {
        if(m_ID == i_PlayerID)
        {
            // reset tickets.
            m_LastTickets = 0;
            // Clearing the stored ticket count together with m_LastTickets lets the next
            // UpdateScore count up from zero.
            DRAVATRO.Singleton<ScoreManager>.Instance.GetPlayerScoreInfos(i_PlayerID).Ticket = 0;
        }
    }

    #endregion
}
