/*
 * Runs one player's monster. It takes damage and picks a hurt sound and animation, tints the
 * shared material for hurt, invulnerability, stun and evolution flashes, blinks the renderer after
 * death, and rebuilds the monster on respawn with extra max health. Timed effects are coroutines
 * on this component. Invulnerability sets m_Invulnerable and Damage reads it, while
 * m_FlashDeadCoroutine and m_StunCoroutine let StopFlashDeath and StopStun cancel a running
 * effect. Player quit and join events reset level, flags and scores, and a level-up event starts
 * evolution invulnerability and the cabinet LED animations.
 */
using System.Collections;
using UnityEngine;
using DRAVATRO;
using DRAVATRO.Audio;

public class Monster : Destructible
{
    /// <summary>
    /// Damage invokes this once, on the first damage whose source is not a NeonSign, then sets
    /// m_DodgeBulletShown so it stays silent until that flag is cleared.
    /// </summary>
    public delegate void DamageReceive();
    public DamageReceive OnDamageReceive;

    // Buildings attack (big)
    private const int MIN_ATTACKS_UNTIL_STRONG_BUILDING_ATTACK = 3;
    private const int MAX_ATTACKS_UNTIL_STRONG_BUILDING_ATTACK = 6;
    /// <summary>
    /// OnAttackBuilding counts this down. Unity's integer Random.Range excludes the upper bound, so
    /// each reset picks 3, 4 or 5.
    /// </summary>
    private int m_AttacksNeededForStrongAttack = MIN_ATTACKS_UNTIL_STRONG_BUILDING_ATTACK;

    /// <summary>
    /// Seconds that OnClimbAttack puts on m_RemainingAttackCooldown.
    /// </summary>
    private float m_AttackCooldown = 0.8f;

    private static float SINGLE_FLASH_DURATION = 0.08f;
    private static float STUN_FLASH_DURATION = 0.04f;
    private static float DEAD_FLASH_DURATION = 0.05f;
    private static float DEAD_FLASHING_DURATION = 2.2f;

    /// <summary>
    /// These waits are built once and reused by every flash coroutine, so no new wait object is
    /// allocated per blink.
    /// </summary>
    private static readonly YieldInstruction SINGLE_FLASH_YIELD = new WaitForSeconds(SINGLE_FLASH_DURATION);
    private static readonly YieldInstruction STUN_FLASH_YIELD = new WaitForSeconds(STUN_FLASH_DURATION);
    private static readonly YieldInstruction DEAD_FLASH_YIELD = new WaitForSeconds(DEAD_FLASH_DURATION);

    private readonly Color EVOLUTION_FLASH_COLOR = new Color(150.0f / 255.0f, 1.0f, 52.0f / 255.0f);
    private readonly Color HURT_FLASH_COLOR = new Color(1.5f, 0.0f, 0.0f);
    private Vector3 m_SpawnPoint;

    public Vector3 SpawnPoint { get { return m_SpawnPoint; } }

    [SerializeField]
    private Color m_OriginalColor;

    /// <summary>
    /// Taken from sharedMaterial, so colour changes show on every renderer using that material;
    /// OnDestroy and Restore put m_OriginalColor back.
    /// </summary>
    private Material m_MonsterMaterial;

    private bool m_CheatInvulnerable = false;

    [SerializeField]
    private bool m_Invulnerable;

    /// <summary>
    /// Each component property below looks the component up on every access. MonsterStateMachine
    /// searches children, inactive ones included; the others look only on this GameObject.
    /// </summary>
    public MonsterLevel MonsterLevel
    {
        get
        {
            return GetComponent<MonsterLevel>();
        }
    }

    public MonsterStateMachine MonsterStateMachine
    {
        get { return GetComponentInChildren<MonsterStateMachine>(true); }
    }
    public MonsterControl MonsterControl
    {
        get
        {
            return GetComponent<MonsterControl>();
        }
    }
    public Animator MonsterAnimator
    {
        get
        {
            return GetComponent<Animator>();
        }
    }

    /// <summary>
    /// Found in children in Awake and used for the hurt, stun and alive parameters. The
    /// MonsterAnimator property looks only on this GameObject, and Restore uses both.
    /// </summary>
    private Animator m_MonsterAnimator;
    /// <summary>
    /// OnUpdate lowers this every frame with no floor, so it goes negative between attacks;
    /// CanClimbAttack only checks for &lt;= 0.
    /// </summary>
    private float m_RemainingAttackCooldown;
    public ID m_MonsterID;

