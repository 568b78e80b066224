/*
 * Gives a hittable city object health, death handling, sounds and rewards. Hits arrive through
 * OnHit, Kill or Damage. These keep health from going below zero and call Die once, on the hit
 * that empties it. Die clears the AI target, plays sounds and debris, launches the body, raises
 * Destroyed, and awards score and threat. After death, OnUpdate (registered with UpdateManager in
 * Start) advances a death timer and calls DestroyObject when the timer expires or the rigidbody
 * sleeps. Two looping sounds, a constant one and one that plays only while moving, share the same
 * play and stop helpers through ref flags.
 */
using System;
using UnityEngine;
using DRAVATRO;
using GarleRex;

/// <summary>
/// Base class for all destructible monster attackable objects in the game.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Collider))]
public class Destructible : MonoBehaviour
{
    /// <summary>
    /// Chooses which score and threat fields GiveScore and AddThreat read. Types with no case
    /// there, such as Monster, Mutagen, WindowSwat or the helicopter ticket entries, give zero
    /// score and zero threat.
    /// </summary>
    public enum DestructibleType
    {
        Building,
        BuildingBlock,
        Civil,
        CivilCar,
        Police,
        Swat,
        WindowSoldier,
        PoliceCar,
        SwatCar,
        Tank,
        Parachutist,
        Bombardier,
        ArmyHelicopter,
        MediaHelicopter,
        SwatHelicopter,
        WindowSwat,
        WindowMutagen,
        MutagenTruck,
        Mutagen,
        Monster,
        RedLady,
        StreetDecoration,
        ArmyHelicopterTicket20,
        ArmyHelicopterTicket50,
        ArmyHelicopterTicket100,
        SwatHelicopterTicket20,
        SwatHelicopterTicket50,
        SwatHelicopterTicket100,
        None
    }

    /// <summary>
    /// The destructable type of this object.
    /// </summary>
    [SerializeField]
    protected DestructibleType m_DestructableType;

    /// <summary>
    /// The maximum amount of health the object can have.
    /// </summary>
    [SerializeField]
    protected int m_MaxHealth;

    /// <summary>
    /// Current health. Awake and Restore reset it to m_MaxHealth, and Damage never takes it below
    /// 0.
    /// </summary>
    [ReadOnly]
    [SerializeField]
    protected float m_Health;

    protected Rigidbody m_Rigidbody;

    private AITarget m_AITarget;
    public AITarget AITarget { get { return m_AITarget; } set { m_AITarget = value; } }

    /// <summary>
    /// Seconds spent dead, added up by OnUpdate and compared with m_DeathMaxTime.
    /// </summary>
    private float m_CurrentDeathTime = 0;

    [SerializeField]
    [SelectObject(typeof(GameObject), "Assets/Art/FX/Prefabs/Enemy/Death")]
    protected GameObject m_DebrisFX;

    [SerializeField]
    [SelectObject(typeof(GameObject), "Assets/Art/FX/Prefabs/Enemy/Death")]
    protected GameObject m_ExplosionFX;

    /// <summary>
    /// Set by PlayEatenSound. Die checks it to skip the crushed sound, so it has to be set before
    /// the fatal hit.
    /// </summary>
    protected bool m_WasEaten = false;

    private DRAVATRO.Audio.AudioEventInterface m_LoopingInstance;
    /// <summary>
    /// Each loop has an instance and a playing flag. PlayLooping starts a loop only while its flag
    /// is false, so repeated calls do not pile up instances.
    /// </summary>
    private bool m_LoopingSoundPlaying = false;

    private DRAVATRO.Audio.AudioEventInterface m_LoopingMovingInstance;
    private bool m_LoopingMovingSoundPlaying = false;

    /// <summary>
    /// Position on the last frame the moving loop was allowed to play. SetLoopingVolume compares
    /// against it to tell when the object is standing still.
    /// </summary>
    private Vector3 m_LastPosition;
    private float m_LoopingStopDuration = 0.0f;
    /// <summary>
    /// Debris effect attached to this object when m_DebrisFxParent is true. It is kept so OnDestroy
    /// can hand it back to the pool.
    /// </summary>
    private GameObject m_DebrisFXObject;

