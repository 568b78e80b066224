/*
 * Holds the threat value that sets how hard the game is and maps it onto the list of threat levels
 * in ThreatData. The value rises once per second while a game runs and monsters are alive, and
 * falls by a share when a monster dies. Every write goes through ThreatValue, which clamps the
 * value and notifies OnThreatChange. When the level index changes it also plays a sound on
 * increases and notifies OnThreatLevelChange. Other code reads CurrentThreatLevel for spawner and
 * window-enemy settings.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using GarleRex;

using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Tuning asset holding threat amounts per second and per destroyed thing, plus the ordered
/// per-level settings, which are edited through ThreatDataDrawer instead of the default inspector.
/// </summary>
[CreateAssetMenu(fileName = "ThreatData", menuName = "Data/Create Threat Data")]
public class ThreatData : ScriptableObject
{
    [Header("CHANGE ROAD")]
    public float m_ChangeRoad;

    [Header("THREAT BY SECONDS")]
    public float m_TimeIncrement;

    [Header("BUILDING")]
    public float m_BuildingDestroy;
    public float m_BuildingBlockDestroy;

    [Header("ENEMY")]
    public float m_PedestrianDestroy;
    public float m_CivilCarDestroy;
    public float m_PoliceDestroy;
    public float m_SwatDestroy;
    public float m_SoldierDestroy;
    public float m_PoliceCarDestroy;
    public float m_SwatCarDestroy;
    public float m_TankDestroy;
    public float m_ParachustistDestroy;
    public float m_MediaHelicopterDestroy;
    public float m_SwatHelicopterDestroy;
    public float m_ArmyHelicopterDestroy;
    public float m_BombardierDestroy;

    [Header("DECORATION")]
    public float m_StreetDecorationDestroy;

    [Header("PICKUP")]
    public float m_MutagenCollected;

    [HideInInspector]
    public List<ThreatManager.ThreatLevel> m_ThreatInfoByLevel;

}

public class ThreatManager : Singleton<ThreatManager>
{
    /// <summary>
    /// One threat level's settings. m_ThreatUnitsToIncreaseThreatLevel is the upper bound of this
    /// level, and the list must be sorted by it in ascending order for GetThreatLevelIndex to give
    /// the right level.
    /// </summary>
    [System.Serializable]
    public class ThreatLevel
    {
        [Header("Threat Level Info")]
        public int m_ThreatUnitsToIncreaseThreatLevel;

        [Header("Spawners")]
        public BaseSpawner.SpawnerInfo       m_InfantrySpawnerInfo;
        public BaseSpawner.SpawnerInfo       m_ParachutistSpawnerInfo;
        public BaseSpawner.SpawnerInfo       m_VehicleSpawnerInfo;
        public BaseSpawner.SpawnerInfo       m_AirSpawnerInfo;

        //WindowSoldier & RedLadie
        public GameObject m_WindowEnemy;

        // Ratio of window enemy (monster / civilian)
        [Header("Window Enemies")]
        public float m_WindowEnemyRatio;
        // WindowSoldier power versus redlady
        public float m_WindowPowerRatio;
        //Civilian ratio between the three
        public float m_WindowCivilianRatio;


        [Header("Added Health on Respawn")]
        public int m_BonusOnContinue = 500;
        public int m_BonusOnJoin = 500;
    }

    public delegate void ThreatIncrease();
    public ThreatIncrease OnThreatChange;

    public delegate void ThreatLevelIncrease();
    public ThreatLevelIncrease OnThreatLevelChange;

    const float MAX_THREAT_VALUE = 9999;

    [Header("Threat Levels")]
    public ThreatData m_ThreatData;

    // start level after destroying buildings, interior World etc...
    bool m_GameStart = false;
    /// <summary>
    /// Set by the countdown popup when the countdown ends; until then no time-based threat is
    /// added.
    /// </summary>
    public bool GameStart
    {
        set
        {
            m_GameStart = value;
        }
    }

    [SerializeField]
	float m_MinThreatAfterDecrease;

    [SerializeField]
    float m_ThreatValue;

    [Range(0.0f, 1.0f)]
    [SerializeField]
    float m_RatioOfThreatRemoved;

    /// <summary>
    /// Seconds left until the next time-based raise.
    /// </summary>
    float m_TimeBeforeNextThreatRaise = 1;

    int m_CurrentThreatLevelIndex;

    #region Property
    public float ThreatValue
    {
        get { return m_ThreatValue; }
        set
        {
            // Clamped first, so listeners and the level lookup never see a negative value or one
            // above MAX_THREAT_VALUE.
            m_ThreatValue = Mathf.Clamp(value, 0, MAX_THREAT_VALUE);

            if (OnThreatChange != null)
                OnThreatChange();

            int threatLevelOfValue = GetThreatLevelIndex(m_ThreatValue);;

            // Only a change of level index triggers the sound and OnThreatLevelChange; moving
            // within a level fires OnThreatChange alone.
            if (threatLevelOfValue != m_CurrentThreatLevelIndex)
            {
                if (m_CurrentThreatLevelIndex < threatLevelOfValue)
                {
                    //threat level increased
                    if (!ArcadeGameplayManager.Instance.m_QuitMenuToDemo)
                        AudioManager.Instance.Play(AudioID_Global.ui_threat_level_increases);
                }

                m_CurrentThreatLevelIndex = threatLevelOfValue;

                if (OnThreatLevelChange != null)
                    OnThreatLevelChange();
            }
        }
    }

    /// <summary>
    /// The index starts at 0, so m_ThreatInfoByLevel must hold at least one level before this is
    /// read.
    /// </summary>
    public ThreatLevel    CurrentThreatLevel { get { return m_ThreatData.m_ThreatInfoByLevel[m_CurrentThreatLevelIndex]; } }
    public int            CurrentThreatIndex { get { return m_CurrentThreatLevelIndex; } }
    #endregion Property

    bool IsThreatMaxReached()
    {
        return m_ThreatValue >= m_ThreatData.m_ThreatInfoByLevel[m_ThreatData.m_ThreatInfoByLevel.Count-1].m_ThreatUnitsToIncreaseThreatLevel;
    }

    void Update()
    {
        // Keypad plus and minus change the threat by 100 through the setter, so clamping and the
        // level events still apply.
        if (Input.GetKeyDown(KeyCode.KeypadPlus))
        {
            ThreatValue += 100;
        }

        if (Input.GetKeyDown(KeyCode.KeypadMinus))
        {
            ThreatValue -= 100;
        }

        if (Singleton<LevelManager>.Exists() && m_GameStart && Singleton<GameData>.Instance.AliveMonstersCount() > 0)
        {
            m_TimeBeforeNextThreatRaise -= Time.deltaTime;

            // Once a second the threat grows by m_TimeIncrement times the GameSettings rate. The
            // timer is reset to 1 instead of carrying over the extra time, so a long frame gives a
            // single raise.
            if (m_TimeBeforeNextThreatRaise < 0)
            {
                m_TimeBeforeNextThreatRaise = 1;
                ThreatValue += m_ThreatData.m_TimeIncrement * Singleton<GameSettings>.Instance.m_ThreatLevelIncreaseRate;
            }
        }
    }

	public void MonsterDie()
	{
		// Example: threat 800, one monster alive and a ratio of 0.5 give a portion of 1/2 and a
		// decrease of 200, so the result is 600. The floor is the lower of the current threat and
		// m_MinThreatAfterDecrease. A value already under the floor is left unchanged, and a
		// higher value never drops below it; with a floor of 700 the same example gives 700.
		float portion = 1.0f / (Singleton<GameData>.Instance.AliveMonstersCount() + 1);
        float decrease = ThreatValue * portion * m_RatioOfThreatRemoved;
        float min = Mathf.Min(ThreatValue, m_MinThreatAfterDecrease);
        ThreatValue = Mathf.Max(ThreatValue - decrease, min);
	}

    int GetThreatLevelIndex(float i_Threat)
    {
        // Returns the first level whose threshold is above the threat, or the last level when none
        // is. With thresholds 100, 300 and 600: 250 gives 1, exactly 300 gives 2, and 700 gives 2.
        int index = m_ThreatData.m_ThreatInfoByLevel.FindIndex(
        delegate (ThreatLevel info, float threat)
        {
            return threat < info.m_ThreatUnitsToIncreaseThreatLevel;
        }, i_Threat);

        return index == -1 ? m_ThreatData.m_ThreatInfoByLevel.Count - 1 : index;
    }

    #region CHEATS

    void Start()
    {
        Singleton<CheatsManager>.Instance.Register(GetType().ToString(), DrawCheats);
    }

    public bool DrawCheats()
    {
        ThreatDataDrawer.DrawThreatLevelContent(m_ThreatData);


		if (GUI.changed)
        {
        }

        for (int i = 0; i < m_ThreatData.m_ThreatInfoByLevel.Count; i++)
        {
            if (GUILayout.Button("set ThreatLevel :" + i))
            {
                // The index is set before ThreatValue so the setter sees no level change and plays
                // no sound; the event is then fired here directly. The previous level's threshold
                // is used as the value because the strict comparison places it at the start of
                // level i.
                m_CurrentThreatLevelIndex = i;
                if (i == 0)
                {
                    ThreatValue = 0;
                }
                else
                {
                    ThreatValue = m_ThreatData.m_ThreatInfoByLevel[i-1].m_ThreatUnitsToIncreaseThreatLevel;
                }

                if (OnThreatLevelChange != null)
                    OnThreatLevelChange();
            }
        }

        return true;
    }

    #endregion
}
