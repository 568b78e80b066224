/*
 * Abstract base for attack states. Entering the state runs the base setup and then checks for an
 * attack right away, and subclasses supply the check, the attack and its cancel. The damage,
 * splash and level properties read the monster's current stats on every access, so they follow
 * level changes while the state is active.
 */
using UnityEngine;

public abstract class MonsterAttackState : MonsterState {
	protected abstract void CheckForAttack();

	public abstract void Attack();

	public abstract void CancelAttack();

	public int DamageValue {
		get {
			return m_Monster.MonsterLevel.m_Stats.m_DamageValue;
		}
	}

	public int SplashWidth {
		get {
			return m_Monster.MonsterLevel.m_Stats.m_SplashWidth;
		}
	}

	public int SplashHeight {
		get {
			return m_Monster.MonsterLevel.m_Stats.m_SplashHeight;
		}
	}

	public MonsterStatsData.SplashGrid SplashGrid {
		get {
			return m_Monster.MonsterLevel.m_Stats.m_SplashDamage;
		}
	}

	public bool IsLeftSide {
		get {
			// Valid only while the state machine has ledge info.
			return m_StateMachine.CurrentLedgeInfo.m_IsLeftEdge;
		}
	}

	public GameObject Attacker {
		get {
			return m_Monster.gameObject;
		}
	}

	protected int Monsterlevel {
		get {
			return m_Monster.MonsterLevel.Level;
		}
	}

	protected MonsterAttackCollision AttackZones {
		get {
			return m_StateMachine.AttackZones;
		}
	}

	public override void OnEnter(MonsterStateMachine i_MonsterMovement) {
		base.OnEnter(i_MonsterMovement);
		// The base OnEnter runs first, so the fields it sets up are ready when CheckForAttack
		// runs.
		CheckForAttack();
	}

	public override void OnUpdate() {}

	public override void OnFixedUpdate() {}

	public override void OnExit() {}
}
