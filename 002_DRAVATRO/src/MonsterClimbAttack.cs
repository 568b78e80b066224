/*
 * Ledge attack while climbing. CheckForAttack takes the window object of the building block
 * nearest the LedgeEat zone. If it is eatable, it is attached to a hand and the eat animation
 * plays; otherwise the plain attack animation plays. Attack then either kills the held food,
 * scoring a RedLady specially, or splash-damages the block nearest the BuildingLedge zone, and
 * returns to MonsterClimb. Pushing away from the edge during the attack leaps or drops, as in
 * climbing. CancelAttack returns to climbing and still kills eatable food.
 */
using System;
using DRAVATRO;
using DRAVATRO.Audio;
using UnityEngine;

public class MonsterClimbAttack : MonsterAttackState
{
  private BaseWindowObject m_FoodTarget;
  
  private float m_HorizontalDirection;
  
  public MonsterClimbAttack()
  {
  }
  
  public override void OnEnter(MonsterStateMachine i_MonsterMovement)
  {
    base.OnEnter(i_MonsterMovement);
    // The generic climb attack sound is skipped while either eating sound is playing.
    if (AudioManager.Instance.IsPlaying(this.m_StateMachine.m_EatHumanBuildingSound) || AudioManager.Instance.IsPlaying(this.m_StateMachine.m_EatHumanAirSound))
      return;
    AudioManager.Instance.Play(this.m_StateMachine.m_ClimbAttackSound, this.m_Monster.gameObject);
  }
  
  protected override void CheckForAttack()
  {
    MonsterAttackZone monsterAttack = AttackZones.GetMonsterAttack(MonsterAttackZone.AttackTypeEnum.LedgeEat, true);
    // Without ledge info there is no building to search, so the monster drops to the street.
    if (this.m_StateMachine.CurrentLedgeInfo == null)
    {
      this.m_StateMachine.ChangeState(new MonsterBackToStreet(false));
    }
    else
    {
      BuildingBlock nearestBlock = this.m_StateMachine.CurrentLedgeInfo.m_Building.GetNearestBlock(monsterAttack.transform.position);
      // A missing block leaves no food target, which leads to the plain attack animation.
      this.m_FoodTarget = nearestBlock != null ? nearestBlock.WindowObject : (BaseWindowObject) null;
      if (this.m_FoodTarget != null && this.m_FoodTarget.IsEatable)
      {
        // On a left edge the right hand holds the food, and on a right edge the left hand does; a
        // zero localPosition puts it exactly at the hand.
        if (this.m_StateMachine.CurrentLedgeInfo.m_IsLeftEdge)
          this.m_FoodTarget.transform.SetParent(this.m_StateMachine.RightHand);
        else
          this.m_FoodTarget.transform.SetParent(this.m_StateMachine.LeftHand);
        this.m_FoodTarget.transform.localPosition = Vector3.zero;
        this.m_FoodTarget.PlayEatenSound();
        this.m_Monster.MonsterAnimator.SetTrigger("EatHuman");
        AudioManager.Instance.Play(this.m_StateMachine.m_EatHumanBuildingSound, this.m_Monster.gameObject);
      }
      else
        this.m_Monster.MonsterAnimator.SetTrigger("Attack");
    }
  }
  
