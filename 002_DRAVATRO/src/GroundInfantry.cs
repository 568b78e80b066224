/*
 * Runs an infantry soldier that either walks in or parachutes down, aiming and shooting while
 * falling. Parachuters spawn a parachute, start in Fall on the air-enemy layer and descend at a
 * fixed speed; touching the ground drops the parachute, moves them to the ground-enemy layer and
 * hands over to GroundEnemy's Seek and Attack. While falling, aim is shown through two animator
 * blend values and shots follow a delay, muzzle flash, cooldown and burst cycle. On the ground,
 * Seek holds the attack while other ground enemies crowd the soldier, up to a random limit.
 */
using UnityEngine;
using DRAVATRO.Audio;
using DRAVATRO.Attribute;

public class GroundInfantry : GroundEnemy
{
	[SerializeField]
	protected bool m_Parachute = false;
	[SerializeField]
	protected float m_FallSpeed = 0;
	public string m_InAirBool = null;

	public GameObject m_ParachuteOrigin = null;
	public GameObject m_ParachuteAnchor = null;

	/// <summary>
	/// Model rotation used once on the ground.
	/// </summary>
	private Vector3 m_GroundEulerAngle = new Vector3(0, 270, 0);

	private GameObject m_ParachuteObj = null;
	private Animator m_ParachuteAnim = null;
	private string m_ParachuteTrigger = "Ground";

	//Blend vars
	public string m_BlendX = "Blend_X";
	public string m_BlendY = "Blend_Y";
	public float m_BlendLerpSpeed = .5f;

	private float m_CurrentBlendX;
	private float m_CurrentBlendY;
	#region Parachuter
	[Enum(typeof(AudioID_Global), true, "")]
	public string m_FallingAnticipationSound = AudioID_Global.NONE.ToString();
	[Enum(typeof(AudioID_Global), true, "")]
	public string m_FallingAttackSound = AudioID_Global.NONE.ToString();
	[Enum(typeof(AudioID_Global), true, "")]
	public string m_FallingDeathSound = AudioID_Global.NONE.ToString();
	private bool m_PlayedAnticipation = false;
	#endregion

	/// <summary>
	/// Counts target checks spent blocked by crowding; at 0.1 s per check the random limit of 15 to
	/// 44 checks is about 1.5 to 4.4 s.
	/// </summary>
	private int m_StuckCounter;
	private int m_MaximumStuckTime;

	protected override void InitSM()
	{
		if (m_Parachute)
		{
			SetAnimatorBool(m_InAirBool, true);
			SpawnParachute();
		}
		else
		{
			SetAnimatorBool(m_InAirBool, false);

			m_Animator.transform.localEulerAngles = m_GroundEulerAngle;
		}

		// Fall is set after the base setup so it replaces the Seek state the base sets.
		base.InitSM();
		if (m_Parachute)
		{
			SetState(State.Fall);
		}
	}

	protected override void Start()
	{
		base.Start();
		AITarget = DRAVATRO.Singleton<AIManager>.Instance.AddTarget(gameObject, AITarget.TargetType.Enemy);
		m_CurrentBlendX = 0;
		m_CurrentBlendY = 0;
		m_MaximumStuckTime = UnityEngine.Random.Range(15, 45);
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		SetOrientation();
	}


	protected override void PlayDeathMovement()
	{
		if (m_Rigidbody != null)
		{
			m_Rigidbody.useGravity = true;
			// Throws the body with a random force from a point slightly below and offset from it.
			m_Rigidbody.AddExplosionForce(UnityEngine.Random.Range(1000f, 2400f), transform.position + new Vector3(UnityEngine.Random.Range(-2f, 2f), -0.5f, UnityEngine.Random.Range(1f, 2f)), 500);
		}
	}

	protected override void OnSeekUpdate()
	{
		m_CheckTargetCurrentDelay += Time.deltaTime;
		if (m_CheckTargetCurrentDelay >= CHECK_TARGET_DELAY)
		{
			m_CheckTargetCurrentDelay = 0.0f;
            CheckForNewTarget(m_DistanceMultiplerX);
			if (m_CurrentTarget != null && m_CurrentDistanceFromTarget < m_Range && m_CurrentTarget.IsActiveAndAlive)
			{
				// One or fewer ground enemies in the sphere counts as alone, the soldier itself
				// being on that layer after landing.
				if (Physics.OverlapSphere(transform.position, m_DistanceWithOthers, (1 << (LayerManager.GetLayerIndex(DRAVATRO.Singleton<LayerManager>.Instance.GroundEnemies)))).Length <= 1)
				{
					SetState(State.Attack);
				}
				else
				{
					m_StuckCounter++;
					// Attacks anyway once stuck long enough, so a crowd cannot keep it idle
					// forever.
					if (m_StuckCounter > m_MaximumStuckTime)
					{
						SetState(State.Attack);
						m_StuckCounter = 0;
					}
				}
			}
			else
			{
				// The stuck count restarts whenever no target is in range.
				m_StuckCounter = 0;
			}
		}
	}

