/*
 * Drives a monster without a player. Each frame it clears its virtual inputs. It then either
 * searches the shared AIManager list for a target or runs the state update for the current
 * target's kind. The search scores every free candidate by its value, the per-monster priority and
 * the horizontal distance, marks the winner in use and enters the matching state. The state
 * updates only set attack, jump and axis values, which the monster reads through the input members
 * at the end. InitPriority must be called once after the component is added, because it fetches
 * the sibling components and builds the state machine.
 */
using UnityEngine;
using System.Collections.Generic;
using DRAVATRO;

public class AIBehaviour : MonoBehaviour {

    public enum State
    {
        TargetBuilding = 0,
        TargetEnemy,
        TargetPickup
    }

    private const float MIN_DISTANCE_MOVE = 2.0f;

    public AIData.MonsterPriority m_Priority;
    public AITarget               m_Target;

    private Monster               m_Monster;
    private MonsterStateMachine   m_MonsterMovement;
    private bool                  m_Attacking;
    private bool                  m_Jumping;
    private float                 m_HorizontalAxis;
    private float                 m_VerticalAxis;
    private int                   m_FindTargetTimer;
    private StateMachine          m_SM;

    // state behaviour
    private Building              m_TargetBuilding;
    private Vector3               m_ClimbPosition;
    /// <summary>
    /// Frames left until the climb point is recomputed; it is refilled from m_CLimbCheck_TODO,
    /// which is 30.
    /// </summary>
    private float                 m_CLimbCheck_DONE;

    private float                 m_AttackRange;
    private bool                  m_NeedAttacking;

    /// <summary>
    /// With 10, a monster without a target searches again every 11 frames. Update tests the counter
    /// before decrementing it, so the checks run at 10, 9 and on down to 0.
    /// </summary>
    private int                   m_FindTargetTimerTODO = 10;
    private float                 m_CLimbCheck_TODO = 30.0f;
    /// <summary>
    /// Attacks start at 75% of the ground attack range, so a range of 4 triggers an attack below 3
    /// units.
    /// </summary>
    private float                 m_AttackRangeModifier = 0.75f;

    public void InitPriority(AIData.MonsterPriority i_Priority)
    {
        m_Priority = i_Priority;

        m_Monster          = this.GetComponent<Monster>();
        m_MonsterMovement  = this.GetComponent<MonsterStateMachine>();

        InitStateMachine();
        FindTarget();
    }

    void Update()
    {      
        // Inputs are cleared first, so an attack or jump request lasts only the frame in which a
        // state sets it.
        ResetInput();

        if (m_Target == null)
        {
            // When FindTarget returns early on an inactive monster, the timer is not reset and
            // keeps going negative, so the search is retried every frame.
            if(m_FindTargetTimer-- <= 0)
                FindTarget();
        }
        else
            m_SM.OnUpdate();
    }

    void InitStateMachine()
    {
        m_SM = new StateMachine();

        m_SM.AddState((uint)State.TargetBuilding);
        m_SM.AddCallback((uint)State.TargetBuilding, StateMachine.CallbackType.UPDATE, OnTargetBuildingUpdate);

        m_SM.AddState((uint)State.TargetEnemy);
        m_SM.AddCallback((uint)State.TargetEnemy, StateMachine.CallbackType.UPDATE, OnTargetUpdate);

        m_SM.AddState((uint)State.TargetPickup);
        m_SM.AddCallback((uint)State.TargetPickup, StateMachine.CallbackType.UPDATE, OnTargetUpdate);
    }

    /// <summary>
    /// Each Init method runs before SetState because the states only have UPDATE callbacks. Init
    /// caches the building or attack data that the update then uses.
    /// </summary>
    void SetTargetState()
    {
        switch(m_Target.Type)
        {
            case AITarget.TargetType.Building:
                OnTargetBuildingInit();
                m_SM.SetState((uint)State.TargetBuilding);
                break;

            case AITarget.TargetType.Enemy:
                OnTargetEnemyInit();
                m_SM.SetState((uint)State.TargetEnemy);
                break;

            case AITarget.TargetType.Pickup:
                OnTargetPickupInit();
                m_SM.SetState((uint)State.TargetPickup);
                break;
        }
    }

    void OnTargetBuildingInit()
    {
        m_TargetBuilding    = m_Target.GetComponent<Building>();
        m_CLimbCheck_DONE   = 0;
        m_ClimbPosition     = Vector3.zero;
    }

    void OnTargetBuildingUpdate()
    {
        Building currentBuilding = null;

        if (m_MonsterMovement.CurrentLedgeInfo != null)
            currentBuilding = m_MonsterMovement.CurrentLedgeInfo.m_Building;

        if (m_MonsterMovement.IsOnGround || currentBuilding == null)
        {
            // The climb point is recomputed when it is unset or when the frame countdown runs out,
            // so it keeps up with which side of the building the monster is on.
            if (m_ClimbPosition == Vector3.zero || m_CLimbCheck_DONE-- <= 0)
            {
                m_CLimbCheck_DONE = m_CLimbCheck_TODO;

                m_ClimbPosition = m_Target.transform.position;
                // Picks the building's near wall. A building at x -40 with Size.x 10 and a monster
                // at -60 gives a climb point at -45.
                if (transform.position.x < m_Target.transform.position.x)
                    m_ClimbPosition.x -= m_TargetBuilding.Size.x * .5f;
                else
                    m_ClimbPosition.x += m_TargetBuilding.Size.x * .5f;
            }

            float distance = Distance(transform.position, m_ClimbPosition);
            // Within 2 units of the climb point the monster jumps instead of walking.
            if (distance > MIN_DISTANCE_MOVE)
                MoveTo(m_ClimbPosition);
            else
                m_Jumping = true;
        }
        else
        {
            // Once off the ground and on a ledge, the monster attacks if the ledge belongs to the
            // target building; otherwise it holds the vertical axis at -1.
            if (currentBuilding == m_TargetBuilding)
            {
                m_Attacking = true;   
            }
            else
            {
                m_VerticalAxis = -1.0f;
            }
        }
    }
    
