/*
 * Handles ranged enemies that pick a monster, wait through an anticipation delay, then fire
 * cooldown-spaced bullets at a fire position. Subclasses switch into Attack and call InitAttack.
 * After that, OnAttackUpdate runs the countdowns and FireAt spawns each bullet. Target choice in
 * CheckForNewTarget includes a distance buffer so the enemy does not keep flipping between
 * monsters. Combat stats are overwritten by EnemyManager data whenever it is applied.
 */
using UnityEngine;
using System;
using DRAVATRO;
using DRAVATRO.Audio;
using DRAVATRO.Pool;

public class BaseEnemy : BaseAICharacter
{
	/// <summary>
	/// Before switching, the current target's adjusted distance must exceed the closest monster's
	/// value by more than this amount.
	/// </summary>
	protected static float BUFFER_CHANGETARGET_DISTANCE = 0.25f;
	protected static float BUFFER_STOPATTACK_DISTANCE = 3.0f;

	[SerializeField]
	protected GameObject m_ProjectilePrefab;
	[SerializeField]
	protected float m_FireCooldown = 5.0f;
	[SerializeField]
	protected float m_AttackDelay = 5.0f;
	[SerializeField]
	protected int m_Burst = 1;
    [SerializeField]
    protected float m_MuzzleFlashDelay = 0.25f;

    [SerializeField]
    protected float m_Range;

    [SerializeField]
    protected Transform m_GunMuzzlePos;
    [SerializeField][SelectObject(typeof(GameObject), "Assets/Art/FX/Prefabs/Enemy/Weapons")]
    protected GameObject m_GunFireFx;

    protected Monster m_CurrentTarget;
    protected float m_CurrentDistanceFromTarget;

    protected float m_FireCooldownCurrentTime = 0;
    protected float m_AttackDelayCurrentTime = 0;

    protected int m_CurrentBurst = 0;
    protected float m_MissChance = 0.0f;

    protected Vector3 m_FirePosition;

    protected GameObject m_AnticipationFX;

    protected bool m_MuzzleFxDone = false;

    /// <summary>
    /// Stays -1 until SetEnemyData copies values from enemy data.
    /// </summary>
    private float m_BulletSpeed = -1;
    private float m_BulletDamage = -1;

    /// <summary>
    /// The stored damage value, passed through the game-wide enemy difficulty adjustment.
    /// </summary>
    public float BulletDamage
    {
        get { return GameSettings.GetAdjustedEnemyDamage(m_BulletDamage); }
    }

    public float AttackDelay
    {
        get { return GameSettings.GetAdjustedEnemyAttackDelay(m_AttackDelay); }
    }

	protected override void OnAttackEnter ()
	{
        base.OnAttackEnter();
    }

    /// <summary>
    /// Re-arms an attack. The delay restarts at the adjusted AttackDelay, and with the cooldown at
    /// zero the first shot fires as soon as the delay runs out.
    /// </summary>
    protected void InitAttack()
    {
        m_AttackDelayCurrentTime = AttackDelay;

        m_FireCooldownCurrentTime = 0;
        m_CurrentBurst = 0;
        m_MuzzleFxDone = false;
        m_AnticipationFX = null;

        // The anticipation effect is shown for AttackDelay seconds, which matches the countdown
        // started above.
        if (CheckTarget())
        {
            m_AnticipationFX = FXManager.Instance.DisplayAttackAnticipationFX(m_GunMuzzlePos.gameObject, AttackDelay, 1.0f);
            PlayAnticipationSound();
        }
    }
    
    virtual protected bool CheckTarget()
	{
        return true;
    }

    /// <summary>
    /// Aims at the monster's target point, using this enemy's own z. A miss aims above that point
    /// by 35% of the distance, so a monster 10 units away gets a shot 3.5 units high.
    /// </summary>
    protected Vector3 GetTarget()
    {
        Vector3 targetPos = m_CurrentTarget.MonsterStateMachine.Target.position;

        // A roll above the miss chance counts as a hit, so a miss chance of 0.2 misses about one
        // shot in five.
        if (UnityEngine.Random.Range(0.0f, 1.0f) > m_MissChance)
        {
            return new Vector3(targetPos.x, targetPos.y, transform.position.z);
        }

        float fDist = Vector3.Distance(targetPos, transform.position);
        float fYMissPosition = fDist * 0.35f;

        return new Vector3(targetPos.x, targetPos.y + fYMissPosition, transform.position.z);
    }

    /// <summary>
    /// While the delay counts down, nothing fires. After it ends, the cooldown counts down and a
    /// shot fires whenever it reaches zero. With delay 5 and cooldown 2, shots come at 5, 7, 9
    /// seconds.
    /// </summary>
    protected override void OnAttackUpdate ()
	{
        m_AttackDelayCurrentTime -= Time.deltaTime;

        if (m_AttackDelayCurrentTime > 0.0f)
        {
            // The muzzle effect plays once, in the final m_MuzzleFlashDelay seconds before the
            // delay ends.
            if (m_AttackDelayCurrentTime < m_MuzzleFlashDelay  && !m_MuzzleFxDone)
            {
                PlayMuzzleFx();
                m_MuzzleFxDone = true;
            }

            return;
        }

        // Reached only after the delay has fully elapsed. FireAt resets the cooldown, and that is
        // what spaces the shots in a burst.
        m_FireCooldownCurrentTime -= Time.deltaTime;
        if (m_FireCooldownCurrentTime > 0)
        {
            return;
        }

        // The flag is cleared after each shot; InitAttack clears it too, so an attack left before
        // its first shot still shows the effect next time.
        FireAt(m_CurrentTarget);
        m_MuzzleFxDone = false;
    }

