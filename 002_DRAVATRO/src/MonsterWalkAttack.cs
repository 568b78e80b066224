/*
 * Runs the street attack that starts from walking. CheckForAttack scans the ground zone: when it
 * finds targets and none is a vehicle, infantry or street decoration, the pedestrian closest to
 * the right hand is grabbed and the eat animation starts; otherwise the normal attack plays. When
 * Attack is called, the same zone is hit again, live targets take damage, any grabbed pedestrian
 * is destroyed and control returns to walking. The monster creeps forward at half walk speed if
 * horizontal input was held at entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVATRO;
using DRAVATRO.Audio;
using GarleRex;
using UnityEngine;

public class MonsterWalkAttack : MonsterAttackState
{
    private static readonly List<Type> m_NormallyAttackedDestructibleTypes = new List<Type>
    {
        typeof(PoliceCar),
        typeof(CivilianVehicule),
        typeof(GroundInfantry),
        typeof(StreetDecoration)
    };
    private readonly List<Destructible> m_PedestrianTargetCache = new List<Destructible>();

    private Destructible m_CurrentFood;

    private float m_HorizontalDirection;

    public override void OnEnter(MonsterStateMachine i_MonsterMovement)
    {
        base.OnEnter(i_MonsterMovement);

        // Input is sampled only once, here, so releasing it during the attack does not stop the
        // forward creep.
        m_HorizontalDirection = m_Monster.MonsterControl.GetHorizontalAxis();
    }

    public override void OnFixedUpdate()
    {
        if (m_HorizontalDirection == 0f) return;

        m_RigidBody.position += m_RigidBody.transform.forward * m_Monster.MonsterLevel.m_Stats.m_WalkSpeed*0.5f * Time.fixedDeltaTime;
    }

    protected override void CheckForAttack()
    {
        MonsterAttackZone attackZone = AttackZones.GetMonsterAttack(MonsterAttackZone.AttackTypeEnum.Ground, true);
        attackZone.Attack(0f, ResolveScan);
    }

    private void ResolveScan(List<Destructible> i_Targets)
    {
        // The type list is matched on exact runtime type, so a subclass of a listed type does not
        // count. Example: two pedestrians plus a street decoration play the normal attack, while
        // two pedestrians alone start eating.
        if (i_Targets.Count > 0 && !i_Targets.Any(DestructibleIsAttackedNormally))
        {
            i_Targets.FindAll(DestructibleIsPedestrian, m_PedestrianTargetCache);
            m_CurrentFood = FindClosestCivilian(m_StateMachine.RightHand.position, m_PedestrianTargetCache);

            if (m_CurrentFood != null)
            {
                // Parenting to the hand at zero local offset makes the pedestrian follow the hand
                // until ResolveAttack or CancelAttack destroys it.
                m_CurrentFood.transform.SetParent(m_StateMachine.RightHand);
                m_CurrentFood.transform.localPosition = Vector3.zero;
                m_CurrentFood.PlayEatenSound();

                Singleton<AudioManager>.Instance.Play(m_StateMachine.m_EatHumanStreetSound, m_Monster.gameObject);
            
                m_Monster.MonsterAnimator.SetTrigger("EatHuman");

                return;
            }
    }

        BeginNormalAttack();
    }

    private static bool DestructibleIsAttackedNormally(Destructible i_Destructible)
    {
        return m_NormallyAttackedDestructibleTypes.Contains(i_Destructible.GetType());
    }

    private static bool DestructibleIsPedestrian(Destructible i_Destructible)
    {
        return i_Destructible is Pedestrian;
    }

    private static Destructible FindClosestCivilian(Vector3 i_Source, List<Destructible> i_Targets)
    {
        Destructible closestTarget = null;

        // Picks the smallest straight-line distance; ties keep the first found, and an empty list
        // returns null, which falls through to the normal attack.
        float minEstimatedTime = Mathf.Infinity;
        float currentEstimatedTime = 0.0f;

        foreach (Destructible currentTarget in i_Targets)
        {
            currentEstimatedTime = Vector3.Distance(i_Source, currentTarget.transform.position);
            
            if (currentEstimatedTime < minEstimatedTime)
            {
                minEstimatedTime = currentEstimatedTime;
                closestTarget = currentTarget;
            }
        }

        return closestTarget;
    }

    private void BeginNormalAttack()
    {
        Singleton<AudioManager>.Instance.Play(m_StateMachine.m_WalkAttackSound, m_Monster.gameObject);
        
        m_Monster.MonsterAnimator.SetTrigger("Attack");
    }

    public override void Attack()
    {
        MonsterAttackZone attackZone = AttackZones.GetMonsterAttack(MonsterAttackZone.AttackTypeEnum.Ground, true);
        attackZone.Attack(0f, ResolveAttack);
    }

    public override void CancelAttack()
    {
        if (m_CurrentFood != null)
        {
            m_CurrentFood.Kill();
            UnityEngine.Object.Destroy(m_CurrentFood.gameObject);
        }

        m_StateMachine.ChangeState(new MonsterWalk());
    }

    private void ResolveAttack(List<Destructible> i_Targets)
    {
        // Does nothing, not even returning to walking, if the monster is inactive or dead.
        if (!m_Monster.IsActiveAndAlive) return;

        foreach (Destructible target in i_Targets)
        {
            if (!target.Dead)
            {
                target.OnHit(this);
                Singleton<FXManager>.Instance.DisplayGroundAttackFX(m_Monster.MonsterLevel.Level, target.transform.position);
            }
        }

        if (m_CurrentFood != null)
        {
            UnityEngine.Object.Destroy(m_CurrentFood.gameObject);
        }

        m_StateMachine.ChangeState(new MonsterWalk());
    }
}
