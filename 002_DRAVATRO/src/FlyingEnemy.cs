/*
 * Drives a helicopter enemy that patrols, picks a firing spot beside a building and then attacks
 * the player monsters. It wanders between the spawner's Left and Right bounds until m_WanderTime
 * passes, then FindShootingPoint picks either a point beside the nearest free building or, when
 * free buildings run out, the closest monster itself. Seek flies there, Attack fires until
 * m_AttackTime passes, and the cycle goes back to Wander. A claimed building is flagged
 * HasHelicopter so other helicopters skip it, and the flag is released when the attack ends or the
 * helicopter dies. On death it falls under gravity, explodes on touching the ground, and can pay
 * out mutagen rewards and tickets to the monster that killed it.
 */
using UnityEngine;
using DRAVATRO.Attribute;
using DRAVATRO.Audio;
using System.Collections.Generic;
using TMPro;

public class FlyingEnemy : BaseEnemy
{
    /// <summary>
    /// Seconds between target re-checks while no monster is in range during Attack.
    /// </summary>
    private const float CHECK_MONSTER_STATE_DELAY = 0.2f;
    /// <summary>
    /// Seek counts as arrived within this many units of the shooting point; in fire-at-will mode it
    /// is taken off m_Range so the helicopter stops just inside its range.
    /// </summary>
    private const float DISTANCE_FROM_SHOOTING_POINT_BUFFER = 1f;
    private const float SHOOTING_POINT_Y_ADJUSTMENT = 3f;
    private const float SHOOTING_POINT_X_ADJUSTMENT = 3f;

    [SerializeField]
    protected float m_Speed = 0f;
    [SerializeField]
    protected float m_WanderTime = 0f;
    [SerializeField]
    protected float m_AttackTime = 0f;

    //Helicopter component
    [SerializeField]
    protected Transform m_HelicopterBody = null;
    /// <summary>
    /// When set, killing this helicopter gives the killer a megavitamin, a mutagen score and added
    /// threat.
    /// </summary>
    [SerializeField]
    protected bool m_HaveCrispr = false;
    /// <summary>
    /// Number of tickets granted on death; outside redemption mode Start overwrites it from the
    /// score data.
    /// </summary>
    [SerializeField]
    protected float m_TicketAmount = 0;
    [SerializeField]
    protected List<TextMeshPro> m_TicketAmountDisplay = null;

    [SerializeField]
    protected GameObject m_TicketObject = null;

    /// <summary>
    /// Spawn height; wandering climbs back up to it after a lower seek position.
    /// </summary>
    private float m_MaxAltitude = 0f;
    /// <summary>
    /// Horizontal wander direction, +1 or -1.
    /// </summary>
    private float m_CurrentDirection = 0f;
    private float m_CurrentCheckMonsterTime = 0f;
	private float m_CurrentWanderTime = 0f;
    private float m_CurrentAttackTime = 0f;
    /// <summary>
    /// Building this helicopter has claimed; its HasHelicopter flag must be cleared whenever this
    /// is dropped.
    /// </summary>
    private Building m_CurrentBuilding = null;
    private Vector3 m_TargetShootingPoint = Vector3.zero;
    /// <summary>
    /// True when the helicopter chases the closest monster instead of a building-side shooting
    /// point.
    /// </summary>
    private bool m_FireAtWillMode = false;
   
    
    /// <summary>
    /// Records the spawn height as the altitude ceiling and sets up the ticket display before the
    /// first Wander.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        m_MaxAltitude = transform.position.y;

        // Outside redemption mode the ticket object is hidden and the amount becomes the
        // helicopter's score value in tickets, e.g. 500 points / 100 points per ticket = 5; Die
        // multiplies it back to 500 points.
        if (DRAVATRO.Singleton<OperatorMenu>.Instance.IsRedemptionMode() == false && m_TicketObject != null)
        {
            m_TicketObject.SetActive(false);
            m_TicketAmount = (float)DRAVATRO.Singleton<ScoreManager>.Instance.m_ScoreData.m_ArmyHelicopterDestroy / DRAVATRO.Singleton<OperatorMenu>.Instance.PointPerTicket;
        }
        foreach (TextMeshPro text in m_TicketAmountDisplay)
            text.text = m_TicketAmount.ToString();

