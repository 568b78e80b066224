/*
 * Fires the transition trigger on entry and switches to walking when the animator reports that the
 * transition finished; other animation events are ignored. The trigger is reset on exit so it
 * cannot fire again later.
 */
using UnityEngine;

public class MonsterTransition : MonsterState
{
    private const string ANIMATION_TRIGGER = "Transition";

    public override void OnEnter(MonsterStateMachine i_MonsterMovement)
	{
		base.OnEnter(i_MonsterMovement);

        m_Monster.MonsterAnimator.SetTrigger(ANIMATION_TRIGGER);
    }

    public override void OnUpdate()
    {
    }

    public override void OnFixedUpdate()
    {
    }

	public override void OnExit ()
	{
        m_Monster.MonsterAnimator.ResetTrigger(ANIMATION_TRIGGER);
    }

    public override void OnAnimationDone (MonsterStateMachine.Animation i_Animation)
	{
		if (i_Animation != MonsterStateMachine.Animation.Transition) return;

		m_StateMachine.ChangeState(new MonsterWalk());
	}
}
