/*
 * Shared spawning logic for street spawners. Activate creates the Container child once and filters
 * the prefab list. While active, Update counts down a random timer and calls the subclass's Spawn,
 * which places objects through SpawnAt. SpawnAt enforces the per-spawner cap and an overlap check
 * and picks a prefab by weight, and spawned characters free a slot through SpawnedObjectDie.
 * Subclasses must assign m_SpawnerInfo and call SetSpawnerTotalWeight after any change to its
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseSpawner : MonoBehaviour
{
    [System.Serializable]
    public class SpawnerInfo
    {
        [System.Serializable]
        public class SpawnedPrefab
        {
            public GameObject m_Prefab;
            /// <summary>
            /// Relative weight; only its ratio to the list's total matters.
            /// </summary>
            public float m_Weight = 1f;
        }

        /// <summary>
        /// Cap on live spawns counted by this spawner; at 0, SpawnAt never places anything.
        /// </summary>
        public int m_MaxSpawned;
        public List<SpawnedPrefab> m_ListSpawnedPrefab = new List<SpawnedPrefab>();
        public float m_MinSpawnTime = 1;
        public float m_MaxSpawnTime = 10;
    }

    [SerializeField] private Transform m_Path1;
    [SerializeField] private Transform m_Path2;
    private Transform m_LeftPoint;
    private Transform m_RightPoint;

    protected SpawnerInfo m_SpawnerInfo;
    protected float m_SpawnTimer;
    /// <summary>
    /// Sum of all weights, refreshed by SetSpawnerTotalWeight; GetRandomSpawned divides by it.
    /// </summary>
    protected float m_TotalSpawnerWeight;
    protected Transform m_Container;
    protected bool m_IsActive;
    int m_SpawnedObjCounter;

    public bool IsActive { get => m_IsActive; }

    public Transform Left
    {
        get
        {
            if(m_LeftPoint == null)
                m_LeftPoint = m_Path1.position.x < m_Path2.position.x ? m_Path1 : m_Path2;
            return m_LeftPoint;
        }
    }

    public Transform Right
    {
        get
        {
            if (m_RightPoint == null)
                m_RightPoint = m_Path1.position.x > m_Path2.position.x ? m_Path1 : m_Path2;
            return m_RightPoint;
        }
    }

    protected virtual void Start()
    { }

    protected virtual void OnDestroy()
    { }

    protected virtual void Update()
    {
        if (!m_IsActive)
        {
            return;
        }

        m_SpawnTimer -= Time.deltaTime;

        if (m_SpawnTimer <= 0)
        {
            Spawn();
            SetRandomSpawnTime();
        }
    }

    public virtual void Activate()
    {
        m_IsActive = true;
        // Only the first call creates the container; Deactivate empties it but does not remove it.
        if (m_Container == null)
        {
            m_Container = new GameObject("Container").transform;
            m_Container.SetParent(transform);
        }
        FilterSpawns();
    }

    public void Deactivate()
    {
        m_IsActive = false;

        // Destroy currently spawned prefabs
        for (int i = 0; i < m_Container.childCount; i++)
        {
            Destroy(m_Container.GetChild(i).gameObject);
        }
    }

    protected virtual void Spawn()
    { }

    protected void SpawnAt(Vector3 i_SpawnPoint)
    {
        // The counter drops only through SpawnedObjectDie, so slots come back as spawned
        // characters report their death.
        if (m_SpawnedObjCounter >= m_SpawnerInfo.m_MaxSpawned) { return; }

        GameObject spawnedObj = GetRandomSpawned();

        if (spawnedObj != null)
        {
            GameObject newSpawn = Instantiate(spawnedObj, m_Container);

            Collider areaTest = newSpawn.GetComponent<Collider>();
            // The box uses only the extents of the new object's collider, centred on the target
            // point, and checks the ground-enemies layer. Any overlap rejects the spawn: the
            // instance is destroyed and no slot is used.
            Collider[] colliders = Physics.OverlapBox(i_SpawnPoint, areaTest.bounds.extents, Quaternion.identity, 1 << LayerManager.GetLayerIndex(LayerManager.Instance.GroundEnemies));
            if (colliders.Length == 0)
            {
                newSpawn.transform.position = i_SpawnPoint;
                // The prefab must carry a Collider and a BaseAICharacter component, or these calls
                // fail.
                newSpawn.GetComponent<BaseAICharacter>().Setup(this);
                m_SpawnedObjCounter++;
            }
            else
            {
                Destroy(newSpawn);
            }
        }
    }

    protected GameObject GetRandomSpawned()
    {
        if (m_SpawnerInfo.m_ListSpawnedPrefab.Count == 0)
        {
            return null;
        }

        float total = 0;
        float value = Random.Range(0, 1f);

        foreach (var iter in m_SpawnerInfo.m_ListSpawnedPrefab)
        {
            // Cumulative normalized weights: with weights 1 and 3 the running totals are 0.25 and
            // 1.0, so a roll of 0.4 returns the second prefab.
            total += iter.m_Weight / m_TotalSpawnerWeight;
            if (total >= value)
            {
                return iter.m_Prefab;
            }
        }

        // Reached when all weights are 0, since 0/0 gives NaN and no comparison succeeds.
        Debug.LogWarning("Cannot find prefab to spawn. Is spawners weight all set to 0 ?");
        return null;
    }

    protected void SetSpawnerTotalWeight()
    {
        m_TotalSpawnerWeight = 0;
        foreach (var iter in m_SpawnerInfo.m_ListSpawnedPrefab)
        {
            m_TotalSpawnerWeight += iter.m_Weight;
        }
    }

    protected void SetRandomSpawnTime()
    {
        m_SpawnTimer = Random.Range(m_SpawnerInfo.m_MinSpawnTime, m_SpawnerInfo.m_MaxSpawnTime);
    }

    public void SpawnedObjectDie()
    {
        m_SpawnedObjCounter--;
    }

    protected void FilterSpawns()
    {
        if (m_SpawnerInfo == null)
        { 
            return;
        }

        // Walks backwards so RemoveAt does not skip the entry that slides into the removed index.
        // The list itself is changed, so every holder of this SpawnerInfo loses those prefabs.
        for (int i = m_SpawnerInfo.m_ListSpawnedPrefab.Count - 1; i >= 0; --i)
        { 
            // Prefabs whose name contains "Ticket" are kept only while the operator menu's
            // TicketHelicopters option is on.
            if ((m_SpawnerInfo.m_ListSpawnedPrefab[i].m_Prefab.name.Contains("Ticket"))
                 && !DRAVATRO.Singleton<OperatorMenu>.Instance.TicketHelicopters)
            { 
                m_SpawnerInfo.m_ListSpawnedPrefab.RemoveAt(i);
            }
        }

    }
}
