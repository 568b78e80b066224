/*
 * Lowers the monster by one building block over the level's fall time and then hands control back
 * to climbing. The target height is clamped so the monster never goes below ground level. Start
 * and target rotations are equal, so the rotation lerp only holds the entry rotation. Footstep
 * effects stay off for the whole descent and come back on exit.
 */
using GarleRex;
using UnityEngine;

public class MonsterFallOneFloor : MonsterState {
	float m_LerpTimer;
	Vector3 m_StartingPosition;
	Vector3 m_TargetPosition;
	Quaternion m_StartingRotation;
	Quaternion m_TargetRotation;

    float FallTime
    {
        get { return m_Monster.MonsterLevel.m_Stats.m_FallTime; }
    }

    public override void OnEnter (MonsterStateMachine i_MonsterMovement)
	{
		base.OnEnter(i_MonsterMovement);

        m_StateMachine.StopFootstepFX();

        m_LerpTimer = 0.0f;
		m_StartingPosition = m_RigidBody.position;

		Vector3 offset = Vector3.down*GameSettings.Instance.m_BuildingBlockSize;

		// Example: at y = 3 with a block size of 4 the target y would be -1, so it is clamped to
		// 0.
		m_TargetPosition = (m_StartingPosition + offset).ClampY(0f, float.MaxValue);

		m_StartingRotation = m_Transform.rotation;
		m_TargetRotation = m_Transform.rotation;

		m_Monster.MonsterAnimator.SetTrigger("GrabBuilding");
	}

	public override void OnUpdate()
	{
	}

	public override void OnFixedUpdate()
	{
		// Progress grows by the fraction of the fall time elapsed each physics step; it can pass
		// 1, and Lerp clamps the pose at the target.
		m_LerpTimer += Time.fixedDeltaTime / FallTime;

		m_RigidBody.position = Vector3.Lerp(m_StartingPosition, m_TargetPosition, m_LerpTimer);
		m_RigidBody.rotation = Quaternion.Lerp(m_StartingRotation, m_TargetRotation, m_LerpTimer);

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
