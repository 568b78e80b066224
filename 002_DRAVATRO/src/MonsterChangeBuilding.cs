/*
 * Leaps from the current building's ledge to a neighbouring building, then resumes climbing.
 * OnEnter rewires the shared ledge info to the target building, moving the line-destroyed and
 * destroyed subscriptions with it, and fixes the start and landing poses. Each physics step blends
 * x through the jump-distance curve, y linearly plus an arc from the jump-height curve, and
 * rotation through the jump-rotation curve, then switches to MonsterClimb. OnUpdate keeps lowering
 * the landing height if the target's jump point drops. It changes to MonsterBackToStreet if the
 * ledge info becomes null.
 */
using System;
using DRAVATRO;
using UnityEngine;

public class MonsterChangeBuilding : MonsterState
{
  private const float DURATION = 0.35f;
  
  private const float JUMP_HEIGHT = 2f;
  
  private const float HEIGHT_LOSS = 0.0f;
  
  private const string ANIMATION_TRIGGER = "ChangeBuilding";
  
  private const string ANIMATOR_ORIENTATION_FLAG = "Orientation";
  
  private Building m_Target;
  
  private bool m_LeftSide;
  
  private Vector3 m_StartingPosition;
  
  private Quaternion m_StartingRotation;
  
  private Vector3 m_TargetPosition;
  
  private Quaternion m_TargetRotation;
  
  private float m_Progress;
  
  private static readonly Quaternion FLIP_FACING_ROTATION = Quaternion.Euler(0.0f, 180f, 0.0f);
  
  public MonsterChangeBuilding(Building i_Target, bool i_LeftSide)
  {
    this.m_Target = i_Target;
    this.m_LeftSide = i_LeftSide;
  }
  
  public override void OnEnter(MonsterStateMachine i_MonsterMovement)
  {
    base.OnEnter(i_MonsterMovement);
    this.m_StateMachine.CurrentLedgeInfo.m_Building.LineDestroyed -= this.m_StateMachine.OnLineDestroyed;
    this.m_StateMachine.CurrentLedgeInfo.m_Building.Destroyed -= this.m_StateMachine.OnBuildingDestroyed;
    this.m_Monster.MonsterAnimator.SetTrigger("ChangeBuilding");
    this.m_StartingPosition = this.m_RigidBody.position;
    this.m_StartingRotation = this.m_RigidBody.rotation;
    this.m_TargetPosition = this.m_Target.GetJumpTarget(this.m_LeftSide);
    // Adding (body y minus top y) to the jump target places the body so that its top point meets
    // the target, capped at the start height. For example, a target of 20 with body 15 and top 18
    // gives 17, which is capped to 15.
    this.m_TargetPosition.y = Mathf.Min(this.m_TargetPosition.y + this.m_RigidBody.position.y - this.m_StateMachine.TopPosition.y, this.m_StartingPosition.y);
    this.m_TargetPosition.z = this.m_StartingPosition.z;
    // The monster lands facing the other way: the start rotation turned 180 degrees about y.
    this.m_TargetRotation = this.m_StartingRotation * MonsterChangeBuilding.FLIP_FACING_ROTATION;
    bool isLeftSide;
    this.m_StateMachine.CurrentLedgeInfo.m_GrabPoint = this.m_StateMachine.Monster.MonsterLevel.LeapBuilding.GetClosestEdge(this.m_TargetPosition, this.m_Target.Collider, out isLeftSide);
    // A leap from a left edge must land on a right edge and the reverse; a same-side landing
    // throws.
    if (isLeftSide == this.m_StateMachine.CurrentLedgeInfo.m_IsLeftEdge)
      throw new ArgumentException("Jumping to the same side of a different building (should be the opposite).");
    this.m_StateMachine.CurrentLedgeInfo.m_IsLeftEdge = isLeftSide;
    this.m_StateMachine.CurrentLedgeInfo.m_Collider = this.m_Target.Collider;
    this.m_StateMachine.CurrentLedgeInfo.m_Building = this.m_Target;
    // From here on, the new building's line and destruction events reach the state machine.
    this.m_StateMachine.CurrentLedgeInfo.m_Building.LineDestroyed += this.m_StateMachine.OnLineDestroyed;
    this.m_StateMachine.CurrentLedgeInfo.m_Building.Destroyed += this.m_StateMachine.OnBuildingDestroyed;
    this.m_Monster.MonsterAnimator.SetFloat("Orientation", isLeftSide ? 0.0f : 1f);
  }
  
  public override void OnUpdate()
  {
    Vector3 jumpTarget = this.m_Target.GetJumpTarget(this.m_LeftSide);
    // The landing height can only go down during the leap, using the same top-point offset as in
    // OnEnter.
    this.m_TargetPosition.y = Mathf.Min(this.m_TargetPosition.y, jumpTarget.y + this.m_RigidBody.position.y - this.m_StateMachine.TopPosition.y);
    if (this.m_StateMachine.CurrentLedgeInfo != null)
      return;
    this.m_StateMachine.ChangeState(new MonsterBackToStreet(false));
  }
  
  public override void OnFixedUpdate()
  {
    // Progress rises by about 0.057 per 0.02 s physics step and reaches 1 after 18 steps, or 0.35
    // s.
    this.m_Progress += Time.fixedDeltaTime / 0.35f;
    Vector3 position = this.m_RigidBody.position;
    position.x = Mathf.Lerp(this.m_StartingPosition.x, this.m_TargetPosition.x, GameSettings.Instance.m_JumpDistanceCurve.Evaluate(this.m_Progress));
    // The height curve's value is scaled by the 2-unit jump height and added to the straight line
    // between the start and landing heights.
    position.y = Mathf.Lerp(this.m_StartingPosition.y, this.m_TargetPosition.y, this.m_Progress) + GameSettings.Instance.m_JumpHeightCurve.Evaluate(this.m_Progress) * 2f;
    this.m_RigidBody.position = position;
    this.m_RigidBody.rotation = Quaternion.Lerp(this.m_StartingRotation, this.m_TargetRotation, GameSettings.Instance.m_JumpRotationCurve.Evaluate(this.m_Progress));
    if (this.m_Progress < 1f)
      return;
    this.m_StateMachine.ChangeState(new MonsterClimb());
  }
  
  public override void OnExit()
  {
    // Snapping to the exact landing pose removes any overshoot from the last step, where progress
    // may exceed 1.
    this.m_RigidBody.position = this.m_TargetPosition;
    this.m_RigidBody.rotation = this.m_TargetRotation;
  }
}
