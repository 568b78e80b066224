/*
 * Drives one monster through a single current MonsterState. Update and FixedUpdate forward to that
 * state, and ChangeState always exits the old state before entering the new one with this machine
 * as context. Level-ups and jackpots from MonsterLevel are turned into flags (IsMutationReady,
 * IsJackpotReady) that states check and clear through the Set*Completed methods. String callbacks
 * are parsed into Animation or AnimationFX values and handed to the current state. The machine
 * also exposes body transforms, ledge data and height-based positions, resizes the colliders,
 * reacts when buildings or floors are destroyed, and plays the configured sounds through
 * AudioManager.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using DRAVATRO;
using DRAVATRO.Audio;

public class MonsterStateMachine : MonoBehaviour
{
	[SerializeField]
	private MonsterAttackCollision 	m_AttackZones;
	[SerializeField]
	private Transform 				m_Head;
	[SerializeField]
	private Transform				m_Thorax;
	[SerializeField]
	private Transform				m_LeftShoulder;
	[SerializeField]
	private Transform				m_RightShoulder;
	[SerializeField]
	private Transform				m_RightHand;
	[SerializeField]
	private Transform				m_LeftHand;
	[SerializeField]
	private GameObject 				m_IdleMeshObject;
	[SerializeField]
	private GameObject				m_ScaledObject;
	[SerializeField]
	private GameObject				m_HipCollider;
	[SerializeField]
	private GameObject				m_SkeletonMeshObject;
	[SerializeField]
	private List<ParticleSystem>	m_FootStepFX;

	private MonsterState 			m_CurrentState;
	private Rigidbody				m_Rigidbody;
	private Monster					m_Monster;
	private LedgeInfo				m_CurrentLedgeInfo;
	/// <summary>
	/// World-space height of the child capsule collider. TopPosition adds it to the rigidbody
	/// position, and RecalculateMonsterSize refreshes it.
	/// </summary>
	private float					m_MonsterHeight;
	/// <summary>
	/// IsStunReady is true only while this is above 0, and SetStunCompleted resets it and hides the
	/// skeleton mesh again.
	/// </summary>
	private float 					m_StunDuration;
	private bool 					m_IsMutationReady;
	private bool 					m_IsJackpotReady;
	private bool 					m_TargetedByHelicopter;
	/// <summary>
	/// Set by OnStateAction and checked and cleared by PlayIdleSound, so an action suppresses
	/// exactly one idle sound.
	/// </summary>
	private bool					m_HasStateAction;

	/// <summary>
	/// Each sound field holds a name chosen from AudioID_Global and is passed as-is to
	/// AudioManager.Play.
	/// </summary>
	[Header("Sounds")]
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_GrabLedgeSound;
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_BackToStreetSound;
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_WalkAttackSound;
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_ClimbAttackSound;
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_StreetDeathSound;
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_BuildingDeathSound;
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_BuildingDeathStreetSound;
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_MutationBuildingLevel1Sound;
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_MutationBuildingLevel2Sound;
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_MutationStreetLevel1Sound;
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_MutationStreetLevel2Sound;
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_AttackHelicopterSound;
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_ElectrocutedSound;
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_EatHumanBuildingSound;
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_EatHumanStreetSound;
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_EatHumanAirSound;
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_StreetIdleSound;
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_BuildingIdleSound;
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_ChangeRoadSound;
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_TurnSound;
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_BonusWinSound;
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_ClimbSound;
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_StreetFinisherSound;
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_BuildingFinisherSound;
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_SpawnSound;
	[DRAVATRO.Attribute.Enum(typeof(AudioID_Global), true)]
	public string					m_SpawnSoundInit;

	public MonsterState				CurrentState { get { return m_CurrentState == null ? null : m_CurrentState; } }
	public string					CurrentStateName { get { return m_CurrentState == null ? null : m_CurrentState.ToString(); } }
	public Monster					Monster { get { return m_Monster; } }
	public Rigidbody				MonsterRigidBody { get { return m_Rigidbody; } }

	public LedgeInfo				CurrentLedgeInfo { get { return m_CurrentLedgeInfo; } }
	public void						SetCurrentLedgeInfo(LedgeInfo i_LedgeInfo) { m_CurrentLedgeInfo = i_LedgeInfo; }
	public Transform				ScaledObject { get { return m_ScaledObject.transform; } }
	public MonsterAttackCollision	AttackZones { get { return m_AttackZones; } }
	public GameObject				SkeletonMeshObject { get { return m_SkeletonMeshObject; } }
	public Transform				Head { get { return m_Head; } }
	/// <summary>
	/// With no ledge the head is the target. On a left edge the right shoulder is used, and on a
	/// right edge the left shoulder.
	/// </summary>
	public Transform				Target { get
		{
			if (m_CurrentLedgeInfo == null)
			{
				return m_Head;
			}
			return m_CurrentLedgeInfo.m_IsLeftEdge ? m_RightShoulder : m_LeftShoulder;
		}
	}
	public Transform				Thorax { get { return m_Thorax; } }

	public Transform				RightHand { get { return m_RightHand; } }
	public Transform				LeftHand { get { return m_LeftHand; } }
	/// <summary>
	/// Counts as grounded when the rigidbody's y is at or below 0.5.
	/// </summary>
	public bool 					IsOnGround { get { return m_Rigidbody.position.y <= 0.5f; } }

	public Vector3					BottomPosition { get { return m_Rigidbody.position; } }
	public Vector3					TopPosition { get { return m_Rigidbody.position + Vector3.up * m_MonsterHeight; } }
	public bool						IsJoiningLate { get; set; }

	public bool 					IsStunReady { get { return m_StunDuration > 0; } }
	public float 					StunDuration { get { return m_StunDuration; } }
	public void 					SetStunCompleted() { m_StunDuration = 0.0f; m_SkeletonMeshObject.SetActive(false); }
	public bool 					IsMutationReady { get { return m_IsMutationReady; } }
	public void 					SetMutationCompleted() { m_IsMutationReady = false; }
	public bool 					IsJackpotReady { get { return m_IsJackpotReady; } }
	public void 					SetJackpotCompleted() { m_IsJackpotReady = false; }
	public bool 					IsTargetedByHelicopter { get { return m_TargetedByHelicopter; } }
	public void 					TargetMonster() { m_TargetedByHelicopter = true; }
	public void 					ClearTargetOnMonster() { m_TargetedByHelicopter = false; }

	public class LedgeInfo
	{
		public bool			m_IsLeftEdge;
		public Vector3		m_GrabPoint;
		public BoxCollider 	m_Collider;
		public Building		m_Building;
	}

	public enum ClimbSide
	{
		left,
		right
	}
	/// <summary>
	/// Only valid while CurrentLedgeInfo and its building are set.
	/// </summary>
	private float BuildingTop { get { return CurrentLedgeInfo.m_Building.BuildingTop; } }

	public enum Animation
	{
		None,
		Intro,
		Spawn,
		Transition,
		BonusWin,
		Death,
	}

	public enum AnimationFX
	{
		None,
		BonusWin,
	}

	void Awake()
	{
		m_Rigidbody = GetComponent<Rigidbody>();
		m_Monster = GetComponent<Monster>();
		// RecalculateMonsterSize is added before Mutation, so the height is remeasured before the
		// mutation flag is set on each level assignment.
		m_Monster.MonsterLevel.OnLevelIncreased += RecalculateMonsterSize;
		m_Monster.MonsterLevel.OnLevelIncreased += Mutation;
		m_Monster.MonsterLevel.OnJackpotObtained += Jackpot;
	}

	void Start()
	{
		MonsterState newState;
		// A monster joining late starts in MonsterSpawn and skips the intro state.
		if (IsJoiningLate)
		{
			newState = new MonsterSpawn();
		}
		else
		{
			newState = new MonsterIntro();
		}
		ChangeState(newState);
		RecalculateMonsterSize();
	}

	void Update()
	{
		// The first state is entered in Start, which Unity runs before the first Update and
		// FixedUpdate, so the current state is set by then.
		m_CurrentState.OnUpdate();
	}

	void FixedUpdate()
	{
		m_CurrentState.OnFixedUpdate();
	}

	void OnDestroy()
	{
		// Guarded because MonsterLevel may already be missing or destroyed when this object is
		// torn down.
		if (m_Monster.MonsterLevel != null)
		{
			m_Monster.MonsterLevel.OnLevelIncreased -= Mutation;
			m_Monster.MonsterLevel.OnJackpotObtained -= Jackpot;
		}
	}

	public void ChangeState(MonsterState i_NewState)
	{
		// The null check covers the very first state change from Start, when there is no previous
		// state to exit.
		if (m_CurrentState != null)
		{
			m_CurrentState.OnExit();
		}
		m_CurrentState = i_NewState;
		m_CurrentState.OnEnter(this);
	}

	void Attack()
	{
		// The command only reaches states derived from MonsterAttackState, and any other state
		// gets a warning and no action.
		if(m_CurrentState is MonsterAttackState)
		{
			((MonsterAttackState) m_CurrentState).Attack();
		}
		else
		{
			Debug.LogWarning("Attack Command not in Attack State ! (" + m_CurrentState + ")");
		}
	}

	void CancelAttack()
	{
		if (m_CurrentState is MonsterAttackState)
		{
			((MonsterAttackState)m_CurrentState).CancelAttack();
		}
	}

	/// <summary>
	/// Subscribed to OnJackpotObtained. It sets the flag that states read through IsJackpotReady
	/// and clear with SetJackpotCompleted, and it grants invulnerability.
	/// </summary>
	public void Jackpot()
	{
		m_IsJackpotReady = true;
		m_Monster.SetInvulnerability(5.0f);
	}

	public void StopFootstepFX()
	{
	}

	public void StartFootstepFX()
	{
	}

	public void Stun(float i_StunDuration)
	{
		m_StunDuration = i_StunDuration;
		m_SkeletonMeshObject.SetActive(true);
	}

	public void OnBuildingDestroyed()
	{
		// Unsubscribes from the current building first, so CurrentLedgeInfo and its building must
		// still be set when this runs. The unsubscription happens even when the monster is
		// inactive or dead.
		CurrentLedgeInfo.m_Building.Destroyed -= OnBuildingDestroyed;
		if (!m_Monster.IsActiveAndAlive)
			return;
		Singleton<LevelManager>.Instance.BeginChangeRoad();

		// The road change starts whenever the monster is alive, but the switch back to the street
		// happens only if the current state allows it.
		if (m_CurrentState.CanGoBackToStreet)
			ChangeState(new MonsterBackToStreet(false));
	}

	public void OnStateAction()
	{
		m_HasStateAction = true;
	}

	public void ChangeScale(Vector3 i_Scale)
	{
		// The attack zones keep an x scale of 1 and take only y and z, so a scale of (0.8, 0.8,
		// 0.8) gives them (1, 0.8, 0.8). The hip collider takes the full scale.
		m_AttackZones.transform.localScale = new Vector3(1, i_Scale.y, i_Scale.z);
		m_HipCollider.transform.localScale = i_Scale;
	}

	public void OnLineDestroyed()
	{
		if (CurrentLedgeInfo == null || !m_Monster.IsActiveAndAlive)
		{
			return;
		}
		// Example: with the building top at 20 and m_TopZoneHeight at 2, a monster whose top is at
		// 23 falls one floor, unless it is in the middle of changing building.
		if (BuildingTop + Singleton<GameSettings>.Instance.m_TopZoneHeight < TopPosition.y && !(m_CurrentState is MonsterChangeBuilding))
		{
			ChangeState(new MonsterFallOneFloor());
		}
	}

	public void OnMonsterDead()
	{
		// Drops the building subscription before entering the dead state, so a later building
		// destruction cannot call back into a dead monster.
		if (CurrentLedgeInfo != null && CurrentLedgeInfo.m_Building != null)
		{
			CurrentLedgeInfo.m_Building.Destroyed -= OnBuildingDestroyed;
		}
		ChangeState(new MonsterDead());
	}

	void Mutation()
	{
		// Level 0 never queues a mutation. Since OnLevelIncreased fires on every Level assignment,
		// any assignment at level 1 or higher sets the flag.
		if (m_Monster.MonsterLevel.Level > 0)
			m_IsMutationReady = true;
	}

	void RecalculateMonsterSize()
	{
		// Takes the first CapsuleCollider on this object or its children. Its world-space bounds
		// already include the current scale.
		m_MonsterHeight = GetComponentInChildren<CapsuleCollider>().bounds.size.y;
	}

	private void OnAnimationDone(string i_AnimationName)
	{
		try
		{
			// The string must match an Animation member's name exactly. An unknown name makes
			// Enum.Parse throw ArgumentException, which is logged here, and the state gets no
			// callback.
			m_CurrentState.OnAnimationDone((Animation)Enum.Parse(typeof(Animation), i_AnimationName));
		}
		catch (ArgumentException exception)
		{
			Debug.LogError(string.Format("Animation {0} is not implemented in MonsterStateMachine.Animation enum.", i_AnimationName));
		}
	}

	private void PlayFX(string i_FXName)
	{
		try
		{
			// The same parsing rule applies to AnimationFX names, and an unknown name only logs an
			// error.
			m_CurrentState.PlayFX((AnimationFX)Enum.Parse(typeof(AnimationFX), i_FXName));
		}
		catch (ArgumentException exception)
		{
			Debug.LogError(string.Format("AnimationFX {0} is not implemented in MonsterStateMachine.AnimationFX enum.", i_FXName));
		}
	}

	private void PlayLandingSound()
	{
		Singleton<AudioManager>.Instance.Play(m_BuildingDeathStreetSound, gameObject);
	}

	private void PlayIdleSound(string i_Location)
	{
		// Only the exact string "Street" selects the street idle sound, and any other value plays
		// the building sound.
		if (!m_HasStateAction)
			Singleton<AudioManager>.Instance.Play(i_Location == "Street" ? m_StreetIdleSound : m_BuildingIdleSound, gameObject);
		m_HasStateAction = false;
	}

	private void PlayChangeRoadSound()
	{
		Singleton<AudioManager>.Instance.Play(m_ChangeRoadSound, gameObject);
	}

	private void PlayFinisherSound(string i_Location)
	{
		// The same "Street" rule picks the street or building finisher sound.
		Singleton<AudioManager>.Instance.Play(i_Location == "Street" ? m_StreetFinisherSound : m_BuildingFinisherSound, gameObject);
	}
}
