/*
 * Shows one player monster's mutation progress toward the jackpot, the jackpot ticket count, and
 * the bonus, growth and death animations. Start finds the monster by m_ID and subscribes to the
 * megavitamin, level and restore changes on its MonsterLevel. It also subscribes to the
 * ArcadeManager join, respawn, death and quit events, and OnDestroy removes the same handlers. The
 * bar fills toward the megavitamin cost of the last monster-stats entry. The ticket text turns to
 * the achieved colour once level 2 has reached the jackpot.
 */
using DRAVATRO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Attribute = DRAVATRO.Attribute;

public class MutationBar : MonoBehaviour
{
    [Header("Mutation Value")]
    public ID m_ID;

    public ProgressBar m_MutationBar;

    private Monster m_Monster;

    public TextMeshProUGUI m_TicketText;


    [Header("Mutation Bar")]
    [SerializeField] private Image m_ImgMutationBar;
    [SerializeField] private Image m_FxImgMutationBar;
    [SerializeField] private CanvasGroup m_CanvasGroupMutationBar;
    /// <summary>
    /// Opacity used by SetAlpha(false); 0 hides the bar completely.
    /// </summary>
    [SerializeField, Range(0, 1)] private float m_AlphaOut = 0;

    private float m_MegavitaminNeededForJackpot;

    public Color m_NotAcheiveTicketColor = Color.black;
    public Color m_AcheiveTicketColor = Color.black;

    [Header("Animations")]
    [SerializeField] private Animator m_AnimatorMutationBar = null;
    [SerializeField, Attribute.AnimatorParameter("m_AnimatorMutationBar")] string m_TriggerBonusMutationBar;

    [SerializeField] private Animator m_AnimatorMutationBarIncrease = null;
    [SerializeField, Attribute.AnimatorParameter("m_AnimatorMutationBarIncrease")] string m_TriggerIncreaseMutationBar;

    [SerializeField] private Animator m_AnimatorJackpot = null;
    [SerializeField, Attribute.AnimatorParameter("m_AnimatorJackpot")] string m_TriggerBonusJackpot;

    [SerializeField] private Animator m_DeathAnimator;
    [SerializeField, Attribute.AnimatorParameter("m_DeathAnimator")] string m_TriggerNotDeath;
    [SerializeField, Attribute.AnimatorParameter("m_DeathAnimator")] string m_TriggerDeath;

