/*
 * Drops the monster from its ledge to the street and hands off to MonsterBackToStreetAttack for
 * the landing slam. On entry it detaches from the current building. Each physics step then blends
 * position and rotation toward a ground point at the players' anchor depth. When the blend
 * completes, it changes state. OnExit switches the animator to street mode, restarts footstep
 * effects and shows a jump effect at ground level. With the constructor flag set, the monster
 * lands facing the other way and is pushed forward along that new facing.
 */
using System;
using DRAVATRO;
using DRAVATRO.Audio;
using UnityEngine;

public class MonsterBackToStreet : MonsterState
{
  private static readonly Quaternion FLIP_FACING_ROTATION = Quaternion.Euler(0f, 180f, 0f);
  
  private const float FLIP_FACING_POSITION_OFFSET = 5f;
  
  private bool m_InvertTargetRotation;
  
  private float m_LerpTimer;
  
  private Vector3 m_StartingPosition;
  
  private Vector3 m_TargetPosition;
  
  private Quaternion m_StartingRotation;
  
  private Quaternion m_TargetRotation;
  
  public MonsterBackToStreet(bool i_InvertTargetRotation = false)
  {
    this.m_InvertTargetRotation = i_InvertTargetRotation;
  }
  
  private float FallTime
  {
    get
    {
      return m_Monster.MonsterLevel.m_Stats.m_FallTime;
    }
  }
  
  public override void OnEnter(MonsterStateMachine i_MonsterMovement)
  {
    base.OnEnter(i_MonsterMovement);
    this.m_StateMachine.StopFootstepFX();
    if (this.m_StateMachine.CurrentLedgeInfo != null)
    {
      // Unsubscribing must come before the ledge is cleared below, because after that the building
      // can no longer be reached through the ledge info.
      this.m_StateMachine.CurrentLedgeInfo.m_Building.LineDestroyed -= this.m_StateMachine.OnLineDestroyed;
      this.m_StateMachine.CurrentLedgeInfo.m_Building.Destroyed -= this.m_StateMachine.OnBuildingDestroyed;
    }
    this.m_StateMachine.SetCurrentLedgeInfo((MonsterStateMachine.LedgeInfo) null);
    this.m_StateMachine.ClearTargetOnMonster();
    this.m_LerpTimer = 0.0f;
    this.m_StartingPosition = this.m_RigidBody.position;
    // Height goes to 0 and depth to the anchor z, while x is kept: a start of (3, 12, 0.7) with
    // anchor z 2 gives (3, 0, 2).
    this.m_TargetPosition = new Vector3(this.m_StartingPosition.x, 0.0f, 0.0f) + new Vector3(0.0f, 0.0f, LevelManager.Instance.PlayersAnchorPosition.z);
    this.m_StartingRotation = this.m_Transform.rotation;
    this.m_Monster.MonsterAnimator.SetTrigger("Building2Street");
    // Animator triggers stay set until consumed, so pending grab or strong-attack requests are
    // cleared to keep them from firing after the drop.
    this.m_Monster.MonsterAnimator.ResetTrigger("GrabBuilding");
    this.m_Monster.MonsterAnimator.ResetTrigger("StrongAttack");
    this.m_TargetRotation = this.m_Transform.rotation;
    if (this.m_InvertTargetRotation)
    {
      this.m_TargetRotation *= MonsterBackToStreet.FLIP_FACING_ROTATION;
      // The landing point moves 5 units along the flipped facing, and x is then clamped to
      // [-RoadWidth, 0]; a result of x 4 lands at 0.
      this.m_TargetPosition += this.m_TargetRotation * Vector3.forward * 5f;
      this.m_TargetPosition.x = Mathf.Clamp(this.m_TargetPosition.x, -LevelManager.Instance.CurrentRoad.RoadWidth, 0.0f);
    }
    AudioManager.Instance.Play(this.m_StateMachine.m_BackToStreetSound, this.m_Monster.gameObject);
  }
  
  public override void OnUpdate()
  {
  }
  
  public override void OnFixedUpdate()
  {
    // Inside FixedUpdate, Time.deltaTime equals the fixed step. With FallTime 0.5 and a 0.02 step,
    // the timer gains 0.04 per step and reaches 1 after 25 steps.
    this.m_LerpTimer += Time.deltaTime / this.FallTime;
    this.m_Transform.position = Vector3.Lerp(this.m_StartingPosition, this.m_TargetPosition, this.m_LerpTimer);
    this.m_Transform.rotation = Quaternion.Lerp(this.m_StartingRotation, this.m_TargetRotation, this.m_LerpTimer);
    if (this.m_LerpTimer < 1f)
      return;
    this.m_StateMachine.ChangeState(new MonsterBackToStreetAttack());
  }
  
  public override void OnExit()
  {
    this.m_Monster.MonsterAnimator.SetFloat("OnStreet", 1f);
    this.m_Monster.MonsterAnimator.SetFloat("Street.Direction", 0.0f);
    this.m_StateMachine.StartFootstepFX();
    FXManager.Instance.DisplayMonsterJumpFX(new Vector3(this.m_Monster.transform.position.x, 0.0f, this.m_Monster.transform.position.z));
  }
}
