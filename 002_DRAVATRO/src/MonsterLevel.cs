/*
 * Tracks one monster's level and its vitamin gauge, and applies the matching per-level stats and
 * body scale. Vitamins come in through AddMegavitamin and the MegavitaminAmount setter. When the
 * gauge reaches the current level's threshold, the setter either raises Level or, at the last
 * level, flags the jackpot and refreshes every monster's difficulty rates. Update drains the gauge
 * every frame through SetVitaminLoss until the jackpot is reached. Level changes reach
 * MonsterStateMachine and the HUD through the public delegates and the HUD window, and stats are
 * reloaded when a global StatsChange event arrives.
 */
using UnityEngine;
using UnityEngine.Events;
using LedDisplay;
using DRAVATRO;

public class MonsterLevel : MonoBehaviour
{
	[SerializeField]
	private int						m_Level;
	/// <summary>
	/// Gauge value. The setter can raise it, and SetVitaminLoss lowers it but never below 0. The
	/// level-up and HUD logic runs only when the value is assigned through MegavitaminAmount.
	/// </summary>
	private float					m_MegavitaminAmount;

	[System.Serializable]
	private class Data
	{
		public GameObject		m_GO;
		public EdgeDetection 	m_EdgeDetection;
	}
	[SerializeField]
	private Data[] 				m_Datas;

	public MonsterStatsData.MonsterStats 		m_Stats;
	private GameSettings						m_Settings;
	private Monster								m_Monster;

	public enum BaseMessage
	{
		StatsChange,
	}

	public delegate void LevelIncreased();
	public delegate void MegavitaminChanged();
	public delegate void MegavitaminCollected();
	public delegate void JackpotObtained();

	public LevelIncreased						OnLevelIncreased;
	public MegavitaminChanged					OnMegavitaminChanged;
	public MegavitaminCollected					OnMegavitaminCollected;
	public JackpotObtained						OnJackpotObtained;

	private bool								m_JackpotLevelReached;
	/// <summary>
	/// These defaults hold until RefreshDifficultyRates runs in Start, and both rates are only read
	/// once the monster is at its max level.
	/// </summary>
	private float 								m_MegavitaminIncrementRate = 1.0f;
	private float 								m_MegavitaminDecrementRate = 0.5f;

	public bool 								JackpotLevelReached { get { return m_JackpotLevelReached; } }

	public int 									Level
	{
		get { return m_Level; }
		// The value is clamped to the range 0 to Count - 1, so with three stats entries a value of
		// 5 becomes level 2. OnLevelIncreased fires on every assignment, even when the level is
		// unchanged, and only the HUD evolve step depends on a real change.
		private set
		{
			var levelIncreased = value != m_Level;

			m_Level = Mathf.Clamp(value, 0, (m_Settings.m_MonsterStatsData.m_MonsterStatsList.Count - 1));
			m_Stats = m_Settings.m_MonsterStatsData.m_MonsterStatsList[m_Level];

			m_Monster.MonsterAnimator.SetFloat("Attack.Level", m_Level);
			if (OnLevelIncreased != null)
				OnLevelIncreased();

			if (!levelIncreased)
				return;

			ArcadeHUDWindow HUD = (ArcadeHUDWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.HUDWindow);
			if (HUD != null)
			{
				// Only landing on level 1 or 2 triggers the HUD evolve effect, while level 0 and
				// any higher index skip it.
				switch( m_Level )
				{
					case 1:
					case 2:
						HUD.GetPlayerHUD(m_Monster.m_MonsterID).OnEvolve();
						break;
					default:
						break;
				}
			}
		}
	}

	public bool 								IsMaxLevel { get { return m_Level >= (m_Settings.m_MonsterStatsData.m_MonsterStatsList.Count - 1); } }

	/// <summary>
	/// This goes through the Level setter, so clamping, the events and the HUD evolve all run, and
	/// then the new size is applied to the scaled body and the colliders.
	/// </summary>
	private void ForceSetLevel(int i_Level)
	{
		Level = i_Level;
		m_Monster.MonsterStateMachine.ScaledObject.localScale = new Vector3(m_Stats.m_Size, m_Stats.m_Size, m_Stats.m_Size);
		m_Monster.MonsterStateMachine.ChangeScale(new Vector3(m_Stats.m_Size, m_Stats.m_Size, m_Stats.m_Size));
	}

