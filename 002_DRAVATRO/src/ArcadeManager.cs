/*
 * Keeps the cabinet's per-player credit and join state on top of KaboomManager, which holds the
 * coin counts and drives the ticket feeders. Coin events from the board refresh m_PlayersCanJoin
 * and can raise the too-many-credits error. The gameplay manager's player-ready callback marks a
 * seat as playing and starts a score game for it. Feeder and board faults only set m_ArcadeErrors
 * when they arrive; CheckTicketFeeder or CheckBoard must then be called to show the single shared
 * error popup. Closing that popup through OnErrorPopupClose resets the error and notifies
 * listeners.
 */
using DRAVATRO;
using DRAVATRO.Analytics;
using DRAVATRO.Audio;
using System.Collections.Generic;
using UnityEngine;

public class ArcadeManager : Singleton<ArcadeManager>
{
	/// <summary>
	/// Only one error is held at a time. FeederHasError treats every value except NONE as a fault,
	/// including TooManyCredits.
	/// </summary>
	public enum ErrorType
	{
		NONE,
		TooManyCredits,
		OutOfTickets,
		FeederError,
		FatalError,
		BoardError
	}

	public enum BaseMessage
	{
		PlayerJoined,
		PlayerRespawn,
		PlayerDeath,
		PlayerJackpot,
		PlayerQuit,
		DecrementCoins,
		UpdateCreditsUI
	}

	/// <summary>
	/// Pairs a seat with its light output; KaboomDataByPlayerID finds entries by seat.
	/// </summary>
	[System.Serializable]
	public class KaboomData
	{
		public ID m_PlayerID;

		public KaboomOutput.OutputPlayerLight m_LightOutput;
	}

	private const float CHECK_TIME = 1f;

	[Tooltip("The maximum credits inserted before the popup appears. If set to 0 or less, it will not consider this parameter")]
	public int m_MaxCreditsInsert = 40;

	public List<KaboomData> m_KaboomData = new List<KaboomData>();

	/// <summary>
	/// Linear search that returns the first entry for the ID, or null when no entry was set up for
	/// that seat.
	/// </summary>
	private KaboomData KaboomDataByPlayerID(ID i_ID)
	{
		for (int i = 0; i < m_KaboomData.Count; i++)
		{
			if (m_KaboomData[i].m_PlayerID == i_ID)
			{
				return m_KaboomData[i];
			}
		}
		return null;
	}

	public ErrorType ArcadeError => m_ArcadeErrors;

	public string ErrorMessage => m_ErrorMessage;

	public int TotalPlayers => m_TotalPlayers;

	private System.Action m_OnErrorOpen;

	private System.Action m_OnErrorClose;

	private System.Action<ushort, ushort, ushort, ushort> m_OnCoinReceived;

	private float mf_LastOnFeederError;

	private ErrorType m_ArcadeErrors;

	private string m_ErrorMessage = string.Empty;

	/// <summary>
	/// Countdown in seconds between polls of empty ticket feeders while the error popup is open; it
	/// is reset to 1 after each poll.
	/// </summary>
	private float m_CheckTimers;

	/// <summary>
	/// Set when PushErrorPopup opens the popup and cleared in OnErrorPopupClose. While it is set,
	/// further pushes only change the error type the popup shows.
	/// </summary>
	private bool m_ErrorPopupOpen;

	/// <summary>
	/// Indexed by (int)ID; the helper methods map back with (ID)i for i in 0..2.
	/// </summary>
	private bool[] m_IsPlayerIsPlaying = new bool[3];

	private int m_TotalPlayers;

	/// <summary>
	/// Empty flags for the first three feeders. OnFeederEmpty fills them and CheckIsFeederEmpty
	/// clears them one at a time; the feeder error closes only once all three are false.
	/// </summary>
	private List<bool> m_EmptyTicketFeeder = new List<bool>(3)
	{
		false,
		false,
		false
	};

	/// <summary>
	/// The three seat keys are added in Start, so reading a flag by ID before Start runs throws
	/// KeyNotFoundException.
	/// </summary>
	[HideInInspector]
	public Dictionary<ID, bool> m_PlayersCanJoin = new Dictionary<ID, bool>(3);

	[HideInInspector]
	public bool m_InAttractMode;

