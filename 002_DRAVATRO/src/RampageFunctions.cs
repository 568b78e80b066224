/*
 * Target searches over the monsters in play (GameData's active list), for enemies and civilians.
 * Distances may stretch the x axis by a multiplier and be weighted by a monster's aggro factor,
 * the factor of its current level in GameSettings' monster stats, so that the weighted distance
 * of the closest monster can be compared with that of an enemy's current target. Dead monsters
 * are never found.
 */
using DRAVATRO;
using UnityEngine;

public static class RampageFunctions
{
    public static Monster FindClosestMonster(Vector3 i_Position)
    {
        float l_Distance;
        float l_AggroDistance;
        return FindClosestMonster(i_Position, out l_Distance, out l_AggroDistance, 1.0f, false);
    }

    /// <summary>
    /// With i_UseAggro the closest monster is the one with the smallest aggro-weighted distance.
    /// i_Distance is its distance with the x multiplier only, and i_AggroDistance its weighted
    /// distance (equal to i_Distance without i_UseAggro); both are infinity when none is found.
    /// </summary>
    public static Monster FindClosestMonster(Vector3 i_Position, out float i_Distance, out float i_AggroDistance, float i_DistanceMultiplierX, bool i_UseAggro)
    {
        return FindClosest(i_Position, Mathf.Infinity, i_DistanceMultiplierX, i_UseAggro, out i_Distance, out i_AggroDistance);
    }

    public static Monster FindClosestMonsterInRange(Vector3 i_Position, float i_Range)
    {
        return FindClosestMonsterInRange(i_Position, i_Range, 1.0f, false);
    }

    /// <summary>
    /// Only monsters whose distance (with the x multiplier, without aggro) is within i_Range are
    /// considered; null when there is none.
    /// </summary>
    public static Monster FindClosestMonsterInRange(Vector3 i_Position, float i_Range, float i_DistanceMultiplierX, bool i_UseAggro)
    {
        float l_Distance;
        float l_AggroDistance;
        return FindClosest(i_Position, i_Range, i_DistanceMultiplierX, i_UseAggro, out l_Distance, out l_AggroDistance);
    }

    /// <summary>
    /// The x difference is multiplied by i_DistanceMultiplierX before measuring, and the distance
    /// is then multiplied by i_Aggro. Example: from (0,0,0) to (3,4,0) with 1 and 1 gives 5; with
    /// an x multiplier of 2 and aggro 0.5 it gives 0.5 * sqrt(36 + 16), about 3.6.
    /// </summary>
    public static float FindDistance(Vector3 i_From, Vector3 i_To, float i_DistanceMultiplierX, float i_Aggro)
    {
        Vector3 l_Delta = i_To - i_From;
        l_Delta.x *= i_DistanceMultiplierX;
        return l_Delta.magnitude * i_Aggro;
    }

    private static Monster FindClosest(Vector3 i_Position, float i_Range, float i_DistanceMultiplierX, bool i_UseAggro, out float i_Distance, out float i_AggroDistance)
    {
        Monster l_Closest = null;
        i_Distance = Mathf.Infinity;
        i_AggroDistance = Mathf.Infinity;

        foreach (Monster l_Monster in Singleton<GameData>.Instance.ActiveMonsters)
        {
            if (l_Monster.Dead)
            {
                continue;
            }

            Vector3 l_MonsterPosition = l_Monster.transform.position;
            float l_Distance = FindDistance(i_Position, l_MonsterPosition, i_DistanceMultiplierX, 1.0f);
            if (l_Distance > i_Range)
            {
                continue;
            }

            float l_AggroDistance = l_Distance;
            if (i_UseAggro)
            {
                float l_Aggro = GameSettings.Instance.m_MonsterStatsData.m_MonsterStatsList[l_Monster.MonsterLevel.Level].m_AggroFactor;
                l_AggroDistance = FindDistance(i_Position, l_MonsterPosition, i_DistanceMultiplierX, l_Aggro);
            }

            if (l_AggroDistance < i_AggroDistance)
            {
                l_Closest = l_Monster;
                i_Distance = l_Distance;
                i_AggroDistance = l_AggroDistance;
            }
        }

        return l_Closest;
    }
}
