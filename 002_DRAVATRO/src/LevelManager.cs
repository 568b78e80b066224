/*
 * Keeps a list of street chunks laid out along z and moves play from one to the next. Start fills
 * the list up to m_VisibleRoad chunks and activates the first. When every building of the current
 * road is down, SetLevelCleared raises a flag that Update polls. Once every active monster has
 * been settled for a full second, ChangeRoad advances m_CurrentRoad and slides the players anchor
 * and camera by the gap between the two roads. It then activates the new road, deactivates the old
 * one, destroys the one behind that and appends one chunk. m_Roads only grows, so m_CurrentRoad
 * stays a valid index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GarleRex;

public class LevelManager : DRAVATRO.Singleton<LevelManager>
{
    [Header("Road Constructor")]
    public List<Road> m_Roads;
    /// <summary>
    /// Pool of road prefabs; ConstructRoad picks only from those whose m_Threat_Start..m_Threat_End
    /// range contains the threat level it is building for.
    /// </summary>
    public List<Road> m_AllAvailableRoad;
    [SerializeField] private Transform m_Root;
    public CameraController m_Camera;
    /// <summary>
    /// Number of chunks Start makes sure exist; ActivateRoad also touches the road after the
    /// current one, so this must be at least 2.
    /// </summary>
    public int m_VisibleRoad = 5;
    public float m_DistanceBetweenRoad = 30f;
    public float m_RandomOffsetPosition_X = 15f;
    [SerializeField] private GameObject m_BuildingDebrisPrefab;

    private const float TIME_UNTIL_CHANGE_ROAD = 1f;
    /// <summary>
    /// Index into m_Roads of the road in play; it only increases.
    /// </summary>
    private int m_CurrentRoad;
    private bool m_CurrentRoadIsCompleted;
    /// <summary>
    /// Counts down only while the current road is completed, and is put back to one second whenever
    /// some monster is not ready.
    /// </summary>
    private float m_TimeUntilChangeRoad = TIME_UNTIL_CHANGE_ROAD;
    /// <summary>
    /// True from the start to the end of ChangeRoad; while set, the N key shortcut is ignored.
    /// </summary>
    private bool m_RoadChangeInProgress;
    private bool m_RedLadyOver;

    public int RoadNumber
    {
        get { return m_CurrentRoad + 1; }
    }

    public Road CurrentRoad
    {
        get { return m_Roads[m_CurrentRoad]; }   
    }

    public bool IsRedLadyOver
    {
        get { return m_RedLadyOver; }
    }

    [SerializeField] private Transform m_PlayersAnchor;

    // This kinda hack is not ideal, but I need to know how much time has passed since the monsters spawned, even when they are switching between one and another.
    private float m_TimeSinceRespawn;

    public Vector3 PlayersAnchorPosition { get { return m_PlayersAnchor.position; } }
    public float TimeSinceRespawn { get { return m_TimeSinceRespawn; } }

    public void Start()
    {
        // With, say, 2 roads placed in the scene and m_VisibleRoad 5, this builds 3 more; a zero
        // or negative count builds nothing. It runs before InitRoadLook, so the new chunks also
        // get their look reset by list position.
        ConstructRoad(m_VisibleRoad- m_Roads.Count);
        InitRoadLook();
        ActivateRoad();
        DRAVATRO.Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(DRAVATRO.Audio.AudioID_Global.ui_enter_level);
    }

    public override void OnDestroy() 
    {
        base.OnDestroy();
        // The AIManager singleton may already be gone during teardown, so its target is only
        // cleared when it still exists.
        if(DRAVATRO.Singleton<AIManager>.Exists())
        {
            DRAVATRO.Singleton<AIManager>.Instance.ClearTarget();
        }
    }

    private void Update()
    {
        m_TimeSinceRespawn += Time.deltaTime;

        // The N key destroys every building of the current road and marks it cleared at once.
        if(!m_RoadChangeInProgress && Input.GetKeyDown(KeyCode.N))
        {
            m_Roads[m_CurrentRoad].DestroyAllBuildings();
            SetLevelCleared();
        }

        if (m_CurrentRoadIsCompleted)
        {
            m_TimeUntilChangeRoad -= Time.deltaTime;

            // A monster holds the change back while it is airborne, ready to mutate or still in
            // MonsterSpawn. Each such frame restarts the countdown, so the change needs one
            // unbroken second in which every active monster is settled. With no active monsters
            // the check passes.
            bool allMonstersAreReady = true;
            for (int i = 0; i < DRAVATRO.Singleton<GameData>.Instance.ActiveMonsters.Count; i++)
            {
                if((DRAVATRO.Singleton<GameData>.Instance.ActiveMonsters[i].MonsterStateMachine.IsOnGround == false) ||
                    DRAVATRO.Singleton<GameData>.Instance.ActiveMonsters[i].MonsterStateMachine.IsMutationReady ||
                    (DRAVATRO.Singleton<GameData>.Instance.ActiveMonsters[i].MonsterStateMachine.CurrentState is MonsterSpawn)
                )
                {
                    allMonstersAreReady = false;
                    m_TimeUntilChangeRoad = TIME_UNTIL_CHANGE_ROAD;
                }
            }

            if (allMonstersAreReady && m_TimeUntilChangeRoad < 0)
            {
                // ChangeRoad clears m_CurrentRoadIsCompleted in its first step, so it starts only
                // once per cleared road.
                StartCoroutine(ChangeRoad());
                m_TimeUntilChangeRoad = TIME_UNTIL_CHANGE_ROAD;
            }
        }
    }

    public void BeginChangeRoad()
    {
        // Acts only when every building of the current road is dead, so callers may invoke it
        // after each destruction.
        if (IsRoadCompleted())
        {
            SetLevelCleared();
        }
    }

    private void SetLevelCleared()
    {
        m_CurrentRoadIsCompleted = true;
        DRAVATRO.Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(DRAVATRO.Audio.AudioID_Global.ui_level_cleared);
        DRAVATRO.Singleton<DRAVATRO.WindowManager>.Instance.AddWindow(DRAVATRO.WindowID.ID.LevelClearedPopup);
    }

    public bool IsRoadCompleted()
    {
        return m_Roads[m_CurrentRoad].IsRoadCompleted();
    }

    public Vector3 CurrentRoadPosition()
    {
        return m_Roads[m_CurrentRoad].transform.position;
    }

    IEnumerator ChangeRoad()
    {
        DRAVATRO.Singleton<ThreatManager>.Instance.ThreatValue += DRAVATRO.Singleton<ThreatManager>.Instance.m_ThreatData.m_ChangeRoad;
        // Increment road
        m_CurrentRoad++;
        m_CurrentRoadIsCompleted = false;

        // Invulnerability && Transforming.
        m_RoadChangeInProgress = true;
        // m_CurrentRoad already points at the new road, so index - 1 is the road just finished.
        m_Roads[m_CurrentRoad - 1].UnactivateStreetDeco();
        foreach (var monster in DRAVATRO.Singleton<GameData>.Instance.Monsters)
        {
            // Every monster gets one second of invulnerability and its spawn point on the new road
            // (a later join or continue jumps in there), but only active, living ones are put into
            // MonsterTransition.
            monster.SetInvulnerability(1f);
            monster.MoveSpawnPoint(CurrentRoadPosition());
            if(monster.IsActiveAndAlive)
            {
                monster.MonsterStateMachine.ChangeState(new MonsterTransition());
            }
        }

        // Player's Sequence
        StartCoroutine(MoveObjectToNextRoad(m_PlayersAnchor, 0.4f));
        // The shake fires 0.6 s after the move begins, once the 0.4 s anchor slide has ended.
        Invoke(nameof(StartShake), 0.6f);
        DRAVATRO.Singleton<ArcadeGameplayManager>.Instance.ClearLoopingSounds();
        // Footsteps stay stopped until the smoothed one-second camera move below completes,
        // because the coroutine waits for it.
        StartAllMonsterFootstepFX(false);

        // Camera's part.
        yield return StartCoroutine(MoveObjectToNextRoad(m_Camera.transform, 1, true));
        
        // Moving the anchor point
        m_Root.position -= new Vector3(0, 0, m_DistanceBetweenRoad);
        
        // Entities back to normal.
        StartAllMonsterFootstepFX(true);

        // Clear current targets for the Shootable
        DRAVATRO.Singleton<AIManager>.Instance.ClearTarget();

        // Activate new Road
        ActivateRoad();
        // ActivateRoad runs first, so the finished road's spawners are stopped only after the new
        // road's are running.
        m_Roads[m_CurrentRoad - 1].Deactivate();
        
        // Destroy beyond 2 road
        if (m_CurrentRoad - 2 >= 0)
        {
            // The road two behind is destroyed, but its entry stays in the list so every index
            // remains valid.
            var chunk = m_Roads[m_CurrentRoad - 2];
            if (chunk != null)
            {
                Destroy(chunk.gameObject);
            }
        }

        // Create new Road
        ConstructRoad(1);
        // The chunk appended just above keeps the count of roads from the current one onward at
        // m_VisibleRoad. StreetManager's last street is moved only from m_CurrentRoad 2 onward.
        if(m_CurrentRoad > 1)
        {
            DRAVATRO.Singleton<StreetManager>.Instance.MoveLastStreet();
        }

        // End of change road
        m_RoadChangeInProgress = false;
        
    }

    public void StartShake()
    {
        DRAVATRO.Singleton<DRAVATRO.CameraShake>.Instance.StartShake(Vector3.up * 40, i_Damping: 0.2f, i_AttractionForce: 20);
    }

    private void ActivateRoad()
    {
        // Civilians of the following road are started too, so m_Roads must hold at least
        // m_CurrentRoad + 2 entries.
        m_Roads[m_CurrentRoad].ActivateCivilian();
        m_Roads[m_CurrentRoad + 1].ActivateCivilian();

        m_Roads[m_CurrentRoad].Activate();
    }

    IEnumerator MoveObjectToNextRoad(Transform i_Target, float i_Time, bool i_IsSmoothed = false)
    {
        // The offset runs from the previous road to the current one, so this works only after
        // m_CurrentRoad has been incremented. Example: previous road at (5,0,30) and current at
        // (-3,0,60) move the target by (-8,0,30).
        Vector3 distance = CurrentRoadPosition() - m_Roads[m_CurrentRoad - 1].transform.position;
        Vector3 initial = i_Target.position;
        Vector3 goal = initial + distance;
        Vector3 velocity = Vector3.zero;
        float time = 0;
        float ratio = 0;

        while (time < i_Time)
        {
            // Time is advanced after the yield, so the first frame always uses ratio 0.
            ratio = Mathf.Clamp01(time / i_Time);

            if (i_IsSmoothed)
            {
                ratio = Mathf.SmoothStep(0f, 1f, ratio);
            }

            i_Target.position = Vector3.Lerp(initial, goal, ratio);
            yield return null;
            time += Time.deltaTime;
        }

        // Snaps to the goal, because the last frame inside the loop stops short of ratio 1.
        i_Target.position = goal;
    }

    private void StartAllMonsterFootstepFX(bool i_Start)
    {
        foreach (var item in DRAVATRO.Singleton<GameData>.Instance.Monsters)
        {
            // Dead or inactive monsters are left untouched when starting and when stopping.
            if(item.IsActiveAndAlive == false)
            {
                continue;
            }

            if (i_Start)
            {
                item.MonsterStateMachine.StartFootstepFX();
            }
            else
            {
                item.MonsterStateMachine.StopFootstepFX();
            }
        }
    }

    private void InitRoadLook()
    {
        for (int i = 0; i < m_Roads.Count; i++)
        {
            // Each road gets its list index as its distance from the active road, so the first
            // road gets 0.
            m_Roads[i].InitLook(i);
        }
    }

    private void ConstructRoad(int i_RoadToCreate)
    {
        if (i_RoadToCreate > 0)
        {
            for (int i = 0; i < i_RoadToCreate; i++)
            {
                Vector3 pos = Vector3.zero;
                if (m_Roads.Count > 0)
                {
                    // Each new chunk lies m_DistanceBetweenRoad further along z than the last one:
                    // a last road at z 60 with spacing 30 gives 90. With an empty list the first
                    // chunk lands at 30.
                    pos.z = m_Roads[m_Roads.Count - 1].transform.position.z + m_DistanceBetweenRoad;
                }
                else
                {
                    pos.z = m_DistanceBetweenRoad;
                }
                
                // Only x is randomised, within plus or minus m_RandomOffsetPosition_X; y stays 0.
                pos.x = UnityEngine.Random.Range(-m_RandomOffsetPosition_X, m_RandomOffsetPosition_X);

                // Get available Road
                int threatlvl = Mathf.Clamp(DRAVATRO.Singleton<ThreatManager>.Instance.CurrentThreatIndex + i, 0, 4);
                List<Road> allAvailableRoad = new List<Road>();
                for (int j = 0; j < m_AllAvailableRoad.Count; j++)
                {
                    if (threatlvl >= m_AllAvailableRoad[j].m_Threat_Start && threatlvl <= m_AllAvailableRoad[j].m_Threat_End)
                    {
                        allAvailableRoad.Add(m_AllAvailableRoad[j]);
                    }
                }

                if(allAvailableRoad.Count <= 0)
                {
                    // An empty candidate list aborts the build with an exception.
                    throw new ArgumentOutOfRangeException("No road available for threat level " + threatlvl);
                }

                Road roadToCreate = allAvailableRoad.Random();

                GameObject roadGameObject = Instantiate(roadToCreate.gameObject);
                // Chunks are parented to the LevelManager, not to m_Root.
                roadGameObject.transform.SetParent(transform);
                Road road = roadGameObject.GetComponent<Road>();
                m_Roads.Add(road);
                // New chunks start with the farthest look; in Start, InitRoadLook then resets
                // every road by its index.
                road.InitLook(m_VisibleRoad - 1);

                roadGameObject.transform.position = pos;
            }
        }
    }

    public void SpawnBuildingDebris(Building i_Target)
    {
        // Debris is parented to the current road, so it is destroyed along with that road's
        // object.
        Instantiate(m_BuildingDebrisPrefab, i_Target.transform.position, Quaternion.identity, m_Roads[m_CurrentRoad].transform);
    }

    public void KillRedLady()
    {
        // Once set, later roads skip the red lady setup in Road.Activate.
        m_RedLadyOver = true;

        CurrentRoad.UnactivateRedLady();
    }

    public void OnMonsterRespawn()
    {
        // Restarts the clock read through TimeSinceRespawn; Update advances it every frame,
        // whichever monster is active.
        m_TimeSinceRespawn = 0;
    }
}
