/*
 * Landing slam after the drop. Attack scans the Falling attack zone and passes the results to
 * ResolveAttack. ResolveAttack hits every target that is not already dead, shows ground-attack
 * effects at each one and switches to MonsterWalk. CancelAttack also goes straight to walking, and
 * CheckForAttack does nothing here.
 */
using System;
using System.Collections.Generic;
using DRAVATRO;
using UnityEngine;

public class MonsterBackToStreetAttack : MonsterAttackState
{
  public MonsterBackToStreetAttack()
  {
  }
  
  protected override void CheckForAttack()
  {
  }
  
  public override void Attack()
  {
    MonsterAttackZone monsterAttack = AttackZones.GetMonsterAttack(MonsterAttackZone.AttackTypeEnum.Falling, true);
    monsterAttack.Attack(0.0f, new Action<List<Destructible>>(this.ResolveAttack));
  }
  
  public override void CancelAttack()
  {
    this.m_StateMachine.ChangeState(new MonsterWalk());
  }
  
  private void ResolveAttack(List<Destructible> i_Targets)
  {
    for (int index = 0; index < i_Targets.Count; ++index)
    {
      Destructible destructible = i_Targets[index];
      if (!destructible.Dead)
      {
        destructible.OnHit((MonsterAttackState) this, false);
        FXManager.Instance.DisplayGroundAttackFX(this.m_Monster.MonsterLevel.Level, destructible.transform.position);
      }
    }
    this.m_StateMachine.ChangeState(new MonsterWalk());
  }
}