	/// <summary>
	/// This skips clamping and all events, so i_Level must be a valid index into the stats list or
	/// the lookup throws.
	/// </summary>
	public void ForceSetLevel_NoEffect(int i_Level)
	{
		m_Level = i_Level;
		m_Stats = m_Settings.m_MonsterStatsData.m_MonsterStatsList[m_Level];
		m_Monster.MonsterStateMachine.ScaledObject.localScale = new Vector3(m_Stats.m_Size, m_Stats.m_Size, m_Stats.m_Size);
		m_Monster.MonsterStateMachine.ChangeScale(new Vector3(m_Stats.m_Size, m_Stats.m_Size, m_Stats.m_Size));
		m_Monster.MonsterAnimator.SetFloat("Attack.Level", m_Level);
	}

	/// <summary>
	/// Awake calls this, so m_Settings and m_Monster have to be assigned before it and the stats
	/// list must hold at least one entry.
	/// </summary>
	public void ResetLevel()
	{
		m_Level = 0;
		m_Stats = m_Settings.m_MonsterStatsData.m_MonsterStatsList[0];
		m_Monster.MonsterStateMachine.ScaledObject.localScale = new Vector3(m_Stats.m_Size, m_Stats.m_Size, m_Stats.m_Size);
		m_Monster.MonsterStateMachine.ChangeScale(new Vector3(m_Stats.m_Size, m_Stats.m_Size, m_Stats.m_Size));
		m_Monster.MonsterAnimator.SetFloat("Attack.Level", m_Level);
	}

	/// <summary>
	/// Reloads the stats for the current level and reapplies their size, which picks up edits made
	/// to the stats asset while the game runs.
	/// </summary>
	private void StatsChange()
	{
		m_Stats = m_Settings.m_MonsterStatsData.m_MonsterStatsList[m_Level];
		m_Monster.MonsterStateMachine.ScaledObject.localScale = new Vector3(m_Stats.m_Size, m_Stats.m_Size, m_Stats.m_Size);
		m_Monster.MonsterStateMachine.ChangeScale(new Vector3(m_Stats.m_Size, m_Stats.m_Size, m_Stats.m_Size));
	}

	public float MegavitaminAmount
	{
		get { return m_MegavitaminAmount; }
		set
		{
			m_MegavitaminAmount = value;

			// Example: with m_MegavitaminToLevelUp at 100 and three stats entries, an amount of
			// 100 at level 0 raises the level to 1, while at level 2 it wins the jackpot instead.
			// The amount is not reduced here.
			if (m_MegavitaminAmount >= m_Stats.m_MegavitaminToLevelUp)
			{
				if (m_Level < (m_Settings.m_MonsterStatsData.m_MonsterStatsList.Count - 1))
				{
					Level++;
				}
				else
				{
					m_JackpotLevelReached = true;

					if ( OnJackpotObtained != null )
						OnJackpotObtained();

					Singleton<OperatorMenu>.Instance.WinJackpot();
					RefreshAllDifficultyRates();
				}
			}

			// The collected events fire after any level or jackpot handling, and only while the
			// amount is above zero, so setting it to 0 raises only OnMegavitaminChanged.
			if (m_MegavitaminAmount > 0.0f)
			{
				ArcadeHUDWindow HUD = (ArcadeHUDWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.HUDWindow);
				if (HUD != null)
					HUD.GetPlayerHUD(m_Monster.m_MonsterID).OnCrisprCollected();
				if (OnMegavitaminCollected != null)
					OnMegavitaminCollected();
			}
			if (OnMegavitaminChanged != null)
				OnMegavitaminChanged();
		}
	}

	/// <summary>
	/// Requires m_Datas to have at least one entry.
	/// </summary>
	public EdgeDetection LeapBuilding { get { return m_Datas[0].m_EdgeDetection; } }

	void Awake()
	{
		m_Settings = FindObjectOfType<GameSettings>();
		m_Monster = gameObject.GetComponent<Monster>();
		EventManager.StartListening( BaseMessage.StatsChange.ToString(), StatsChange );
		ResetLevel();
	}

