/*
 * Keeps the monster's attack zones and hands out the zone of a requested attack type.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterAttackCollision : MonoBehaviour
{
    [SerializeField]
    private List<MonsterAttackZone> m_ListMonsterAttack;

    public MonsterAttackZone GetMonsterAttack(MonsterAttackZone.AttackTypeEnum i_Type, bool i_PutActive = true)
    {
        // Returns the first zone of the given type, activating it unless told not to, and returns
        // null when no zone matches.
        foreach (var attack in m_ListMonsterAttack)
        {
            if (attack.AttackType == i_Type)
            {
                if (i_PutActive)
                {
                    attack.gameObject.SetActive(true);
                }
                return attack;
            }
        }

        return null;
    }

    public void FillListAttack()
    {
        m_ListMonsterAttack.Clear();

        // Rebuilds the list from all child zones, inactive ones included, replacing any previous
        // entries.
        MonsterAttackZone[] listAttack = GetComponentsInChildren<MonsterAttackZone>(true);

        m_ListMonsterAttack.AddRange(listAttack);
    }
}