    // =====================================
    // Properties
    // =====================================

    [SerializeField]
    private float m_DeathMaxTime = 2.0f;

    /// <summary>
    /// When true, the debris effect is attached to this transform and tracked. When false, it is
    /// placed at the current position and not tracked.
    /// </summary>
    [SerializeField]
    private bool m_DebrisFxParent = true;

    /// <summary>
    /// Sounds are stored as enum names in strings, and the NONE name marks an unset sound.
    /// </summary>
    [DRAVATRO.Attribute.Enum(typeof(DRAVATRO.Audio.AudioID_Global))]
    public string m_SpawnSound = DRAVATRO.Audio.AudioID_Global.NONE.ToString();

    [DRAVATRO.Attribute.Enum(typeof(DRAVATRO.Audio.AudioID_Global))]
    public string m_HurtSound = DRAVATRO.Audio.AudioID_Global.NONE.ToString();

    [DRAVATRO.Attribute.Enum(typeof(DRAVATRO.Audio.AudioID_Global))]
    public string m_AttackSound = DRAVATRO.Audio.AudioID_Global.NONE.ToString();

    [DRAVATRO.Attribute.Enum(typeof(DRAVATRO.Audio.AudioID_Global))]
    public string m_DeathSound = DRAVATRO.Audio.AudioID_Global.NONE.ToString();

    [DRAVATRO.Attribute.Enum(typeof(DRAVATRO.Audio.AudioID_Global))]
    public string m_ExplosionSound = DRAVATRO.Audio.AudioID_Global.NONE.ToString();

    [DRAVATRO.Attribute.Enum(typeof(DRAVATRO.Audio.AudioID_Global))]
    public string m_LoopSound = DRAVATRO.Audio.AudioID_Global.NONE.ToString();

    [DRAVATRO.Attribute.Enum(typeof(DRAVATRO.Audio.AudioID_Global))]
    public string m_LoopMovingSound = DRAVATRO.Audio.AudioID_Global.NONE.ToString();

    [DRAVATRO.Attribute.Enum(typeof(DRAVATRO.Audio.AudioID_Global))]
    public string m_EatenSound = DRAVATRO.Audio.AudioID_Global.NONE.ToString();

    [DRAVATRO.Attribute.Enum(typeof(DRAVATRO.Audio.AudioID_Global))]
    public string m_AnticipationSound = DRAVATRO.Audio.AudioID_Global.NONE.ToString();

    /// <summary>
    /// Parsed once in Start from m_LoopSound and m_LoopMovingSound. NONE turns that loop off.
    /// </summary>
    private DRAVATRO.Audio.AudioID_Global m_LoopSoundId;
    private DRAVATRO.Audio.AudioID_Global m_LoopMovingSoundId;

    public DestructibleType ThisDestructableType { get { return m_DestructableType; } set { m_DestructableType = value; } }

    //---------------------------------------------------
    //      Events
    //---------------------------------------------------
    public event Action Damaged;
    public event Action Destroyed;
    public event Action Restored;

    // Properties

    public float Health
    {
        get { return m_Health; }
    }

    public int MaxHealth
    {
        get { return m_MaxHealth; }
    }

    public bool Dead
    {
        // True once health reaches zero. This also holds from the start for an object whose
        // m_MaxHealth is 0: it ignores Damage and is removed by the death timer without Die ever
        // running.
        get { return m_Health <= 0; }
    }

    // --------------------------------------------------
    //      MonoBehaviour
    // --------------------------------------------------

    protected virtual void Awake()
    {
        // Health starts full here, before Start plays the spawn sound and registers for updates.
        m_Health = m_MaxHealth;
        m_WasEaten = false;

        // RequireComponent makes Unity add a Rigidbody, so this normally finds one.
        m_Rigidbody = GetComponent<Rigidbody>();
    }

    protected virtual void Start()
    {
        // The loop ids must be parsed before PlayLoopingSound reads them.
        SetLoopSoundId();

        if (m_SpawnSound != DRAVATRO.Audio.AudioID_Global.NONE.ToString())
        {
            DRAVATRO.Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(m_SpawnSound, gameObject);
        }
       
        PlayLoopingSound();

        // OnUpdate runs through UpdateManager rather than Unity's Update, and OnDestroy
        // unregisters it.
        GarleRex.UpdateManager.Instance.RegisterListener(OnUpdate);
    }

