/// <summary>
/// Holds a monster stunned for the state machine's StunDuration by counting it down each frame,
/// then flags the stun complete and returns to walking; fixed-update and exit do nothing.
/// </summary>
public class MonsterWalkStun : MonsterState
{
    private float m_CurrentStunDuration;

    public override void OnEnter(MonsterStateMachine i_MonsterMovement)
    {
        base.OnEnter(i_MonsterMovement);
        m_CurrentStunDuration = m_StateMachine.StunDuration;
    }

    public override void OnUpdate()
    {
        m_CurrentStunDuration -= UnityEngine.Time.deltaTime;
        if (m_CurrentStunDuration <= 0)
        {
            m_StateMachine.SetStunCompleted();
            m_StateMachine.ChangeState(new MonsterWalk());
        }
    }

    public override void OnFixedUpdate()
    {
    }

    public override void OnExit()
    {
    }
}
