/*
 * Lists each monster level from MonsterStatsData as a collapsible box whose fields are edited in
 * place, with the same add and delete buttons as the other panels. The level number shown is
 * simply the list index. Inside an open level, a splash-damage grid is sized from the width and
 * height fields. Whenever its shape no longer matches them it is rebuilt as zeros, and then it is
 * drawn as a table of editable cells.
 */
using UnityEngine;
using System.Collections.Generic;

public static class MonsterStatsDataDrawer
{
    public static void DrawMonsterStatsContent(MonsterStatsData i_MonsterStatsData)
    {
        // A deleted level is removed after the loop, so this pass draws every box its layout pass
        // measured.
        int l_DeleteID = -1;

        for (int i = 0; i < i_MonsterStatsData.m_MonsterStatsList.Count; i++)
        {
            GUILayout.BeginVertical("box");

            if (DrawMonsterStatsBox(i_MonsterStatsData, i_MonsterStatsData.m_MonsterStatsList[i], i))
                l_DeleteID = i;

            GUILayout.EndVertical();
        }

        if (l_DeleteID >= 0)
            i_MonsterStatsData.m_MonsterStatsList.RemoveAt(l_DeleteID);

        if (GUILayout.Button("Add Monster Level"))
        {
            i_MonsterStatsData.m_MonsterStatsList.Add(new MonsterStatsData.MonsterStats());
        }
    }

    /// <summary>
    /// Header row with the foldout and, while collapsed, a delete button; returns true when it is
    /// pressed, and the caller removes the level after its loop.
    /// </summary>
    static bool DrawMonsterStatsBox(MonsterStatsData i_MonsterStatsData, MonsterStatsData.MonsterStats i_MonsterStat, int i_ID)
    {
        bool l_Delete = false;

        GUILayout.BeginHorizontal();

        bool value = BaseDrawer.DrawSectionButton("MonsterStatSection_", "Monster Stat Level: " + i_ID.ToString(), i_ID.ToString());
        if (!value)
        {
            if (GUILayout.Button("X", GUILayout.Width(25)))
            {
                l_Delete = true;
            }
        }

        GUILayout.EndHorizontal();


        if (value)
        {
            DrawMonsterStatLevel(i_MonsterStat);
        }
        return l_Delete;
    }

    static void DrawMonsterStatLevel(MonsterStatsData.MonsterStats i_MonsterStat)
    {
        BaseDrawer.DrawLabel("SIZE");

        BaseDrawer.DrawSliderValue("Monster Size:", 0.5f, 2.5f, ref i_MonsterStat.m_Size);
        BaseDrawer.DrawFloatValue("Point Multiplier:", ref i_MonsterStat.m_PointMultiplier);

        BaseDrawer.DrawLabel("MOVEMENT");

        BaseDrawer.DrawFloatValue("Walk Speed:", ref i_MonsterStat.m_WalkSpeed);
        BaseDrawer.DrawFloatValue("Climb Speed:", ref i_MonsterStat.m_ClimbSpeed);
        BaseDrawer.DrawFloatValue("Leap Speed:", ref i_MonsterStat.m_LeapTime);
        BaseDrawer.DrawFloatValue("Fall Time:", ref i_MonsterStat.m_FallTime);

        BaseDrawer.DrawLabel("ATTACKS");

        BaseDrawer.DrawIntValue("Damage Value:", ref i_MonsterStat.m_DamageValue);
        BaseDrawer.DrawFloatValue("Ground Attack Range:", ref i_MonsterStat.m_GroundAttackRange);
        BaseDrawer.DrawFloatValue("Fall Attack Range:", ref i_MonsterStat.m_FallAttackRange);
        BaseDrawer.DrawFloatValue("Ground Targeted Attack Range:", ref i_MonsterStat.m_GroundTargetedAttackRange);
        BaseDrawer.DrawFloatValue("Ledge Targeted Attack Range:", ref i_MonsterStat.m_LedgeTargetedAttackRange);
        BaseDrawer.DrawFloatValue("Mutation Attack Range:", ref i_MonsterStat.m_MutationAttackRange);

        BaseDrawer.DrawLabel("LEVEL INFOS");

        BaseDrawer.DrawIntValue("Megavitamin to level up:", ref i_MonsterStat.m_MegavitaminToLevelUp);
        BaseDrawer.DrawFloatValue("Megavitamin Lost Per Seconds:", ref i_MonsterStat.m_MegavitaminLostPerSeconds);
        BaseDrawer.DrawFloatValue("Aggro Factor:", ref i_MonsterStat.m_AggroFactor);
        BaseDrawer.DrawIntValue("Damage for Hurt Big:", ref i_MonsterStat.m_DamageForHurtBig);

        DrawMonsterSplashDamage(i_MonsterStat);
    }

