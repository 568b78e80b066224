/*
 * Air strike from a ledge. CheckForAttack scans the LedgeTargeted zone. A living flying enemy
 * starts the helicopter attack, a ground infantry unit is grabbed and eaten, and an empty or
 * unmatched scan falls back to MonsterClimbAttack against the building. Attack either finishes the
 * grabbed unit or scans again and hits everything found. Both paths, like CancelAttack, return to
 * MonsterClimb, and the grabbed unit is the only state carried between scan and strike.
 */
using System;
using System.Collections.Generic;
using DRAVATRO;
using DRAVATRO.Audio;
using GarleRex;
using UnityEngine;

public class MonsterClimbAttackAir : MonsterAttackState
{
  private GroundInfantry m_ParachuteTarget;
  
  public MonsterClimbAttackAir()
  {
  }
  
  protected override void CheckForAttack()
  {
    MonsterAttackZone monsterAttack = AttackZones.GetMonsterAttack(MonsterAttackZone.AttackTypeEnum.LedgeTargeted, true);
    monsterAttack.Attack(0.0f, new Action<List<Destructible>>(this.ResolveScan));
  }
  
  private void ResolveScan(List<Destructible> i_Targets)
  {
    // Scan results are ignored once the monster is not active and alive, so no grab or state
    // change happens.
    if (!this.m_Monster.IsActiveAndAlive)
      return;
    if (i_Targets.Count > 0)
    {
      FlyingEnemy flyingEnemy = i_Targets.FindAs<Destructible, FlyingEnemy>(0);
      // Flying enemies take priority; a dead one counts as absent, and the same list is then
      // searched for infantry.
      if (flyingEnemy != null && !flyingEnemy.Dead)
      {
        this.m_Monster.MonsterAnimator.SetTrigger("AttackHelicopter");
        AudioManager.Instance.Play(this.m_StateMachine.m_AttackHelicopterSound, this.m_Monster.gameObject);
      }
      else
      {
        this.m_ParachuteTarget = i_Targets.FindAs<Destructible, GroundInfantry>(0);
        if (this.m_ParachuteTarget)
        {
          // GetEaten runs first; the unit is then parented to the hand opposite the edge and
          // placed at its origin.
          this.m_ParachuteTarget.GetEaten();
          if (this.m_StateMachine.CurrentLedgeInfo.m_IsLeftEdge)
            this.m_ParachuteTarget.transform.SetParent(this.m_StateMachine.RightHand);
          else
            this.m_ParachuteTarget.transform.SetParent(this.m_StateMachine.LeftHand);
          this.m_ParachuteTarget.transform.localPosition = Vector3.zero;
          this.m_Monster.MonsterAnimator.SetTrigger("EatHuman");
          this.m_ParachuteTarget.PlayEatenSound();
          AudioManager.Instance.Play(this.m_StateMachine.m_EatHumanAirSound, this.m_Monster.gameObject);
        }
        else
          this.m_StateMachine.ChangeState(new MonsterClimbAttack());
      }
    }
    else
      this.m_StateMachine.ChangeState(new MonsterClimbAttack());
  }
  
  public override void Attack()
  {
    if (this.m_ParachuteTarget != null)
    {
      // A held unit is killed and its GameObject destroyed, rather than being left parented to the
      // hand.
      this.m_ParachuteTarget.Kill();
      UnityEngine.Object.Destroy(this.m_ParachuteTarget.gameObject);
      this.m_StateMachine.ChangeState(new MonsterClimb());
    }
    else
    {
      MonsterAttackZone monsterAttack = AttackZones.GetMonsterAttack(MonsterAttackZone.AttackTypeEnum.LedgeTargeted, true);
      monsterAttack.Attack(0.0f, new Action<List<Destructible>>(this.ResolveAttack));
    }
  }
  
  public override void CancelAttack()
  {
    this.m_StateMachine.ChangeState(new MonsterClimb());
    if (this.m_ParachuteTarget == null)
      return;
    this.m_ParachuteTarget.Kill();
    UnityEngine.Object.Destroy(this.m_ParachuteTarget.gameObject);
  }
  
  private void ResolveAttack(List<Destructible> i_Targets)
  {
    // The same active-and-alive guard applies to the strike's scan.
    if (!this.m_Monster.IsActiveAndAlive)
      return;
    // Every target from the second scan is hit, without a Dead check, with helicopter attack
    // effects at its position.
    foreach (Destructible destructible in i_Targets)
    {
      destructible.OnHit((MonsterAttackState) this, false);
      FXManager.Instance.DisplayHelicopterAttackFX(destructible.transform.position);
    }
    this.m_StateMachine.ChangeState(new MonsterClimb());
  }
}
