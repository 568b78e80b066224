/*
 * Delays a truck's death until its explosion has finished. Die starts the explosion zone, sound
 * and camera shake right away. When the zone reports what it caught, each target takes explosion
 * damage credited to the truck's killer, and only then does the usual character death run.
 */
using UnityEngine;
using System.Collections.Generic;
using DRAVATRO;
using DRAVATRO.Audio;

public class ExplosiveTruck : CivilianVehicule
{
    [SerializeField]
    private AttackZone m_ExplosionZone;

    [SerializeField]
    private float m_ExplosionDuration;

    [SerializeField]
    private int m_ExplosionDamage;

    private GameObject m_DeathSource;

    /// <summary>
    /// Unlike the base version, this does not mark the truck dead at once. Spawner notice, death
    /// animation and the Dead state all wait for ExplosionCompleted.
    /// </summary>
    protected override void Die (GameObject i_Source = null, bool i_DirectDamage = false)
    {
        m_DeathSource = i_Source;

        m_ExplosionZone.gameObject.SetActive(true);
        // The zone runs for m_ExplosionDuration and then calls ExplosionCompleted with the
        // destructibles it found.
        m_ExplosionZone.Attack(m_ExplosionDuration, ExplosionCompleted);

        AudioManager.Instance.Play(m_DeathSound, this.gameObject);
        LevelManager.Instance.StartShake();
    }

    /// <summary>
    /// Each target takes the same fixed damage, credited to whatever destroyed the truck.
    /// </summary>
    private void ExplosionCompleted(List<Destructible> i_Targets)
    {
        for (int i = 0; i < i_Targets.Count; i++)
        {
            i_Targets[i].OnHit(m_ExplosionDamage, m_DeathSource);
        }

        // Runs the inherited death with no source, after all explosion damage has been applied.
        base.Die();
    }
}