	void Start()
	{
		RefreshDifficultyRates();
		EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerJoined.ToString(), OnJoined);
	}

	void OnDestroy()
	{
		EventManager.StopListening( BaseMessage.StatsChange.ToString(), StatsChange );
		EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerJoined.ToString(), OnJoined);
	}

	void Update()
	{
		SetVitaminLoss();

		// Number keys 1 to 3 force levels 0 to 2 with full effects. Key 4 removes every
		// OnLevelIncreased subscriber, including the state machine's, before forcing level 2, so
		// no mutation is queued, and then grants the jackpot score and flag directly.
		if (Input.GetKeyDown(KeyCode.Alpha1))
			ForceSetLevel(0);
		if (Input.GetKeyDown(KeyCode.Alpha2))
			ForceSetLevel(1);
		if (Input.GetKeyDown(KeyCode.Alpha3))
			ForceSetLevel(2);
		if (Input.GetKeyDown(KeyCode.Alpha4))
		{
			OnLevelIncreased = null;
			ForceSetLevel(2);
			Singleton<ScoreManager>.Instance.AddToScore(Singleton<OperatorMenu>.Instance.JackpotTicket, m_Monster.m_MonsterID, Destructible.DestructibleType.None, Singleton<GameData>.Instance.GetMonsterByID(m_Monster.m_MonsterID).MonsterLevel.transform);
			m_JackpotLevelReached = true;
			if( OnJackpotObtained != null )
				OnJackpotObtained();
			GetComponent<MonsterStateMachine>().Jackpot();
		}
	}

	public void AddMegavitamin(float i_Amount)
	{
		if (!m_Monster.IsActiveAndAlive)
			return;
		// Below max level, the increment curve is sampled at the fixed point 0.5, and only at max
		// level does the difficulty-based rate apply. For example, an i_Amount of 10 with a
		// multiplier of 1.2 adds 12.
		var multiplier = Singleton<GameSettings>.Instance.m_GaugeIncrementRateCurve.Evaluate(0.5f);
		if (IsMaxLevel)
			multiplier = m_MegavitaminIncrementRate;
		MegavitaminAmount += i_Amount * multiplier;
	}

	/// <summary>
	/// Runs after a jackpot so that every active monster re-reads its rates at the operator menu's
	/// current difficulty.
	/// </summary>
	void RefreshAllDifficultyRates()
	{
		foreach( Monster monster in Singleton<GameData>.Instance.ActiveMonsters )
		{
			monster.MonsterLevel.RefreshDifficultyRates();
		}
	}

	public void RefreshDifficultyRates()
	{
		// Both gauge curves are sampled at the operator's current difficulty rate, and the results
		// are used only by monsters at max level.
		m_MegavitaminIncrementRate = Singleton<GameSettings>.Instance.m_GaugeIncrementRateCurve.Evaluate( Singleton<OperatorMenu>.Instance.CurrentDifficultyRate );
		m_MegavitaminDecrementRate = Singleton<GameSettings>.Instance.m_GaugeDecrementRateCurve.Evaluate( Singleton<OperatorMenu>.Instance.CurrentDifficultyRate );
	}

	void OnEvolvedOverlayAdded(BaseWindow i_Window)
	{
		MessageOverlay overlay = (MessageOverlay)i_Window;
		overlay.SetMessage(LocID.id_General_Evolved);
		// Places the overlay at the thorax's screen position, shifted by the shared overlay
		// offset.
		overlay.RectTransform.anchoredPosition = MessageOverlay.MESSAGE_OVERLAY_OFFSET + (Vector2)Camera.main.WorldToScreenPoint(m_Monster.MonsterStateMachine.Thorax.position);
	}

	void OnBonusModeActivatedOverlayAdded(BaseWindow i_Window)
	{
		MessageOverlay overlay = (MessageOverlay)i_Window;
		overlay.SetMessage(LocID.id_General_BonusModeActivated);
		overlay.RectTransform.anchoredPosition = MessageOverlay.MESSAGE_OVERLAY_OFFSET + (Vector2)Camera.main.WorldToScreenPoint(m_Monster.MonsterStateMachine.Thorax.position);
	}

	/// <summary>
	/// The drain per frame is m_MegavitaminLostPerSeconds times the multiplier times deltaTime. For
	/// example, 4 × 0.5 × 0.0167 removes about 0.033 per frame at 60 fps. Because the field is
	/// written directly, a drain never triggers level changes or collect events.
	/// </summary>
	void SetVitaminLoss()
	{
		if(JackpotLevelReached || !m_Monster.IsActiveAndAlive)
			return;
		var multiplier = Singleton<GameSettings>.Instance.m_GaugeDecrementRateCurve.Evaluate(0.5f);
		if (IsMaxLevel)
			multiplier = m_MegavitaminDecrementRate;
		m_MegavitaminAmount = Mathf.Max(
			m_MegavitaminAmount - (m_Stats.m_MegavitaminLostPerSeconds * multiplier * Time.deltaTime),
			0);

		if (OnMegavitaminChanged != null)
			OnMegavitaminChanged();
	}

	/// <summary>
	/// When this monster's ID joins, the jackpot flag is cleared so the gauge drain resumes.
	/// </summary>
	void OnJoined(ID i_ID)
	{
		if (i_ID == m_Monster.m_MonsterID)
			m_JackpotLevelReached = false;
	}
}
