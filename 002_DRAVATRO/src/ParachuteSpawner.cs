/*
 * Drops parachutists at a random gap between buildings on the current road, with height and depth
 * drawn between the two path points.
 */
using UnityEngine;
using GarleRex;

public class ParachuteSpawner : EnemySpawner
{
    protected override void Spawn()
    {
        var m_Buildings = LevelManager.Instance.CurrentRoad.SpaceBetweenBuildingPosition;
        SpawnAt(new Vector3(m_Buildings.Random(), Random.Range(Left.position.y, Right.position.y), Random.Range(Left.position.z, Right.position.z)));
    }
}
