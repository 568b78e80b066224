/*
 * Moves a civilian steadily along the x axis in the direction chosen by its spawner. About once a
 * second it checks whether it has left the spawner's bounds, and if so it removes itself. Movement
 * and the bounds check happen only while the character is in the Wander state.
 */
using UnityEngine;
using DRAVATRO;

public class BaseCivilian : BaseAICharacter
{
    /// <summary>
    /// Seconds between bounds checks.
    /// </summary>
    private const float CHECK_IF_OUTSIDE_TIME = 1.0f;

    [SerializeField]
    protected float m_WanderSpeed = 3.0f;
    
    /// <summary>
    /// Either 1 (moving right) or -1 (moving left), and used to multiply the wander speed.
    /// </summary>
    protected int m_CurrentDirection = 1;
    protected Monster m_ClosestMonster;

    /// <summary>
    /// Counts down every frame while in Wander, and a bounds check runs when it reaches zero.
    /// </summary>
    protected float m_NextOutOfBoundTimeRemaining;

    protected override void Awake()
    {
        base.Awake();

        m_NextOutOfBoundTimeRemaining = CHECK_IF_OUTSIDE_TIME;
    }

	protected override void Start()
	{
		base.Start();

        // Makes this civilian a target of type Enemy for the AI manager.
        AITarget = AIManager.Instance.AddTarget(gameObject, AITarget.TargetType.Enemy);

        // Wander is already requested in Awake, before the direction is known, so both direction
        // and rotation are corrected here for left-going spawners.
        if (m_Spawner != null && (m_Spawner as CivilianSpawner).SpawnerDirection == CivilianSpawner.Direction.Left)
        {
            m_CurrentDirection = -1;
			transform.rotation = Quaternion.Euler (FACE_LEFT);
        }
	}

	protected override void InitSM()
	{
        base.InitSM();

        // Civilians begin wandering straight away.
        SetState(State.Wander);
    }

	protected override void OnWanderEnter ()
	{
        if (m_CurrentDirection == 1)
        {
            transform.rotation = Quaternion.Euler (FACE_RIGHT);
        }
        else
        {
            transform.rotation = Quaternion.Euler (FACE_LEFT);
        }
        SetAnimatorTrigger(m_MoveTrigger);
    }

    protected override void OnWanderUpdate()
    {
        // Time spent in other states, such as Wait, does not count toward the next check.
        m_NextOutOfBoundTimeRemaining -= Time.deltaTime;
        if (m_NextOutOfBoundTimeRemaining <= 0.0f)
        {
            DestroyIfOutOfBounds();
        }
    }

    protected override void OnWanderFixedUpdate()
	{
        if (!Dead)
        {
            Vector3 pos = m_Rigidbody.position;
            // With speed 3 and a fixed step of 0.02 s, a left-moving civilian shifts x by -0.06
            // each step. MovePosition lets the physics engine carry out the motion.
            pos.x += m_WanderSpeed * m_CurrentDirection * Time.fixedDeltaTime;

            m_Rigidbody.MovePosition(pos);
        }
	}

    protected void DestroyIfOutOfBounds()
    {
        // The timer is reset first, so the next check comes one second after this one whatever its
        // result.
        m_NextOutOfBoundTimeRemaining = CHECK_IF_OUTSIDE_TIME;
        if (m_Spawner != null)
        {
            // Outside the spawner's Left/Right x range, the civilian tells the spawner first and
            // then destroys itself. Without a spawner it is never removed this way.
            if (transform.position.x < m_Spawner.Left.position.x || transform.position.x > m_Spawner.Right.position.x)
            {
                m_Spawner.SpawnedObjectDie();
                Destroy(gameObject);
            }
        }
    }
}