        SetState(State.Wander);
    }

    /// <summary>
    /// Only turns gravity on, so the dead helicopter drops until OnCollisionEnter sees the ground
    /// and explodes it.
    /// </summary>
    protected override void PlayDeathMovement()
    {
        if (m_Rigidbody != null)
        {
            m_Rigidbody.useGravity = true;
        }
    }

    protected override void PlayDebrisFX()
    {
        if (m_DebrisFX != null)
        {
            // Debris follows the helicopter body rather than staying at the spot of death.
            DRAVATRO.Singleton<FXManager>.Instance.DisplayFX(m_DebrisFX, m_HelicopterBody);
        }
    }

    private void OnCollisionEnter(Collision i_Collision)
    {
        // Touching the ground layer is what finally destroys a falling helicopter.
        if(i_Collision.gameObject.layer == LayerManager.GetLayerIndex(DRAVATRO.Singleton<LayerManager>.Instance.Ground))
        {
            DestroyObject();
        }
    }

    protected override void DestroyObject()
    {
        DRAVATRO.Singleton<AudioManager>.Instance.Play(m_ExplosionSound, gameObject);
        if (m_ExplosionFX != null)
        {
            DRAVATRO.Singleton<FXManager>.Instance.DisplayFX(m_ExplosionFX, m_HelicopterBody.position);
        }

        Destroy(gameObject);
        Destroy(this);
    }

    /// <summary>
    /// Rewards go only to a monster found on the killing object or its parents; without a source no
    /// rewards are paid.
    /// </summary>
    protected override void Die(GameObject i_Source, bool i_DirectDamage = false)
    {
        base.Die(i_Source, i_DirectDamage);

        // Tells the targeted monster it is no longer targeted by this helicopter.
        if (m_CurrentTarget != null)
        {
            m_CurrentTarget.MonsterStateMachine.ClearTargetOnMonster();
        }

        // Frees the claimed building so another helicopter can use it.
        if (m_CurrentBuilding != null)
        {
            m_CurrentBuilding.HasHelicopter = false;
            m_CurrentBuilding = null;
        }

        // Megavitamin, score and threat are handled separately, so a source with MonsterLevel but
        // no Monster still gets the megavitamin and the threat still rises.
        if (i_Source != null && m_HaveCrispr == true)
        {
            MonsterLevel lMonsterLevel = i_Source.GetComponentInParent<MonsterLevel>();
            if (lMonsterLevel != null)
                lMonsterLevel.AddMegavitamin(1);


            Monster lMonster = i_Source.GetComponentInParent<Monster>();
            if (lMonster != null)
            {
                DRAVATRO.Singleton<FXManager>.Instance.DisplayCrisprFX(gameObject, lMonster.MonsterStateMachine.Head);
                DRAVATRO.Singleton<AudioManager>.Instance.Play(AudioID_Global.powerup_collected, gameObject);
                // The mutagen score is credited as if a mutagen truck was destroyed.
                DRAVATRO.Singleton<ScoreManager>.Instance.AddToScore(DRAVATRO.Singleton<ScoreManager>.Instance.m_ScoreData.m_MutagenCollected, lMonster.m_MonsterID, DestructibleType.MutagenTruck, transform);
            }

            DRAVATRO.Singleton<ThreatManager>.Instance.ThreatValue += DRAVATRO.Singleton<ThreatManager>.Instance.m_ThreatData.m_MutagenCollected;
        }

        if (i_Source != null && m_TicketAmount > 0)
        {
            Monster lMonster = i_Source.GetComponentInParent<Monster>();
            if (lMonster != null)
            {
                // Tickets are paid as score: tickets times points per ticket, e.g. 5 × 100 = 500.
                DRAVATRO.Singleton<ScoreManager>.Instance.AddToScore(m_TicketAmount * DRAVATRO.Singleton<OperatorMenu>.Instance.PointPerTicket, lMonster.m_MonsterID, m_DestructableType, transform);
            }

            DRAVATRO.Singleton<FXManager>.Instance.DisplayTicketCollected(gameObject.transform.position);
            // Hides the parent of the first ticket label, so the labels are expected to share one
            // parent and the list to be non-empty.
            m_TicketAmountDisplay[0].transform.parent.gameObject.SetActive(false);
        }
    }

    protected override void OnWanderEnter()
    {
        // A random float in [-1, 1] turned into a direction; Sign gives +1 for zero, so right is
        // chosen slightly more often.
        m_CurrentDirection = Mathf.Sign(UnityEngine.Random.Range(-1f, 1f));

        if (m_CurrentDirection > 0)
        {
            transform.localRotation = Quaternion.Euler(FACE_RIGHT);
        }
        else
        {
            transform.localRotation = Quaternion.Euler(FACE_LEFT);
        }
    }

	protected override void OnWanderUpdate()
	{
        // Past either spawner bound the direction is forced back inward and the move animation
        // restarts.
        if(transform.position.x < m_Spawner.Left.position.x)
        {
            m_CurrentDirection = 1;
            SetAnimatorTrigger(m_MoveTrigger);
            transform.localRotation = Quaternion.Euler(FACE_RIGHT);
        }
        else if(transform.position.x > m_Spawner.Right.position.x)
        {
            m_CurrentDirection = -1;
            SetAnimatorTrigger(m_MoveTrigger);
            transform.localRotation = Quaternion.Euler(FACE_LEFT);
        }

        m_CurrentWanderTime += Time.deltaTime;
        // When the wander time runs out a shooting point is sought; if none is found the timer
        // restarts and wandering goes on for another full period.
        if (m_CurrentWanderTime >= m_WanderTime)
        {
            m_CurrentWanderTime = 0;

            if(FindShootingPoint() == true)
                SetState(State.Seek);
        }
    }

    protected override void OnWanderFixedUpdate()
    {
        if (Dead == false)
        {
            // Moves only horizontally, plus climbing at the same speed while below the spawn
            // altitude.
            Vector3 lDestination = m_Rigidbody.position;
            lDestination.x +=  (m_Speed * m_CurrentDirection) * Time.fixedDeltaTime;

            if (transform.position.y < m_MaxAltitude)
            {
                lDestination.y += m_Speed * Time.fixedDeltaTime;
            }

            m_Rigidbody.MovePosition(lDestination);
        }
    }

    protected override void OnSeekEnter()
    {
        base.OnSeekEnter();
        SetOrientation();
    }

    protected override void OnSeekUpdate()
    {
        // Fire-at-will chases the monster and stops at m_Range - 1 from it (e.g. 14 for a range of
        // 15); otherwise it must come within 1 unit of the shooting point.
        Vector3 lTargetPoint = m_FireAtWillMode == true ? m_CurrentTarget.transform.position : m_TargetShootingPoint;
        float lRange = m_FireAtWillMode == true ? m_Range - DISTANCE_FROM_SHOOTING_POINT_BUFFER : DISTANCE_FROM_SHOOTING_POINT_BUFFER;

        if (Vector3.Distance(transform.position, lTargetPoint) <= lRange)
        {
            SetState(State.Attack);
        }
    }

    protected override void OnSeekFixedUpdate()
    {
        if (Dead == false)
        {
            // Moves along the normalized direction to the point, dropping its z component, so the
            // helicopter keeps its depth.
            Vector3 lTargetPoint = m_FireAtWillMode == true ? m_CurrentTarget.transform.position : m_TargetShootingPoint;
            Vector3 lDestination = m_Rigidbody.position;
            Vector3 lDirection = (lTargetPoint - transform.position).normalized;

            lDestination.x += (m_Speed * lDirection.x) * Time.fixedDeltaTime;
            lDestination.y += (m_Speed * lDirection.y) * Time.fixedDeltaTime;

            m_Rigidbody.MovePosition(lDestination);
        }
    }

    protected override void OnAttackEnter()
    {
        base.OnAttackEnter();

        // Fire-at-will already has a target in range, so firing starts at once; building mode
        // waits for a target to be found in OnAttackUpdate.
        if (m_FireAtWillMode == true)
        {
            InitAttack();
        }
    }

    protected override void OnAttackUpdate()
    {
        // Counts time spent in Attack; once over m_AttackTime the helicopter returns to Wander,
        // but only at a re-check or after a full burst.
        m_CurrentAttackTime += Time.deltaTime;
        if (m_CurrentTarget == null || m_CurrentDistanceFromTarget > m_Range)
        {
            // With no target in range, targets are re-checked every 0.2 s rather than every frame.
            m_CurrentCheckMonsterTime += Time.deltaTime;
            if (m_CurrentCheckMonsterTime > CHECK_MONSTER_STATE_DELAY)
            {
                m_CurrentCheckMonsterTime = 0;

                if (m_CurrentAttackTime > m_AttackTime)
                {
                    SetState(State.Wander);
                    return;
                }

                CheckForNewTarget();
                // A new target must be strictly inside m_Range before the attack restarts.
                if (m_CurrentTarget != null && m_CurrentDistanceFromTarget < m_Range)
                {
                    InitAttack();
                }
            }
        }

        else
        {
            //Monster is still at range, don't look for a new one
            if (m_CurrentBurst >= m_Burst)
            {
                // After a full burst no more shots are fired; the helicopter just waits for the
                // attack time to expire.
                if (m_CurrentAttackTime > m_AttackTime)
                {
                    SetState(State.Wander);
                }

                return;
            }

            base.OnAttackUpdate();
        }
    }

    protected override void OnAttackExit()
    {
        // Resets the attack timer and releases both the building and the target so the next Wander
        // and Seek start fresh.
        base.OnAttackExit();
        m_CurrentAttackTime = 0;

        if (m_CurrentBuilding != null)
        {
            m_CurrentBuilding.HasHelicopter = false;
            m_CurrentBuilding = null;
        }

        m_CurrentTarget = null;
    }

    protected override bool CheckTarget()
    {
        // Expects m_CurrentTarget to be set; the target is dropped once it goes past range plus
        // the stop-attack buffer or is no longer active and alive.
        m_CurrentDistanceFromTarget = CheckDistanceFromCurrentTarget();

        if (m_CurrentDistanceFromTarget > m_Range + BUFFER_STOPATTACK_DISTANCE || m_CurrentTarget.IsActiveAndAlive == false)
        {
            return false;
        }

        m_FirePosition = GetTarget();

        return true;
    }

    /// <summary>
    /// Chooses the free building closest in x, or the closest monster when one or no other free
    /// building is left; returns false only when every building is dead or claimed.
    /// </summary>
    private bool FindShootingPoint()
    {
        Building lCurrentTargetBuilding = null;
        m_FireAtWillMode = false;
        int lFreeBuildings = 0;
        float lClosestBuildingDistance = float.MaxValue;
        foreach (Building lBuilding in DRAVATRO.Singleton<LevelManager>.Instance.CurrentRoad.m_Buildings)
        {
            if (lBuilding.Dead == true || lBuilding.HasHelicopter == true)
                continue;

            lFreeBuildings++;

            // Only horizontal distance counts, so building heights do not affect the choice.
            float lDistanceFromBuilding = Mathf.Abs(lBuilding.transform.position.x - transform.position.x);
            if (lDistanceFromBuilding < lClosestBuildingDistance)
            {
                lClosestBuildingDistance = lDistanceFromBuilding;
                lCurrentTargetBuilding = lBuilding;
            }
        }

        if (lCurrentTargetBuilding == null)
            return false;

        // With one free building or fewer the helicopter goes for the closest monster; if there is
        // none it falls through and still uses the building.
        if(lFreeBuildings <=1)
        {
            m_CurrentTarget = RampageFunctions.FindClosestMonster(transform.position);

            if (m_CurrentTarget != null)
            {
                m_FireAtWillMode = true;
                return true;
            }
        }

        // Shooting point example: building at x = 20, BlockSize 2, Width 5 gives width 10; a
        // helicopter at x = 5 is on the left, so the side is 20 - 5 = 15 and the point is x = 12,
        // 3 units above the roof.
        float lTargetHeight = lCurrentTargetBuilding.BuildingTop + SHOOTING_POINT_Y_ADJUSTMENT;
        float lBuildingPosition = lCurrentTargetBuilding.transform.position.x;
        float lBuildingWidth = lCurrentTargetBuilding.BlockSize * lCurrentTargetBuilding.Width;
        bool lLeft = transform.position.x - lBuildingPosition  < 0 ? true : false;

        float lSidePosition = lLeft == true ? lBuildingPosition - (lBuildingWidth / 2) : lBuildingPosition + (lBuildingWidth / 2);
        float lShootingPointX = lSidePosition + (lLeft == true ? -SHOOTING_POINT_X_ADJUSTMENT : SHOOTING_POINT_X_ADJUSTMENT);

        m_TargetShootingPoint = new Vector3(lShootingPointX, lTargetHeight, transform.position.z);

        // Claims the building so other helicopters skip it in their own search.
        m_CurrentBuilding = lCurrentTargetBuilding;
        m_CurrentBuilding.HasHelicopter = true;

        return true;
    }

    protected override void PlayMuzzleFx()
    {
        DRAVATRO.Singleton<FXManager>.Instance.DisplayMuzzleFlash(m_GunMuzzlePos.position, true);
    }

}
