/*
 * Keeps one score record per joined player and turns points into redemption tickets under the
 * operator settings. A record is added when the PlayerJoined event arrives. AddToScore then adds
 * points, derives the ticket count again from the new total, adds the points to one destruction
 * counter chosen by the destroyed type, notifies OnScoreChanged listeners and shows a score
 * effect. The reset methods clear records at the start of a game, and the record list itself
 * stays. ScaledTicket and GetDisplayedTicket are read for payout and display, and both consult the
 * OperatorMenu singleton on every call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using DRAVATRO;

public class ScoreManager : Singleton<ScoreManager>
{
    #region Messages
    public const bool IS_TICKET_FEED = false;

    public delegate void ScoreChangedCallback();

    /// <summary>
    /// Raised by UpdateScore after any score or reset change. It carries no arguments, so listeners
    /// read the records themselves.
    /// </summary>
    public static event ScoreChangedCallback OnScoreChanged;

    public enum BaseMessage
    {
        AddScoreFx
    }

    #endregion

    /// <summary>
    /// Per-player score record. m_Ticket is recomputed from the whole score on every AddToScore, so
    /// it follows the score except after WinJackpot or a direct Ticket assignment.
    /// m_TicketAtSessionStart is the baseline that SessionTicket is measured from.
    /// </summary>
    public class ScoreInfos
    {
        public ID m_ID;

        float       m_Score;
        int           m_Ticket;
        int         m_PeopleDefeated;
        int         m_VehicleDefeated;
        int         m_MutagenCollected;
        int         m_BuildingDestroy;
        public int  m_NumberOfContinue;

        int m_TicketAtSessionStart;

        bool m_HasWonJackpot;
        bool m_HaveGivenMinimumTicket;

        public ScoreInfos(ID i_ID, float i_Score)
        {
            m_ID = i_ID;
            m_Score = i_Score;
            
            m_Ticket = 0;
            m_PeopleDefeated = 0;
            m_VehicleDefeated = 0;
            m_MutagenCollected = 0;
            m_BuildingDestroy = 0;
            m_NumberOfContinue = 0;

            m_TicketAtSessionStart = 0;
        }

        #region Property

        /// <summary>
        /// The score is kept as a float so fractional increments add up, and it is floored for
        /// display and comparison, e.g. 12.9 reads as 12.
        /// </summary>
        public int Score
        {
            get { return Mathf.FloorToInt(m_Score); }
        }

        public int Ticket
        {
            get { return m_Ticket; }
            set { m_Ticket = value; }
        }

        /// <summary>
        /// Ticket count to pay out. A fixed amount from the operator menu wins outright. Otherwise,
        /// when TicketValue is 2, an odd count is rounded up to even, the operator minimum is
        /// rounded up the same way, and the larger of the two is returned. Example: m_Ticket 7 with
        /// minimum 3 gives 8 against 4, so 8; m_Ticket 2 with minimum 5 gives 2 against 6, so 6.
        /// </summary>
        public int ScaledTicket
        {
            get
            {
                if (Singleton<OperatorMenu>.Instance.FixedTicketsEnabled)
                    return Singleton<OperatorMenu>.Instance.FixedTickets;

                int ticketToAdd = 0;
                int minToAdd = 0;

                if (Singleton<OperatorMenu>.Instance.TicketValue == 2)
                {
                    ticketToAdd = m_Ticket % 2;
                    minToAdd = Singleton<OperatorMenu>.Instance.MinimumTicket % 2;
                }

                int minTicketValue = Singleton<OperatorMenu>.Instance.MinimumTicket + minToAdd;
                int ticketValue = m_Ticket + ticketToAdd;

                return Mathf.Max(minTicketValue, ticketValue);
            }
        }

        /// <summary>
        /// Rounds the ticket count up to a whole multiple of TicketValue, e.g. 7 tickets with
        /// TicketValue 3 gives ceil(2.33) = 3, times 3 = 9.
        /// </summary>
        public int GetDisplayedTicket()
        {
            return Mathf.CeilToInt((float)m_Ticket / (float)Singleton<OperatorMenu>.Instance.TicketValue) * Singleton<OperatorMenu>.Instance.TicketValue;
        }

        /// <summary>
        /// Floors the total score divided by points per ticket, e.g. 1250 points at 100 per ticket
        /// gives 12. A GameSettings override other than -1 replaces the operator divisor.
        /// </summary>
        public int ScoreToTicket()
        {
            float score = m_Score / Singleton<OperatorMenu>.Instance.PointPerTicket;

            if (Singleton<GameSettings>.Instance.m_ScorePerTicketOverride != -1)
            {
                score = m_Score / Singleton<GameSettings>.Instance.m_ScorePerTicketOverride;
            }

            return Mathf.FloorToInt(score);
        }

        public int VehicleDefeated
        {
            get { return m_VehicleDefeated; }
            set { m_VehicleDefeated = value; }
        }

        public int PeopleDefeated
        {
            get { return m_PeopleDefeated; }
            set { m_PeopleDefeated = value; }
        }

        public int BuildingDestroy
        {
            get { return m_BuildingDestroy; }
            set { m_BuildingDestroy = value; }
        }

        public int MutagenCollected
        {
            get { return m_MutagenCollected; }
            set { m_MutagenCollected = value; }
        }

        /// <summary>
        /// Tickets earned since the last SetTicketAtSessionStart call.
        /// </summary>
        public int SessionTicket
        {
            get { return Ticket - m_TicketAtSessionStart; }
        }

        public bool HasWonJackpot
        {
            get { return m_HasWonJackpot; }
        }

        #endregion

        public void SetTicketAtSessionStart()
        {
            m_TicketAtSessionStart = Ticket;
        }

        public void AddContinue()
        {
            m_NumberOfContinue++;
        }

        public void AddToPlayerScore(float increment)
        {
            m_Score += increment;
        }

        /// <summary>
        /// Adds the operator's jackpot amount on top of the current tickets and sets the flag read
        /// through HasWonJackpot.
        /// </summary>
        public void WinJackpot()
        {
            m_HasWonJackpot = true;
            m_Ticket += Singleton<OperatorMenu>.Instance.JackpotTicket;
        }

        /// <summary>
        /// A complete reset zeroes everything, including continues and the session baseline. A
        /// partial reset also zeroes tickets but moves m_TicketAtSessionStart so that SessionTicket
        /// keeps its value. Example: Ticket 30 and baseline 10 give SessionTicket 20; the baseline
        /// becomes -20, Ticket becomes 0, and SessionTicket is still 0 - (-20) = 20.
        /// </summary>
        public void Reset(bool i_CompleteReset)
        {
            m_Score = 0;
            m_PeopleDefeated = 0;
            m_VehicleDefeated = 0;
            m_MutagenCollected = 0;
            m_BuildingDestroy = 0;

            if (i_CompleteReset)
            {
                m_TicketAtSessionStart = 0;
                m_NumberOfContinue = 0;
                m_HaveGivenMinimumTicket = false;
            }
            else
            {
                m_TicketAtSessionStart = -SessionTicket;
            }

            m_Ticket = 0;
            m_HasWonJackpot = false;
        }

        /// <summary>
        /// Only the fields assigned below are carried over, so the copy's session baseline and
        /// minimum-ticket flag keep their defaults.
        /// </summary>
        public ScoreInfos Copy()
        {
            ScoreInfos copy = new ScoreInfos(m_ID, m_Score);

            copy.m_Ticket = m_Ticket;
            copy.m_PeopleDefeated = m_PeopleDefeated;
            copy.m_VehicleDefeated = m_VehicleDefeated;
            copy.m_MutagenCollected = m_MutagenCollected;
            copy.m_BuildingDestroy = m_BuildingDestroy;
            copy.m_NumberOfContinue = m_NumberOfContinue;
            copy.m_HasWonJackpot = m_HasWonJackpot;

            return copy;
        }
    }

    public ScoreData m_ScoreData;

    /// <summary>
    /// Records in join order; GetBestPlayer resolves ties to the earliest entry.
    /// </summary>
    public List<ScoreInfos> m_ScoreInfos = new List<ScoreInfos>();

    public override void Awake()
    {
        EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerJoined.ToString(), PlayerAdded);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerJoined.ToString(), PlayerAdded);
    }

    /// <summary>
    /// Linear search by ID that returns the first match, or null when the player has not joined.
    /// </summary>
    public ScoreInfos GetPlayerScoreInfos(ID i_ID)
    {
        for (int i = 0; i < m_ScoreInfos.Count; i++)
        {
            if (m_ScoreInfos[i].m_ID == i_ID)
            {
                return m_ScoreInfos[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Runs on every PlayerJoined event. An ID that joins twice gets a second record, which lookups
    /// never reach because they return the first match.
    /// </summary>
    public void PlayerAdded(ID i_PlayerID)
    {
        m_ScoreInfos.Add(new ScoreInfos(i_PlayerID, 0));
    }

    /// <summary>
    /// i_ID must already have a record, because ResetScores uses the lookup result without a null
    /// check.
    /// </summary>
    public void StartNewGame(ID i_ID)
    {
        ResetScores(i_ID);
        UpdateScore();
    }

    public void AddToScore(float i_Increment, ID i_PlayerID, Destructible.DestructibleType i_Type, Transform i_Source)
    {
        // Points credited to the enemy are ignored entirely: no score change, no event and no
        // effect.
        if (i_PlayerID != ID.Enemy)
        {
            ScoreInfos score = GetPlayerScoreInfos(i_PlayerID);
            if (score != null)
            {
                score.AddToPlayerScore(i_Increment);

                // Ticket is overwritten, not added to, so it is always the whole score converted
                // at the current rate.
                int ticket = score.ScoreToTicket();

                score.Ticket = ticket;

                // Each counter grows by the point value truncated to int, not by one per kill;
                // e.g. a 12.7-point tank adds 12 to VehicleDefeated. Mutagen trucks count toward
                // both vehicles and mutagen, and types not listed change only the score.
                switch (i_Type)
                {
                    case Destructible.DestructibleType.Building:
                    case Destructible.DestructibleType.BuildingBlock:
                        score.BuildingDestroy += (int)i_Increment;
                        break;
                    case Destructible.DestructibleType.CivilCar:
                    case Destructible.DestructibleType.PoliceCar:
                    case Destructible.DestructibleType.SwatCar:
                    case Destructible.DestructibleType.Tank:
                    case Destructible.DestructibleType.Bombardier:
                    case Destructible.DestructibleType.ArmyHelicopter:
                    case Destructible.DestructibleType.MediaHelicopter:
                    case Destructible.DestructibleType.SwatHelicopter:
                        score.VehicleDefeated += (int)i_Increment;
                        break;
                    case Destructible.DestructibleType.Civil:
                    case Destructible.DestructibleType.Police:
                    case Destructible.DestructibleType.Swat:
                    case Destructible.DestructibleType.WindowSoldier:
                    case Destructible.DestructibleType.Parachutist:
                    case Destructible.DestructibleType.RedLady:
                        score.PeopleDefeated += (int)i_Increment;
                        break;
                    case Destructible.DestructibleType.MutagenTruck:
                        score.VehicleDefeated += (int)i_Increment;
                        score.MutagenCollected += (int)i_Increment;
                        break;
                    case Destructible.DestructibleType.WindowMutagen:
                    case Destructible.DestructibleType.Mutagen:
                        score.MutagenCollected += (int)i_Increment;
                        break;
                }
            }

            // Listeners are notified and the effect is shown even when the player has no record.
            // i_Source must not be null.
            UpdateScore();

            FXManager.Instance.DisplayScoreFX(i_Increment, i_PlayerID, i_Source.position);
        }
    }

    /// <summary>
    /// Does nothing for a player without a record.
    /// </summary>
    public void AddToContinue(ID i_PlayerID)
    {
        ScoreInfos score = GetPlayerScoreInfos(i_PlayerID);
        if (score != null)
        {
            score.AddContinue();
        }
    }

    public float GetPlayerContinue(ID i_PlayerID)
    {
        ScoreInfos score = GetPlayerScoreInfos(i_PlayerID);
        float numbercontinue = score.m_NumberOfContinue;
        return numbercontinue;
    }

    /// <summary>
    /// Picks the highest floored score. The strict comparison keeps the earlier player on a tie,
    /// and the starting value of -1 lets a player with 0 points win. An empty list yields ID.One.
    /// </summary>
    public ID GetBestPlayer()
    {
        List<ScoreInfos> scoresToCheck = m_ScoreInfos;

        ID bestID = ID.One;
        int bestScore = -1;

        for (int i = 0; i < scoresToCheck.Count; i++)
        {
            if (scoresToCheck[i].Score > bestScore)
            {
                bestID = scoresToCheck[i].m_ID;
                bestScore = scoresToCheck[i].Score;
            }
        }

        return bestID;
    }



    public ID GetBestAlivePlayer(bool i_World)
    {
        List<ScoreInfos> scoresToCheck = m_ScoreInfos;

        ID bestID = ID.One;
        int bestScore = -1;

        for (int i = 0; i < scoresToCheck.Count; i++)
        {
            if (scoresToCheck[i].Score > bestScore)
            {
                bestID = scoresToCheck[i].m_ID;
                bestScore = scoresToCheck[i].Score;
            }
        }

        return bestID;
    }

    public void UpdateScore()
    {
        if (OnScoreChanged != null)
            OnScoreChanged();
    }

    #region Reset

    /// <summary>
    /// Completely resets one player's record, then sends a change notification.
    /// </summary>
    public void ResetScores(ID i_ID)
    {
        GetPlayerScoreInfos(i_ID).Reset(true);

        UpdateScore();
    }

    public void ResetAllLocationScores()
    {
        for (int i = 0; i < m_ScoreInfos.Count; i++)
        {
            m_ScoreInfos[i].Reset(true);
        }

        UpdateScore();
    }

    public void ResetAllScores()
    {
        for (int i = 0; i < m_ScoreInfos.Count; i++)
        {
            m_ScoreInfos[i].Reset(true);
        }

        UpdateScore();
    }


    public void EraseAllScore()
    {
        for (int i = 0; i < m_ScoreInfos.Count; i++)
        {
            m_ScoreInfos.Clear();
        }
    }
    #endregion

    #region CHEATS

    /// <summary>
    /// Registers DrawCheats with the cheats manager under this type's name; it draws the ScoreData
    /// content and returns true.
    /// </summary>
    private void Start()
    {
        Singleton<CheatsManager>.Instance.Register(GetType().ToString(), DrawCheats);
    }

    public bool DrawCheats()
    {
        ScoreDataDrawer.DrawScoreDataContent(m_ScoreData);

		if(GUI.changed)
        {
        }

        return true;
    }

    #endregion
}
