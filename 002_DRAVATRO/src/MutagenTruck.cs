/*
 * A civilian vehicle that can carry a collectable mutagen object, kept only on trucks whose parent
 * road is the level manager's current road. When the truck dies to a source with a Monster in its
 * parents, the mutagen is hidden, an effect and sound play, and score is added. Any source with a
 * MonsterLevel parent also adds one megavitamin, and threat rises whenever a source and mutagen
 * exist.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using System;
using UnityEngine;

public class MutagenTruck : CivilianVehicule
{
    [SerializeField]
    GameObject m_MutagenObject = null;

    protected override void Start()
    {
        base.Start();

        Road road = GetComponentInParent<Road>();
        // Trucks on any other road lose their mutagen here, and the cleared reference also makes
        // Die skip every reward.
        if (m_MutagenObject != null && road != LevelManager.Instance.CurrentRoad)
        {
            m_MutagenObject.SetActive(false);
            m_MutagenObject = null;
        }

        if(AITarget != null)
        {
            AITarget.Type = AITarget.TargetType.Pickup;
        }
    }

    protected override void Die(GameObject i_Source = null, bool i_DirectDamage = false)
    {
        // A null source, or a truck stripped in Start, goes straight to base.Die with no reward.
        if(i_Source != null && m_MutagenObject != null)
        {
            MonsterLevel monsterLevel = i_Source.GetComponentInParent<MonsterLevel>();
            if (monsterLevel != null)
            {
                monsterLevel.AddMegavitamin(1);
            }

            Monster monster = i_Source.GetComponentInParent<Monster>();
            if(monster != null)
            {
                m_MutagenObject.SetActive(false);
                FXManager.Instance.DisplayCrisprFX(gameObject, monster.MonsterStateMachine.Head);
                AudioManager.Instance.Play(AudioID_Global.powerup_collected, gameObject);
                ScoreManager.Instance.AddToScore(ScoreManager.Instance.m_ScoreData.m_MutagenCollected, monster.m_MonsterID, Destructible.DestructibleType.MutagenTruck, transform);
            }

            ThreatManager.Instance.ThreatValue += ThreatManager.Instance.m_ThreatData.m_MutagenCollected;
        }

        // The base is always told the damage was not direct, whatever i_DirectDamage was passed.
        base.Die(i_Source, false);
    }
}
