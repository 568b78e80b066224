/*
 * Handles the monster's death. OnEnter turns on gravity with unit mass so the body falls, and
 * clears pending animator triggers before firing the death animation. It then tells the threat
 * manager, plays a street or building death sound and detaches from any ledge. Once the monster is
 * grounded, the state keeps requesting the exit animation. PlayerDeath runs when the death
 * animation finishes, or from OnExit if it has not run yet. It flashes the monster, records a
 * continue offer and raises the PlayerDeath event with the monster's id.
 */
using System;
using DRAVATRO;
using DRAVATRO.Audio;
using UnityEngine;

public class MonsterDead : MonsterState
{
  private bool m_IsDeadAnimCompleted;
  
  public MonsterDead()
  {
  }
  
  public override void OnEnter(MonsterStateMachine i_MonsterMovement)
  {
    base.OnEnter(i_MonsterMovement);
    this.m_StateMachine.StopFootstepFX();
    this.m_RigidBody.mass = 1f;
    this.m_RigidBody.useGravity = true;
    this.m_Monster.MonsterAnimator.ResetTrigger("HurtBig");
    this.m_Monster.MonsterAnimator.ResetTrigger("StrongAttack");
    this.m_Monster.MonsterAnimator.ResetTrigger("ChangeBuilding");
    this.m_Monster.MonsterAnimator.ResetTrigger("Building2Street");
    this.m_Monster.MonsterAnimator.ResetTrigger("Street2Building");
    this.m_Monster.MonsterAnimator.ResetTrigger("Transition");
    this.m_Monster.MonsterAnimator.SetTrigger("Death");
    this.m_Monster.MonsterAnimator.SetBool("IsAlive", false);
    ThreatManager.Instance.MonsterDie();
    // The sound choice reads the ledge info, so it must come before the ledge is cleared below.
    AudioManager.Instance.Play(this.m_StateMachine.CurrentLedgeInfo == null ? this.m_StateMachine.m_StreetDeathSound : this.m_StateMachine.m_BuildingDeathSound, this.m_Monster.gameObject);
    if (this.m_StateMachine.CurrentLedgeInfo != null)
    {
      this.m_StateMachine.CurrentLedgeInfo.m_Building.LineDestroyed -= this.m_StateMachine.OnLineDestroyed;
      this.m_StateMachine.CurrentLedgeInfo.m_Building.Destroyed -= this.m_StateMachine.OnBuildingDestroyed;
    }
    this.m_StateMachine.SetCurrentLedgeInfo(null);
    this.m_StateMachine.ClearTargetOnMonster();
  }
  
  public override void OnUpdate()
  {
    // DeathOut is set on every frame the monster is on the ground, not just once.
    if (!this.m_Monster.MonsterStateMachine.IsOnGround)
      return;
    this.m_Monster.MonsterAnimator.SetTrigger("DeathOut");
  }
  
  public override void OnFixedUpdate()
  {
  }
  
  public override void OnExit()
  {
    // Leaving before the death animation finished still raises PlayerDeath through this path.
    if (!this.m_IsDeadAnimCompleted)
      this.PlayerDeath();
    this.m_StateMachine.StartFootstepFX();
    this.m_Monster.MonsterAnimator.ResetTrigger("DeathOut");
  }
  
  public override void OnAnimationDone(MonsterStateMachine.Animation i_Animation)
  {
    if (i_Animation != MonsterStateMachine.Animation.Death)
      return;
    this.PlayerDeath();
  }
  
  private void PlayerDeath()
  {
    // Setting this flag keeps OnExit from running PlayerDeath after the animation already ran it.
    this.m_IsDeadAnimCompleted = true;
    this.m_Monster.StartFlashDead();
    ArcadeManager.Instance.AddContinueOfferedToStats(this.m_Monster.MonsterControl.IsSingle);
    EventManager<ID>.TriggerEvent(ArcadeManager.BaseMessage.PlayerDeath.ToString(), this.m_Monster.m_MonsterID);
  }
}
