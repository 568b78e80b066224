/*
 * Tuning asset holding one entry of combat values per enemy destructible type. EnemyManager looks
 * entries up by type, enemies copy them over their inspector values, and EnemyDataDrawer edits
 * them in the cheats panel.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "EnemyData", menuName = "Data/Create Enemy Data")]
public class EnemyData : ScriptableObject
{
    public List<EnemyType> m_EnemyTypeList = new List<EnemyType>();

    [System.Serializable]
    public class EnemyType
    {
        [Header("Type")]
        public Destructible.DestructibleType m_EnemyType;

        [Header("Enemy Value")]
        public int m_HP;
        public float m_FireDelay;
        public float m_FireCooldown;
        public int m_Burst;
        public float m_Range;
        public float m_Speed;
        /// <summary>
        /// Read by parachutists only.
        /// </summary>
        public float m_FallSpeed;
        public float m_MissChance;

        [Header("Projectile Value")]
        public float m_ProjectileSpeed;
        public float m_ProjectileDamage;
    }
}
