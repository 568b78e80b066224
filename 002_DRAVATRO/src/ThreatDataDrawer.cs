/*
 * Edits ThreatData in place: first flat decimal threat values per event, then a list of threat
 * levels, each shown as a collapsible box. An open level shows its counters, three ratio sliders,
 * one spawner box per spawner kind, and bonus health values. Each spawner box lists its spawned
 * prefabs as foldouts of their own, with add and delete buttons, and ends with its spawn time and
 * count limits.
 */
using UnityEngine;

public static class ThreatDataDrawer
{
    public static void DrawThreatLevelContent(ThreatData i_ThreatData)
    {
        BaseDrawer.DrawLabel("CHANGE ROAD");

        // These decimal fields show two decimals, so a per-event value of 0.004 displays as 0.00
        // and is stored back as 0 on the next pass.
        BaseDrawer.DrawFloatValue("Change Road:", ref i_ThreatData.m_ChangeRoad);

        BaseDrawer.DrawLabel("THREAT BY SECOND");

        BaseDrawer.DrawFloatValue("Time Increment:", ref i_ThreatData.m_TimeIncrement);

        BaseDrawer.DrawLabel("BUILDING");

        BaseDrawer.DrawFloatValue("Building Destroy:", ref i_ThreatData.m_BuildingDestroy);
        BaseDrawer.DrawFloatValue("Building Block Destroy:", ref i_ThreatData.m_BuildingBlockDestroy);

        BaseDrawer.DrawLabel("ENEMY");

        BaseDrawer.DrawFloatValue("Pedestrian Destroy:", ref i_ThreatData.m_PedestrianDestroy);
        BaseDrawer.DrawFloatValue("Civil Car Destroy:", ref i_ThreatData.m_CivilCarDestroy);
        BaseDrawer.DrawFloatValue("Police Destroy:", ref i_ThreatData.m_PoliceDestroy);
        BaseDrawer.DrawFloatValue("Swat Destroy:", ref i_ThreatData.m_SwatDestroy);
        BaseDrawer.DrawFloatValue("Soldier Destroy:", ref i_ThreatData.m_SoldierDestroy);
        BaseDrawer.DrawFloatValue("Police Car Destroy:", ref i_ThreatData.m_PoliceCarDestroy);
        BaseDrawer.DrawFloatValue("Swat Car Destroy:", ref i_ThreatData.m_SwatCarDestroy);
        BaseDrawer.DrawFloatValue("Tank Destroy:", ref i_ThreatData.m_TankDestroy);
        BaseDrawer.DrawFloatValue("Parachutist Destroy:", ref i_ThreatData.m_ParachustistDestroy);

        BaseDrawer.DrawFloatValue("Media Helicopter Destroy:", ref i_ThreatData.m_MediaHelicopterDestroy);
        BaseDrawer.DrawFloatValue("Swat Helicopter Destroy:", ref i_ThreatData.m_SwatHelicopterDestroy);
        BaseDrawer.DrawFloatValue("Army Helicopter Destroy:", ref i_ThreatData.m_ArmyHelicopterDestroy);
        BaseDrawer.DrawFloatValue("Bombardie Destroy:", ref i_ThreatData.m_BombardierDestroy);

        BaseDrawer.DrawLabel("PICKUP");
        BaseDrawer.DrawFloatValue("Mutagen Collected:", ref i_ThreatData.m_MutagenCollected);


        BaseDrawer.DrawLabel("THREAT LEVEL");
        // Levels are identified only by list index, which is also the number shown in each header.
        // A deleted level is removed after the loop, so this pass draws every box its layout pass
        // measured.
        int l_DeleteID = -1;
        for (int i = 0; i < i_ThreatData.m_ThreatInfoByLevel.Count; i++)
        {
            GUILayout.BeginVertical("box");

            if (DrawThreatLevelBox(i_ThreatData, i_ThreatData.m_ThreatInfoByLevel[i], i))
                l_DeleteID = i;

            GUILayout.EndVertical();
        }

        if (l_DeleteID >= 0)
            i_ThreatData.m_ThreatInfoByLevel.RemoveAt(l_DeleteID);

        if (GUILayout.Button("Add Threat Level"))
        {
            i_ThreatData.m_ThreatInfoByLevel.Add(new ThreatManager.ThreatLevel());
        }
    }

    static bool DrawThreatLevelBox(ThreatData i_ThreatData, ThreatManager.ThreatLevel i_ThreatLevel, int i_ID)
    {
        bool l_Delete = false;

        GUILayout.BeginHorizontal();

        bool value = BaseDrawer.DrawSectionButton("ThreatSection_", "ThreatLevel: " + i_ID.ToString(), i_ID.ToString());
        if (!value)
        {
            if (GUILayout.Button("X", GUILayout.Width(25)))
            {
                // Deleting a level shifts later levels down. Because foldout keys use the index,
                // the open state stays at the position rather than following the level.
                l_Delete = true;
            }
        }

        GUILayout.EndHorizontal();


        if (value)
        {
            DrawThreatLevel(i_ThreatLevel);
        }
        return l_Delete;
    }