    private void SetLoopSoundId()
    {
        try
        {
            // Enum.Parse throws on a null or unknown name. The catch turns that into NONE, which
            // leaves the loop silent.
            m_LoopSoundId = (DRAVATRO.Audio.AudioID_Global)System.Enum.Parse(typeof(DRAVATRO.Audio.AudioID_Global), m_LoopSound);
        }
        catch
        {
            m_LoopSoundId = DRAVATRO.Audio.AudioID_Global.NONE;
        }

        try
        {
            m_LoopMovingSoundId = (DRAVATRO.Audio.AudioID_Global)System.Enum.Parse(typeof(DRAVATRO.Audio.AudioID_Global), m_LoopMovingSound);
        }
        catch
        {
            m_LoopMovingSoundId = DRAVATRO.Audio.AudioID_Global.NONE;
        }
    }

    protected virtual void OnUpdate()
    {
        if (Dead)
        {
            m_CurrentDeathTime += Time.deltaTime;

            // The object is removed after m_DeathMaxTime seconds (2 by default), or sooner if the
            // rigidbody has come to rest after the death launch.
            if (m_CurrentDeathTime >= m_DeathMaxTime || m_Rigidbody.IsSleeping())
            {
                DestroyObject();
            }
        }
        else
        {
            // Only living objects update the moving loop, since Die has already stopped both
            // loops.
            SetLoopingVolume();
        }
    }

    protected virtual void OnDestroy()
    {
        // The listener is removed only when UpdateManager.Exists() reports an instance.
        if (GarleRex.UpdateManager.Exists())
        {
            GarleRex.UpdateManager.Instance.UnregisterListener(OnUpdate);
        }

        // Die already clears AITarget, so this removal only runs for objects destroyed while still
        // alive.
        if (AITarget != null && AIManager.Exists())
        {
            AIManager.Instance.RemoveTarget(AITarget);
            AITarget = null;
        }

        StopLoopingSound();

        if (m_DebrisFXObject != null)
        {
            // Debris parented to this object would otherwise be destroyed along with it, so it
            // goes back to the pool and the reference is cleared.
            PoolManager.Instance.PoolObject(m_DebrisFXObject);
            m_DebrisFXObject = null;
        }
    }


    // =======================================================
    //      Methods
    // =======================================================

    /// <summary>
    /// Deals damage to the object.
    /// </summary>
    /// <param name="i_Damage">The damage to deal.</param>
    public virtual void Damage(float i_Damage, GameObject i_Source = null, bool i_DirectDamage = false)
    {
        if (Dead) // Can't damage destroyed object
        {
            return;
        }

        // Health is held at zero. With 30 health, a hit of 50 leaves 0 rather than -20, and Dead
        // becomes true. A negative amount would raise health, with no cap at m_MaxHealth.
        m_Health = Math.Max(m_Health - i_Damage, 0);

        if (m_HurtSound != DRAVATRO.Audio.AudioID_Global.NONE.ToString())
        {
            DRAVATRO.Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(m_HurtSound, gameObject);
        }

        // Damaged is raised on every accepted hit, including the fatal one, before Die runs.
        Damaged.Call();

        if (Dead) // has just died. Invoke Die method
        {
            Die(i_Source, i_DirectDamage);
        }
    }

    public virtual void Kill()
    {
        // Deals exactly the remaining health with no source, so Die runs but GiveScore returns
        // before adding any score. Threat is still added.
        Damage(m_Health);
    }

    /// <summary>
    /// Restores the object.
    /// </summary>
    public virtual void Restore()
    {
        // Only health is reset. The death timer, loop sounds and AI target are left as they are.
        m_Health = m_MaxHealth;
        Restored.Call();
    }

    public virtual void OnHit(MonsterAttackState i_Attacker, bool i_DirectDamage = false)
    {
        // Both the damage amount and the source come from the attack state's DamageValue and
        // Attacker.
        Damage(i_Attacker.DamageValue, i_Attacker.Attacker, i_DirectDamage);
    }