    private bool m_PlayerQuit = false;
    private bool m_DodgeBulletShown = false;

    public bool DodgeBulletShown
    {
        set { m_DodgeBulletShown = value; }
        get { return m_DodgeBulletShown; }
    }

    public bool IsActive
    {
        get
        {
            return Singleton<ArcadeManager>.Instance.IsPlayerPlaying(m_MonsterID);
        }
    }

    public bool IsActiveAndAlive
    {
        get
        {
            return IsActive && !Dead;
        }
    }

    [SerializeField]
    private Renderer m_Renderer;

    private Coroutine m_FlashDeadCoroutine;
    private Coroutine m_StunCoroutine;

    [Header("Sounds")]
    [DRAVATRO.Attribute.Enum(typeof(AudioID_Global))]
    public string m_BuildingHurtBigSound;
    [DRAVATRO.Attribute.Enum(typeof(AudioID_Global))]
    public string m_BuildingHurtSmallSound;
    [DRAVATRO.Attribute.Enum(typeof(AudioID_Global))]
    public string m_StreetHurtBigSound;
    [DRAVATRO.Attribute.Enum(typeof(AudioID_Global))]
    public string m_StreetHurtSmallSound;

    [Header("FXs")]
    public GameObject m_ElectrocutionFX;

    protected override void Awake()
    {
        base.Awake();
        DodgeBulletShown = false;

        // Spawn point is the scene start position; MoveSpawnPoint later changes only its z.
        m_SpawnPoint = transform.position;

        // Uses a skinned mesh if there is one, otherwise the first MeshRenderer in children; one
        // of the two must exist or reading sharedMaterial throws.
        SkinnedMeshRenderer skinnedRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        if (skinnedRenderer != null)
        {
            m_MonsterMaterial = skinnedRenderer.sharedMaterial;
        }
        else
        {
            m_MonsterMaterial = GetComponentInChildren<MeshRenderer>().sharedMaterial;
        }

        m_MonsterMaterial.color = m_OriginalColor;
        m_MonsterAnimator = GetComponentInChildren<Animator>(true);
        // Subscribed here and removed in OnDestroy.
        MonsterLevel.OnLevelIncreased += OnLevelIncreased;
        m_MonsterAnimator.SetBool("IsAlive", true);
    }