	public override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// Registers with KaboomManager, the gameplay manager and the operator menu, so those
	/// singletons must already exist when this runs.
	/// </summary>
	private void Start()
	{
		CheatsManager.Instance.Register(GetType().ToString(), DrawCheats);
		KaboomManager.Instance.RegisterOnCoinEventCallback(OnCoinEvent);
		KaboomManager.Instance.RegisterOnFourFeedersEmptyEventCallback(OnFeederEmpty);
		KaboomManager.Instance.RegisterOnFourFeedersIsEmptyEventCallback(CheckIsFeederEmpty);
		KaboomManager.Instance.RegisterOnFeederErrorEventCallback(OnFeederError);
		ArcadeGameplayManager.Instance.RegisterOnPlayerReadyEventCallback(SetPlayerReady);
		OperatorMenu.Instance.RegisterOperatorPopupClose(CheckPaymentType);
		m_PlayersCanJoin.Add(ID.One, false);
		m_PlayersCanJoin.Add(ID.Two, false);
		m_PlayersCanJoin.Add(ID.Three, false);
		StartCoroutine(DelayCheckPaymentType());
	}

	/// <summary>
	/// Waits a single frame before applying the payment type to the feeders.
	/// </summary>
	private System.Collections.IEnumerator DelayCheckPaymentType()
	{
		yield return null;
		CheckPaymentType();
	}

	private void Update()
	{
		// The timer is shared, so it counts down once per empty feeder each frame. With two empty
		// feeders it runs out after about half a second, and only the feeder the loop is on at
		// that moment is queried.
		if (m_ErrorPopupOpen)
		{
			for (int i = 0; i < 3; i++)
			{
				if (m_EmptyTicketFeeder[i])
				{
					m_CheckTimers -= Time.deltaTime;
					if (m_CheckTimers <= 0f)
					{
						m_CheckTimers = CHECK_TIME;
						KaboomManager.Instance.IsTicketFeederEmpty(i);
					}
				}
			}
		}
		// Keyboard shortcuts: M asks for 2 tickets for player One, subject to GiveTicket's mode
		// checks, and R asks the gameplay manager to return to start.
		if (Input.GetKeyDown(KeyCode.M))
		{
			GiveTicket(ID.One, 2);
		}
		if (Input.GetKeyDown(KeyCode.R))
		{
			ArcadeGameplayManager.Instance.OnCheatReturnToStart();
		}
	}

	/// <summary>
	/// Each Exists check avoids touching a singleton that has already been destroyed during
	/// teardown.
	/// </summary>
	public override void OnDestroy()
	{
		base.OnDestroy();
		if (KaboomManager.Exists())
		{
			KaboomManager.Instance.UnregisterOnFourFeedersEmptyEventCallback(OnFeederEmpty);
			KaboomManager.Instance.UnregisterOnFourFeedersIsEmptyEventCallback(CheckIsFeederEmpty);
			KaboomManager.Instance.UnregisterOnCoinEventCallback(OnCoinEvent);
		}
		if (ArcadeGameplayManager.Exists())
		{
			ArcadeGameplayManager.Instance.UnregisterOnPlayerReadyEventCallback(SetPlayerReady);
		}
		if (OperatorMenu.Exists())
		{
			OperatorMenu.Instance.UnregisterOperatorPopupClose(CheckPaymentType);
		}
	}

	/// <summary>
	/// Throws IndexOutOfRangeException for an ID whose int value is 3 or more.
	/// </summary>
	public bool IsPlayerPlaying(ID i_ID)
	{
		return m_IsPlayerIsPlaying[(int)i_ID];
	}

	public bool IsAnyPlayerReady()
	{
		for (int i = 0; i < m_IsPlayerIsPlaying.Length; i++)
		{
			if (m_IsPlayerIsPlaying[i])
			{
				return true;
			}
		}
		return false;
	}

	public bool AllPlayerPlaying()
	{
		for (int i = 0; i < m_IsPlayerIsPlaying.Length; i++)
		{
			if (!m_IsPlayerIsPlaying[i])
			{
				return false;
			}
		}
		return true;
	}

	public int ActivePlayerCount()
	{
		int activeCount = 0;
		for (int i = 0; i < m_IsPlayerIsPlaying.Length; i++)
		{
			if (m_IsPlayerIsPlaying[i])
			{
				activeCount++;
			}
		}
		return activeCount;
	}

	/// <summary>
	/// Returns the playing seats in seat order as a new list on each call; for example, seats 0 and
	/// 2 playing gives [(ID)0, (ID)2].
	/// </summary>
	public List<ID> GetListOfPlayer()
	{
		List<ID> players = new List<ID>();
		for (int i = 0; i < m_IsPlayerIsPlaying.Length; i++)
		{
			if (m_IsPlayerIsPlaying[i])
			{
				players.Add((ID)i);
			}
		}
		return players;
	}