    public virtual void OnHit(float i_DamageValue, GameObject i_Attacker, bool i_DirectDamage = false)
    {
        Damage(i_DamageValue, i_Attacker, i_DirectDamage);
    }

    protected virtual void DestroyObject()
    {
        DRAVATRO.Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(m_ExplosionSound, gameObject);

        if (m_ExplosionFX != null)
        {
            Singleton<FXManager>.Instance.DisplayFX(m_ExplosionFX, transform.position);
        }

        // Destroying the object triggers OnDestroy, which unregisters OnUpdate and pools any
        // attached debris.
        Destroy(gameObject);
    }

    protected virtual void Die(GameObject i_Source = null, bool i_DirectDamage = false)
    {
        // The target is removed and set to null here so OnDestroy does not remove it a second
        // time.
        if (AITarget != null)
        {
            AIManager.Instance.RemoveTarget(AITarget);
            AITarget = null;
        }

        // An eaten object has already played m_EatenSound, so the crushed sound is skipped.
        if (!m_WasEaten)
        {
            PlayCrushedSound();
        }

        PlayDebrisFX();

        PlayDeathMovement();

        // The loops stop before Destroyed is raised, and score and threat are awarded after the
        // listeners have run.
        StopLoopingSound();
        Destroyed.Call();
        GiveScore(i_Source);
        AddThreat();
    }

    protected virtual void PlayDebrisFX()
    {
        if (m_DebrisFX != null)
        {
            if (m_DebrisFxParent)
            {
                m_DebrisFXObject = Singleton<FXManager>.Instance.DisplayFX(m_DebrisFX, transform);
            }
            else
            {
                Singleton<FXManager>.Instance.DisplayFX(m_DebrisFX, transform.position);
            }
        }
    }

    protected virtual void PlayDeathMovement()
    {
        if (m_Rigidbody != null)
        {
            // Gravity is switched on so the launched body falls back and can come to rest, which
            // also lets OnUpdate remove it early.
            m_Rigidbody.useGravity = true;
            // The force is a random value from 800 to 2400. It comes from a point half a unit
            // below the object, up to 2 units aside on X and 1 to 2 units along world Z, so the
            // body is thrown upward and toward negative Z. A radius of 500 keeps the object well
            // inside the blast, so it gets close to the full force.
            m_Rigidbody.AddExplosionForce(UnityEngine.Random.Range(800f, 2400f), transform.position + new Vector3(UnityEngine.Random.Range(-2f, 2f), -0.5f, UnityEngine.Random.Range(1f, 2f)), 500);
        }
    }

