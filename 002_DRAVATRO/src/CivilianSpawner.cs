/*
 * Spawns civilians that walk one way along the street between the two path points. m_Direction
 * names where they head: Left starts them at the right point and ends them at the left. On
 * activation it scatters the initial civilians along the path, and timed spawns then appear at the
 * start point.
 */
using UnityEngine;

public class CivilianSpawner : BaseSpawner
{
    public enum Direction
    {
        Left,
        Right
    }

    [SerializeField]
    protected Direction m_Direction;
    [SerializeField]
    protected SpawnerInfo m_CivilSpawnerInfo;

    [SerializeField]
    protected int m_InitialSpawned = 2;

    Vector3 StartPoint
    {
        get
        {
            if (m_Direction == Direction.Left)
                return Right.position;
            return Left.position;
        }
    }
    protected Vector3 EndPoint
    {
        get
        {
            if (m_Direction == Direction.Left)
                return Left.position;
            return Right.position;
        }
    }

    public Vector3 PathDirection
    {
        get { return (EndPoint - StartPoint).normalized; }
    }

    public Direction SpawnerDirection
    {
        get { return m_Direction; }
    }

    protected void Awake()
    {
        m_SpawnerInfo = m_CivilSpawnerInfo;
    }

    public override void Activate()
    {
        base.Activate();

        if (m_InitialSpawned > 0)
        {
            // Splits the path into m_InitialSpawned + 1 segments and fills the first
            // m_InitialSpawned; with a length of 30 and 2 initial spawns, segments are 10 long and
            // the last stretch by the end point stays empty.
            float range = (StartPoint - EndPoint).magnitude / (m_InitialSpawned + 1);
            for (int i = 0; i < m_InitialSpawned; ++i)
            {
                var startPos = StartPoint + PathDirection * range * i;
                var endPos = StartPoint + PathDirection * range * (i + 1);

                // Each axis is drawn separately between the segment's ends.
                SpawnAt(new Vector3(Random.Range(startPos.x, endPos.x), Random.Range(startPos.y, endPos.y), Random.Range(startPos.z, endPos.z)));
            }
        }

        SetSpawnerTotalWeight();
        SetRandomSpawnTime();
    }

    protected override void Spawn()
    {
        SpawnAt(StartPoint);
    }
}
