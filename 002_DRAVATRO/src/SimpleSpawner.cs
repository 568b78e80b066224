/*
 * Places one object at the left path point, with that point's rotation and unit scale, on the
 * first active frame, since the timer starts at zero; m_Spawned then blocks every later spawn.
 */
using UnityEngine;

public class SimpleSpawner : BaseSpawner
{
    [SerializeField]
    private GameObject m_ObjectToSpawn;
    bool m_Spawned;

    void Awake()
    {
        // Gives the base timer its default 1 to 10 second range between the later, empty spawn
        // calls.
        m_SpawnerInfo = new SpawnerInfo();
    }

    protected override void Spawn()
    {
        base.Spawn();

        if (!m_Spawned)
        {
            GameObject civilian = Instantiate(m_ObjectToSpawn);

            civilian.transform.parent = m_Container;
            civilian.transform.position = Left.position;
            civilian.transform.rotation = Left.rotation;
            civilian.transform.localScale = Vector3.one;
            m_Spawned = true;
        }
    }
}
