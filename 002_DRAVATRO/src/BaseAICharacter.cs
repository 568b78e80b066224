/*
 * Gives every AI character in the game a shared state machine with the same set of states, and
 * maps state changes onto Animator triggers. Awake builds the state machine. Start pulls enemy
 * stats and then refreshes them each time the EnemySetting event fires. The state machine is
 * driven from two places: OnUpdate, and a fixed-update listener registered with UpdateManager.
 * Every state callback here is an empty or trigger-only virtual. Subclasses override the ones they
 * need, and they change state through SetState. Die tells the owning spawner, plays the death
 * trigger and moves to Dead.
 */
using UnityEngine;
using DRAVATRO;
using DRAVATRO.Audio;
using DRAVATRO.Pool;
using GarleRex;

public class BaseAICharacter : Destructible
{
	/// <summary>
	/// Yaw of 180 degrees faces the character right and zero faces it left, so the model's
	/// unrotated facing is left.
	/// </summary>
	public static Vector3 FACE_RIGHT = new Vector3 (0.0f, 180.0f, 0.0f);
	public static Vector3 FACE_LEFT = new Vector3 (0.0f, 0.0f, 0.0f);

	/// <summary>
	/// Each value is cast to int and used as the state id in m_SM, so a state must be registered in
	/// InitSM before SetState can select it.
	/// </summary>
	protected enum State
	{
		Seek,
		Attack,
		Spawn,
		Dead,
		Fall,
		Wander,
        Panic,
        Selfie,
	    Wait
	}

	//---------------
	
	protected StateMachine m_SM;
    /// <summary>
    /// Assigned through Setup. When it stays null, spawner bookkeeping is skipped on death.
    /// </summary>
    protected BaseSpawner m_Spawner;
    /// <summary>
    /// Filled by SetEnemyData from EnemyManager, using this object's destructible type as the key.
    /// </summary>
    private EnemyData.EnemyType m_EnemyValue;

	//---------------

	public Animator m_Animator;
	/// <summary>
	/// Animator trigger names. An empty string means this character has no such animation, and both
	/// setting and resetting skip it.
	/// </summary>
	public string m_AttackTrigger;
	public string m_IdleTrigger;
	public string m_MoveTrigger;
	public string m_DeathTrigger;

    public EnemyData.EnemyType EnemyValue { get { return m_EnemyValue; } }

	//---------------

	#region Base

    protected override void Awake()
    {
        base.Awake();

        // Built in Awake so that the state machine exists before any subclass Start or update
        // callback touches m_SM.
        InitSM();
    }

    protected override void Start()
    {
        base.Start();

        // Loaded once at start, then reloaded by the EnemySetting event below whenever enemy
        // settings are broadcast.
        SetEnemyData();
        
        EventManager.StartListening(EnemyManager.BaseMessage.EnemySetting.ToString(), SetEnemyData);

        // Fixed-step work reaches the state machine through UpdateManager's FixedUpdate
        // dispatcher, not through Unity's own FixedUpdate.
        UpdateManager.Instance.RegisterListener(OnFixedUpdate, UpdateManager.DispatcherId.FixedUpdate);
	}

    protected override void OnDestroy ()
	{
        // Checked with Exists so that teardown does not go through Instance once the manager is
        // already gone.
        if (UpdateManager.Exists())
        {
            UpdateManager.Instance.UnregisterListener(OnFixedUpdate, UpdateManager.DispatcherId.FixedUpdate);
        }

        EventManager.StopListening(EnemyManager.BaseMessage.EnemySetting.ToString(), SetEnemyData);
        
        base.OnDestroy();
	}

	protected override void OnUpdate ()
	{
		base.OnUpdate ();
		// Runs the current state's UPDATE callback after the base per-frame work.
		m_SM.OnUpdate ();
	}

	protected void OnFixedUpdate()
    {
        m_SM.OnFixedUpdate();
    }

    #endregion

	#region Init

	/// <summary>
	/// Called by the spawner that created this character, so that deaths and despawns can be
	/// reported back to it.
	/// </summary>
	public void Setup(BaseSpawner i_Spawner)
    {
        m_Spawner = i_Spawner;
    }

    protected virtual void SetEnemyData()
    {
        m_EnemyValue = EnemyManager.Instance.GetEnemyValue(m_DestructableType);
    }