  public override void Attack()
  {
    MonsterAttackZone monsterAttack = AttackZones.GetMonsterAttack(MonsterAttackZone.AttackTypeEnum.BuildingLedge, true);
    // Eatability is checked again at hit time, and the Unity bool conversion treats a destroyed
    // object as absent.
    if (this.m_FoodTarget && this.m_FoodTarget.IsEatable)
    {
      // A RedLady notifies the player's HUD and adds the RedLadyEaten score before being killed
      // like any other food.
      if (this.m_FoodTarget is RedLady)
      {
        ArcadeHUDWindow window = WindowManager.Instance.GetWindow(WindowID.ID.HUDWindow) as ArcadeHUDWindow;
        window.GetPlayerHUD(this.m_Monster.m_MonsterID).OnRedLadyDevored();
        ScoreManager.Instance.AddToScore(ScoreManager.Instance.m_ScoreData.m_RedLadyEaten, this.m_Monster.m_MonsterID, Destructible.DestructibleType.RedLady, this.m_Monster.transform);
      }
      this.m_FoodTarget.Kill();
    }
    else
    {
      // Without edible food, the strike hits the building instead: the block nearest the
      // BuildingLedge zone goes to SplashDamage, with effects matching its surface.
      Building building = this.m_StateMachine.CurrentLedgeInfo.m_Building;
      BuildingBlock nearestBlock = building.GetNearestBlock(monsterAttack.transform.position);
      if (nearestBlock != null)
      {
        building.SplashDamage(nearestBlock, (MonsterAttackState) this);
        FXManager.Instance.DisplayBuildingAttackFX(this.m_Monster.MonsterLevel.Level, nearestBlock.transform.position, nearestBlock.BlockSurfaceType, nearestBlock.BlockSurface);
      }
    }
    this.m_StateMachine.ChangeState(new MonsterClimb());
  }
  
  public override void OnUpdate()
  {
    this.m_HorizontalDirection = this.m_Monster.MonsterControl.GetHorizontalAxis();
    // Horizontal input away from the wall interrupts the attack with the same leap-or-drop choice
    // as in MonsterClimb.
    if (!this.GoingAway)
      return;
    Building jumpTarget = this.m_StateMachine.CurrentLedgeInfo.m_Building.GetBuildingJumpTarget(this.m_StateMachine.CurrentLedgeInfo.m_IsLeftEdge);
    MonsterState newState;
    if (jumpTarget == null)
      newState = new MonsterBackToStreet(true);
    else
      newState = new MonsterChangeBuilding(jumpTarget, this.m_StateMachine.CurrentLedgeInfo.m_IsLeftEdge);
    this.m_StateMachine.ChangeState(newState);
  }
  
  private void OnLadyInRedOverlayAdded(BaseWindow i_Window)
  {
    LadyInRedOverlay ladyInRedOverlay = (LadyInRedOverlay) i_Window;
    ladyInRedOverlay.SetMessage(LocID.id_General_LadyInRedDevoured);
    ladyInRedOverlay.SetScore(ScoreManager.Instance.m_ScoreData.m_RedLadyEaten);
    // Places the overlay at the thorax's screen position plus the shared message overlay offset.
    ladyInRedOverlay.RectTransform.anchoredPosition = MessageOverlay.MESSAGE_OVERLAY_OFFSET + (Vector2) Camera.main.WorldToScreenPoint(this.m_Monster.MonsterStateMachine.Thorax.position);
  }
  
  public override void CancelAttack()
  {
    this.m_StateMachine.ChangeState(new MonsterClimb());
    // The state switch happens first, and the food is still resolved afterwards with the same
    // scoring and kill as in Attack.
    if (this.m_FoodTarget == null || !this.m_FoodTarget.IsEatable)
      return;
    if (this.m_FoodTarget is RedLady)
    {
      ArcadeHUDWindow window = WindowManager.Instance.GetWindow(WindowID.ID.HUDWindow) as ArcadeHUDWindow;
      window.GetPlayerHUD(this.m_Monster.m_MonsterID).OnRedLadyDevored();
      ScoreManager.Instance.AddToScore(ScoreManager.Instance.m_ScoreData.m_RedLadyEaten, this.m_Monster.m_MonsterID, Destructible.DestructibleType.RedLady, this.m_Monster.transform);
    }
    this.m_FoodTarget.Kill();
  }
  
  private bool GoingAway
  {
    get
    {
      return this.m_Monster.MonsterStateMachine.CurrentLedgeInfo.m_IsLeftEdge && this.m_HorizontalDirection < 0f || !this.m_Monster.MonsterStateMachine.CurrentLedgeInfo.m_IsLeftEdge && this.m_HorizontalDirection > 0f;
    }
  }
}