    private void Start()
    {
        m_Monster = Singleton<GameData>.Instance.GetMonsterByID(m_ID);

        // Jackpot and level-increase events both go to UpdateMonstersLevel, and Restored refreshes
        // both the bar and the level so a restored monster shows current values.
        m_Monster.MonsterLevel.OnMegavitaminChanged += UpdateMutation;
        m_Monster.MonsterLevel.OnMegavitaminCollected += MegavitaminCollected;
        m_Monster.MonsterLevel.OnJackpotObtained += UpdateMonstersLevel;
        m_Monster.MonsterLevel.OnLevelIncreased += UpdateMonstersLevel;

        m_Monster.Restored += UpdateMutation;
        m_Monster.Restored += UpdateMonstersLevel;



        // The last entry in the stats list gives the full-bar amount, so the list must not be
        // empty; it is read once here.
        m_MegavitaminNeededForJackpot = Singleton<GameSettings>.Instance.m_MonsterStatsData.m_MonsterStatsList[Singleton<GameSettings>.Instance.m_MonsterStatsData.m_MonsterStatsList.Count - 1].m_MegavitaminToLevelUp;


        // The first refresh makes the bar and colour correct before any event arrives.
        UpdateMutation();
        UpdateMonstersLevel();
        // The ticket count is read only here; no handler in this class updates it.
        m_TicketText.text = Singleton<OperatorMenu>.Instance.JackpotTicket.ToString();

        EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerJoined.ToString(), OnMonsterJoined);
        EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerRespawn.ToString(), OnMonsterRespawn);
        EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerDeath.ToString(), OnMonsterDeath);
        EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerQuit.ToString(), OnMonsterExit);
    }

    private void OnDestroy()
    {
        if (m_Monster != null)
        {
            m_Monster.MonsterLevel.OnMegavitaminChanged -= UpdateMutation;
            m_Monster.MonsterLevel.OnMegavitaminCollected -= MegavitaminCollected;
            m_Monster.MonsterLevel.OnJackpotObtained -= UpdateMonstersLevel;
            m_Monster.MonsterLevel.OnLevelIncreased -= UpdateMonstersLevel;

            m_Monster.Restored -= UpdateMutation;
            m_Monster.Restored -= UpdateMonstersLevel;
        }
        EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerJoined.ToString(), OnMonsterJoined);
        EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerRespawn.ToString(), OnMonsterRespawn);
        EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerDeath.ToString(), OnMonsterDeath);
        EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerQuit.ToString(), OnMonsterExit);
    }



    public void SetAlpha(bool i_Active)
    {
        // With m_AlphaOut at 0.3, an inactive bar shows at 30% opacity.
        m_CanvasGroupMutationBar.alpha = i_Active ? 1 : m_AlphaOut;
    }

    /// <summary>
    /// Plays only the increase animation; the fill itself changes through OnMegavitaminChanged.
    /// </summary>
    public void MegavitaminCollected()
    {
        m_AnimatorMutationBarIncrease.SetTrigger(m_TriggerIncreaseMutationBar);
    }

    public void UpdateMutation()
    {
        // Fill is the amount divided by the full-bar amount: 150 of 300 gives 0.5, and anything
        // above the full amount stays at 1.
        var fillAmount = Mathf.Clamp((m_Monster.MonsterLevel.MegavitaminAmount) / m_MegavitaminNeededForJackpot, 0f, 1f);
        m_MutationBar.SetProgress(fillAmount);
    }

    private void UpdateMonstersLevel()
    {
        var tmpLevel = m_Monster.MonsterLevel.Level;
        SetMutationIcon(tmpLevel);
    }

    private void SetMutationIcon(int i_Level)
    {
        // Levels 0 and 1 use the not-achieved colour; levels outside 0 to 2 leave the colour as it
        // is.
        switch (i_Level)
        {
            case 0:
                m_TicketText.color = m_NotAcheiveTicketColor;
                break;
            case 1:
                m_TicketText.color = m_NotAcheiveTicketColor;
                break;
            case 2:
                // At level 2 only the jackpot flag decides; the bonus triggers fire each time this
                // runs with the flag set, including on Restored and on level events.
                if (m_Monster.MonsterLevel.JackpotLevelReached)
                {
                    m_TicketText.color = m_AcheiveTicketColor;
                    m_AnimatorMutationBar.SetTrigger(m_TriggerBonusMutationBar);
                    m_AnimatorJackpot.SetTrigger(m_TriggerBonusJackpot);
                }
                else
                {
                    m_TicketText.color = m_NotAcheiveTicketColor;
                }
                break;
        }
    }

    private void OnMonsterJoined(ID i_PlayerID)
    {
        // The events carry a player ID, and each handler acts only when it matches this bar's
        // monster.
        if (i_PlayerID == m_Monster.m_MonsterID == true)
        {
            m_DeathAnimator.SetTrigger(m_TriggerNotDeath);
        }
    }

    private void OnMonsterDeath(ID i_PlayerID)
    {
        if (i_PlayerID == m_Monster.m_MonsterID == true)
        {
            // The death animation plays only for a monster at max level; at other levels the
            // animator is left as it is.
            if (m_Monster.MonsterLevel.IsMaxLevel)
            {
                m_DeathAnimator.SetTrigger(m_TriggerDeath);
            }
        }
    }

    /// <summary>
    /// Join, respawn and quit all reset the animator with the not-death trigger.
    /// </summary>
    private void OnMonsterRespawn(ID i_PlayerID)
    {
        if (i_PlayerID == m_Monster.m_MonsterID == true)
        {
            m_DeathAnimator.SetTrigger(m_TriggerNotDeath);
        }
    }

    private void OnMonsterExit(ID i_PlayerID)
    {
        if (i_PlayerID == m_Monster.m_MonsterID == true)
        {
            m_DeathAnimator.SetTrigger(m_TriggerNotDeath);
        }
    }

}
