/*
 * Leaps the monster from the street onto the ledge that the walk state stored on the state
 * machine. On entry it aims the animator at that ledge, turns off gravity and subscribes the state
 * machine to the building's destroyed and line-destroyed events. Each physics step then lerps
 * position and rotation from the starting pose to the grab point. Once progress reaches 1 it
 * switches to climbing; footstep effects are stopped on entry and restarted on exit.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using UnityEngine;

public class MonsterGrabLedge : MonsterState
{
	float m_LerpTimer;
	Vector3 m_StartingPosition;
	Vector3 m_TargetPosition;
	Quaternion m_StartingRotation;
	Quaternion m_TargetRotation;

    float LeapTime
    {
        get { return m_Monster.MonsterLevel.m_Stats.m_LeapTime; }
    }

    public override void OnEnter (MonsterStateMachine i_MonsterMovement)
	{
		base.OnEnter(i_MonsterMovement);

        m_StateMachine.StopFootstepFX();

        Singleton<FXManager>.Instance.DisplayMonsterJumpFX(new Vector3(this.m_Monster.transform.position.x, 0f, this.m_Monster.transform.position.z));

		// A left edge sets the animator orientation to 0 and the target facing to right; a right
		// edge uses 1 and faces left.
		float orientation = m_StateMachine.CurrentLedgeInfo.m_IsLeftEdge ? 0f : 1f;

		m_Monster.MonsterAnimator.SetFloat("Orientation", orientation);
		m_Monster.MonsterAnimator.SetFloat("OnStreet", 0f);
		m_Monster.MonsterAnimator.SetTrigger("Street2Building");

		// Velocity is cleared and gravity turned off so physics cannot pull the body away from the
		// lerped path while the transform is moved directly.
		m_RigidBody.velocity = Vector3.zero;
		m_RigidBody.useGravity = false;

		m_StartingPosition = m_Transform.position;
		m_StartingRotation = m_Transform.rotation;

		m_TargetPosition = m_StateMachine.CurrentLedgeInfo.m_GrabPoint;
		m_TargetRotation = m_StateMachine.CurrentLedgeInfo.m_IsLeftEdge ? MonsterWalk.FACE_RIGHT : MonsterWalk.FACE_LEFT;

		m_LerpTimer = 0.0f;

		m_StateMachine.CurrentLedgeInfo.m_Building.Destroyed += m_StateMachine.OnBuildingDestroyed;
		m_StateMachine.CurrentLedgeInfo.m_Building.LineDestroyed += m_StateMachine.OnLineDestroyed;

		Singleton<AudioManager>.Instance.Play(m_StateMachine.m_GrabLedgeSound, m_Monster.gameObject);
	}

	public override void OnUpdate()
	{
	}

	public override void OnFixedUpdate()
	{
		m_LerpTimer += Time.deltaTime/LeapTime;

		m_Transform.position = Vector3.Lerp(m_StartingPosition, m_TargetPosition, m_LerpTimer);
		m_Transform.rotation = Quaternion.Lerp(m_StartingRotation, m_TargetRotation, m_LerpTimer);

		if (m_LerpTimer >= 1.0f)
		{
			m_StateMachine.ChangeState(new MonsterClimb());
		}
	}

	public override void OnExit ()
	{
        m_StateMachine.StartFootstepFX();
	}
}
