/*
 * Drives an enemy in a window that finds the nearest player monster in range, warns that it is
 * about to shoot, then fires bullets at it. A state machine cycles through Wait, Aim and Fire.
 * Wait polls for a target every 0.1 s. Aim shows an anticipation effect and counts down the attack
 * delay. Fire sends a burst of bullets at one position chosen on entry, then returns to Aim or
 * Wait. While a target is held, the animator's aim blend eases toward it every frame. SetEnemyData
 * replaces the inspector tuning with per-enemy values.
 */
using DRAVATRO;
using UnityEngine;

public class WindowEnemy : BaseWindowObject
{
    [SerializeField] GameObject m_BulletPrefab;
    [SerializeField] protected Transform m_GunMuzzlePos;
    [SerializeField, SelectObject(typeof(GameObject), "Assets/Art/FX/Prefabs/weapons/Flash")] protected GameObject m_GunFireFx;

    [SerializeField] float m_FireCooldown = 5f;
    [SerializeField] protected float m_AttackDelay = 5f;
    /// <summary>
    /// Reads m_BulletDamage, which stays at -1 until SetEnemyData finds an EnemyValue; the
    /// GameSettings adjustment is applied on every read.
    /// </summary>
    public float BulletDamage
    {
        get { return GameSettings.GetAdjustedEnemyDamage(m_BulletDamage); }
    }
    public float AttackDelay
    {
        get { return GameSettings.GetAdjustedEnemyAttackDelay(m_AttackDelay); }
    }
    [SerializeField] float m_AttackRange = 10f;
    [SerializeField] protected int m_Burst = 1;
    [SerializeField] protected float m_MuzzleFlashDelay = 0.25f;

    /// <summary>
    /// Both stay at -1 unless SetEnemyData copies them from EnemyValue; the speed is passed to
    /// Bullet.FireAt unadjusted.
    /// </summary>
    private float m_BulletSpeed = -1;
    private float m_BulletDamage = -1;

 
    private StateMachine m_SM;
    /// <summary>
    /// Time left before the next shot of a burst; it also times the muzzle flash.
    /// </summary>
    private float m_Cooldown;
    protected float m_AttackDelayCurrentTime;

    private enum State
    { Wait, Aim, Fire }

    private static float TARGET_REFRESH_COOLDOWN = 0.1f;


    protected override void Start()
    {
        base.Start();

        // The state machine must exist before SetState is called, so InitSM runs first.
        InitSM();
        SetState(State.Wait);

        m_CurrentBlendX = 0;
        m_CurrentBlendY = 0;
    }

    private Monster m_CurrentTarget;
    private Vector3 m_CurrentShotPosition;

    protected int m_CurrentBurst;
    private float m_CurrentTargetRefreshTime;
    private float m_MissChance;
    private GameObject m_AnticipationFX;

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // Aiming below runs every frame whatever the state; CheckTarget sets m_CurrentTarget to
        // null when nothing is in range, which stops it.
        m_SM.OnUpdate();

