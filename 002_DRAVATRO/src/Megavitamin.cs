/*
 * A power-up pickup that rotates in place, plays its appear and idle sounds, and registers itself
 * as an AI pickup target when it is low enough to reach from the ground. Any trigger contact
 * consumes it. A MonsterLevel in the toucher's parents gains one unit, and a Monster gets score
 * and the collect effect. The AI target is then dropped, threat rises and the object is destroyed.
 */
using UnityEngine;
using DRAVATRO.Audio;

public class Megavitamin : MonoBehaviour
{
    /// <summary>
    /// Only pickups placed at a y of 5 or lower become AI targets; higher ones are never
    /// registered.
    /// </summary>
    const int m_GroundReachableHeight = 5;

    [SerializeField]
    private Transform m_Rotator;

    private AITarget m_AITarget;
    private bool m_Collected;
    public AITarget AITarget { get => m_AITarget; set => m_AITarget = value; }

    private void Start()
    {
        DRAVATRO.Audio.AudioManager.Instance.Play(AudioID_Global.powerup_appears, gameObject);
        DRAVATRO.Audio.AudioManager.Instance.Play(AudioID_Global.powerup_idle, gameObject);

        if (transform.position.y <= m_GroundReachableHeight)
        {
            AITarget = AIManager.Instance.AddTarget(gameObject, AITarget.TargetType.Pickup);
        }
    }

    private void FixedUpdate()
    {
        // Spins 30 degrees per second around the up axis.
        if (m_Rotator != null)
            m_Rotator.Rotate(Vector3.up, Time.fixedDeltaTime * 30.0f);
    }

    private void OnTriggerEnter(Collider i_Collider)
    {
        if (m_Collected)
            return;
        m_Collected = true;

        MonsterLevel monsterLevel = i_Collider.gameObject.GetComponentInParent<MonsterLevel>();
        if (monsterLevel != null)
        {
            monsterLevel.AddMegavitamin(1.0f);
        }

        Monster monster = i_Collider.gameObject.GetComponentInParent<Monster>();
        if (monster != null)
        {
            GiveScore(monster);
            AudioManager.Instance.Play(AudioID_Global.powerup_collected, DRAVATRO.Singleton<FXManager>.Instance.DisplayCrisprFX(gameObject, monster.MonsterStateMachine.Head));
        }

        if (AITarget != null)
        {
            AIManager.Instance.RemoveTarget(AITarget);
            AITarget = null;
        }

        DRAVATRO.Singleton<ThreatManager>.Instance.ThreatValue += DRAVATRO.Singleton<ThreatManager>.Instance.m_ThreatData.m_MutagenCollected;

        Destroy(gameObject);
        // Destroy takes effect after the current frame, so this stop still runs; it stops the idle
        // sound by ID rather than by object.
        AudioManager.Instance.Stop(AudioID_Global.powerup_idle);
    }

    public void GiveScore(Monster i_Monster)
    {
        if (i_Monster != null && DRAVATRO.Singleton<ScoreManager>.Exists())
        {
            int score = DRAVATRO.Singleton<ScoreManager>.Instance.m_ScoreData.m_MutagenCollected;
            DRAVATRO.Singleton<ScoreManager>.Instance.AddToScore(score, i_Monster.m_MonsterID, Destructible.DestructibleType.Mutagen, transform);
        }
    }

}