    virtual protected void PlayMuzzleFx()
    {
    }

    protected override void OnAttackExit()
	{
        // The effect is returned to the pool only if the attack stops before its delay ends; after
        // that, the effect's display time has already passed.
        if (m_AnticipationFX != null && m_AttackDelayCurrentTime > 0.0f)
        {
            PoolManager.Instance.PoolObject(m_AnticipationFX);
        }
    }

    virtual protected void FireAt(Monster i_TargetMonster)
    {
        // The target is checked only for the first shot of a burst. If the check fails, the
        // cooldown is not set, so the check runs again next frame.
        if (m_CurrentBurst == 0)
        {
			bool bTargetFound = CheckTarget();
			if (!bTargetFound) {
				return;
			}
        }

        // The cooldown is set before the bullet is spawned, so each shot starts the wait for the
        // next one.
        m_FireCooldownCurrentTime = m_FireCooldown;

        GameObject bullet = Instantiate<GameObject>(m_ProjectilePrefab);
        bullet.transform.position = m_GunMuzzlePos.position;

        Bullet tmpBullet = bullet.GetComponent<Bullet>();
        tmpBullet.FireAt(m_FirePosition, BulletDamage, m_BulletSpeed);

        if (m_GunFireFx != null)
        {
            FXManager.Instance.DisplayFX(m_GunFireFx, m_GunMuzzlePos);
        }

        ++m_CurrentBurst;

        SetAnimatorTrigger(m_AttackTrigger);

        PlayAttackSound();
    }

    /// <summary>
    /// The multiplier on x distance is passed on to both the search and the comparison with the
    /// current target, so the two distances are measured in the same way.
    /// </summary>
    protected void CheckForNewTarget(float i_DistanceMultiplerX=1.0f)
    {
        float fDist = 0.0f;
        float fAggro = 0.0f;
        Monster closestMonster = RampageFunctions.FindClosestMonster(transform.position, out fDist, out fAggro, i_DistanceMultiplerX, true);
        // With no current target, the closest monster is taken as it is, and this may be null.
        if (m_CurrentTarget == null)
        {
            m_CurrentTarget = closestMonster;
        }
        else if(closestMonster != m_CurrentTarget)
        {
            // The current target's aggro factor comes from the stats row for its monster level,
            // and it is used to weight its distance.
            float fCurrentTargetMonsterAggro = GameSettings.Instance.m_MonsterStatsData.m_MonsterStatsList[m_CurrentTarget.MonsterLevel.Level].m_AggroFactor;
            float fCurrentTargetMonsterTrueDist = CheckDistanceFromCurrentTarget(i_DistanceMultiplerX, fCurrentTargetMonsterAggro);

            // Hysteresis check: with a buffer of 0.25, a current target at 5.3 loses to a closest
            // at 5.0, but one at 5.2 is kept. A dead target measures as infinity, so it is always
            // replaced.
            if (fCurrentTargetMonsterTrueDist - fAggro > BUFFER_CHANGETARGET_DISTANCE)
            {
                m_CurrentTarget = closestMonster;
            }
        }

        if (m_CurrentTarget != null)
        {
            // The distance stored for later use is measured with multiplier and aggro both at 1.
            m_CurrentDistanceFromTarget = CheckDistanceFromCurrentTarget();
        }
    }

    protected float CheckDistanceFromCurrentTarget(float i_DistanceMultiplerX = 1.0f, float i_Aggro = 1.0f)
    {
        // A dead target counts as infinitely far away, so any other monster wins the comparison.
        if (m_CurrentTarget.Dead)
        {
            return float.PositiveInfinity;
        }
        
        return RampageFunctions.FindDistance(transform.position, m_CurrentTarget.transform.position, i_DistanceMultiplerX, i_Aggro);
    }

    /// <summary>
    /// Turns the enemy toward its target's side of the x axis. It does nothing while dead, with no
    /// target, or while falling.
    /// </summary>
    virtual protected void SetOrientation()
    {
        if (this.Dead || m_CurrentTarget == null || m_SM.CurrentState == (int)State.Fall)
        {
            return;
        }

        bool targetOnRight = (this.transform.position.x < m_CurrentTarget.transform.position.x);
        Vector3 rotation = targetOnRight ? FACE_RIGHT : FACE_LEFT;

        this.transform.localRotation = Quaternion.Euler(rotation);
    }

    /// <summary>
    /// Data values replace the inspector values, which act only as defaults until enemy data is
    /// found for this type.
    /// </summary>
    protected override void SetEnemyData()
    {
        base.SetEnemyData();

        if(EnemyValue != null)
        {
            m_MaxHealth = EnemyValue.m_HP;
            m_FireCooldown = EnemyValue.m_FireCooldown;
            m_AttackDelay = EnemyValue.m_FireDelay;
            m_Burst = EnemyValue.m_Burst;
            m_Range = EnemyValue.m_Range;
            m_MissChance = EnemyValue.m_MissChance;
            m_BulletSpeed = EnemyValue.m_ProjectileSpeed;
            m_BulletDamage = EnemyValue.m_ProjectileDamage;
        }
    }
}