        if (m_CurrentTarget != null)
        {
            AimAtTarget(m_CurrentTarget.MonsterStateMachine.Target.position);
        }
    }

    protected void FixedUpdate()
    {
        m_SM.OnFixedUpdate();
    }

    private void InitSM()
    {
        m_SM = new StateMachine();

        m_SM.AddState((int)State.Wait);
        m_SM.AddCallback((int)State.Wait, StateMachine.CallbackType.LOAD, OnWaitEnter);
        m_SM.AddCallback((int)State.Wait, StateMachine.CallbackType.UPDATE, OnWaitUpdate);

        m_SM.AddState((int)State.Aim);
        m_SM.AddCallback((int)State.Aim, StateMachine.CallbackType.LOAD, OnAimEnter);
        m_SM.AddCallback((int)State.Aim, StateMachine.CallbackType.UPDATE, OnAimUpdate);

        m_SM.AddState((int)State.Fire);
        m_SM.AddCallback((int)State.Fire, StateMachine.CallbackType.LOAD, OnFireEnter);
        m_SM.AddCallback((int)State.Fire, StateMachine.CallbackType.UPDATE, OnFireUpdate);
    }
    private void SetState(State i_State)
    {
        m_SM.SetState((int)i_State);
    }
    private void OnWaitEnter()
    {}
    private void OnWaitUpdate()
    {
        // The search runs only when the accumulator passes 0.1 s, so there are at most about ten
        // searches a second instead of one per update.
        m_CurrentTargetRefreshTime += Time.deltaTime;
        if (m_CurrentTargetRefreshTime > TARGET_REFRESH_COOLDOWN)
        {
            m_CurrentTargetRefreshTime = 0;
            if (CheckTarget())
            {
                SetState(State.Aim);
            }
        }
    }
    private void OnAimEnter()
    {
        // The effect lasts as long as the attack delay and is kept so that Aim can return it to
        // the pool when the countdown ends.
        m_AnticipationFX = Singleton<FXManager>.Instance.DisplayAttackAnticipationFX(this.m_GunMuzzlePos.gameObject, AttackDelay, 1);
        PlayAnticipationSound();

        m_AttackDelayCurrentTime = AttackDelay;
    }
    private void OnAimUpdate()
    {
        m_AttackDelayCurrentTime -= Time.deltaTime;

        if (m_AttackDelayCurrentTime <= 0)
        {
            // The target is checked again when the delay ends; if the monster has left range, the
            // enemy goes back to Wait without firing, and the effect is pooled either way.
            SetState(CheckTarget() == true ? State.Fire : State.Wait);
            Singleton<PoolManager>.Instance.PoolObject(m_AnticipationFX);
            m_AnticipationFX = null;
        }
    }
    private void OnFireEnter()
    {
        // This state is entered only after CheckTarget returned true, so the target is set here;
        // every shot of the burst uses the position chosen now.
        var i_Position = m_CurrentTarget.MonsterStateMachine.Target.position;
        // A roll above m_MissChance hits, so a miss chance of 0.2 hits about 80% of the time.
        if (Random.Range(0f, 1f) > m_MissChance)
        {
            // z is 2 units in front of the enemy, the same plane the bullet spawns in within
            // FireAt.
            m_CurrentShotPosition = new Vector3(i_Position.x, i_Position.y, transform.position.z - 2f);
        }
        else
        {
            // A miss aims above the target by 35% of the distance: at 10 units the shot goes 3.5
            // units high.
            var distance = Vector3.Distance(i_Position, transform.position);
            var axeYOffset = distance * 0.35f;
            m_CurrentShotPosition = new Vector3(i_Position.x, i_Position.y + axeYOffset, transform.position.z - 2f);
        }
        // With the cooldown at zero, the first OnFireUpdate fires at once.
        m_Cooldown = 0;
    }
    private void OnFireUpdate()
    {
        m_Cooldown -= Time.deltaTime;

        if (m_Cooldown > 0)
        {
            // The flash shows once per burst, when the remaining cooldown drops below
            // m_MuzzleFlashDelay; its flag is cleared only when the burst ends.
            if (m_Cooldown < m_MuzzleFlashDelay && !m_MuzzleFxDone)
            {
                Singleton<FXManager>.Instance.DisplayMuzzleFlash(m_GunMuzzlePos.position, false);
                m_MuzzleFxDone = true;
            }
            return;
        }

        m_Cooldown = 0;

        FireAt(m_CurrentShotPosition);

        // FireAt increments the count, so with m_Burst at 3 this state fires three times,
        // m_FireCooldown apart, before it leaves.
        if (m_CurrentBurst >= m_Burst)
        {
            m_CurrentBurst = 0;
            m_MuzzleFxDone = false;
            SetState(CheckTarget() ? State.Aim : State.Wait);
        }
    }
    private bool CheckTarget()
    {
        // Stores the found monster for OnFireEnter and OnUpdate as well as returning whether one
        // exists.
        m_CurrentTarget = RampageFunctions.FindClosestMonsterInRange(transform.position, m_AttackRange, 1, true);
        return m_CurrentTarget != null;
    }

    private void FireAt(Vector3 i_pos)
    {
        m_CurrentBurst++;

        m_Cooldown = m_FireCooldown;

        //create bullet
        GameObject l_Bullet = Instantiate(m_BulletPrefab);
        
        l_Bullet.transform.position = new Vector3(m_GunMuzzlePos.position.x, m_GunMuzzlePos.position.y, transform.position.z - 2f);
        Bullet l_BulletScript = l_Bullet.GetComponent<Bullet>();
        l_BulletScript.FireAt(i_pos, BulletDamage, m_BulletSpeed);

        if (m_GunFireFx != null)
        {
            Singleton<FXManager>.Instance.DisplayFX(m_GunFireFx, m_GunMuzzlePos);
        }

        PlayAttackSound();
    }

    /// <summary>
    /// When EnemyValue exists, its fields override the inspector values, including max health;
    /// otherwise the serialized values stay.
    /// </summary>
    protected override void SetEnemyData()
    {
        base.SetEnemyData();
        if (EnemyValue != null)
        {
            m_MaxHealth = EnemyValue.m_HP;
            m_FireCooldown = EnemyValue.m_FireCooldown;
            m_AttackDelay = EnemyValue.m_FireDelay;
            m_Burst = EnemyValue.m_Burst;
            m_AttackRange = EnemyValue.m_Range;

            m_MissChance = EnemyValue.m_MissChance;
            m_BulletSpeed = EnemyValue.m_ProjectileSpeed;
            m_BulletDamage = EnemyValue.m_ProjectileDamage;
        }
    }
    private void AimAtTarget(Vector3 i_Pos)
    {
        if (m_CurrentTarget != null)
        {
            // A target 5 units to the right gives 0.5, and 10 or more units gives 1; the sign
            // gives the side.
            var i_BlendX = Mathf.Clamp((i_Pos.x - transform.position.x) * 0.1f, -1, 1);
            var i_BlendY = Mathf.Clamp((i_Pos.y - transform.position.y) * 0.1f, -1, 1);
            SetAnimatorBlend(i_BlendX, i_BlendY);
        }
        else
        {
            SetAnimatorBlend(0, 1);
        }
    }

    public string m_BlendX = "Blend_X";
    public string m_BlendY = "Blend_Y";
    public float m_BlendLerpSpeed = 0.5f;

    public Animator m_Animator;

    float m_CurrentBlendX = 0;
    float m_CurrentBlendY = 0;

    private void SetAnimatorBlend(float i_BlendX, float i_BlendY)
    {
        // Lerping by speed times deltaTime eases the value: at 0.5 and 60 fps, each frame covers
        // about 0.8% of the remaining gap.
        m_CurrentBlendX = Mathf.Lerp(m_CurrentBlendX, i_BlendX, m_BlendLerpSpeed * Time.deltaTime);
        m_CurrentBlendY = Mathf.Lerp(m_CurrentBlendY, i_BlendY, m_BlendLerpSpeed * Time.deltaTime);

        m_Animator.SetFloat(m_BlendX, m_CurrentBlendX);
        m_Animator.SetFloat(m_BlendY, m_CurrentBlendY);
    }

    bool m_MuzzleFxDone;
}
