/*
 * Editable asset that holds one MonsterStats entry per monster level, where the entry's index is
 * the level. MonsterLevel reads the entries by index and clamps levels to the list's length. Each
 * entry sets movement, attack ranges, vitamin thresholds and drain, splash damage and body size.
 * The splash grid is stored as a list of rows, each holding a list of float blocks.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "MonsterStatsData", menuName = "Data/Create Monster Stats Data")]
public class MonsterStatsData : ScriptableObject {
	/// <summary>
	/// Hidden from the default inspector, so entries have to be edited through some other
	/// interface.
	/// </summary>
	[HideInInspector]
	public List<MonsterStats> m_MonsterStatsList;

	[System.Serializable]
	public class MonsterStats {
		[Header("Movement")]
		public float		m_WalkSpeed;
		public float		m_ClimbSpeed;
		public float		m_LeapTime;
		public float		m_FallTime;

		[Header("Attacks")]
		public int			m_DamageValue;
		public float		m_GroundAttackRange;
		public float		m_FallAttackRange;
		public float		m_GroundTargetedAttackRange;
		public float		m_LedgeTargetedAttackRange;
		public float		m_MutationAttackRange;
		
		[Header("Level Info")]
		public int			m_MegavitaminToLevelUp;
		/// <summary>
		/// Multiplied by a gauge curve value and deltaTime each frame to drain the gauge.
		/// </summary>
		public float		m_MegavitaminLostPerSeconds;
		public float		m_AggroFactor;
		public int			m_DamageForHurtBig;

		[Header("Splash Damage")]
		public SplashGrid	m_SplashDamage;
		public int			m_SplashWidth;
		public int			m_SplashHeight;

		[Header("Size")]
		public float		m_Size = .5f;
		public float		m_PointMultiplier = 1f;
	}

	[System.Serializable]
	public class SplashGrid {
		[SerializeField]
		private List<SplashRow> m_SplashRow;
		public List<SplashRow> Row {
			get {
				return m_SplashRow;
			}

			set {
				m_SplashRow = value;
			}
		}
	}

	[System.Serializable]
	public class SplashRow {
		[SerializeField]
		private List<float> m_SplashBlock;
		public List<float> Block {
			get {
				return m_SplashBlock;
			}

			set {
				m_SplashBlock = value;
			}
		}
	}
}