	protected override void OnFallEnter()
	{
		SetAnimatorTrigger(m_IdleTrigger);
		// Counts as an air enemy until OnCollisionEnter finds the ground.
		gameObject.layer = LayerManager.GetLayerIndex(DRAVATRO.Singleton<LayerManager>.Instance.AirEnemies);
	}

	protected override void OnFallUpdate()
	{
		m_CheckTargetCurrentDelay += Time.deltaTime;
		if (m_CheckTargetCurrentDelay >= CHECK_TARGET_DELAY)
		{
			m_CheckTargetCurrentDelay = 0.0f;
            // Unlike Seek, the search while falling uses no distance multiplier.
            CheckForNewTarget();
		}

		if (m_CurrentTarget != null && m_CurrentDistanceFromTarget <= m_Range)
		{
			AimAtTarget();
			// The anticipation effect and falling sound start once per burst; ResetAttack clears
			// them.
			if (m_AnticipationFX == null)
			{
				m_AnticipationFX = DRAVATRO.Singleton<FXManager>.Instance.DisplayAttackAnticipationFX(m_GunMuzzlePos.gameObject, AttackDelay, 1);
				DRAVATRO.Singleton<AudioManager>.Instance.Play(m_FallingAnticipationSound, gameObject);
			}

			//attack delay
			m_AttackDelayCurrentTime -= Time.deltaTime;
			if (m_AttackDelayCurrentTime > 0)
			{
                // The muzzle flash plays once, shortly before the delay runs out.
                if (m_AttackDelayCurrentTime < m_MuzzleFlashDelay && m_MuzzleFxDone == false)
                {
                    PlayMuzzleFx();
                    m_MuzzleFxDone = true;
                }
				return;
			}

			//trigger attack
			m_FireCooldownCurrentTime -= Time.deltaTime;
			if (m_FireCooldownCurrentTime > 0)
			{
				return;
			}

			FireAt(m_CurrentTarget);
            m_MuzzleFxDone = false;

			if (m_CurrentBurst >= m_Burst)
			{
				ResetAttack();
			}
		}
		else
		{
			// Out of range or without a target the whole attack cycle restarts, including the
			// delay.
			ResetAttack();
		}
	}

	protected override void PlayAnticipationSound()
	{
		// Plays the falling anticipation sound while the parachute is attached; the base sound
		// plays only for parachuters whose parachute is gone.
		if(m_ParachuteObj != null)
		{
			if(m_Parachute == true)
			DRAVATRO.Singleton<AudioManager>.Instance.Play(m_FallingAnticipationSound, gameObject);
		}
		else if (m_Parachute == true)
		{
			base.PlayAnticipationSound();
		}
	}

	//call by animation
	public override void PlayAttackSound()
	{
		// Shots fired while still in Fall use the falling attack sound.
		if (CurrentState() == State.Fall)
		{
			DRAVATRO.Singleton<AudioManager>.Instance.Play(m_FallingAttackSound, gameObject);
		}
		else
		{
			base.PlayAttackSound();
		}
	}

	public void GetEaten()
	{
		DropParachute();
	}

	/// <summary>
	/// Leaves the parachute in the scene under the soldier's parent, plays its landing animation
	/// and removes it after 3 s; clearing the references makes repeat calls do nothing.
	/// </summary>
	private void DropParachute()
	{
		if (m_ParachuteAnim != null && m_ParachuteObj != null)
		{
			m_ParachuteObj.transform.SetParent(transform.parent);
			m_ParachuteAnim.SetTrigger(m_ParachuteTrigger);
			m_ParachuteObj.GetComponent<Parachute>().KillDelay(3f);

			m_ParachuteObj = null;
			m_ParachuteAnim = null;
		}
	}