    protected virtual void GiveScore(GameObject i_Source = null)
    {
        // No source means no score, which is what happens with Kill.
        if (i_Source == null)
        {
            return;
        }

        Monster l_Monster = i_Source.GetComponent<Monster>();
        // Only kills by a Monster score, and only while a ScoreManager exists.
        if (l_Monster != null && ScoreManager.Exists())
        {
            // Types with no case keep 0, and AddToScore is still called with that zero.
            int l_Value = 0;
            switch (m_DestructableType)
            {
                case DestructibleType.Building:
                    l_Value = ScoreManager.Instance.m_ScoreData.m_BuildingDestroy;
                    break;
                case DestructibleType.BuildingBlock:
                    l_Value = ScoreManager.Instance.m_ScoreData.m_BuildingBlockDestroy;
                    break;
                case DestructibleType.Civil:
                    l_Value = ScoreManager.Instance.m_ScoreData.m_PedestrianDestroy;
                    break;
                case DestructibleType.CivilCar:
                    l_Value = ScoreManager.Instance.m_ScoreData.m_CivilCarDestroy;
                    break;
                case DestructibleType.Police:
                    l_Value = ScoreManager.Instance.m_ScoreData.m_PoliceDestroy;
                    break;
                case DestructibleType.Swat:
                    l_Value = ScoreManager.Instance.m_ScoreData.m_SwatDestroy;
                    break;
                case DestructibleType.WindowSoldier:
                    l_Value = ScoreManager.Instance.m_ScoreData.m_SoldierDestroy;
                    break;
                case DestructibleType.PoliceCar:
                    l_Value = ScoreManager.Instance.m_ScoreData.m_PoliceCarDestroy;
                    break;
                case DestructibleType.SwatCar:
                    l_Value = ScoreManager.Instance.m_ScoreData.m_SwatCarDestroy;
                    break;
                case DestructibleType.Tank:
                    l_Value = ScoreManager.Instance.m_ScoreData.m_TankDestroy;
                    break;
                case DestructibleType.Parachutist:
                    l_Value = ScoreManager.Instance.m_ScoreData.m_ParachutistDestroy;
                    break;
                case DestructibleType.MediaHelicopter:
                    l_Value = ScoreManager.Instance.m_ScoreData.m_MediaHelicopterDestroy;
                    break;
                case DestructibleType.SwatHelicopter:
                    l_Value = ScoreManager.Instance.m_ScoreData.m_SwatHelicopterDestroy;
                    break;
                case DestructibleType.ArmyHelicopter:
                    l_Value = ScoreManager.Instance.m_ScoreData.m_ArmyHelicopterDestroy;
                    break;
                case DestructibleType.Bombardier:
                    l_Value = ScoreManager.Instance.m_ScoreData.m_BombardierDestroy;
                    break;
                case DestructibleType.StreetDecoration:
                    l_Value = ScoreManager.Instance.m_ScoreData.m_StreetDecorationDestroy;
                    break;
                case DestructibleType.WindowMutagen:
                    l_Value = ScoreManager.Instance.m_ScoreData.m_MutagenCollected;
                    break;
            }
            // The table value is scaled by the killer's level multiplier. For example, a base of
            // 50 with a multiplier of 3 adds 150, credited to that monster's id.
            ScoreManager.Instance.AddToScore(l_Value * l_Monster.MonsterLevel.m_Stats.m_PointMultiplier, l_Monster.m_MonsterID, m_DestructableType, transform);
        }
    }

    protected virtual void AddThreat()
    {
        // Unlike score, threat needs no source and no Monster, so every death adds it, Kill
        // included. Unlisted types add 0.
        float lr_ThreatValue = 0;
        switch (m_DestructableType)
        {
            case DestructibleType.Building:
                lr_ThreatValue = ThreatManager.Instance.m_ThreatData.m_BuildingDestroy;
                break;
            case DestructibleType.BuildingBlock:
                lr_ThreatValue = ThreatManager.Instance.m_ThreatData.m_BuildingBlockDestroy;
                break;
            case DestructibleType.Civil:
                lr_ThreatValue = ThreatManager.Instance.m_ThreatData.m_PedestrianDestroy;
                break;
            case DestructibleType.CivilCar:
                lr_ThreatValue = ThreatManager.Instance.m_ThreatData.m_CivilCarDestroy;
                break;
            case DestructibleType.Police:
                lr_ThreatValue = ThreatManager.Instance.m_ThreatData.m_PoliceDestroy;
                break;
            case DestructibleType.Swat:
                lr_ThreatValue = ThreatManager.Instance.m_ThreatData.m_SwatDestroy;
                break;
            case DestructibleType.WindowSoldier:
                lr_ThreatValue = ThreatManager.Instance.m_ThreatData.m_SoldierDestroy;
                break;
            case DestructibleType.PoliceCar:
                lr_ThreatValue = ThreatManager.Instance.m_ThreatData.m_PoliceCarDestroy;
                break;
            case DestructibleType.SwatCar:
                lr_ThreatValue = ThreatManager.Instance.m_ThreatData.m_SwatCarDestroy;
                break;
            case DestructibleType.Tank:
                lr_ThreatValue = ThreatManager.Instance.m_ThreatData.m_TankDestroy;
                break;
            case DestructibleType.Parachutist:
                lr_ThreatValue = ThreatManager.Instance.m_ThreatData.m_ParachustistDestroy;
                break;
            case DestructibleType.MediaHelicopter:
                lr_ThreatValue = ThreatManager.Instance.m_ThreatData.m_MediaHelicopterDestroy;
                break;
            case DestructibleType.ArmyHelicopter:
                lr_ThreatValue = ThreatManager.Instance.m_ThreatData.m_ArmyHelicopterDestroy;
                break;
            case DestructibleType.SwatHelicopter:
                lr_ThreatValue = ThreatManager.Instance.m_ThreatData.m_SwatHelicopterDestroy;
                break;
            case DestructibleType.Bombardier:
                lr_ThreatValue = ThreatManager.Instance.m_ThreatData.m_BombardierDestroy;
                break;
            case DestructibleType.StreetDecoration:
                lr_ThreatValue = ThreatManager.Instance.m_ThreatData.m_StreetDecorationDestroy;
                break;
            case DestructibleType.WindowMutagen:
                lr_ThreatValue = ThreatManager.Instance.m_ThreatData.m_MutagenCollected;
                break;
        }
        Singleton<ThreatManager>.Instance.ThreatValue += lr_ThreatValue;
    }

   
    public virtual void PlayAttackSound()
    {
        Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(m_AttackSound, gameObject);
    }