	public List<ID> GetListOfOtherPlayer(ID i_PlayerToExclude)
	{
		List<ID> otherPlayers = new List<ID>();
		for (int i = 0; i < m_IsPlayerIsPlaying.Length; i++)
		{
			if (m_IsPlayerIsPlaying[i] && i_PlayerToExclude != (ID)i)
			{
				otherPlayers.Add((ID)i);
			}
		}
		return otherPlayers;
	}

	/// <summary>
	/// The seat is marked playing before PlayerJoined fires, so listeners that query
	/// IsPlayerPlaying already see it.
	/// </summary>
	public void SetPlayerReady(ID i_ID)
	{
		m_IsPlayerIsPlaying[(int)i_ID] = true;
		m_TotalPlayers++;
		// Counts joins, not the seats playing now. It stays within 0..4, and only ResetPlayers
		// sets it back to 0; SetPlayerExit leaves it alone.
		m_TotalPlayers = Mathf.Clamp(m_TotalPlayers, 0, 4);
		EventManager<ID>.TriggerEvent(BaseMessage.PlayerJoined.ToString(), i_ID);
		ScoreManager.Instance.StartNewGame(i_ID);
		RecheckPlayerCanJoin(i_ID);
		// The log and the join sound are skipped while the demo is loaded. Each of the first three
		// seats has its own sound, and any other ID plays nothing.
		if (!ArcadeGameplayManager.Instance.DemoModeloaded)
		{
			Debug.Log("Player Ready, ID : " + i_ID.ToString());
			switch (i_ID)
			{
			case ID.One:
				AudioManager.Instance.Play(AudioID_Global.ui_player_joins_lizzie);
				break;
			case ID.Two:
				AudioManager.Instance.Play(AudioID_Global.ui_player_joins_george);
				break;
			case ID.Three:
				AudioManager.Instance.Play(AudioID_Global.ui_player_joins_ralph);
				break;
			}
		}
	}

	/// <summary>
	/// Refreshes the partner seat's flag, not the joining seat's: One and Two update each other,
	/// and Three and Four update each other. A partner is allowed when its own count covers
	/// CreditsPerGame; for example, 3 coins at 2 per game gives true.
	/// </summary>
	private void RecheckPlayerCanJoin(ID i_ID)
	{
		switch (i_ID)
		{
		case ID.One:
			m_PlayersCanJoin[ID.Two] = (GetPlayerCoinAmount(ID.Two) >= OperatorMenu.Instance.CreditsPerGame);
			break;
		case ID.Two:
			m_PlayersCanJoin[ID.One] = (GetPlayerCoinAmount(ID.One) >= OperatorMenu.Instance.CreditsPerGame);
			break;
		case ID.Three:
			m_PlayersCanJoin[ID.Four] = (GetPlayerCoinAmount(ID.Four) >= OperatorMenu.Instance.CreditsPerGame);
			break;
		case ID.Four:
			m_PlayersCanJoin[ID.Three] = (GetPlayerCoinAmount(ID.Three) >= OperatorMenu.Instance.CreditsPerGame);
			break;
		}
		Debug.Log("ID : " + i_ID + " / Can Join : " + m_PlayersCanJoin[i_ID]);
	}

	/// <summary>
	/// Clears the playing flag and resets the seat in the gameplay manager; m_TotalPlayers and the
	/// can-join flag keep their values.
	/// </summary>
	public void SetPlayerExit(ID i_ID)
	{
		m_IsPlayerIsPlaying[(int)i_ID] = false;
		ArcadeGameplayManager.Instance.ResetPlayers(i_ID);
		EventManager<ID>.TriggerEvent(BaseMessage.PlayerQuit.ToString(), i_ID);
	}

