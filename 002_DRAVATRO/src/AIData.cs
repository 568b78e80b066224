/*
 * A designer-edited asset holding the base score of each kind of AI target and the per-monster
 * weights that AIBehaviour multiplies into them. AITarget reads its value from here whenever its
 * type is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DRAVATRO;

[CreateAssetMenu(fileName = "AIData", menuName = "Data/Create AI Data")]
public class AIData : ScriptableObject
{
    [Serializable]
    public class MonsterPriority
    {
        public float m_Building;
        public float m_Mutagen;
        public float m_Killing;
    }

    [Header("Target Value")]
    public float m_ValueBuidling;
    public float m_ValueMutagen;
    public float m_ValuePedestrian;
    public float m_ValueCivilCar;
    public float m_ValuePolice;
    public float m_ValueSwat;
    public float m_ValueSoldier;
    public float m_ValuePoliceCar;
    public float m_ValueSwatCar;
    public float m_ValueTank;
    public float m_ValueParachutist;
    public float m_ValueHelicopter;
    public float m_ValueArmyPlane;

    // intern to AIManager
    [HideInInspector]
    public List<MonsterPriority> m_MonsterPriorityList;

    public bool                  m_OneMonsterPerTarget = true; // is there more than one monster could target an entity ?
}
