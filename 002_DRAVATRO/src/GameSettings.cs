/*
 * Central tunables for menus, monsters, buildings and enemy difficulty, plus two static helpers.
 * Difficulty is a curve value over game time, normalized by m_TimeToReachMaximumDifficulty. The
 * helpers blend each enemy base value toward its maximum damage or minimum delay by that value.
 * The class also quits while Escape is held and registers a cheat panel for monster stats.
 */
using DRAVATRO;
using DRAVATRO.Cheats;
using UnityEngine;


public class GameSettings : Singleton<GameSettings>
{
  [Header("General")]
  public float m_MainMenuIdleDuration;
  public float m_AttractModeDuration;
  public float m_ReadyToPlayCountdownDuration;
  public float m_AllReadyToPlayCountdownDuration;
  public float m_TutorialStepMaxDuration;

  public float m_ContinueIncentiveDuration;

  public float m_TicketBonusDuration;

  public float m_ResultScreenDuration;

  [Header("Monster Stats")]
  public MonsterStatsData m_MonsterStatsData;
  public float m_RespawnInvincibilityDuration;
  public float m_MutationDuration;
  public float m_MutationInvincibilityDuration;

  public AnimationCurve m_JumpDistanceCurve;
  public AnimationCurve m_JumpHeightCurve;
  public AnimationCurve m_JumpRotationCurve;

  [Header("Building")]
  public float m_LeapZoneHeight = 4f;
  public float m_TopZoneHeight = 4f;
  public bool m_LockOnTop = true;
  public bool m_OnTopToStreet = true;
  public float m_BuildingBlockSize = 5f;

  [Header("RedLady")]
  public float m_TimeSpawned = 5f;
  public float m_TimeBetweenSpawn = 3f;

  [Header("Difficulty")]
  public float m_ThreatLevelIncreaseRate = 1;
  [HideInInspector]
  public float m_CanistersSpawnRate = 1f;
  public float m_EnemiesDamageRate = 1f;
  public float m_EnemiesAttackDelayRate = 1f;
  [Tooltip("Maximum multiplier on enemies' damage. Is reached after TimeToReachMaximumDifficulty seconds.")]
  public float m_EnemiesMaximumDamageRate = 2f;
  [Tooltip("Minimum multiplier on enemies' attack delay. Is reached after TimeToReachMaximumDifficulty seconds.")]
  public float m_EnemiesMinimumAttackDelayRate = 0.5f;
  [Tooltip("Duration in seconds for the enemies to reach their maximum damage rate and minimum attack delay rate.")]
  public float m_TimeToReachMaximumDifficulty = 5 * 60;
  [Tooltip("Curve easing the progression toward the maximum damage and the minimum delay for enemies' attacks.")]
  public AnimationCurve m_DifficultyProgressionCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

  [Header("Average Games For Bonus")]
  public AnimationCurve m_GaugeIncrementRateCurve = AnimationCurve.Linear(0, 1, 1, 0);
  public AnimationCurve m_GaugeDecrementRateCurve = AnimationCurve.Linear(0, 0, 1, 1);

  [HideInInspector]
  public int m_ScorePerTicketOverride = -1;

  public float EnemyDifficultyAdjustment
  {
    get
    {
      // Example: 150 s of game time over the default 300 s gives 0.5, which the default
      // ease-in-out curve maps to 0.5. Any time past 300 s clamps to 1.
      var l_NormalizedGameTime = Mathf.Clamp(ArcadeGameplayManager.Instance.GameTime / m_TimeToReachMaximumDifficulty, 0, 1);
      return m_DifficultyProgressionCurve.Evaluate(l_NormalizedGameTime);
    }
  }

  private void Update()
  {
    // GetKey is true on every frame the key is held, so quitting does not wait for release. In the
    // editor Application.Quit has no effect.
    if (Input.GetKey(KeyCode.Escape))
    {
      Application.Quit();
    }
  }

  public static float GetAdjustedEnemyDamage(float i_Damage)
  {
    // Example: damage 10, rate 1 and maximum rate 2 give base 10 and max 20. At adjustment 0.5 the
    // result is 15.
    var l_BaseDamage = i_Damage * Singleton<GameSettings>.Instance.m_EnemiesDamageRate;
    var l_MaxDamage = l_BaseDamage * Singleton<GameSettings>.Instance.m_EnemiesMaximumDamageRate;
    return l_BaseDamage + (l_MaxDamage - l_BaseDamage) * Singleton<GameSettings>.Instance.EnemyDifficultyAdjustment;
  }

  public static float GetAdjustedEnemyAttackDelay(float i_AttackDelay)
  {
    // Example: delay 4, rate 1 and minimum rate 0.5 give base 4 and min 2. At adjustment 0.5 the
    // result is 3, so attacks come faster over time.
    var l_BaseDelay = i_AttackDelay * Singleton<GameSettings>.Instance.m_EnemiesAttackDelayRate;
    var l_MinDelay = l_BaseDelay * Singleton<GameSettings>.Instance.m_EnemiesMinimumAttackDelayRate;
    return l_BaseDelay + (l_MinDelay - l_BaseDelay) * Singleton<GameSettings>.Instance.EnemyDifficultyAdjustment;
  }

  #region Cheats
  private void Start()
  {
    CheatsManager.Instance.Register("Monster Stats", DrawCheats);
  }

  /// <summary>
  /// Draws editable fields for m_MonsterStatsData. If the IMGUI change flag is set, it broadcasts
  /// StatsChange; it always returns true.
  /// </summary>
  public bool DrawCheats()
  {
    MonsterStatsDataDrawer.DrawMonsterStatsContent(m_MonsterStatsData);
    if (GUI.changed)
    {
      EventManager.TriggerEvent(MonsterLevel.BaseMessage.StatsChange.ToString());
    }

    return true;
  }
  #endregion
}
