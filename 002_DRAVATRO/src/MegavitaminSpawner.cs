/*
 * Keeps Megavitamin pickups appearing at a set of spawn points while active. Activate starts a
 * random timer and places the initial pickups. Update counts the timer down, scaled by the global
 * canister spawn rate, and places one more pickup each time the timer expires. Each placement
 * fills at most one free point, and Deactivate destroys pickups still parented to the points.
 */
using System.Collections.Generic;
using UnityEngine;

public class MegavitaminSpawner : MonoBehaviour
{
    [SerializeField]
    private GameObject m_MegavitaminPrefab;

    private float m_SpawnTimer;
    private bool m_IsActive;

    [SerializeField]
    private List<Transform> m_MegavitaminSpawnPoints = new List<Transform>();

    [SerializeField]
    private int m_InitialMegavitamins = 2;

    [SerializeField]
    private float m_MinSpawnTime = 5.0f;

    [SerializeField]
    private float m_MaxSpawnTime = 15.0f;

    void Update()
    {
        if (m_IsActive)
        {
            // Example: with a rate of 2, a 10 second timer runs out after 5 seconds; a rate of 0
            // stops timed spawns.
            m_SpawnTimer -= Time.deltaTime * DRAVATRO.Singleton<GameSettings>.Instance.m_CanistersSpawnRate;

            if (m_SpawnTimer <= 0)
            {
                SpawnMegavitamin();
                SetRandomSpawnTime();
            }
        }
    }

    public void Activate()
    {
        m_IsActive = true;
        SetRandomSpawnTime();

        // With 2 initial pickups and fewer free points, the extra calls place nothing.
        for (int i = 0; i < m_InitialMegavitamins; ++i)
        {
            SpawnMegavitamin();
        }
    }

    public void Deactivate()
    {
        m_IsActive = false;

        // Destroy currently spawned megavitamin
        for (int i = 0; i < m_MegavitaminSpawnPoints.Count; ++i)
        {
            Megavitamin megavitamin = m_MegavitaminSpawnPoints[i].GetComponentInChildren<Megavitamin>();

            if (megavitamin != null)
            {
                Destroy(megavitamin.gameObject);
            }
        }
    }

    protected void SpawnMegavitamin()
    {
        m_MegavitaminSpawnPoints.Shuffle();
        for (int i = 0; i < m_MegavitaminSpawnPoints.Count; i++)
        {
            //  spawn only 1 megavitamin at a time
            if (m_MegavitaminSpawnPoints[i].GetComponentInChildren<Megavitamin>() == null)
            {
                Instantiate(m_MegavitaminPrefab, m_MegavitaminSpawnPoints[i]);
                break;
            }
        }
    }

    void SetRandomSpawnTime()
    {
        // By default picks a wait between 5 and 15 seconds, both ends inclusive for floats.
        m_SpawnTimer = Random.Range(m_MinSpawnTime, m_MaxSpawnTime);
    }
}
