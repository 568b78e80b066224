/*
 * Holds the monster on the ledge for the state machine's stun duration after playing the
 * electrocution sound, then returns to MonsterClimb. OnExit always reports the stun as completed.
 */
using DRAVATRO;
using DRAVATRO.Audio;

public class MonsterClimbStun : MonsterState
{
  private float m_CurrentStunDuration;
  
  public MonsterClimbStun()
  {
  }
  
  public override void OnEnter(MonsterStateMachine i_MonsterMovement)
  {
    base.OnEnter(i_MonsterMovement);
    this.m_CurrentStunDuration = this.m_StateMachine.StunDuration;
    AudioManager.Instance.Play(this.m_StateMachine.m_ElectrocutedSound, this.m_Monster.gameObject);
  }
  
  public override void OnUpdate()
  {
    // Counts down by frame time, so a duration of zero or less ends the stun on the first update.
    this.m_CurrentStunDuration -= UnityEngine.Time.deltaTime;
    if (this.m_CurrentStunDuration > 0f)
      return;
    this.m_StateMachine.ChangeState(new MonsterClimb());
  }
  
  public override void OnFixedUpdate()
  {
  }
  
  public override void OnExit()
  {
    this.m_StateMachine.SetStunCompleted();
  }
}
