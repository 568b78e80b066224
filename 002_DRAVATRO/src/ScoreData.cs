/*
 * Tuning asset holding the points given for each destroyed, collected or eaten thing, read by
 * ScoreManager.m_ScoreData and edited in game through ScoreDataDrawer. It follows ThreatData's
 * layout with whole-number values.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ScoreData", menuName = "Data/Create Score Data")]
public class ScoreData : ScriptableObject
{
    [Header("BUILDING")]
    public int m_BuildingDestroy;
    public int m_BuildingBlockDestroy;

    [Header("ENEMY")]
    public int m_PedestrianDestroy;
    public int m_CivilCarDestroy;
    public int m_PoliceDestroy;
    public int m_SwatDestroy;
    public int m_SoldierDestroy;
    public int m_PoliceCarDestroy;
    public int m_SwatCarDestroy;
    public int m_TankDestroy;
    public int m_ParachutistDestroy;
    public int m_MediaHelicopterDestroy;
    public int m_SwatHelicopterDestroy;
    public int m_ArmyHelicopterDestroy;
    public int m_BombardierDestroy;

    [Header("DECORATION")]
    public int m_StreetDecorationDestroy;

    [Header("PICKUP")]
    public int m_MutagenCollected;
    public int m_RedLadyEaten;
}
