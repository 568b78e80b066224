/*
 * Drives a monster's grow-while-walking mutation. On entry it reads the current scale and the size
 * for the monster's current level from the game's monster stats list. It then fires the mutation
 * FX, a level-dependent sound and the "Evolution" animation trigger, and interpolates the scale
 * over about one second. When the mutation attack zone resolves, surviving targets are hit, the
 * mutation is flagged complete and the machine returns to a plain walk.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterWalkMutation : MonsterAttackState
{
    /// <summary>
    /// Duration in seconds of the scale interpolation; at 1 the counter reaches 1 after one second
    /// of frames.
    /// </summary>
    private static float MUTATION_WALK_ATTACK_DELAY = 1;
    private float m_MutationTimeCounter;
    private Vector3 m_StartScale;
    private Vector3 m_TargetScale;
    private int m_CurrentUpdate = 0;
    /// <summary>
    /// The scale is written only every 5th update, so at 60 frames a second it steps about 12 times
    /// per second instead of every frame.
    /// </summary>
    private int m_ChangeSizeUpdate = 5;
    
    /// <summary>
    /// Empty override, so this state runs no attack check of its own while mutating.
    /// </summary>
    protected override void CheckForAttack()
    { }

    public override void OnEnter(MonsterStateMachine i_MonsterMovement)
    {
        base.OnEnter(i_MonsterMovement);

        // start scale
        m_StartScale = m_Monster.MonsterStateMachine.ScaledObject.localScale;

        // Indexed by the level as it stands on entry, so a stat entry must exist for every level a
        // monster can reach.
        MonsterStatsData.MonsterStats nextMonstersStats = DRAVATRO.Singleton<GameSettings>.Instance.m_MonsterStatsData.m_MonsterStatsList[m_Monster.MonsterLevel.Level];
        m_TargetScale = new Vector3(nextMonstersStats.m_Size, nextMonstersStats.m_Size, nextMonstersStats.m_Size);

        m_Monster.MonsterStateMachine.ChangeScale(m_TargetScale);

        DRAVATRO.Singleton<FXManager>.Instance.DisplayMutationFX(m_StateMachine.Head.position);
        // Level 1 gets the first mutation sound; every other level gets the second.
        DRAVATRO.Audio.AudioManager.Instance.Play(m_Monster.MonsterLevel.Level == 1 ? m_StateMachine.m_MutationStreetLevel1Sound
                                             : m_StateMachine.m_MutationStreetLevel2Sound, m_Monster.gameObject);
        m_Monster.MonsterAnimator.SetTrigger("Evolution");
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        // Example: at 60 fps the counter gains about 0.0167 a frame; Vector3.Lerp clamps t to 1,
        // so the scale stops at the target once past one second.
        m_MutationTimeCounter += Time.deltaTime / MUTATION_WALK_ATTACK_DELAY;
        m_CurrentUpdate++;
        if (m_CurrentUpdate >= m_ChangeSizeUpdate)
        {
            m_CurrentUpdate = 0;
            m_Monster.MonsterStateMachine.ScaledObject.localScale = Vector3.Lerp(m_StartScale, m_TargetScale, m_MutationTimeCounter);
        }
    }
    
    public override void Attack()
    {
        MonsterAttackZone attackZone = AttackZones.GetMonsterAttack(MonsterAttackZone.AttackTypeEnum.Mutation, true);

        attackZone.Attack(0, ResolveAttack);
    }

    public override void CancelAttack()
    {
        m_StateMachine.ChangeState(new MonsterWalk());
    }

    void ResolveAttack(List<Destructible> i_Targets)
    {
        // A dead or inactive monster returns here without flagging completion or leaving the
        // state.
        if(!m_Monster.IsActiveAndAlive)
        {
            return;
        }

        foreach (var iter in i_Targets)
        {
            if (!iter.Dead)
            {
                iter.OnHit(this);
                DRAVATRO.Singleton<FXManager>.Instance.DisplayGroundAttackFX(m_Monster.MonsterLevel.Level, iter.transform.position);
            }
        }
        // Completion is flagged before the state change; CancelAttack returns to walking without
        // setting this flag.
        m_StateMachine.SetMutationCompleted();
        m_StateMachine.ChangeState(new MonsterWalk());
    }
}
