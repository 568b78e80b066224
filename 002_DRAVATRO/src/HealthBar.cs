/*
 * Shows one player monster's health as a bar that follows the monster on screen. Start finds the
 * monster by m_ID and subscribes to its Damaged and Restored events, which recompute the bar;
 * OnDestroy removes those handlers. A damage animation plays on any update below full health, and
 * a critical effect shows at or under m_CriticalThreshold.
 */
using DRAVATRO;
using UnityEngine;

public class HealthBar : MonoBehaviour
{
    public ID m_ID;
    public ProgressBar m_LifeBar;

    public Animator m_DamageAnim;
    [SerializeField, DRAVATRO.Attribute.AnimatorParameter("m_DamageAnim")] public string m_DamageTrigger;
    [SerializeField] private GameObject m_CriticalFX;
    [SerializeField] private float m_CriticalThreshold = 0.3f;

    private Monster m_Monster;
    private RectTransform m_RectTransform;


    private void Start()
    {
        m_RectTransform = (RectTransform)transform;
        m_Monster = Singleton<GameData>.Instance.GetMonsterByID(m_ID);
        m_Monster.Damaged += UpdateHealth;
        m_Monster.Restored += UpdateHealth;
        UpdateHealth();
    }

    private void OnDestroy()
    {
        if (m_Monster != null)
        {
            m_Monster.Damaged -= UpdateHealth;
            m_Monster.Restored -= UpdateHealth;
        }
    }

    public void Update()
    {
        if (m_Monster.IsActive)
        {
            UpdatePosition();
        }
    }

    /// <summary>
    /// Places the bar at the thorax's screen point plus the overlay offset; Update calls this only
    /// while the monster is active.
    /// </summary>
    private void UpdatePosition()
    {
        //displays over the monster's head
        m_RectTransform.anchoredPosition = MessageOverlay.MESSAGE_OVERLAY_OFFSET + (Vector2)Camera.main.WorldToScreenPoint(m_Monster.MonsterStateMachine.Thorax.position);
    }

    public void UpdateHealth()
    {
        // The ratio is clamped to 0..1: health 30 of 100 gives 0.3, which equals the default
        // threshold, so the critical effect shows, because only values above the threshold hide
        // it.
        var l_Health = Mathf.Clamp(m_Monster.Health / m_Monster.MaxHealth, 0f, 1f);
        m_LifeBar.SetProgress(l_Health);
        // This also fires on Restored whenever health is not full.
        if (l_Health != 1 && m_DamageAnim != null)
        {
            m_DamageAnim.SetTrigger(m_DamageTrigger);
        }

        if (l_Health > m_CriticalThreshold)
        {
            m_CriticalFX.SetActive(false);
        }
        else
        {
            m_CriticalFX.SetActive(true);
        }
    }
}
