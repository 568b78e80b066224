/*
 * Shows each of the three monsters' health, level-gauge fill and level, plus the elapsed time and
 * the threat value. Start subscribes to each monster's damage, gauge and level events and draws
 * the gauges and levels once. Health text is written only when a Damaged event arrives. Update
 * rewrites the timer and threat text every frame.
 */
using UnityEngine;
using TMPro;

using DRAVATRO;


public class GameUI : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_GeorgeHealth;
    [SerializeField]
    private ProgressBar m_GeorgeMegavitaminGauge;
    [SerializeField]
    private TextMeshProUGUI m_GeorgeLevelLabel;

    [SerializeField]
    private TextMeshProUGUI m_LizzieHealth;
    [SerializeField]
    private ProgressBar m_LizzieMegavitaminGauge;
    [SerializeField]
    private TextMeshProUGUI m_LizzieLevelLabel;

    [SerializeField]
    private TextMeshProUGUI m_RalphHealth;
    [SerializeField]
    private ProgressBar m_RalphMegavitaminGauge;
    [SerializeField]
    private TextMeshProUGUI m_RalphLevelLabel;

    [SerializeField]
    private TextMeshProUGUI m_Timer;
    [SerializeField]
    private TextMeshProUGUI m_ThreatLevel;
    
    private void Start()
    {
        if (ApplicationManager.Exists())
        {
            // SetActive(false) does not end this method, so the subscriptions below still run.
            gameObject.SetActive(false);
        }

        for (int i = 0; i < GameData.Instance.Monsters.Count; i++)
        {
            GameData.Instance.Monsters[i].Damaged += UpdateMonsterHealth;
            GameData.Instance.Monsters[i].MonsterLevel.OnMegavitaminChanged += UpdateMegavitaminGauge;
            GameData.Instance.Monsters[i].MonsterLevel.OnLevelIncreased += UpdateMonstersLevel;
        }

        UpdateMegavitaminGauge();
        UpdateMonstersLevel();
    }

    void Update()
    {
        // The format "###.0" keeps one decimal and drops a leading zero: 5.27 shows as "5.3" and
        // 0.4 as ".4".
        m_Timer.text = Time.time.ToString("###.0");
        // The threat value is divided by 100, so 250 displays as 2.5.
        m_ThreatLevel.text = "Threat Level : " + (ThreatManager.Instance.ThreatValue / 100f).ToString();
    }

    void UpdateMonsterHealth()
    {
        m_GeorgeHealth.text = GameData.Instance.George.Health.ToString();
        m_LizzieHealth.text = GameData.Instance.Lizzie.Health.ToString();
        m_RalphHealth.text = GameData.Instance.Ralph.Health.ToString();
    }

    void UpdateMegavitaminGauge()
    {
        UpdateMonsterMegavitaminCounters(GameData.Instance.George, m_GeorgeMegavitaminGauge);
        UpdateMonsterMegavitaminCounters(GameData.Instance.Lizzie, m_LizzieMegavitaminGauge);
        UpdateMonsterMegavitaminCounters(GameData.Instance.Ralph, m_RalphMegavitaminGauge);
    }

    void UpdateMonsterMegavitaminCounters(Monster i_Monster, ProgressBar i_Gauge)
    {
        // Fill is the amount over the level-up requirement, e.g. 3 of 4 gives 0.75; ProgressBar
        // clamps it to 0..1.
        i_Gauge.SetProgress(i_Monster.MonsterLevel.MegavitaminAmount / i_Monster.MonsterLevel.m_Stats.m_MegavitaminToLevelUp);
    }

    private void UpdateMonstersLevel()
    {
        // Level is shown one-based: a stored 0 displays "Level 1".
        m_GeorgeLevelLabel.text = "Level " + (GameData.Instance.George.MonsterLevel.Level + 1);
        m_LizzieLevelLabel.text = "Level " + (GameData.Instance.Lizzie.MonsterLevel.Level + 1);
        m_RalphLevelLabel.text = "Level " + (GameData.Instance.Ralph.MonsterLevel.Level + 1);
    }
}