    static void DrawMonsterSplashDamage(MonsterStatsData.MonsterStats i_MonsterStat)
    {

        BaseDrawer.DrawLabel("SPLASH DAMAGE");

        BaseDrawer.DrawIntValue("Width:", ref i_MonsterStat.m_SplashWidth);
        BaseDrawer.DrawIntValue("Height:", ref i_MonsterStat.m_SplashHeight);

        // The grid must have Height*2+1 rows of Width+1 cells, so Width 2 and Height 1 give 3 rows
        // of 3. Only the first row's length is checked. Any mismatch, including a changed Width or
        // Height, replaces the whole grid with zeros, so earlier cell values are lost.
        if (i_MonsterStat.m_SplashDamage == null
            || i_MonsterStat.m_SplashDamage.Row == null
            || i_MonsterStat.m_SplashDamage.Row.Count != i_MonsterStat.m_SplashHeight * 2 + 1
            || i_MonsterStat.m_SplashDamage.Row[0].Block == null
            || i_MonsterStat.m_SplashDamage.Row[0].Block.Count != i_MonsterStat.m_SplashWidth + 1)
        {
            CreateNewSplashList(i_MonsterStat);
        }

        // Rows run from Height rows above the origin row to Height rows below it. Columns start at
        // the origin column and extend Width cells to one side.
        for (int i = 0; i <= i_MonsterStat.m_SplashHeight * 2; i++)
        {
            GUILayout.BeginHorizontal();
            for (int j = 0; j <= i_MonsterStat.m_SplashWidth; j++)
            {
                // The origin cell, row Height and column 0, is set to 1 on every pass and cannot
                // be edited; with Height 1 it is row 1.
                if (i == i_MonsterStat.m_SplashHeight && j == 0)
                {
                    i_MonsterStat.m_SplashDamage.Row[i].Block[j] = 1;
                    GUILayout.Label("origin", GUILayout.Width(50));
                }
                else
                {
                    float l_Value;
                    // Unlike the BaseDrawer fields, text that does not parse leaves the cell
                    // unchanged. Cells show one decimal, so 0.27 is stored back as 0.3.
                    if (float.TryParse(GUILayout.TextField(i_MonsterStat.m_SplashDamage.Row[i].Block[j].ToString("0.0"), GUILayout.Width(50)), out l_Value))
                    {
                        i_MonsterStat.m_SplashDamage.Row[i].Block[j] = l_Value;
                    }
                }
            }
            GUILayout.EndHorizontal();
        }
    }

    /// <summary>
    /// Builds a fresh grid of the shape the draw loop expects, with every cell at 0, and swaps it
    /// in for the old one.
    /// </summary>
    private static void CreateNewSplashList(MonsterStatsData.MonsterStats i_MonsterStat)
    {
        MonsterStatsData.SplashGrid l_NewSplashGrid = new MonsterStatsData.SplashGrid();
        l_NewSplashGrid.Row = new List<MonsterStatsData.SplashRow>();
        for (int i = 0; i <= i_MonsterStat.m_SplashHeight * 2; i++)
        {
            MonsterStatsData.SplashRow l_NewSplashRow = new MonsterStatsData.SplashRow();
            l_NewSplashRow.Block = new List<float>();

            for (int j = 0; j <= i_MonsterStat.m_SplashWidth; j++)
            {
                float l_DamageValue = 0;
                l_NewSplashRow.Block.Add(l_DamageValue);
            }
            l_NewSplashGrid.Row.Add(l_NewSplashRow);
        }

        i_MonsterStat.m_SplashDamage = l_NewSplashGrid;
    }
}