	/// <summary>
	/// Registers all states with their LOAD, UPDATE, FIXED_UPDATE and UNLOAD callbacks. Subclasses
	/// call this base version first, then pick their starting state.
	/// </summary>
	protected virtual void InitSM()
	{
		m_SM = new StateMachine ();

		m_SM.AddState ((int)State.Seek);
		m_SM.AddCallback ((int)State.Seek, StateMachine.CallbackType.LOAD, OnSeekEnter);
		m_SM.AddCallback ((int)State.Seek, StateMachine.CallbackType.UPDATE, OnSeekUpdate);
		m_SM.AddCallback ((int)State.Seek, StateMachine.CallbackType.FIXED_UPDATE, OnSeekFixedUpdate);
		m_SM.AddCallback ((int)State.Seek, StateMachine.CallbackType.UNLOAD, OnSeekFixedExit);

		m_SM.AddState ((int)State.Attack);
		m_SM.AddCallback ((int)State.Attack, StateMachine.CallbackType.LOAD, OnAttackEnter);
		m_SM.AddCallback ((int)State.Attack, StateMachine.CallbackType.UPDATE, OnAttackUpdate);
		m_SM.AddCallback ((int)State.Attack, StateMachine.CallbackType.FIXED_UPDATE, OnAttackFixedUpdate);
		m_SM.AddCallback ((int)State.Attack, StateMachine.CallbackType.UNLOAD, OnAttackExit);

		m_SM.AddState ((int)State.Spawn);
		m_SM.AddCallback ((int)State.Spawn, StateMachine.CallbackType.LOAD, OnSpawnEnter);
		m_SM.AddCallback ((int)State.Spawn, StateMachine.CallbackType.UPDATE, OnSpawnUpdate);
		m_SM.AddCallback ((int)State.Spawn, StateMachine.CallbackType.FIXED_UPDATE, OnSpawnFixedUpdate);
		m_SM.AddCallback ((int)State.Spawn, StateMachine.CallbackType.UNLOAD, OnSpawnExit);

		m_SM.AddState ((int)State.Dead);
		m_SM.AddCallback ((int)State.Dead, StateMachine.CallbackType.LOAD, OnDeadEnter);
		m_SM.AddCallback ((int)State.Dead, StateMachine.CallbackType.UPDATE, OnDeadUpdate);
		m_SM.AddCallback ((int)State.Dead, StateMachine.CallbackType.FIXED_UPDATE, OnDeadFixedUpdate);
		m_SM.AddCallback ((int)State.Dead, StateMachine.CallbackType.UNLOAD, OnDeadExit);

		m_SM.AddState ((int)State.Fall);
		m_SM.AddCallback ((int)State.Fall, StateMachine.CallbackType.LOAD, OnFallEnter);
		m_SM.AddCallback ((int)State.Fall, StateMachine.CallbackType.UPDATE, OnFallUpdate);
		m_SM.AddCallback ((int)State.Fall, StateMachine.CallbackType.FIXED_UPDATE, OnFallFixedUpdate);
		m_SM.AddCallback ((int)State.Fall, StateMachine.CallbackType.UNLOAD, OnFallExit);

		m_SM.AddState ((int)State.Wander);
		m_SM.AddCallback ((int)State.Wander, StateMachine.CallbackType.LOAD, OnWanderEnter);
		m_SM.AddCallback ((int)State.Wander, StateMachine.CallbackType.UPDATE, OnWanderUpdate);
		m_SM.AddCallback ((int)State.Wander, StateMachine.CallbackType.FIXED_UPDATE, OnWanderFixedUpdate);
		m_SM.AddCallback ((int)State.Wander, StateMachine.CallbackType.UNLOAD, OnWanderExit);

        m_SM.AddState((int)State.Panic);
        m_SM.AddCallback((int)State.Panic, StateMachine.CallbackType.LOAD, OnPanicEnter);
        m_SM.AddCallback((int)State.Panic, StateMachine.CallbackType.UPDATE, OnPanicUpdate);
        m_SM.AddCallback((int)State.Panic, StateMachine.CallbackType.FIXED_UPDATE, OnPanicFixedUpdate);
        m_SM.AddCallback((int)State.Panic, StateMachine.CallbackType.UNLOAD, OnPanicExit);

        m_SM.AddState((int)State.Selfie);
        m_SM.AddCallback((int)State.Selfie, StateMachine.CallbackType.LOAD, OnSelfieEnter);
        m_SM.AddCallback((int)State.Selfie, StateMachine.CallbackType.UPDATE, OnSelfieUpdate);
        m_SM.AddCallback((int)State.Selfie, StateMachine.CallbackType.FIXED_UPDATE, OnSelfieFixedUpdate);
        m_SM.AddCallback((int)State.Selfie, StateMachine.CallbackType.UNLOAD, OnSelfieExit);

        // Wait registers only LOAD and UPDATE, so no fixed-step callback runs while waiting and
        // subclass movement in Wander's fixed update stops.
        m_SM.AddState((int)State.Wait);
        m_SM.AddCallback((int)State.Wait, StateMachine.CallbackType.LOAD, OnWaitEnter);
        m_SM.AddCallback((int)State.Wait, StateMachine.CallbackType.UPDATE, OnWaitUpdate);
    }

    protected void SetState(State i_State)
    {
        m_SM.SetState((int) i_State);
    }

    protected State CurrentState()
    {
        return (State) m_SM.CurrentState;
    }
    #endregion

