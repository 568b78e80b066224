/*
 * Handles the monster on the street. Each frame it first runs an inner Idle/Walk/Turn machine and
 * then checks, in priority order, for a jackpot, a mutation, an attack request and a building
 * leap, any of which replaces this state. The horizontal input read here is used by the inner
 * states on the next update or physics step. The physics step clamps x to the road after the inner
 * states move the body.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using UnityEngine;

public class MonsterWalk : MonsterState
{
	enum State
	{
		Idle,
		Walk,
		Turn
	}

	public static Quaternion FACE_RIGHT = Quaternion.Euler(0f, 90.01f, 0f);
	public static Quaternion FACE_LEFT = Quaternion.Euler(0f, -90.01f, 0f);

    float WalkSpeed
    {
        get { return m_Monster.MonsterLevel.m_Stats.m_WalkSpeed; }
    }

    static float TURN_DURATION = 0.16f;

	StateMachine m_WalkStateMachine;
	State m_CurrentState;

	float m_HorizontalDirection;
	float m_CurrentTurnTime;

	float m_CurrentDirection;

	Quaternion m_InitialRotation = Quaternion.identity;
	Quaternion m_TargetRotation = Quaternion.identity;

	public override void OnEnter(MonsterStateMachine i_MonsterMovement)
	{
		base.OnEnter(i_MonsterMovement);

		m_Monster.MonsterAnimator.SetFloat("OnStreet", 1f);
		m_RigidBody.useGravity = true;
		
        // Direction is 1 when already facing right, -1 when facing left and 0 for any other
        // heading, so with 0 the first non-zero input always starts with a turn.
        if (Quaternion.Angle(m_RigidBody.rotation, FACE_RIGHT) < 1.0f)
        {
        	m_CurrentDirection = 1.0f;
        }
        else if (Quaternion.Angle(m_RigidBody.rotation, FACE_LEFT) < 1.0f)
        {
        	m_CurrentDirection = -1.0f;
        }
        else
        {
        	m_CurrentDirection = 0.0f;
        }

		InitSM();
	}

	public override void OnUpdate()
	{
		m_WalkStateMachine.OnUpdate();

        if (m_StateMachine.IsJackpotReady)
        {
            m_StateMachine.ChangeState(new MonsterJackpot());
            return;
        }

        if (m_StateMachine.IsMutationReady)
        {
            m_StateMachine.ChangeState(new MonsterWalkMutation());
            return;
        }

        if (m_Monster.MonsterControl.AttackRequested)
        {
            m_StateMachine.ChangeState(new MonsterWalkAttack());
            return;
        }

        // Input is read after the inner machine has run, so Idle reacts to it on the next frame.
        m_HorizontalDirection = m_Monster.MonsterControl.GetHorizontalAxis();

        MonsterStateMachine.LedgeInfo ledgeInfo;
        if (m_Monster.MonsterControl.JumpRequested && m_StateMachine.Monster.MonsterLevel.LeapBuilding.CanGrabEdge(m_Transform.position, out ledgeInfo))
        {
            // Leaps only onto a ledge that has a collider and whose building allows climbing on
            // that side; the grab height is then forced to the leap zone height before the ledge
            // is stored for MonsterGrabLedge.
            if (ledgeInfo.m_Collider == null) return;

            ledgeInfo.m_Building = ledgeInfo.m_Collider.GetComponent<Building>();

            MonsterStateMachine.ClimbSide climbSide = MonsterStateMachine.ClimbSide.right;

            if (ledgeInfo.m_IsLeftEdge) climbSide = MonsterStateMachine.ClimbSide.left;
            if (!ledgeInfo.m_Building.CanClimbBuilding(climbSide)) return;

            ledgeInfo.m_GrabPoint.y = GameSettings.Instance.m_LeapZoneHeight;

            m_StateMachine.SetCurrentLedgeInfo(ledgeInfo);
            m_StateMachine.ChangeState(new MonsterGrabLedge());
        }
    }

	public override void OnFixedUpdate ()
	{
		m_WalkStateMachine.OnFixedUpdate();

		// The allowed x range runs from minus the road width to 0; e.g. with width 30, x = 2
		// becomes 0 and x = -35 becomes -30.
		float minPosition = -LevelManager.Instance.CurrentRoad.RoadWidth;
		float maxPosition = 0f;

		Vector3 newPosition = m_RigidBody.position;
		newPosition.x = Mathf.Clamp(newPosition.x, minPosition, maxPosition);

		m_RigidBody.position = newPosition;
	}

	public override void OnExit()
	{
		// Leaving mid-turn snaps to the turn's final facing so the next state never starts at a
		// partial angle.
		if (m_CurrentState == State.Turn)
		{
			m_RigidBody.rotation = m_TargetRotation;
		}
	}

    // Walk sub state machine

    void InitSM()
    {
		// Idle reacts in the per-frame update, while Walk and Turn act in the physics step because
		// they move the rigidbody; Idle is the starting state.
		m_WalkStateMachine = new StateMachine();

		m_WalkStateMachine.AddState((int)State.Idle);
		m_WalkStateMachine.AddCallback((int)State.Idle, StateMachine.CallbackType.LOAD, OnEnterIdle);
		m_WalkStateMachine.AddCallback((int)State.Idle, StateMachine.CallbackType.UPDATE, OnUpdateIdle);

		m_WalkStateMachine.AddState((int)State.Walk);
		m_WalkStateMachine.AddCallback((int)State.Walk, StateMachine.CallbackType.LOAD, OnEnterWalk);
		m_WalkStateMachine.AddCallback((int)State.Walk, StateMachine.CallbackType.FIXED_UPDATE, OnFixedUpdateWalk);

		m_WalkStateMachine.AddState((int)State.Turn);
		m_WalkStateMachine.AddCallback((int)State.Turn, StateMachine.CallbackType.LOAD, OnEnterTurn);
		m_WalkStateMachine.AddCallback((int)State.Turn, StateMachine.CallbackType.FIXED_UPDATE, OnFixedUpdateTurn);

		m_WalkStateMachine.SetState((int)State.Idle);
    }

    void ChangeState(State newState)
    {
		// m_CurrentState is kept in step with the inner machine because OnExit reads it to finish
		// an interrupted turn.
		m_WalkStateMachine.SetState((int)newState);
		m_CurrentState = newState;
    }

    // Idle
    private void OnEnterIdle()
    {
        m_Monster.MonsterStateMachine.OnStateAction();

		m_StateMachine.Monster.MonsterAnimator.SetFloat("Street.Direction", 0f);
    }

    private void OnUpdateIdle()
    {
        if (m_HorizontalDirection == 0f) return;

        if (m_HorizontalDirection != m_CurrentDirection)
        {
        	ChangeState(State.Turn);
        }
        else
        {
        	ChangeState(State.Walk);
        }
    }

    // Walk
    
    private void OnEnterWalk()
    {
		m_StateMachine.Monster.MonsterAnimator.SetFloat("Street.Direction", m_HorizontalDirection);
    }

    private void OnFixedUpdateWalk()
    {
		if (m_HorizontalDirection == 0f)
		{
			ChangeState(State.Idle);
			return;
		}

		if (m_HorizontalDirection != m_CurrentDirection)
        {
        	ChangeState(State.Turn);
			return;
        }

		// Movement follows the body's facing, not the input sign, which is why a change of
		// direction must go through Turn first.
		m_RigidBody.position += m_RigidBody.transform.forward * WalkSpeed * Time.fixedDeltaTime;
    }

	// Turn

	private void OnEnterTurn()
	{
		Singleton<AudioManager>.Instance.Play(m_StateMachine.m_TurnSound, m_Monster.gameObject);

        // The turn always lerps from the opposite fixed facing, whatever the rotation at entry, so
        // from a heading that gave direction 0 the body snaps to that facing first.
        m_CurrentDirection = m_HorizontalDirection;

		if (m_CurrentDirection == 1f)
		{
			m_StateMachine.Monster.MonsterAnimator.SetTrigger("Street.TurnRT");
			m_InitialRotation = FACE_LEFT;
			m_TargetRotation = FACE_RIGHT;
		}
		else
		{
			m_StateMachine.Monster.MonsterAnimator.SetTrigger("Street.TurnLT");
			m_InitialRotation = FACE_RIGHT;
			m_TargetRotation = FACE_LEFT;
		}
	}

	private void OnFixedUpdateTurn()
	{
		// With the 0.16 second duration and a 0.02 second physics step, progress grows by 0.125
		// per step, so a turn takes 8 steps and moves forward during each one.
		m_CurrentTurnTime += Time.fixedDeltaTime / TURN_DURATION;
        m_CurrentTurnTime = Mathf.Clamp(m_CurrentTurnTime, 0f, 1f);
        
        m_RigidBody.rotation = Quaternion.Lerp(m_InitialRotation, m_TargetRotation, m_CurrentTurnTime);
		m_RigidBody.position += m_RigidBody.transform.forward * WalkSpeed * Time.fixedDeltaTime;

        if (m_CurrentTurnTime == 1f)
        {
        	m_CurrentTurnTime = 0f;
           	ChangeState(State.Walk);
        }
	}
}
