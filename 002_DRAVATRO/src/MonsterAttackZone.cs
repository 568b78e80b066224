/*
 * Attack collider tied to the parent Monster. It tags the zone with an attack type and records the
 * monster's level.
 */
using UnityEngine;

public class MonsterAttackZone : AttackZone
{
    public enum AttackTypeEnum
    {
        Ground,
        Falling,
        BuildingLedge,
        GroundTargeted,
        LedgeTargeted,
        Mutation,
        LedgeEat
    }

    [SerializeField]
    private AttackTypeEnum m_AttackType;

    public AttackTypeEnum AttackType { get { return m_AttackType; } }

    private int m_AttackLevel;
    private float m_MonsterXRange;
    private Monster m_Monster;

    private void Awake()
    {
        m_Monster = GetComponentInParent<Monster>();
        // Awake always records the level. OnEnable then re-reads it only when the monster's level
        // has changed since the last record.
        AdjustWidth(true);
    }

    private void OnEnable()
    {
        AdjustWidth(false);
    }

    private void AdjustWidth(bool i_ForceAdjust)
    {
        if (m_AttackLevel == m_Monster.MonsterLevel.Level && !i_ForceAdjust)
        {
            return;
        }

        m_AttackLevel = m_Monster.MonsterLevel.Level;
    }
}