    void OnTargetEnemyInit()
    {
        m_NeedAttacking = true;
        m_AttackRange   = GameSettings.Instance.m_MonsterStatsData.m_MonsterStatsList[m_Monster.MonsterLevel.Level].m_GroundAttackRange;
    }

    void OnTargetPickupInit()
    {
        // Only a pickup that carries a MutagenTruck must be attacked; any other pickup is reached
        // by walking alone.
        m_NeedAttacking = m_Target.GetComponent<MutagenTruck>() != null;
        m_AttackRange   = GameSettings.Instance.m_MonsterStatsData.m_MonsterStatsList[m_Monster.MonsterLevel.Level].m_GroundAttackRange;
    }

    void OnTargetUpdate()
    {
        float distance = Distance(transform.position, m_Target.transform.position);

        if (distance > MIN_DISTANCE_MOVE)
            MoveTo(m_Target.transform.position);

        if (m_NeedAttacking && distance < m_AttackRange * m_AttackRangeModifier)
            m_Attacking = true;

        // When the target leaves the x band from -75 to -15 its claim is released and it is
        // dropped, and Update searches again once the timer runs out.
        if (m_Target.transform.position.x < -75f || m_Target.transform.position.x > -15f)
        {
            m_Target.InUse = false;
            m_Target = null;
        }
    }

    void MoveTo(Vector3 i_Position)
    {
        if (transform.position.x < i_Position.x)
            m_HorizontalAxis = 1.0f;
        else
            m_HorizontalAxis = -1.0f;
    }

    /// <summary>
    /// Score = Value × priority × (1 − distance/100); with Value 10, priority 2 and 30 units apart,
    /// that is 14. Since bestValue starts at 0, only positive scores can win and ties keep the
    /// earlier list entry. When no candidate scores, nothing changes.
    /// </summary>
    void FindTarget()
    {
        if (!m_Monster.isActiveAndEnabled)
            return;
        
        m_FindTargetTimer = m_FindTargetTimerTODO;

        List<AITarget> targetList = AIManager.Instance.AITargetList;

        float targetValue        = 0f;
        float priority           = 0f;
        float bestValue          = 0f;
        AITarget bestTarget      = null;

        for (int i = 0; i < targetList.Count; i++)
        {
            // Targets already claimed by another monster are skipped only when the AIData asks for
            // one monster per target.
            if (targetList[i].InUse && AIManager.Instance.m_AIData.m_OneMonsterPerTarget)
                continue;

            switch(targetList[i].Type)
            {
                case AITarget.TargetType.Building : priority = m_Priority.m_Building;   break;

                case AITarget.TargetType.Pickup   : priority = m_Priority.m_Mutagen;    break;

                case AITarget.TargetType.Enemy    :
                    // Enemies count only inside the x band from -75 to -15 and within 15 units on
                    // z. The continue here moves on to the next list entry.
                    if (targetList[i].transform.position.x <= -75f || targetList[i].transform.position.x >= -15f || Mathf.Abs(targetList[i].transform.position.z - transform.position.z) >= 15f)
                        continue;
                    priority = m_Priority.m_Killing;
                    break;
            }

            targetValue = targetList[i].Value * priority * (1.0f - Distance(transform.position, targetList[i].transform.position) / 100.0f);
            if (targetValue > bestValue)
            {
                bestValue = targetValue;
                bestTarget = targetList[i];
            }
        }

        if (bestTarget != null)
        {
            m_Target         = bestTarget;
            m_Target.InUse   = true;
            SetTargetState();
        }
    }

    private float Distance(Vector3 i_a, Vector3 i_b)
    {
        float xDistance = Mathf.Abs(i_a.x - i_b.x);
        // Only x is measured. Clamping to 1..75 keeps the distance factor in the score between
        // 0.99 and 0.25.
        return Mathf.Clamp(xDistance, 1f, 75f); // because we always work on only a 75 meters floor
    }

    void ResetInput()
    {
        m_Attacking       = false;
        m_Jumping         = false;
        m_HorizontalAxis  = 0.0f;
        m_VerticalAxis    = 0.0f;
    }

    // ---- INPUT MANAGER ----

    public bool AttackRequested   { get { return m_Attacking; } }
    public bool JumpRequested     { get { return m_Jumping; } }

    public float GetHorizontalAxis()
    {
        return m_HorizontalAxis;
    }

    public float GetVerticalAxis()
    {
        return m_VerticalAxis;
    }
}
