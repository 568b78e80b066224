/*
 * Spawns enemies whose spawn settings follow the current threat level. Activate subscribes to
 * threat level changes, copies the matching SpawnerInfo for this spawner's type, then filters it
 * and recomputes the weights. Each later level change repeats that swap. Timed spawns appear at
 * either path end with equal chance.
 */
using UnityEngine;

public class EnemySpawner : BaseSpawner
{
    public enum EnemyType
    {
        Infantry,
        Parachutist,
        Vehicle,
        Air,
        Other
    }

    [SerializeField]
    private EnemyType m_EnemyType;

    protected override void OnDestroy()
    {
        // The unsubscribe is skipped when no ThreatManager exists.
        if (DRAVATRO.Singleton<ThreatManager>.Exists())
        {
            DRAVATRO.Singleton<ThreatManager>.Instance.OnThreatLevelChange -= UpdateEnemies;
        }
    }
    
    public override void Activate()
    {
        base.Activate();
        DRAVATRO.Singleton<ThreatManager>.Instance.OnThreatLevelChange += UpdateEnemies;
        UpdateEnemies();
        SetRandomSpawnTime();
    }

    protected void UpdateEnemies()
    {
        // Changes arriving while inactive are ignored; Activate reapplies the current level.
        if (!m_IsActive)
        {
            return;
        }

        switch (m_EnemyType)
        {
            case EnemyType.Infantry:
                m_SpawnerInfo = DRAVATRO.Singleton<ThreatManager>.Instance.CurrentThreatLevel.m_InfantrySpawnerInfo;
                break;
            case EnemyType.Parachutist:
                m_SpawnerInfo = DRAVATRO.Singleton<ThreatManager>.Instance.CurrentThreatLevel.m_ParachutistSpawnerInfo;
                break;
            case EnemyType.Vehicle:
                m_SpawnerInfo = DRAVATRO.Singleton<ThreatManager>.Instance.CurrentThreatLevel.m_VehicleSpawnerInfo;
                break;
            case EnemyType.Air:
                m_SpawnerInfo = DRAVATRO.Singleton<ThreatManager>.Instance.CurrentThreatLevel.m_AirSpawnerInfo;
                // Other matches no case, so m_SpawnerInfo keeps whatever it already held.
                break;
        }
        FilterSpawns();
        SetSpawnerTotalWeight();
    }

    protected override void Spawn()
    {
        SpawnAt(Random.Range(0.0f, 1.0f) < 0.5f ? Left.position : Right.position);
    }
}