	/// <summary>
	/// Recomputes m_PlayersCanJoin from the current coins and always returns false. In free-game
	/// mode nothing changes. Without sharing, each seat is judged on its own count. With sharing,
	/// all three seats are allowed once the pooled total reaches CreditsPerGame, and that branch
	/// never clears a flag.
	/// </summary>
	public bool CheckIfPlayerIsReady()
	{
		if (!OperatorMenu.Instance.IsFreeGameMode)
		{
			if (!OperatorMenu.Instance.IsCreditsSharingEnabled)
			{
				for (int i = 0; i < m_PlayersCanJoin.Count; i++)
				{
					m_PlayersCanJoin[(ID)i] = (GetPlayerCoinAmount((ID)i) >= OperatorMenu.Instance.CreditsPerGame);
				}
			}
			else if (ArcadeManager.Instance.GetTotalCoinCount() >= OperatorMenu.Instance.CreditsPerGame)
			{
				if (!m_PlayersCanJoin[ID.Two])
				{
					m_PlayersCanJoin[ID.Two] = true;
				}
				if (!m_PlayersCanJoin[ID.One])
				{
					m_PlayersCanJoin[ID.One] = true;
				}
				if (!m_PlayersCanJoin[ID.Three])
				{
					m_PlayersCanJoin[ID.Three] = true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Free-game mode yields false here. Without sharing, the seat's own coins decide; with
	/// sharing, every seat is judged on the pooled total.
	/// </summary>
	public bool CheckIfPlayerCanJoin(ID i_ID)
	{
		bool result = false;
		if (!OperatorMenu.Instance.IsFreeGameMode)
		{
			if (!OperatorMenu.Instance.IsCreditsSharingEnabled)
			{
				result = (GetPlayerCoinAmount(i_ID) >= OperatorMenu.Instance.CreditsPerGame);
			}
			else
			{
				Debug.LogError("CREDITS SHARING HERE!!");
				if (i_ID == ID.One)
				{
					result = (ArcadeManager.Instance.GetTotalCoinCount() >= OperatorMenu.Instance.CreditsPerGame);
				}
				else if (i_ID == ID.Two)
				{
					result = (ArcadeManager.Instance.GetTotalCoinCount() >= OperatorMenu.Instance.CreditsPerGame);
				}
				else if (i_ID == ID.Three)
				{
					result = (ArcadeManager.Instance.GetTotalCoinCount() >= OperatorMenu.Instance.CreditsPerGame);
				}
				else
				{
					result = (ArcadeManager.Instance.GetTotalCoinCount() >= OperatorMenu.Instance.CreditsPerGame);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Deducts one game by writing the new count; for example, 5 coins at 2 per game leaves 3.
	/// Free-game mode deducts nothing.
	/// </summary>
	public void PlayerDoJoin(ID i_ID)
	{
		if (!OperatorMenu.Instance.IsFreeGameMode)
		{
			int remainingCoins = GetPlayerCoinAmount(i_ID) - OperatorMenu.Instance.CreditsPerGame;
			UpdateCoins(i_ID, remainingCoins);
		}
	}

	/// <summary>
	/// Clears the playing and can-join flags of the three seats and zeroes m_TotalPlayers; coin
	/// counts are not touched.
	/// </summary>
	public void ResetPlayers()
	{
		DifficultyManager.Instance.ClearPlayers();
		m_IsPlayerIsPlaying[0] = false;
		m_IsPlayerIsPlaying[1] = false;
		m_IsPlayerIsPlaying[2] = false;
		m_PlayersCanJoin[ID.One] = false;
		m_PlayersCanJoin[ID.Two] = false;
		m_PlayersCanJoin[ID.Three] = false;
		m_TotalPlayers = 0;
	}

	/// <summary>
	/// Tickets are dispensed only in redemption mode, outside free play and for a positive amount.
	/// Otherwise this returns false without contacting the feeder; when it does call the feeder, it
	/// passes on the feeder's result.
	/// </summary>
	public bool GiveTicket(ID i_Player, int i_TicketAmount)
	{
		if (OperatorMenu.Instance.IsRedemptionMode() && !OperatorMenu.Instance.IsFreeGameMode && i_TicketAmount > 0)
		{
			Debug.LogError(string.Format("GIVE {0} TICKETS TO PLAYER {1}", i_TicketAmount, i_Player));
			return KaboomManager.Instance.GiveTicketsToFeeder((ushort)i_Player, (ushort)i_TicketAmount, false);
		}
		return false;
	}

	public void GetTicketsOwed(ref ushort i_Tickets1, ref ushort i_Tickets2, ref ushort i_Tickets3, ref ushort i_Tickets4)
	{
		KaboomManager.Instance.GetTicketsOwed(ref i_Tickets1, ref i_Tickets2, ref i_Tickets3, ref i_Tickets4);
	}

	/// <summary>
	/// True for any held error, not only feeder faults.
	/// </summary>
	public bool FeederHasError()
	{
		return m_ArcadeErrors != ErrorType.NONE;
	}

	public bool IsTicketFeederBusy()
	{
		return KaboomManager.Instance.IsTicketFeederBusy();
	}

	public void ResetTicketFeeder()
	{
		KaboomManager.Instance.ResetTicketFeeder(true);
	}

	/// <summary>
	/// Outside demo mode, records one game and CreditsPerGame credits in the operator stats and
	/// saves at once.
	/// </summary>
	public void AddNewGameToStats()
	{
		if (!ArcadeGameplayManager.Instance.DemoModeloaded)
		{
			OperatorMenu.Instance.AddGame();
			OperatorMenu.Instance.AddCredits(OperatorMenu.Instance.CreditsPerGame);
			SaveGameManager.Instance.SaveAllData();
		}
	}

	/// <summary>
	/// A continue that is taken is also charged CreditsPerGame credits in the stats.
	/// </summary>
	public void AddContinueTakenToStats(bool i_SinglePlayer)
	{
		if (!ArcadeGameplayManager.Instance.DemoModeloaded)
		{
			OperatorMenu.Instance.AddContinueTaken(i_SinglePlayer);
			OperatorMenu.Instance.AddCredits(OperatorMenu.Instance.CreditsPerGame);
			SaveGameManager.Instance.SaveAllData();
		}
	}

	public void AddContinueOfferedToStats(bool i_SinglePlayer)
	{
		if (!ArcadeGameplayManager.Instance.DemoModeloaded)
		{
			OperatorMenu.Instance.AddContinueOffered(i_SinglePlayer);
			SaveGameManager.Instance.SaveAllData();
		}
	}

	/// <summary>
	/// Gathers the game time cut to whole seconds, the jackpot as 0 or 1, the continues summed over
	/// all seats and each seat's scaled tickets. It queues them as one metric and sends it. A seat
	/// without score info reports -1 tickets and adds no continues.
	/// </summary>
	public void SendMetrics()
	{
		int gameTime = (int)ArcadeGameplayManager.Instance.GameTime;
		int jackpotWon = ArcadeGameplayManager.Instance.JackpotWon ? 1 : 0;
		int[] playerTickets = new int[3]
		{
			-1,
			-1,
			-1
		};
		int totalContinues = 0;
		for (int i = 0; i < 3; i++)
		{
			playerTickets[i] = -1;
			ScoreManager.ScoreInfos playerScoreInfos = ScoreManager.Instance.GetPlayerScoreInfos((ID)i);
			if (playerScoreInfos != null)
			{
				playerTickets[i] = playerScoreInfos.ScaledTicket;
				totalContinues += playerScoreInfos.m_NumberOfContinue;
			}
		}
		Debug.Log("-----------------------------------------------------------------------");
		Debug.Log("Send Metrics Requested");
		Debug.Log("Game Time: " + gameTime);
		Debug.Log("Jackpot Won: " + jackpotWon);
		Debug.Log("Continues: " + totalContinues);
		Debug.Log("Player 1 Tickets: " + playerTickets[0]);
		Debug.Log("Player 2 Tickets: " + playerTickets[1]);
		Debug.Log("Player 3 Tickets: " + playerTickets[2]);
		Debug.Log("-----------------------------------------------------------------------");
		MetricManager.Instance.AddMetric(ValnorexMetricIDs.SMID_PAIDGAME_STATS, new object[6]
		{
			gameTime,
			jackpotWon,
			totalContinues,
			playerTickets[0],
			playerTickets[1],
			playerTickets[2]
		});
		MetricManager.Instance.SendMetrics(true);
	}

	/// <summary>
	/// Does nothing while another error is held, so it never replaces a feeder or board error.
	/// </summary>
	public void NotifyTooManyCredits()
	{
		if (!FeederHasError())
		{
			m_ArcadeErrors = ErrorType.TooManyCredits;
			PushErrorPopup(ErrorType.TooManyCredits);
		}
	}

	public int GetPlayerCoinAmount(ID i_PlayerID)
	{
		return KaboomManager.Instance.GetCoinCount(i_PlayerID);
	}

	public int GetTotalCoinCount()
	{
		return KaboomManager.Instance.GetTotalCoinCount();
	}

	/// <summary>
	/// The left group is seats One and Two and the right group is Three and Four, the same pairs
	/// RecheckPlayerCanJoin uses.
	/// </summary>
	public int GetLeftGroupCoinCount()
	{
		return GetPlayerCoinAmount(ID.One) + GetPlayerCoinAmount(ID.Two);
	}

	public int GetRightGroupCoinCount()
	{
		return GetPlayerCoinAmount(ID.Three) + GetPlayerCoinAmount(ID.Four);
	}

	/// <summary>
	/// True when no coins are held across all seats.
	/// </summary>
	public bool IsCoinFeederEmpty()
	{
		return KaboomManager.Instance.GetTotalCoinCount() == 0;
	}

	public bool BackupCoins()
	{
		return KaboomManager.Instance.BackupCoins();
	}

	/// <summary>
	/// Overwrites the seat's count with the given value cast to ushort.
	/// </summary>
	public void UpdateCoins(ID i_ID, int i_Coins)
	{
		KaboomManager.Instance.SetCoinCount((int)i_ID, (ushort)i_Coins);
	}

	/// <summary>
	/// Without sharing, takes CreditsPerGame from the seat and blocks the seat once fewer coins
	/// remain; for example, 3 coins at 2 per game leaves 1, so the flag turns false. With sharing,
	/// takes from the pool and only ever sets the flags of the seat's pair to true.
	/// </summary>
	public void DecrementCoins(ID i_ID)
	{
		ushort creditsPerGame = (ushort)OperatorMenu.Instance.CreditsPerGame;
		if (!OperatorMenu.Instance.IsCreditsSharingEnabled)
		{
			KaboomManager.Instance.DecrementCoinCount(i_ID, creditsPerGame);
			if (GetPlayerCoinAmount(i_ID) < creditsPerGame)
			{
				m_PlayersCanJoin[i_ID] = false;
			}
		}
		else
		{
			KaboomManager.Instance.DecrementTotalCoinCount(creditsPerGame);
			if (i_ID == ID.One || i_ID == ID.Two)
			{
				m_PlayersCanJoin[ID.One] = (m_PlayersCanJoin[ID.One] ? true : (GetPlayerCoinAmount(ID.One) >= creditsPerGame));
				m_PlayersCanJoin[ID.Two] = (m_PlayersCanJoin[ID.Two] ? true : (GetPlayerCoinAmount(ID.Two) >= creditsPerGame));
			}
			else
			{
				m_PlayersCanJoin[ID.Three] = (m_PlayersCanJoin[ID.Three] ? true : (GetPlayerCoinAmount(ID.Three) >= creditsPerGame));
				m_PlayersCanJoin[ID.Four] = (m_PlayersCanJoin[ID.Four] ? true : (GetPlayerCoinAmount(ID.Four) >= creditsPerGame));
			}
		}
		EventManager.TriggerEvent(BaseMessage.DecrementCoins.ToString());
	}

	public void RegisterCoinReceived(System.Action<ushort, ushort, ushort, ushort> i_OnCoinReceived)
	{
		m_OnCoinReceived += i_OnCoinReceived;
	}

	public void UnregisterCoinReceived(System.Action<ushort, ushort, ushort, ushort> i_OnCoinReceived)
	{
		m_OnCoinReceived -= i_OnCoinReceived;
	}

	/// <summary>
	/// Refreshes the join flags first. For each of the first three seats whose reported value is
	/// positive, it plays the credit-enough sound when the count exactly equals CreditsPerGame and
	/// the plain insert sound otherwise. At 2 per game, the second coin plays credit-enough and the
	/// third plays the plain sound. It then checks the credit limit and forwards all four values to
	/// subscribers.
	/// </summary>
	public void OnCoinEvent(ushort aUn16CoinCount1, ushort aUn16CoinCount2, ushort aUn16CoinCount3, ushort aUn16CoinCount4)
	{
		CheckIfPlayerIsReady();
		AudioID_Global creditInsertedSound = AudioID_Global.ui_credit_inserted;
		AudioID_Global creditEnoughSound = AudioID_Global.ui_credit_enough;
		List<ushort> coinCounts = new List<ushort>();
		coinCounts.Add(aUn16CoinCount1);
		coinCounts.Add(aUn16CoinCount2);
		coinCounts.Add(aUn16CoinCount3);
		for (int i = 0; i < coinCounts.Count; i++)
		{
			if (coinCounts[i] > 0)
			{
				int playerCoinAmount = GetPlayerCoinAmount((ID)i);
				if (playerCoinAmount == OperatorMenu.Instance.CreditsPerGame)
				{
					AudioManager.Instance.Play(creditEnoughSound);
				}
				else
				{
					AudioManager.Instance.Play(creditInsertedSound);
				}
			}
		}
		CheckNewJerseySetting();
		if (m_OnCoinReceived != null)
		{
			m_OnCoinReceived(aUn16CoinCount1, aUn16CoinCount2, aUn16CoinCount3, aUn16CoinCount4);
		}
	}

	/// <summary>
	/// Records which of the first three feeders are empty and ignores the fourth. OutOfTickets is
	/// set only when no FeederError is held, so a feeder fault keeps priority. No popup is shown
	/// here.
	/// </summary>
	private void OnFeederEmpty(bool i_Empty1, bool i_Empty2, bool i_Empty3, bool i_Empty4)
	{
		Debug.LogError("ArcadeManager -> OutOfTickets!");
		m_EmptyTicketFeeder[0] = i_Empty1;
		m_EmptyTicketFeeder[1] = i_Empty2;
		m_EmptyTicketFeeder[2] = i_Empty3;
		if (m_ArcadeErrors != ErrorType.FeederError)
		{
			m_ArcadeErrors = ErrorType.OutOfTickets;
		}
	}

	/// <summary>
	/// A report that the feeder is not empty clears that feeder's flag. Once no flags remain, the
	/// error closes without resetting the feeder.
	/// </summary>
	public void CheckIsFeederEmpty(int i_FeederID, bool i_IsEmpty)
	{
		Debug.Log("Feeder " + i_FeederID + " is no longer empty: " + i_IsEmpty);
		if (!i_IsEmpty)
		{
			if (m_EmptyTicketFeeder[i_FeederID])
			{
				m_EmptyTicketFeeder[i_FeederID] = false;
			}
			CheckFeederStatus();
		}
	}

	private void CheckFeederStatus()
	{
		bool noFeederEmpty = true;
		for (int i = 0; i < m_EmptyTicketFeeder.Count; i++)
		{
			if (m_EmptyTicketFeeder[i])
			{
				Debug.Log("Feeder " + i + " is still empty!");
				noFeederEmpty = false;
				break;
			}
		}
		if (noFeederEmpty)
		{
			CloseFeederError(false);
		}
	}

	/// <summary>
	/// Turns feeder events off for electronic tickets and on otherwise; this also runs each time
	/// the operator popup closes.
	/// </summary>
	private void CheckPaymentType()
	{
		if (OperatorMenu.Instance.IsElectronicTicket())
		{
			KaboomManager.Instance.SetFeederEvents(false);
		}
		else
		{
			KaboomManager.Instance.SetFeederEvents(true);
		}
	}

	/// <summary>
	/// OnErrorPopupClose runs only when the popup window is found; otherwise m_ArcadeErrors keeps
	/// its value even though the flags are cleared.
	/// </summary>
	public void CloseFeederError(bool i_Reset = true)
	{
		for (int i = 0; i < 3; i++)
		{
			m_EmptyTicketFeeder[i] = false;
		}
		if (i_Reset)
		{
			ResetTicketFeeder();
		}
		ErrorPopup errorPopup = WindowManager.Instance.GetWindow(WindowID.ID.ErrorPopup) as ErrorPopup;
		if (errorPopup != null)
		{
			errorPopup.Close(true);
			OnErrorPopupClose();
		}
	}

	/// <summary>
	/// Only records the fault, which overrides any other held error, including OutOfTickets;
	/// CheckTicketFeeder shows it.
	/// </summary>
	private void OnFeederError()
	{
		Debug.LogError("ArcadeManager -> OnFeederError");
		if (m_ArcadeErrors != ErrorType.FeederError)
		{
			m_ArcadeErrors = ErrorType.FeederError;
		}
	}

	/// <summary>
	/// Shows the popup for a held feeder fault or ticket shortage and ignores any other error.
	/// </summary>
	public void CheckTicketFeeder()
	{
		if (m_ArcadeErrors == ErrorType.FeederError)
		{
			PushErrorPopup(ErrorType.FeederError);
		}
		else if (m_ArcadeErrors == ErrorType.OutOfTickets)
		{
			PushErrorPopup(ErrorType.OutOfTickets);
		}
	}

	/// <summary>
	/// Replaces any held error with BoardError when the board is not connected.
	/// </summary>
	public void CheckBoard()
	{
		if (!KaboomManager.Instance.IsKaboomConnected())
		{
			m_ArcadeErrors = ErrorType.BoardError;
			PushErrorPopup(m_ArcadeErrors);
		}
	}

	/// <summary>
	/// Raises the too-many-credits error only when the operator setting is on, at least 40 coins
	/// are held in total, no error popup is showing, and the game is in its attract or demo state.
	/// </summary>
	public void CheckNewJerseySetting()
	{
		if (OperatorMenu.Instance.IsNewJersey && GetTotalCoinCount() >= 40 && WindowManager.Instance.GetWindow(WindowID.ID.ErrorPopup) == null && (ArcadeGameplayManager.Instance.CurrentState == ArcadeGameplayManager.State.MenuState || ArcadeGameplayManager.Instance.CurrentState == ArcadeGameplayManager.State.DemoState))
		{
			NotifyTooManyCredits();
		}
	}

	/// <summary>
	/// Zeroes the counts at indices 0 to 3 and informs the operator menu.
	/// </summary>
	public void ClearCredits()
	{
		KaboomManager.Instance.SetCoinCount(0, 0);
		KaboomManager.Instance.SetCoinCount(1, 0);
		KaboomManager.Instance.SetCoinCount(2, 0);
		KaboomManager.Instance.SetCoinCount(3, 0);
		OperatorMenu.Instance.OnCreditsCleared();
	}

	public void RegisterErrorOpen(System.Action i_ErrorOpen)
	{
		m_OnErrorOpen += i_ErrorOpen;
	}

	public void UnregisterErrorOpen(System.Action i_ErrorOpen)
	{
		m_OnErrorOpen -= i_ErrorOpen;
	}

	public void RegisterErrorClose(System.Action i_ErrorClose)
	{
		m_OnErrorClose += i_ErrorClose;
	}

	public void UnregisterErrorClose(System.Action i_ErrorClose)
	{
		m_OnErrorClose -= i_ErrorClose;
	}

	/// <summary>
	/// A too-many-credits error ends by dropping all seats and clearing every coin. Any error then
	/// returns to NONE, and close listeners are notified.
	/// </summary>
	public void OnErrorPopupClose()
	{
		if (m_ArcadeErrors == ErrorType.TooManyCredits)
		{
			ResetPlayers();
			ClearCredits();
		}
		m_ArcadeErrors = ErrorType.NONE;
		m_ErrorPopupOpen = false;
		if (m_OnErrorClose != null)
		{
			m_OnErrorClose();
		}
	}

	/// <summary>
	/// On the first call, it creates the window if none exists, firing the open listeners only in
	/// that case, and returns the popup. While already open, it only changes the error shown and
	/// returns null.
	/// </summary>
	private ErrorPopup PushErrorPopup(ErrorType i_ErrorType, System.Action i_CloseCallback = null)
	{
		if (!m_ErrorPopupOpen)
		{
			m_ErrorPopupOpen = true;
			Debug.LogError("PushErrorPopup, ErrorType => " + i_ErrorType);
			ErrorPopup errorPopup = WindowManager.Instance.GetWindow(WindowID.ID.ErrorPopup) as ErrorPopup;
			if (errorPopup == null)
			{
				WindowManager.Instance.AddWindow(WindowID.ID.ErrorPopup, null);
				errorPopup = (WindowManager.Instance.GetWindow(WindowID.ID.ErrorPopup) as ErrorPopup);
				if (m_OnErrorOpen != null)
				{
					m_OnErrorOpen();
				}
			}
			if (errorPopup != null)
			{
				errorPopup.Setup(i_ErrorType);
			}
			return errorPopup;
		}
		ErrorPopup openErrorPopup = WindowManager.Instance.GetWindow(WindowID.ID.ErrorPopup) as ErrorPopup;
		if (openErrorPopup != null)
		{
			openErrorPopup.Setup(i_ErrorType);
		}
		return null;
	}

	/// <summary>
	/// Does nothing unless PushErrorPopup opened a popup; the error state is cleared even if the
	/// window is already gone.
	/// </summary>
	public void CloseErrorPopup()
	{
		if (m_ErrorPopupOpen)
		{
			ErrorPopup errorPopup = WindowManager.Instance.GetWindow(WindowID.ID.ErrorPopup) as ErrorPopup;
			if (errorPopup != null)
			{
				errorPopup.Close(true);
			}
			OnErrorPopupClose();
		}
	}

	/// <summary>
	/// Registered with the cheats manager in Start; draws nothing and reports true.
	/// </summary>
	private bool DrawCheats()
	{
		return true;
	}
}