	private void ResetAttack()
	{
		// As on leaving the attack state, the effect is pooled only while the delay still runs,
		// since it pools itself once the delay is over.
		OnAttackExit();
		m_AnticipationFX = null;
		// Restores the full attack delay and an empty burst so the next attack starts from the
		// top.
		m_AttackDelayCurrentTime = AttackDelay;
		m_FireCooldownCurrentTime = 0.0f;
		m_CurrentBurst = 0;
		m_PlayedAnticipation = false;
		m_MuzzleFxDone = false;
	}

	protected override void OnFallFixedUpdate()
	{
		Vector3 lDestination = m_Rigidbody.position;
		// Falls straight down at a constant speed; gravity is not used while alive.
		lDestination.y -= m_FallSpeed * Time.fixedDeltaTime;

		m_Rigidbody.MovePosition(lDestination);
	}

	protected override void PlayMuzzleFx()
	{
        DRAVATRO.Singleton<FXManager>.Instance.DisplayMuzzleFlash(m_GunMuzzlePos.position, false);
	}

	public override void PlayEatenSound()
	{
		if (CurrentState() == State.Fall)
		{
			DRAVATRO.Singleton<AudioManager>.Instance.Play(m_FallingDeathSound, gameObject);
			// Records being eaten while falling.
			m_WasEaten = true;
		}
		else
		{
			base.PlayEatenSound();
		}
	}

	protected override void Die(GameObject i_Source, bool i_DirectDamage = false)
	{
		base.Die(i_Source, i_DirectDamage);

		DropParachute();
	}

	protected void OnCollisionEnter(Collision i_Collision)
	{
		// Only the first ground contact during Fall counts as landing.
		if (CurrentState() == State.Fall && i_Collision.gameObject.layer == LayerManager.GetLayerIndex(DRAVATRO.Singleton<LayerManager>.Instance.Ground))
		{
			m_MuzzleFxDone = false;
			SetAnimatorBool(m_InAirBool, false);
			DRAVATRO.Singleton<AudioManager>.Instance.Play(AudioID_Global.enemy_swat_paratrooper_landing, gameObject);
			DropParachute();
			m_Animator.transform.localEulerAngles = m_GroundEulerAngle;
			SetState(State.Seek);
			gameObject.layer = LayerManager.GetLayerIndex(DRAVATRO.Singleton<LayerManager>.Instance.GroundEnemies);
		}
	}

    protected override void SetEnemyData()
    {
        base.SetEnemyData();
        if(EnemyValue != null)
        {
            m_FallSpeed = EnemyValue.m_FallSpeed;
        }
    }

	#region blendinf functions
	private void AimAtTarget()
	{
		if (m_PlayedAnticipation == false && m_ParachuteObj != null)
		{
			PlayAnticipationSound();
			m_PlayedAnticipation = true;
		}
		if (m_CurrentTarget != null)
		{
			float lXDir = m_CurrentTarget.transform.position.x - transform.position.x;
			float lYDir = m_CurrentTarget.transform.position.y - transform.position.y;

			// Horizontal aim is the raw x offset clamped to [-1, 1]; vertical aim is scaled by
			// 0.1, e.g. dy = 5 gives 0.5 and dy = 20 is clamped to 1.
			float lBlendX = Mathf.Clamp(lXDir, -1, 1);
			float lBlendY = Mathf.Clamp((lYDir * 0.1f), -1, 1);

			SetAnimatorBlend(lBlendX, lBlendY);
		}
		else
		{
			// With no target the aim eases toward straight ahead horizontally and fully up.
			SetAnimatorBlend(0, 1);
		}
	}

	private void SetAnimatorBlend(float i_BlendX, float i_BlendY)
	{
		// Eases the blend values toward the goal each frame so the aim does not snap.
		m_CurrentBlendX = Mathf.Lerp(m_CurrentBlendX, i_BlendX, m_BlendLerpSpeed * Time.deltaTime);
		m_CurrentBlendY = Mathf.Lerp(m_CurrentBlendY, i_BlendY, m_BlendLerpSpeed * Time.deltaTime);
		m_Animator.SetFloat(m_BlendX, m_CurrentBlendX);
		m_Animator.SetFloat(m_BlendY, m_CurrentBlendY);
	}
	private void SpawnParachute()
	{
		m_ParachuteObj = Instantiate(m_ParachuteOrigin);
		m_ParachuteObj.transform.SetParent(m_ParachuteAnchor.transform);
		// Sets both local position and local rotation to zero under the anchor.
		m_ParachuteObj.transform.localPosition = m_ParachuteObj.transform.localEulerAngles = Vector3.zero;
		m_ParachuteAnim = m_ParachuteObj.GetComponent<Animator>();
	}
	#endregion
}
