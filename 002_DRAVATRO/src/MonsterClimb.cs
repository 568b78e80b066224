/*
 * Moves the monster up and down a building edge from player input and decides what comes next.
 * OnUpdate reads the axes and checks transitions in priority order: jackpot, mutation, stun, then
 * an attack. Otherwise it accumulates a vertical displacement. OnFixedUpdate caps that
 * displacement near the roof and applies it to the rigidbody. It then checks whether to drop to
 * the street or leave the edge sideways, which means a leap to a neighbour or a drop to the street
 * facing away. The state machine's current ledge info must be set throughout.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using UnityEngine;

public class MonsterClimb : MonsterState
{
  private float m_VerticalDirection;
  
  private float m_HorizontalDirection;
  
  private Vector3 m_PositionAdjustment;
  
  public MonsterClimb()
  {
  }
  
  private float ClimbSpeed
  {
    get
    {
      return m_Monster.MonsterLevel.m_Stats.m_ClimbSpeed;
    }
  }
  
  private bool GoingUp
  {
    get
    {
      return this.m_VerticalDirection > 0f;
    }
  }
  
  private bool GoingDown
  {
    get
    {
      return this.m_VerticalDirection < 0f;
    }
  }
  
  private bool GoingAway
  {
    get
    {
      // True when the horizontal input points away from the building: left on a left edge, or
      // right on a right edge.
      return this.m_Monster.MonsterStateMachine.CurrentLedgeInfo.m_IsLeftEdge && this.m_HorizontalDirection < 0f || !this.m_Monster.MonsterStateMachine.CurrentLedgeInfo.m_IsLeftEdge && this.m_HorizontalDirection > 0f;
    }
  }
  
  private float BuildingTop
  {
    get
    {
      return this.m_StateMachine.CurrentLedgeInfo.m_Building.BuildingTop;
    }
  }
  
  public override void OnEnter(MonsterStateMachine i_MonsterMovement)
  {
    base.OnEnter(i_MonsterMovement);
    this.m_RigidBody.velocity = Vector3.zero;
    this.m_Monster.MonsterStateMachine.OnStateAction();
  }
  
  public override void OnUpdate()
  {
    // When the top point has already passed the edge's jump target, the monster falls one floor
    // and no input is read this frame.
    if (this.HandleHeightOverrun())
      return;
    // The climb sound and action notice fire only when vertical input becomes a new non-zero
    // value, such as 0 to 1 or 1 to -1, not on every frame it is held.
    if (this.m_VerticalDirection != this.m_Monster.MonsterControl.GetVerticalAxis() && this.m_Monster.MonsterControl.GetVerticalAxis() != 0f)
    {
      AudioManager.Instance.Play(this.m_StateMachine.m_ClimbSound, this.m_Monster.gameObject);
      this.m_Monster.MonsterStateMachine.OnStateAction();
    }
    this.m_VerticalDirection = this.m_Monster.MonsterControl.GetVerticalAxis();
    this.m_HorizontalDirection = this.m_Monster.MonsterControl.GetHorizontalAxis();
    // Releasing the vertical input resets the climb attack cooldown.
    if (this.m_VerticalDirection == 0f)
      this.m_Monster.ResetClimbAttackCooldown();
    if (this.m_StateMachine.IsJackpotReady)
    {
      this.m_StateMachine.ChangeState(new MonsterBackToStreet(false));
    }
    else
    {
      if (this.m_StateMachine.IsMutationReady)
      {
        this.m_StateMachine.ChangeState(new MonsterClimbMutation());
      }
      else
      {
        if (this.m_StateMachine.IsStunReady)
        {
          this.m_StateMachine.ChangeState(new MonsterClimbStun());
        }
        else
        {
          if (this.m_Monster.MonsterControl.AttackRequested && this.m_Monster.CanClimbAttack())
          {
            this.m_StateMachine.ChangeState(new MonsterClimbAttackAir());
            this.m_Monster.OnClimbAttack();
            this.m_Monster.MonsterStateMachine.OnStateAction();
          }
          else
          {
            this.m_Monster.MonsterAnimator.SetFloat("Climb.Direction", this.m_VerticalDirection);
            // Movement is summed here per frame and consumed in OnFixedUpdate, so several frames
            // between physics steps add up. With speed 4, a 0.016 s frame and input 1, one frame
            // adds 0.064 along the body's up.
            this.m_PositionAdjustment += this.m_RigidBody.transform.up * this.ClimbSpeed * Time.deltaTime * this.m_VerticalDirection;
          }
        }
      }
    }
  }
  
  public override void OnFixedUpdate()
  {
    if (this.GoingUp)
    {
      // The upward step may bring the top point at most to BuildingTop plus the top zone height.
      // For example, a roof of 30, a zone of 2 and a top at 31.5 allow 0.5. Negative room becomes
      // 0, which stops the climb.
      float room = this.BuildingTop + GameSettings.Instance.m_TopZoneHeight - this.m_StateMachine.TopPosition.y;
      float max = Mathf.Max(room, 0.0f);
      this.m_PositionAdjustment.y = Mathf.Clamp(this.m_PositionAdjustment.y, 0.0f, max);
    }
    this.m_RigidBody.position += this.m_PositionAdjustment;
    this.m_PositionAdjustment = Vector3.zero;
    // Heading down with the bottom point at or below the leap zone height ends the climb on the
    // street.
    if (this.GoingDown && this.m_StateMachine.BottomPosition.y <= GameSettings.Instance.m_LeapZoneHeight)
      this.m_StateMachine.ChangeState(new MonsterBackToStreet(false));
    else if (this.GoingAway)
    {
      Building jumpTarget = this.m_StateMachine.CurrentLedgeInfo.m_Building.GetBuildingJumpTarget(this.m_StateMachine.CurrentLedgeInfo.m_IsLeftEdge);
      MonsterState newState;
      // With no building to leap to on that side, the monster drops to the street turned away from
      // the building.
      if (jumpTarget == null)
        newState = new MonsterBackToStreet(true);
      else
        newState = new MonsterChangeBuilding(jumpTarget, this.m_StateMachine.CurrentLedgeInfo.m_IsLeftEdge);
      this.m_StateMachine.ChangeState(newState);
    }
  }
  
  public override void OnExit()
  {
  }
  
  private bool HandleHeightOverrun()
  {
    Vector3 jumpTarget = this.m_StateMachine.CurrentLedgeInfo.m_Building.GetJumpTarget(this.m_StateMachine.CurrentLedgeInfo.m_IsLeftEdge);
    // This is the body height at which the top point sits exactly at the jump target. A target of
    // 20 with body 15 and top 18 gives 17, so a body above 17 means the top has passed the target.
    float overrunHeight = jumpTarget.y + this.m_RigidBody.position.y - this.m_StateMachine.TopPosition.y;
    if (this.m_RigidBody.position.y <= overrunHeight)
      return false;
    this.m_StateMachine.ChangeState(new MonsterFallOneFloor());
    return true;
  }
}