    private void PlayLoopingSound()
    {
        // Both loops use the same helpers, and the ref arguments let each one write back its own
        // flag and instance.
        PlayLooping(m_LoopSoundId, ref m_LoopingSoundPlaying, ref m_LoopingInstance);
        PlayLooping(m_LoopMovingSoundId, ref m_LoopingMovingSoundPlaying, ref m_LoopingMovingInstance);
    }

    private void StopLoopingSound()
    {
        StopLooping(m_LoopSoundId, ref m_LoopingSoundPlaying, ref m_LoopingInstance);
        StopLooping(m_LoopMovingSoundId, ref m_LoopingMovingSoundPlaying, ref m_LoopingMovingInstance);
    }

    private void SetLoopingVolume()
    {
        if (m_LoopMovingSoundId == DRAVATRO.Audio.AudioID_Global.NONE)
        {
            return;
        }

        // Positions are compared for exact equality, so any movement at all, however small, resets
        // the still time.
        if (this.transform.position == m_LastPosition)
        {
            m_LoopingStopDuration += Time.deltaTime;
        }
        else
        {
            m_LoopingStopDuration = 0;
        }

        // After 0.2 seconds standing still (about 12 frames at 60 fps) the moving loop stops. The
        // first frame the object moves again resets the timer and restarts the loop.
        if (m_LoopingStopDuration >= 0.2f)
        {
            StopLooping(m_LoopMovingSoundId, ref m_LoopingMovingSoundPlaying, ref m_LoopingMovingInstance);
        }
        else
        {
            PlayLooping(m_LoopMovingSoundId, ref m_LoopingMovingSoundPlaying, ref m_LoopingMovingInstance);
            // The last position is only updated while the loop may play. While the loop is stopped
            // it stays fixed, so the first movement is measured against it.
            m_LastPosition = this.transform.position;
        }
    }

    private void PlayLooping(DRAVATRO.Audio.AudioID_Global i_Sound, ref bool i_Playing, ref DRAVATRO.Audio.AudioEventInterface i_Instance)
    {
        // The flag blocks a second start, so calling this every frame still plays just one
        // instance.
        if (i_Sound != DRAVATRO.Audio.AudioID_Global.NONE && !i_Playing)
        {
            i_Playing = true;
            i_Instance = Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(i_Sound, gameObject);
        }
    }

    private void StopLooping(DRAVATRO.Audio.AudioID_Global i_Sound, ref bool i_Playing, ref DRAVATRO.Audio.AudioEventInterface i_Instance)
    {
        // Stops only a loop that was started with an instance, then clears both the instance and
        // the flag so the loop can start again.
        if (i_Playing && i_Instance != null)
        {
            i_Instance.Stop(gameObject);
            i_Instance = null;
            i_Playing = false;
        }
    }

    public virtual void PlayEatenSound()
    {
        Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(m_EatenSound, gameObject);
        // Sets the flag that makes Die skip the crushed sound, so this has to be called before the
        // fatal damage.
        m_WasEaten = true;
    }

    protected virtual void PlayCrushedSound()
    {
        Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(m_DeathSound, gameObject);
    }

    protected virtual void PlayAnticipationSound()
    {
        Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(m_AnticipationSound, gameObject);
    }
}
