/*
 * Moves a ground enemy horizontally toward its target monster and fires in repeated bursts while
 * in range. It starts in Seek, re-checks targets every 0.1 s, and switches to Attack only when a
 * live target is within m_Range and the enemy stands inside the visible x band. Attack keeps
 * restarting bursts until CheckTarget finds the target out of range or dead and sends it back to
 * Seek. Wait is a one-second pause that returns to Seek.
 */
using UnityEngine;

public class GroundEnemy : BaseEnemy
{
	protected static float CHECK_TARGET_DELAY = 0.1f;
	protected static float WAIT_DURATION = 1.0f;

	[SerializeField]
	protected float m_Speed = 0.0f;

	protected float m_CheckTargetCurrentDelay = 0.0f;
	protected float m_WaitCurrentDelay = 0.0f;
	protected const float VISIBLE_ENEMY_BUFFER = 18;

    [SerializeField]
    protected float m_DistanceWithOthers= 4;

    /// <summary>
    /// Movement stops when the vertical gap to the target is more than this many times the
    /// horizontal gap.
    /// </summary>
    protected float m_HeightRatioToStopMoving = 10;
    protected float m_DistanceMultiplerX = 2;

    /// <summary>
    /// Makes sure the idle or move trigger is sent once per change, not every physics step.
    /// </summary>
    private bool m_IsWaitingForPlayerContinue = false;

	protected override void InitSM()
	{
		base.InitSM();
		SetState(State.Seek);
	}

	protected override void OnSeekUpdate()
	{
		m_CheckTargetCurrentDelay += Time.deltaTime;
		if (m_CheckTargetCurrentDelay >= CHECK_TARGET_DELAY)
		{
			m_CheckTargetCurrentDelay = 0.0f;
            // The multiplier is handed to the target search for horizontal distance.
            CheckForNewTarget(m_DistanceMultiplerX);
			if (m_CurrentTarget != null && m_CurrentDistanceFromTarget < m_Range && m_CurrentTarget.IsActiveAndAlive && IsVisible() == true)
			{
				SetState(State.Attack);
			}
		}
	}

	protected override void OnSeekFixedUpdate()
	{
		if (m_CurrentTarget != null && m_CurrentTarget.IsActiveAndAlive)
		{
			if(m_IsWaitingForPlayerContinue == true)
			{
				m_IsWaitingForPlayerContinue = false;
				SetAnimatorTrigger(m_MoveTrigger);
			}


			Vector3 lDirection = m_CurrentTarget.transform.position - transform.position;
            // Example: dx = 1, dy = 12 gives 12 > 10, so the enemy holds still when the target is
            // almost straight above or below.
            if (Mathf.Abs(lDirection.y) > Mathf.Abs(lDirection.x) * m_HeightRatioToStopMoving)
            {
					return;
			}

			Vector3 lDestination = m_Rigidbody.position;

			// Speed is constant; only the sign of the x offset sets the direction, and y and z
			// never change.
			if (lDirection.x > 0)
				lDestination.x +=  m_Speed * Time.fixedDeltaTime;
			else
				lDestination.x -=  m_Speed * Time.fixedDeltaTime;

			m_Rigidbody.MovePosition(lDestination);
		}
		else if(m_IsWaitingForPlayerContinue == false)
		{
			m_IsWaitingForPlayerContinue = true;
			SetAnimatorTrigger(m_IdleTrigger);
		}
	}

	private bool IsVisible()
	{
		// The band runs from -RoadWidth + 18 to -18, e.g. a road width of 100 lets the enemy
		// attack only between x = -82 and -18.
		float lWidth = -DRAVATRO.Singleton<LevelManager>.Instance.CurrentRoad.RoadWidth + VISIBLE_ENEMY_BUFFER;
		float lCameraLimit = -18f;
		return transform.position.x < lCameraLimit && transform.position.x > lWidth;
	}

	protected override void OnAttackEnter()
	{
		base.OnAttackEnter();
 		
		InitAttack();
	}

	protected override void OnAttackUpdate()
	{
		base.OnAttackUpdate();
		// Starts a new burst as soon as one completes, so the enemy fires until CheckTarget ends
		// the attack.
		if (m_CurrentBurst >= m_Burst)
		{
			InitAttack();
		}
	}

	protected override void OnWaitUpdate()
	{
		m_WaitCurrentDelay += Time.deltaTime;
		if (m_WaitCurrentDelay > WAIT_DURATION)
		{
			m_WaitCurrentDelay = 0.0f;
			SetState(State.Seek);
		}
	}

	protected override bool CheckTarget()
	{
		CheckForNewTarget(m_DistanceMultiplerX);

		// Past range plus buffer, or with a dead target, the enemy goes back to Seek.
		if (m_CurrentDistanceFromTarget > m_Range + BUFFER_STOPATTACK_DISTANCE || m_CurrentTarget.IsActiveAndAlive == false)
		{
			SetState(State.Seek);
			return false;
		}

		m_FirePosition = GetTarget();

		return true;
	}

    protected override void SetEnemyData()
    {
        base.SetEnemyData();

        // Enemy data, when present, overrides the inspector speed.
        if(EnemyValue != null)
        {
            m_Speed = EnemyValue.m_Speed;
        }
    }
}
