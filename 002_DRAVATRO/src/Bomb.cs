/*
 * On collision, spawns a MonsterAttackZone as its own child and asks it to attack with 0.2. The
 * targets found are handed back to ResolveAttack, which hits each with m_Damage and destroys the
 * bomb.
 */
using DRAVATRO.Audio;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class Bomb : MonoBehaviour
{
    [SerializeField]
    protected int m_Damage = 0;

    [SerializeField]
    private MonsterAttackZone m_AttackZonePrefab = null;

    protected virtual void OnCollisionEnter(Collision i_Collision)
    {
        // Parenting the zone to the bomb means it is destroyed along with the bomb in
        // ResolveAttack.
        GameObject attackZone = Instantiate(m_AttackZonePrefab.gameObject, transform);
        MonsterAttackZone script = attackZone.GetComponent<MonsterAttackZone>();

        script.Attack(0.2f, ResolveAttack);
    }

    private void ResolveAttack(System.Collections.Generic.List<Destructible> i_Targets)
    {
        for (int i = 0; i < i_Targets.Count; i++)
        {
            i_Targets[i].OnHit(m_Damage, gameObject);
        }

        Destroy(gameObject);
    }
}