	#region Seek

	virtual protected void OnSeekEnter()
    {
        SetAnimatorTrigger(m_MoveTrigger);
    }

    virtual protected void OnSeekUpdate()
	{
	}

    virtual protected void OnSeekFixedUpdate()
	{
	}

    virtual protected void OnSeekFixedExit()
	{
	}

	#endregion

	#region Attack

    /// <summary>
    /// Attack begins on the idle pose. The attack trigger is fired later, per shot, by subclasses.
    /// </summary>
    virtual protected void OnAttackEnter()
	{
        SetAnimatorTrigger(m_IdleTrigger);
    }

    virtual protected void OnAttackUpdate()
	{
	}

    virtual protected void OnAttackFixedUpdate()
	{
	}

    virtual protected void OnAttackExit()
	{
	}

	#endregion

	#region Spawn

    virtual protected void OnSpawnEnter()
	{
	}

    virtual protected void OnSpawnUpdate()
	{
	}

    virtual protected void OnSpawnFixedUpdate()
	{
	}

    virtual protected void OnSpawnExit()
	{
	}

	#endregion

	#region Death

    /// <summary>
    /// Order matters here. The spawner's live count drops first, then the death animation is
    /// queued, then base destruction runs, and finally the state machine enters Dead.
    /// </summary>
    protected override void Die(GameObject i_Source = null, bool i_DirectDamage = false)
    {
        if (m_Spawner != null)
        {
            m_Spawner.SpawnedObjectDie();
        }
        SetAnimatorTrigger(m_DeathTrigger);

	    // Only the source is forwarded; the base call receives its default for the direct-damage
	    // flag.
	    base.Die(i_Source);

        SetState(State.Dead);
    }

    virtual protected void OnDeadEnter()
	{
	}

    virtual protected void OnDeadUpdate()
	{
	}

    virtual protected void OnDeadFixedUpdate()
	{
	}

    virtual protected void OnDeadExit()
	{
	}

	#endregion

	#region Fall

    virtual protected void OnFallEnter()
	{
	}

    virtual protected void OnFallUpdate()
	{
	}

    virtual protected void OnFallFixedUpdate()
	{
	}

    virtual protected void OnFallExit()
	{
	}

	#endregion

	#region Wander

    virtual protected void OnWanderEnter()
    {
        SetAnimatorTrigger(m_MoveTrigger);
    }

    virtual protected void OnWanderUpdate()
	{
	}

    virtual protected void OnWanderFixedUpdate()
	{
	}

    virtual protected void OnWanderExit()
	{
	}

    #endregion

    #region Panic

    virtual protected void OnPanicEnter()
    {
    }

    virtual protected void OnPanicUpdate()
    {
    }

    virtual protected void OnPanicFixedUpdate()
    {
    }

    virtual protected void OnPanicExit()
    {
    }

    #endregion

    #region Selfie

    virtual protected void OnSelfieEnter()
    {
    }

    virtual protected void OnSelfieUpdate()
    {
    }

    virtual protected void OnSelfieFixedUpdate()
    {
    }

    virtual protected void OnSelfieExit()
    {
    }

    #endregion

    #region Wait

    virtual protected void OnWaitEnter()
    {
        SetAnimatorTrigger(m_IdleTrigger);
    }

    virtual protected void OnWaitUpdate()
    {
    }

    #endregion

    #region Anim

    /// <summary>
    /// Every known trigger is cleared before the new one is set. Without that, a trigger set
    /// earlier but not yet consumed by the Animator could still fire after a later state change.
    /// </summary>
    public void SetAnimatorTrigger(string i_Anim)
	{
        ResetTrigger();

		// Skipped when the name is empty or no Animator is assigned, so characters without
		// animation can share the same state code.
		if (i_Anim != string.Empty && m_Animator != null) {
			m_Animator.SetTrigger (i_Anim);
		}
	}

	public void SetAnimatorBool(string i_Name, bool i_Value)
	{
		if (i_Name != string.Empty && m_Animator != null) {
			m_Animator.SetBool (i_Name, i_Value);
		}
	}

    /// <summary>
    /// Virtual so that subclasses with extra triggers can clear those as well.
    /// </summary>
    virtual protected void ResetTrigger()
    {
        if(m_Animator != null)
        {
            if (m_AttackTrigger != string.Empty)
            {
                m_Animator.ResetTrigger(m_AttackTrigger);
            }

            if (m_IdleTrigger != string.Empty)
            {
                m_Animator.ResetTrigger(m_IdleTrigger);
            }

            if (m_MoveTrigger != string.Empty)
            {
                m_Animator.ResetTrigger(m_MoveTrigger);
            }

            if (m_DeathTrigger != string.Empty)
            {
                m_Animator.ResetTrigger(m_DeathTrigger);
            }
        }
    }

	#endregion
}
