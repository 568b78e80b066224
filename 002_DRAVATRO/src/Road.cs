/*
 * Holds one street chunk's buildings, spawners and bonus-figure timer, and answers layout queries
 * about neighbouring buildings. LevelManager calls InitLook when laying chunks out, Activate when
 * the road comes into play and Deactivate when play moves on, and it polls IsRoadCompleted. While
 * active, the road listens to each active monster's level changes. As long as some monster is at
 * level 2, a single looping coroutine waits m_TimeBetweenSpawn, puts the red lady in a random free
 * window, and removes her after m_TimeSpawned. Awake computes the gap positions between buildings
 * once, from their colliders.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Road : MonoBehaviour
{
    [Header("Threat level Availability")]
    public int m_Threat_Start;
    /// <summary>
    /// Inclusive range of threat levels for which LevelManager may pick this road.
    /// </summary>
    public int m_Threat_End = 5;

    [Header("Gameplay Value")]
    public List<Building> m_Buildings;
    public List<BaseSpawner> m_EnemySpawners = new List<BaseSpawner>();
    public List<BaseSpawner> m_CivilSpawner = new List<BaseSpawner>();
    public MegavitaminSpawner m_VitaminSpawner;

    [Header("Editor : Civilian spawner")]
    [SerializeField] private GameObject m_CivilianSpawnersPrefab;
    [SerializeField, HideInInspector] private bool m_AutoSpawnerMode;
    [SerializeField, HideInInspector] private GameObject m_CivilSpawnersInstance;

    [Header("Editor : Builder Value")]
    public List<float> m_SpaceBetweenBuilding = new List<float>();
    [SerializeField] private float m_MaxRoadSpan = 300;
    /// <summary>
    /// Extra margin added beyond the outer buildings for the left and right limits.
    /// </summary>
    private float m_BetweenBuildingOffset = 5f;
    private List<float> m_SpaceBetweenBuildingPosition;

    // Red Lady Spawn
    private BuildingBlock m_RedLadyBlock;
    private Coroutine m_RedLadySpawn;
    /// <summary>
    /// Seconds elapsed in the current waiting or showing phase of SpawnRedLady.
    /// </summary>
    private float m_RedLadyTimeCounter;    

    public List<float> SpaceBetweenBuildingPosition
    { get { return m_SpaceBetweenBuildingPosition; } }

    public float RoadWidth
    {
        get { return m_MaxRoadSpan; }
    }

    void Awake()
    {
        // Civil spawners are rebuilt from m_CivilianSpawnersPrefab before the gap positions are
        // computed.
        if (m_AutoSpawnerMode)
        {
            InstantiateCivilSpawners();
        }

        GetSpaceBetweenBuildingPos();
    }

    public bool IsRoadCompleted()
    {
        // All returns true for an empty list, so a road with no buildings counts as completed.
        return m_Buildings.All(building => building.Dead);
    }

    public void InitLook(int i_DistanceFromActive)
    {
        foreach (var item in m_Buildings)
        {
            item.InitializeTemplate(i_DistanceFromActive);
        }
    }

    public void ActivateCivilian()
    {
        for (int i = 0; i < m_CivilSpawner.Count; i++)
        {
            // Spawners already running are skipped, because LevelManager activates a road's
            // civilians both when it is next and when it becomes current.
            if (!m_CivilSpawner[i].IsActive)
            {
                m_CivilSpawner[i].Activate();
            }
        }
    }

    public void Activate()
    {
        for (int i = 0; i < m_Buildings.Count; i++)
        {
            m_Buildings[i].InitializeWindows();
        }

        for (int i = 0; i < m_EnemySpawners.Count; i++)
        {
            m_EnemySpawners[i].Activate();
        }

        m_VitaminSpawner.Activate();

        // The red lady is set up only until LevelManager.KillRedLady has been called.
        if (!DRAVATRO.Singleton<LevelManager>.Instance.IsRedLadyOver)
        {
            ActivateRedLady();
        }
    }

    public void Deactivate()
    {
        for (int i = 0; i < m_EnemySpawners.Count; i++)
        {
            m_EnemySpawners[i].Deactivate();
        }

        for (int i = 0; i < m_CivilSpawner.Count; i++)
        {
            m_CivilSpawner[i].Deactivate();
        }

        m_VitaminSpawner.Deactivate();

        UnactivateRedLady();
    }

    public void DestroyAllBuildings()
    {
        m_Buildings.ForEach(building => building.Damage(float.MaxValue));
    }

    private void GetSpaceBetweenBuildingPos()
    {
        m_SpaceBetweenBuildingPosition = new List<float>();
        // The left limit is the first building's left collider edge minus m_BetweenBuildingOffset;
        // the right limit mirrors it on the last building. This needs at least one building, each
        // with a BoxCollider.
        float leftPos = m_Buildings[0].transform.position.x - m_Buildings[0].GetComponent<BoxCollider>().size.x * 0.5f - m_BetweenBuildingOffset;
        float rightPos = m_Buildings[m_Buildings.Count - 1].transform.position.x + m_Buildings[m_Buildings.Count - 1].GetComponent<BoxCollider>().size.x * 0.5f + m_BetweenBuildingOffset;

        float space = 0;
        float posX = 0;

        // Insert the left limit of void.
        m_SpaceBetweenBuildingPosition.Add(leftPos);

        for (int i = 1; i < m_Buildings.Count; i++)
        {
            // When m_SpaceBetweenBuilding has fewer entries than needed, space keeps the last
            // value read.
            if (m_SpaceBetweenBuilding.Count >= i)
            {
                space = m_SpaceBetweenBuilding[i - 1];
            }

            // Only positive gaps add a point, placed at the middle of the gap. A building at x 0
            // with collider width 20 and a gap of 10 gives 0 + 10 + 5 = 15.
            if (space > 0)
            {
                posX = m_Buildings[i - 1].transform.position.x + m_Buildings[i - 1].GetComponent<BoxCollider>().size.x * 0.5f + space * 0.5f;
                m_SpaceBetweenBuildingPosition.Add(posX);
            }
        }

        // Insert the right limit of void.
        m_SpaceBetweenBuildingPosition.Add(rightPos);
    }

    public void GetDistanceFromNeighborBuilding(Building i_Building, MonsterStateMachine.ClimbSide i_Side, out Building o_BuildingNeighbor, out float o_Distance)
    {
        // These defaults are returned when i_Building is not in the list or has no neighbour on
        // that side: distance 100 and a null building.
        o_Distance = 100;
        o_BuildingNeighbor = null;
        for (int i = 0; i < m_Buildings.Count; i++)
        {
             if(m_Buildings[i] == i_Building)
            {
                // The leftmost building is skipped unless the side is right, and the rightmost is
                // skipped when the side is right.
                if(i <= 0 && i_Side != MonsterStateMachine.ClimbSide.right)
                {
                    continue;
                }

                if (i >= m_Buildings.Count-1 && i_Side == MonsterStateMachine.ClimbSide.right)
                {
                    continue;
                }

                if (i_Side == MonsterStateMachine.ClimbSide.left)
                {
                    o_BuildingNeighbor = m_Buildings[i - 1];
                    // Left uses gap i - 1 and right uses gap i, following the left-to-right layout
                    // of m_SpaceBetweenBuilding.
                    o_Distance = m_SpaceBetweenBuilding[i - 1];
                }
                else if (i_Side == MonsterStateMachine.ClimbSide.right)
                {
                    o_BuildingNeighbor = m_Buildings[i + 1];
                    o_Distance = m_SpaceBetweenBuilding[i - 0];
                }
            }
        }
    }

    

    private void InstantiateCivilSpawners()
    {
        // Drops any earlier spawner instance and its list entries first, so repeated calls don't
        // stack spawners.
        ClearCivilSpawners();

        m_CivilSpawnersInstance = Instantiate(m_CivilianSpawnersPrefab);

        // Passing false keeps the prefab's local layout relative to the road.
        m_CivilSpawnersInstance.transform.SetParent(transform, false);
        BaseSpawner[] spawners = m_CivilSpawnersInstance.GetComponentsInChildren<BaseSpawner>();
        for (int i = 0; i < spawners.Length; i++)
        {
            m_CivilSpawner.Add(spawners[i]);
        }
    }

    private void ClearCivilSpawners()
    {
        m_CivilSpawner.Clear();

        if (m_CivilSpawnersInstance != null)
        {
            DestroyImmediate(m_CivilSpawnersInstance);
            m_CivilSpawnersInstance = null;
        }
    }

    public void UnactivateStreetDeco()
    {
        var decos = gameObject.GetComponentsInChildren<StreetDecoration>();
        foreach (var deco in decos)
        {
            // Every decoration under the road takes 1000 damage when play leaves the road.
            deco.Damage(1000);
        }
    }

    private void ActivateRedLady()
    {
        foreach (Monster monster in DRAVATRO.Singleton<GameData>.Instance.ActiveMonsters)
        {
            // Subscriptions are made for the monsters active now; UnactivateRedLady later
            // unsubscribes whichever monsters are active at that time.
            monster.MonsterLevel.OnLevelIncreased += VerifyRedLadySpawning;
        }

        // Checks at once, so a monster already at level 2 starts the cycle without waiting for a
        // level change.
        VerifyRedLadySpawning();
    }

    public void UnactivateRedLady()
    {
        foreach (Monster monster in DRAVATRO.Singleton<GameData>.Instance.ActiveMonsters)
        {
            monster.MonsterLevel.OnLevelIncreased -= VerifyRedLadySpawning;
        }

        StopRedLadySpawning();
    }

    private void VerifyRedLadySpawning()
    {
        // Should spawn
        foreach (Monster monster in DRAVATRO.Singleton<GameData>.Instance.ActiveMonsters)
        {
            if (monster.MonsterLevel.Level == 2)   // Monster is RAMPAGING
            {
                // An existing handle is kept instead of starting a second loop.
                m_RedLadySpawn = m_RedLadySpawn ?? StartCoroutine(SpawnRedLady());
                return;
            }
        }

        // Should not spawn
        if (m_RedLadySpawn != null)
        {
            StopRedLadySpawning();
        }
    }

    private IEnumerator SpawnRedLady()
    {
        while (true)
        {
            // Time before Spawn
            m_RedLadyTimeCounter = 0f;
            while (m_RedLadyTimeCounter < DRAVATRO.Singleton<GameSettings>.Instance.m_TimeBetweenSpawn)
            {
                m_RedLadyTimeCounter += Time.deltaTime;
                // The counter advances once per frame by deltaTime, so waits follow scaled game
                // time.
                yield return new WaitForEndOfFrame();
            }

            //// Spawn
            m_RedLadyBlock = GetRedLadyBuildingBlock();
            // With no free block, this cycle shows nothing but still waits out m_TimeSpawned.
            if(m_RedLadyBlock != null)
            {
                m_RedLadyBlock.SpawnRedLady();
            }

            // Time Spawned
            m_RedLadyTimeCounter = 0;
            while (m_RedLadyTimeCounter < DRAVATRO.Singleton<GameSettings>.Instance.m_TimeSpawned)
            {
                m_RedLadyTimeCounter += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            if(m_RedLadyBlock != null)
            {
                m_RedLadyBlock.UnspawnWindowObject();
                m_RedLadyBlock = null;
            }
        }
    }

    private void StopRedLadySpawning()
    {
        if (m_RedLadySpawn != null)
        {
            StopCoroutine(m_RedLadySpawn);
            m_RedLadySpawn = null;
        }

        // Removes any figure still on show, so none stays in a window after the cycle stops.
        if (m_RedLadyBlock != null)
        {
            m_RedLadyBlock.UnspawnWindowObject();
            m_RedLadyBlock = null;
        }
    }

    private BuildingBlock GetRedLadyBuildingBlock()
    {
        List<BuildingBlock> freeBlocks = new List<BuildingBlock>();
        foreach (Building building in this.m_Buildings)
        {
            freeBlocks.AddRange(building.GetAllFreeBlocks(true));
        }

        // Shuffling and taking the first entry picks a random free block across all of this road's
        // buildings; with fewer than two free blocks the result is null.
        freeBlocks.Shuffle();

        if (freeBlocks.Count > 1)
        {
            return freeBlocks.First();
        }

        return null;
    }
}