    protected override void Start()
    {
        base.Start();
        // PlaySpawnSound waits one frame, so the sound plays on the frame after Start.
        StartCoroutine(PlaySpawnSound());
        EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerQuit.ToString(), OnPlayerQuit);
        EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerJoined.ToString(), OnPlayerJoined);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The material is shared, so its colour is reset here and no flash tint stays on it after
        // this monster is gone.
        m_MonsterMaterial.color = m_OriginalColor;
        MonsterLevel.OnLevelIncreased -= OnLevelIncreased;
        EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerQuit.ToString(), OnPlayerQuit);
        EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerJoined.ToString(), OnPlayerJoined);
    }

    protected override void OnUpdate()
    {
        // X toggles m_CheatInvulnerable, which Damage treats like m_Invulnerable. Q deals 150
        // damage to this monster while it is active in the hierarchy.
        if (Input.GetKeyDown(KeyCode.X))
        {
            m_CheatInvulnerable = !m_CheatInvulnerable;
        }

        if (Input.GetKeyDown(KeyCode.Q) && gameObject.activeInHierarchy)
        {
            Damage(150, null);
        }

        m_RemainingAttackCooldown -= Time.deltaTime;
    }

    public override void Damage(float i_Damage, GameObject i_Source = null, bool i_DirectDamage = false)
    {
        // A dead monster ignores all damage, so there is no health change, flash, sound or
        // callback.
        if (Dead)
        {
            return;
        }

        // Either flag blocks the whole hit: no health loss, flash, sound or OnDamageReceive.
        if (!m_Invulnerable && !m_CheatInvulnerable)
        {
            base.Damage(i_Damage, i_Source, i_DirectDamage);

            if (!m_DodgeBulletShown && OnDamageReceive != null)
            {
                // A null source counts as real damage; only hits whose source has a NeonSign are
                // skipped. The flag is set before the callback, so the callback fires at most
                // once.
                if (i_Source == null || i_Source.GetComponent<NeonSign>() == null)
                {
                    m_DodgeBulletShown = true;
                    OnDamageReceive();
                }
            }

            // base.Damage may have killed the monster, and Die then takes over, so the lethal hit
            // gets no hurt flash or sound.
            if (Dead)
            {
                return;
            }

            StartCoroutine(FlashMonster(SINGLE_FLASH_YIELD, HURT_FLASH_COLOR, m_OriginalColor));
            // The threshold comes from the stats entry at the current level. For example, with a
            // threshold of 50 a hit of 50 plays the big hurt and 49 plays the small one.
            if (i_Damage >= Singleton<GameSettings>.Instance.m_MonsterStatsData.m_MonsterStatsList[MonsterLevel.Level].m_DamageForHurtBig)
            {
                // With no current ledge the monster is on the street, so the street sound plays;
                // otherwise the building sound plays.
                if (MonsterStateMachine.CurrentLedgeInfo == null)
                {
                    Singleton<AudioManager>.Instance.Play(m_StreetHurtBigSound, gameObject);
                }
                else
                {
                    Singleton<AudioManager>.Instance.Play(m_BuildingHurtBigSound, gameObject);
                }
                m_MonsterAnimator.SetTrigger("HurtBig");
            }
            else
            {
                if (MonsterStateMachine.CurrentLedgeInfo == null)
                {
                    Singleton<AudioManager>.Instance.Play(m_StreetHurtSmallSound, gameObject);
                }
                else
                {
                    Singleton<AudioManager>.Instance.Play(m_BuildingHurtSmallSound, gameObject);
                }
                m_MonsterAnimator.SetTrigger("HurtSmall");
            }
        }
    }

    public IEnumerator PlaySpawnSound()
    {
        yield return null;

        Singleton<AudioManager>.Instance.Play(MonsterStateMachine.m_SpawnSoundInit, gameObject);
    }

    /// <summary>
    /// The skeleton mesh stays visible until Stun finishes or StopStun hides it.
    /// </summary>
    public void StunBlink(float i_Duration)
    {
        Singleton<AudioManager>.Instance.Play(MonsterStateMachine.m_ElectrocutedSound, gameObject);

        MonsterStateMachine.SkeletonMeshObject.SetActive(true);

        if (m_StunCoroutine != null)
        {
            StopCoroutine(m_StunCoroutine);
        }
        m_StunCoroutine = StartCoroutine(Stun(i_Duration));
    }

    public void MonsterLandingShake()
    {
        LevelManager.Instance.StartShake();
    }

    public void MoveSpawnPoint(Vector3 i_RoadPosition)
    {
        // Keeps the x and y of the spawn point and takes only z from the road position.
        m_SpawnPoint = new Vector3(m_SpawnPoint.x, m_SpawnPoint.y, i_RoadPosition.z);
    }

    public override void Restore()
    {
        // Ends any death blink and turns the renderer back on before the spawn state starts.
        StopFlashDeath();

        Rigidbody rigidbody = GetComponent<Rigidbody>();
        rigidbody.freezeRotation = true;
        rigidbody.mass = 100;

        // The late-join flag is set before switching to MonsterSpawn.
        MonsterStateMachine.IsJoiningLate = true;
        MonsterStateMachine.ChangeState(new MonsterSpawn());

        LevelManager.Instance.OnMonsterRespawn();

        // Respawn invulnerability alternates black with the original colour.
        StartCoroutine(Invulnerability(GameSettings.Instance.m_RespawnInvincibilityDuration, Color.black));
        MonsterAnimator.SetBool("IsAlive", true);
        MonsterStateMachine.SetStunCompleted();
        m_MonsterMaterial.color = m_OriginalColor;
        m_MonsterAnimator.SetBool("Stun", false);

        Singleton<AudioManager>.Instance.Play(MonsterStateMachine.m_SpawnSound, gameObject);
        
        ScoreManager.ScoreInfos scoreInfos = ScoreManager.Instance.GetPlayerScoreInfos(m_MonsterID);

        // A player with a score above zero is continuing and gets m_BonusOnContinue; a missing
        // entry or a zero score gets m_BonusOnJoin.
        if (scoreInfos != null && scoreInfos.Score > 0)
        {
            IncreaseMaxHealth(ThreatManager.Instance.CurrentThreatLevel.m_BonusOnContinue);
        }
        else
        {
            IncreaseMaxHealth(ThreatManager.Instance.CurrentThreatLevel.m_BonusOnJoin);
        }

        // A second StopFlashDeath one frame later stops a death blink started after this point in
        // the same frame.
        StartCoroutine(DelayStopFlashDeath());

        // base.Restore runs last, after IncreaseMaxHealth, so it sees the raised m_MaxHealth.
        base.Restore();
    }

    private IEnumerator DelayStopFlashDeath()
    {
        yield return null;
        StopFlashDeath();
    }

    public void StopFlashDeath()
    {
        if (m_FlashDeadCoroutine != null)
        {
            StopCoroutine(m_FlashDeadCoroutine);
            m_FlashDeadCoroutine = null;
        }

        m_Renderer.enabled = true;
    }

    public bool OnAttackBuilding()
    {
        // The counter drops at every level but only resets at level 2. Below level 2 it keeps
        // going negative, so the first building attack at level 2 is strong. Example: starting at
        // 3, the third attack at level 2 returns true and the counter resets to 3-5.
        m_AttacksNeededForStrongAttack--;
        if (m_AttacksNeededForStrongAttack <= 0 && MonsterLevel.Level == 2)
        {
            m_AttacksNeededForStrongAttack = Random.Range(MIN_ATTACKS_UNTIL_STRONG_BUILDING_ATTACK, MAX_ATTACKS_UNTIL_STRONG_BUILDING_ATTACK);
            return true;
        }

        return false;
    }

    public string GetMonsterIDString()
    {
        switch (m_MonsterID)
        {
            case ID.One:
                return "lizzie";
            case ID.Two:
                return "george";
            case ID.Three:
                return "ralph";
            default:
                return string.Empty;
        }
    }

    public bool CanClimbAttack()
    {
        // True once OnUpdate has run the 0.8 s set by OnClimbAttack down to zero or below;
        // ResetClimbAttackCooldown makes it true at once.
        return m_RemainingAttackCooldown <= 0;
    }

    public void OnClimbAttack()
    {
        m_RemainingAttackCooldown = m_AttackCooldown;
    }

    public void ResetClimbAttackCooldown()
    {
        m_RemainingAttackCooldown = 0;
    }

    public void SetInvulnerability(float i_InvulnerabilityDuration)
    {
        // Runs only while the object is active, since an inactive object cannot start a coroutine.
        // With no colour the flash colour is m_OriginalColor, so the monster looks unchanged while
        // invulnerable.
        if (gameObject.activeSelf)
        {
            StartCoroutine(Invulnerability(i_InvulnerabilityDuration));
        }
    }

    protected override void Die(GameObject i_Source = null, bool i_DirectDamage = false)
    {
        // Base death handling runs first, then the state machine is told the monster is dead.
        base.Die(i_Source, i_DirectDamage);

        MonsterStateMachine.OnMonsterDead();
    }

    protected void IncreaseMaxHealth(int i_AdditionalHealth)
    {
        // Only the maximum is raised here; Restore calls this before base.Restore.
        m_MaxHealth += i_AdditionalHealth;
    }

    private void OnLevelIncreased()
    {
        // Evolution gives a spell of invulnerability that flashes the evolution green.
        StartCoroutine(Invulnerability(GameSettings.Instance.m_MutationInvincibilityDuration, EVOLUTION_FLASH_COLOR));
        LEDManager.Instance.StopAllLEDAnimations();
        LEDManager.Instance.PlayLEDAnimation(LEDManager.Instance.sLedEvolveRight, LEDManager.PlaybackMode.PBM_SINGLE);
        LEDManager.Instance.PlayLEDAnimation(LEDManager.Instance.sLedEvolveLeft, LEDManager.PlaybackMode.PBM_SINGLE);
        // Only the desk animation has a completion callback; LedAnimCB then loops the idle
        // animation on all three LED groups.
        LEDManager.Instance.PlayLEDAnimation(LEDManager.Instance.sLedEvolveDesk, LEDManager.PlaybackMode.PBM_SINGLE, 0, 1f, LedAnimCB);
    }

    private void LedAnimCB(LEDManager.AnimStatus o_AS)
    {
        // The status argument is ignored, so the idle loops start however the evolve animation
        // reports.
        LEDManager.Instance.PlayLEDAnimation(LEDManager.Instance.sLedIdleRight, LEDManager.PlaybackMode.PBM_LOOP);
        LEDManager.Instance.PlayLEDAnimation(LEDManager.Instance.sLedIdleLeft, LEDManager.PlaybackMode.PBM_LOOP);
        LEDManager.Instance.PlayLEDAnimation(LEDManager.Instance.sLedIdleDesk, LEDManager.PlaybackMode.PBM_LOOP);
    }

    /// <summary>
    /// One cycle is two waits: tint, wait, restore, wait. Callers yield on this, so they resume
    /// only after the full cycle.
    /// </summary>
    private IEnumerator FlashMonster(YieldInstruction i_FlashTime, Color i_Color1, Color i_Color2)
    {
        m_MonsterMaterial.color = i_Color1;

        yield return i_FlashTime;

        m_MonsterMaterial.color = i_Color2;

        yield return i_FlashTime;
    }

    private IEnumerator Invulnerability(float i_Duration, Color? i_FlashColor = null)
    {
        m_Invulnerable = true;
        Color flashColor = i_FlashColor != null ? (Color) i_FlashColor : m_OriginalColor;

        // Each pass takes 2 × 0.08 = 0.16 s. For example, 2 s gives 13 passes (about 2.08 s)
        // before m_Invulnerable clears.
        while (i_Duration > 0)
        {
            yield return FlashMonster(SINGLE_FLASH_YIELD, flashColor, m_OriginalColor);
            i_Duration -= SINGLE_FLASH_DURATION * 2;
        }
        m_Invulnerable = false;
    }

    private IEnumerator Stun(float i_Duration)
    {
        // Flashes black and white in 0.08 s cycles while more than 0.16 s remains, so the last
        // 0.16 s or less is not flashed. For example, 1 s gives 11 cycles, about 0.88 s.
        while (i_Duration > STUN_FLASH_DURATION * 4)
        {
            yield return FlashMonster(STUN_FLASH_YIELD, Color.black, Color.white);
            i_Duration -= STUN_FLASH_DURATION * 2;
        }

        // Puts back the normal colour and hides the skeleton, the same cleanup StopStun does when
        // it cuts the stun short.
        m_MonsterMaterial.color = m_OriginalColor;
        MonsterStateMachine.SkeletonMeshObject.SetActive(false);
        m_StunCoroutine = null;
    }

    public void StartFlashDead()
    {
        // The handle lets StopFlashDeath cancel the blink.
        m_FlashDeadCoroutine = StartCoroutine(FlashDead());
    }

    public void StopStun()
    {
        if (m_StunCoroutine != null)
        {
            StopCoroutine(m_StunCoroutine);
            m_StunCoroutine = null;
        }

        m_MonsterMaterial.color = m_OriginalColor;
        MonsterStateMachine.SkeletonMeshObject.SetActive(false);
    }

    private IEnumerator FlashDead()
    {
        float duration = DEAD_FLASHING_DURATION;

        // The renderer toggles every 0.05 s for 2.2 s, about 44 toggles.
        while (duration > 0)
        {
            m_Renderer.enabled = !m_Renderer.enabled;
            yield return DEAD_FLASH_YIELD;
            duration -= DEAD_FLASH_DURATION;
        }

        // Afterwards the monster stays hidden until StopFlashDeath turns the renderer back on.
        m_Renderer.enabled = false;
        m_FlashDeadCoroutine = null;
    }

    private void OnPlayerQuit(ID i_PlayerQuitID)
    {
        // Every monster receives every quit event, so only the matching ID resets its level,
        // megavitamin amount and dodge flag, and marks the player as quit.
        if (m_MonsterID == i_PlayerQuitID)
        {
            StopFlashDeath();
            m_PlayerQuit = true;
            m_DodgeBulletShown = false;
            MonsterLevel.MegavitaminAmount = 0.0f;
            MonsterLevel.ResetLevel();
        }
    }

    private void OnPlayerJoined(ID i_PlayerJoinID)
    {
        // Scores reset only when this monster's own player rejoins after quitting, not when this
        // monster first spawns.
        if (m_MonsterID == i_PlayerJoinID && m_PlayerQuit)
        {
            m_PlayerQuit = false;
            StopFlashDeath();
            ScoreManager.Instance.ResetScores(m_MonsterID);
        }
    }
}
