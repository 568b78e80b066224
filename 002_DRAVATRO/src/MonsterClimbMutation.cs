/*
 * Grows the monster to its new level's size while it hangs on a building. OnEnter reads the size
 * for the current level from the stats list and passes it to ChangeScale. It also starts the
 * effects, sound and evolution animation. OnUpdate then steps the visible scale from start to
 * target. Attack hits everything in the Mutation zone, marks the mutation done and returns to
 * climbing, or to the street if the ledge is gone or its building is dead. CanGoBackToStreet is
 * false throughout.
 */
using System;
using System.Collections.Generic;
using DRAVATRO;
using DRAVATRO.Audio;
using UnityEngine;

public class MonsterClimbMutation : MonsterAttackState
{
  private float m_MutationTimeCounter;
  
  private Vector3 m_StartScale;
  
  private Vector3 m_TargetScale;
  
  private int m_CurrentUpdate;
  
  private int m_ChangeSizeUpdate = 5;
  
  private static float MUTATION_CLIMB_ATTACK_DELAY = 1f;
  
  public MonsterClimbMutation()
  {
  }
  
  public override bool CanGoBackToStreet
  {
    get
    {
      return false;
    }
  }
  
  public override void OnEnter(MonsterStateMachine i_MonsterMovement)
  {
    base.OnEnter(i_MonsterMovement);
    this.m_StartScale = this.m_Monster.MonsterStateMachine.ScaledObject.localScale;
    // The current level is used directly as the index into the stats list.
    MonsterStatsData.MonsterStats monsterStats = GameSettings.Instance.m_MonsterStatsData.m_MonsterStatsList[this.m_Monster.MonsterLevel.Level];
    this.m_TargetScale = new Vector3(monsterStats.m_Size, monsterStats.m_Size, monsterStats.m_Size);
    this.m_Monster.MonsterStateMachine.ChangeScale(this.m_TargetScale);
    FXManager.Instance.DisplayMutationFX(this.m_StateMachine.Head.position);
    this.m_CurrentUpdate = 0;
    // Level 1 selects the first mutation sound, and any other level selects the second.
    AudioManager.Instance.Play(this.m_Monster.MonsterLevel.Level == 1 ? this.m_StateMachine.m_MutationBuildingLevel1Sound : this.m_StateMachine.m_MutationBuildingLevel2Sound, this.m_Monster.gameObject);
    this.m_Monster.MonsterAnimator.SetTrigger("Evolution");
  }
  
  public override void OnUpdate()
  {
    base.OnUpdate();
    // With a one-second delay, the counter reaches 1 after one second; Lerp clamps beyond that, so
    // the scale holds at the target.
    this.m_MutationTimeCounter += Time.deltaTime / MonsterClimbMutation.MUTATION_CLIMB_ATTACK_DELAY;
    ++this.m_CurrentUpdate;
    // Scale is written only on every fifth update. At 60 frames per second that is 12 writes a
    // second, with the counter about 0.083 higher each time.
    if (this.m_CurrentUpdate < this.m_ChangeSizeUpdate)
      return;
    this.m_CurrentUpdate = 0;
    this.m_Monster.MonsterStateMachine.ScaledObject.localScale = Vector3.Lerp(this.m_StartScale, this.m_TargetScale, this.m_MutationTimeCounter);
  }
  
  protected override void CheckForAttack()
  {
  }
  
  public override void Attack()
  {
    MonsterAttackZone monsterAttack = AttackZones.GetMonsterAttack(MonsterAttackZone.AttackTypeEnum.Mutation, true);
    monsterAttack.Attack(0.0f, new Action<List<Destructible>>(this.ResolveAttack));
  }
  
  public override void CancelAttack()
  {
    this.m_StateMachine.ChangeState(new MonsterClimb());
  }
  
  private void ResolveAttack(List<Destructible> i_Targets)
  {
    if (!this.m_Monster.IsActiveAndAlive)
      return;
    for (int index = 0; index < i_Targets.Count; ++index)
    {
      Destructible destructible = i_Targets[index];
      if (!destructible.Dead)
      {
        destructible.OnHit((MonsterAttackState) this, false);
        FXManager.Instance.DisplayGroundAttackFX(this.m_Monster.MonsterLevel.Level, destructible.transform.position);
      }
    }
    // The mutation is marked complete before the next state is chosen, whichever state that is.
    this.m_StateMachine.SetMutationCompleted();
    if (this.m_StateMachine.CurrentLedgeInfo == null || this.m_StateMachine.CurrentLedgeInfo.m_Building.Dead)
      this.m_StateMachine.ChangeState(new MonsterBackToStreet(false));
    else
      this.m_StateMachine.ChangeState(new MonsterClimb());
  }
}
