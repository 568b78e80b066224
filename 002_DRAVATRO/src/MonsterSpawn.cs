/*
 * Jumps the monster in from off-screen to its spawn point. Entry moves it 100 units sideways, on
 * the side of the spawn point away from the screen centre, faces it inward and makes the rigidbody
 * kinematic without gravity. OnUpdate moves it along the shared jump curves over 1.1 seconds of
 * scaled time. When the spawn animation ends it starts walking, but only if the game has started;
 * exit restores physics and animator speed.
 */
using DRAVATRO;
using UnityEngine;

public class MonsterSpawn : MonsterState
{
    private const string ANIMATION_TRIGGER = "Spawn";

    readonly static Vector3 VIEWPORT_CENTER = new Vector3(0.5f, 0.5f);
    readonly static Quaternion FACE_LEFT = Quaternion.Euler(0f, -90f, 0f);
    readonly static Quaternion FACE_RIGHT = Quaternion.Euler(0f, 90f, 0f);

    private const float JUMP_ANIMATION_SPEED = 0.5f;
    private const float JUMP_DURATION = 1.1f;
    private const float JUMP_HEIGHT = 10.0f;
    private const float JUMP_DISTANCE = 100.0f;

    private float m_JumpProgress = 0;

    private Vector3 m_JumpOrigin;
    private Vector3 m_JumpTarget;

    public override void OnEnter(MonsterStateMachine i_MonsterMovement)
    {
        base.OnEnter(i_MonsterMovement);

        m_Monster.MonsterAnimator.speed = JUMP_ANIMATION_SPEED;
        m_Monster.MonsterAnimator.SetTrigger(ANIMATION_TRIGGER);

        m_JumpTarget = m_Monster.SpawnPoint;

        // Example: a spawn point right of the screen centre starts the jump 100 units further
        // right, facing left toward it.
        if (m_JumpTarget.x > Camera.main.ViewportToWorldPoint(VIEWPORT_CENTER).x)
        {
            m_Transform.rotation = FACE_LEFT;
            // The offset is added to the current transform position, not the spawn point, so the
            // jump origin depends on where the monster stood before entry.
            m_Transform.position += Vector3.right * JUMP_DISTANCE;
        }
       else
       {
            m_Transform.rotation = FACE_RIGHT;
            m_Transform.position += Vector3.left * JUMP_DISTANCE;
        }

        m_JumpOrigin = m_Transform.position;

        m_RigidBody.useGravity = false;
        m_RigidBody.isKinematic = true;
    }

    public override void OnUpdate()
    {
        if (m_JumpProgress >= 1f) return;

        m_JumpProgress += Time.deltaTime / JUMP_DURATION;
        
        float distanceParameter = GameSettings.Instance.m_JumpDistanceCurve.Evaluate(m_JumpProgress);
        float heightParameter = GameSettings.Instance.m_JumpHeightCurve.Evaluate(m_JumpProgress);

        Vector3 newPosition = Vector3.Lerp(m_JumpOrigin, m_JumpTarget, distanceParameter);
        newPosition.y = heightParameter * JUMP_HEIGHT;
        m_Monster.transform.position = newPosition;
    }

    public override void OnFixedUpdate()
    {
    }

    public override void OnExit()
    {
        m_RigidBody.useGravity = true;
        m_RigidBody.isKinematic = false;

        m_Monster.MonsterAnimator.ResetTrigger(ANIMATION_TRIGGER);

        m_Monster.MonsterAnimator.speed = 1.0f;
    }

    public override void OnAnimationDone(MonsterStateMachine.Animation i_Animation)
    {
        if (i_Animation != MonsterStateMachine.Animation.Spawn) return;
        
        if (Singleton<ArcadeGameplayManager>.Instance.GameStarted)
        {
            m_StateMachine.ChangeState(new MonsterWalk());
        }
    }
}
