/*
 * Draws the score values from ScoreData as whole-number fields grouped under bold headings,
 * editing each field in place on every GUI pass. There is no list and no foldout here.
 */
using UnityEngine;

public static class ScoreDataDrawer
{
    public static void DrawScoreDataContent(ScoreData i_ScoreData)
    {
        BaseDrawer.DrawLabel("BUILDING");

        // Each field is an int, so typing a fraction or clearing the text makes the parse fail and
        // sets the value to 0.
        BaseDrawer.DrawIntValue("Building Destroy:", ref i_ScoreData.m_BuildingDestroy);
        BaseDrawer.DrawIntValue("Building Block Destroy:", ref i_ScoreData.m_BuildingBlockDestroy);

        BaseDrawer.DrawLabel("ENEMY");

        BaseDrawer.DrawIntValue("Pedestrian Destroy:", ref i_ScoreData.m_PedestrianDestroy);
        BaseDrawer.DrawIntValue("Civil Car Destroy:", ref i_ScoreData.m_CivilCarDestroy);
        BaseDrawer.DrawIntValue("Police Destroy:", ref i_ScoreData.m_PoliceDestroy);
        BaseDrawer.DrawIntValue("Swat Destroy:", ref i_ScoreData.m_SwatDestroy);
        BaseDrawer.DrawIntValue("Soldier Destroy:", ref i_ScoreData.m_SoldierDestroy);
        BaseDrawer.DrawIntValue("Police Car Destroy:", ref i_ScoreData.m_PoliceCarDestroy);
        BaseDrawer.DrawIntValue("Swat Car Destroy:", ref i_ScoreData.m_SwatCarDestroy);
        BaseDrawer.DrawIntValue("Tank Destroy:", ref i_ScoreData.m_TankDestroy);
        BaseDrawer.DrawIntValue("Parachutist Destroy:", ref i_ScoreData.m_ParachutistDestroy);

        BaseDrawer.DrawIntValue("Media Helicopter Destroy:", ref i_ScoreData.m_MediaHelicopterDestroy);
        BaseDrawer.DrawIntValue("Swat Helicopter Destroy:", ref i_ScoreData.m_SwatHelicopterDestroy);
        BaseDrawer.DrawIntValue("Army Helicopter Destroy:", ref i_ScoreData.m_ArmyHelicopterDestroy);
        BaseDrawer.DrawIntValue("Army Plane Destroy:", ref i_ScoreData.m_BombardierDestroy);

        // Street decorations and red ladies appear only here, not in the threat panel, whose
        // matching fields take decimals rather than whole numbers.
        BaseDrawer.DrawLabel("DECORATION");
        BaseDrawer.DrawIntValue("Street Decoration Destroy:", ref i_ScoreData.m_StreetDecorationDestroy);

        BaseDrawer.DrawLabel("PICKUP");
        BaseDrawer.DrawIntValue("Mutagen Collected:", ref i_ScoreData.m_MutagenCollected);
        BaseDrawer.DrawIntValue("Red lady eaten:", ref i_ScoreData.m_RedLadyEaten);
    }
}