    static void DrawThreatLevel(ThreatManager.ThreatLevel i_ThreatLevel)
    {

        BaseDrawer.DrawIntValue("Threat unit to increase Level", ref i_ThreatLevel.m_ThreatUnitsToIncreaseThreatLevel);
        // Each of the three window ratios has its own 0 to 1 slider; nothing here makes them add
        // up to any total.
        BaseDrawer.DrawSliderValue("Window Enemy Ratio", 0f, 1f, ref i_ThreatLevel.m_WindowEnemyRatio);
        BaseDrawer.DrawSliderValue("Window Power Ratio", 0f, 1f, ref i_ThreatLevel.m_WindowPowerRatio);
        BaseDrawer.DrawSliderValue("Window Civilian Ratio", 0f, 1f, ref i_ThreatLevel.m_WindowCivilianRatio);

        // All four spawners share one drawing routine. The type name labels the box and is part of
        // the foldout key.
        DrawSpawnerInfo(i_ThreatLevel.m_InfantrySpawnerInfo, "Infantry");
        DrawSpawnerInfo(i_ThreatLevel.m_ParachutistSpawnerInfo, "Parachutist");
        DrawSpawnerInfo(i_ThreatLevel.m_VehicleSpawnerInfo, "Vehicle");
        DrawSpawnerInfo(i_ThreatLevel.m_AirSpawnerInfo, "Air");

        GUILayout.Label("WindowEnemy ");

        BaseDrawer.DrawLabel("Bonus Health on Respawn");
        BaseDrawer.DrawIntValue("Health Added On Continue :", ref i_ThreatLevel.m_BonusOnContinue);
        BaseDrawer.DrawIntValue("Health Added On Join :", ref i_ThreatLevel.m_BonusOnJoin);
    }
    static void DrawSpawnerInfo(BaseSpawner.SpawnerInfo i_Spawner, string i_SpawnerType)
    {
        GUILayout.BeginVertical("box");
        GUILayout.BeginVertical();

        GUILayout.Label(i_SpawnerType);
        int l_DeleteID = -1;
        for (int i = 0; i < i_Spawner.m_ListSpawnedPrefab.Count; i++)
        {

            GUILayout.BeginHorizontal();

            string _spawnname = "None";
            if (i_Spawner.m_ListSpawnedPrefab[i].m_Prefab != null)
                _spawnname = i_Spawner.m_ListSpawnedPrefab[i].m_Prefab.name.ToString();

            // The key holds the spawner name and prefab index but no threat level, so opening
            // Infantry prefab 0 under one level opens it under every level.
            bool _value = BaseDrawer.DrawSectionButton("Prefab_" + i_SpawnerType.ToString(), "Spawned Prefab: " + _spawnname, i.ToString());
            if (!_value)
            {
                if (GUILayout.Button("X", GUILayout.Width(25)))
                {
                    l_DeleteID = i;
                }
            }

            GUILayout.EndHorizontal();

            if (_value)
            {
                DrawSpawnedPrefab(i_Spawner.m_ListSpawnedPrefab[i]);
            }
        }
        // Removed after the loop, as for the threat levels.
        if (l_DeleteID >= 0)
            i_Spawner.m_ListSpawnedPrefab.RemoveAt(l_DeleteID);
        GUILayout.EndVertical();


        if (GUILayout.Button("Add " + i_SpawnerType + " Spawned Prefab"))
        {
            // New entries start with no prefab and show as None; this panel cannot assign a
            // prefab.
            i_Spawner.m_ListSpawnedPrefab.Add(new BaseSpawner.SpawnerInfo.SpawnedPrefab());
        }

        // Spawn times and the spawn cap belong to the spawner as a whole, not to any one prefab.
        BaseDrawer.DrawFloatValue("Min Spawn Time:", ref i_Spawner.m_MinSpawnTime);
        BaseDrawer.DrawFloatValue("Max Spawn Time:", ref i_Spawner.m_MaxSpawnTime);

        BaseDrawer.DrawIntValue("Max Spawned Object:", ref i_Spawner.m_MaxSpawned);

        GUILayout.EndVertical();
    }
    static void DrawSpawnedPrefab(BaseSpawner.SpawnerInfo.SpawnedPrefab i_SpawnedPrefab)
    {
        GUILayout.BeginVertical("box");

        GUILayout.BeginHorizontal();
        string _prefabname = "None";
        // Only the prefab's name is shown; the weight is the one editable value per entry.
        if (i_SpawnedPrefab.m_Prefab != null)
            _prefabname = i_SpawnedPrefab.m_Prefab.name.ToString();
        GUILayout.Label("GameObject :" + _prefabname);

        GUILayout.EndHorizontal();

        BaseDrawer.DrawFloatValue("Weight:", ref i_SpawnedPrefab.m_Weight);

        GUILayout.EndVertical();
    }
}
