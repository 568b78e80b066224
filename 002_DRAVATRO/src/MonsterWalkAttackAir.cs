/*
 * Attack against a targeted ground zone. Its scan ignores the targets found and, if the monster is
 * active and alive, hands over to MonsterWalkAttack. When Attack is called, every target returned
 * is hit and shown with the helicopter attack effect before control returns to walking.
 */
using System.Collections.Generic;

public class MonsterWalkAttackAir : MonsterAttackState
{
    protected override void CheckForAttack()
    {
        MonsterAttackZone attackZone = AttackZones.GetMonsterAttack(MonsterAttackZone.AttackTypeEnum.GroundTargeted, true);
        
        attackZone.Attack(0f, ResolveScan);
    }

    private void ResolveScan(List<Destructible> i_Targets)
    {
        if (!m_Monster.IsActiveAndAlive) return;

        m_StateMachine.ChangeState(new MonsterWalkAttack());
    }

    public override void Attack()
    {
        MonsterAttackZone attackZone = AttackZones.GetMonsterAttack(MonsterAttackZone.AttackTypeEnum.GroundTargeted, true);
        attackZone.Attack(0f, ResolveAttack);
    }

    public override void CancelAttack()
    {
        m_StateMachine.ChangeState(new MonsterWalk());
    }

    private void ResolveAttack(List<Destructible> i_Targets)
    {
        if (!m_Monster.IsActiveAndAlive) return;

        foreach (Destructible target in i_Targets)
        {
            target.OnHit(this);
            FXManager.Instance.DisplayHelicopterAttackFX(target.transform.position);
        }

        m_StateMachine.ChangeState(new MonsterWalk());
    }
}
