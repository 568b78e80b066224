/*
 * Draws editing fields for an AIData object with BaseDrawer and GUILayout: a global flag, one
 * value per target type, and a foldable box for each monster priority entry. Every field is passed
 * by ref, so edits are written straight back into the AIData fields. Because it makes GUILayout
 * calls, it has to run during GUI drawing.
 */
using DRAVATRO;
using UnityEngine;

public static class AIDataDrawer
{
    public static void DrawAIContent(AIData i_AIData)
    {
        BaseDrawer.DrawLabel("GLOBAL SETTING");
        BaseDrawer.DrawBoolValue("One Monster Per Target:", ref i_AIData.m_OneMonsterPerTarget);
        BaseDrawer.DrawLabel("TARGET VALUE");
        BaseDrawer.DrawFloatValue("Value Building:", ref i_AIData.m_ValueBuidling, 300);
        BaseDrawer.DrawFloatValue("Value Mutagen:", ref i_AIData.m_ValueMutagen, 300);
        BaseDrawer.DrawFloatValue("Value Pedestrian:", ref i_AIData.m_ValuePedestrian, 300);
        BaseDrawer.DrawFloatValue("Value Civil Car:", ref i_AIData.m_ValueCivilCar, 300);
        BaseDrawer.DrawFloatValue("Value Police:", ref i_AIData.m_ValuePolice, 300);
        BaseDrawer.DrawFloatValue("Value Swat:", ref i_AIData.m_ValueSwat, 300);
        BaseDrawer.DrawFloatValue("Value Soldier:", ref i_AIData.m_ValueSoldier, 300);
        BaseDrawer.DrawFloatValue("Value Police Car:", ref i_AIData.m_ValuePoliceCar, 300);
        BaseDrawer.DrawFloatValue("Value Swat Car:", ref i_AIData.m_ValueSwatCar, 300);
        BaseDrawer.DrawFloatValue("Value Tank:", ref i_AIData.m_ValueTank, 300);
        BaseDrawer.DrawFloatValue("Value Parachutist:", ref i_AIData.m_ValueParachutist, 300);
        BaseDrawer.DrawFloatValue("Value Helicopter:", ref i_AIData.m_ValueHelicopter, 300);
        BaseDrawer.DrawFloatValue("Value Army Plane:", ref i_AIData.m_ValueArmyPlane, 300);
        BaseDrawer.DrawLabel("MONSTER PRIORITY LIST");
        // One box is drawn per priority entry, numbered by its list index. An empty list draws
        // only the heading.
        for (int i = 0; i < i_AIData.m_MonsterPriorityList.Count; ++i)
        {
            // BeginVertical and EndVertical must stay paired, or GUILayout's layout groups break.
            GUILayout.BeginVertical("box");
            DrawPriorityBox(i_AIData, i_AIData.m_MonsterPriorityList[i], i);
            GUILayout.EndVertical();
        }
    }

    public static void DrawPriorityBox(AIData i_AIData, AIData.MonsterPriority i_MonsterPriority, int i_ID)
    {
        // The list index serves both as the section's key and as the number in its title.
        bool lb_Opened = BaseDrawer.DrawSectionButton("MonsterPriority_", "Monster Priority: " + i_ID.ToString(), i_ID.ToString());

        if (lb_Opened)
        {
            // The three priority values are drawn only while the section is open.
            DrawMonsterPriority(i_MonsterPriority);
        }
    }

    public static void DrawMonsterPriority(AIData.MonsterPriority i_MonsterPriority)
    {
        BaseDrawer.DrawLabel("PRIORITY");
        BaseDrawer.DrawFloatValue("Building:", ref i_MonsterPriority.m_Building, 300);
        BaseDrawer.DrawFloatValue("Mutagen:", ref i_MonsterPriority.m_Mutagen, 300);
        BaseDrawer.DrawFloatValue("Killing:", ref i_MonsterPriority.m_Killing, 300);
    }
}
