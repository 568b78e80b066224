/*
 * A ground vehicle that plays a siren from Start and, in its spawn state, drops infantry at a
 * spawn point on a fixed cooldown until a limit is reached. Entering the attack state always
 * switches to spawning. Entering the wait state switches only when a monster is within
 * m_SpawnRangeInTrafficJam. The first spawn silences the siren, and destruction stops it too.
 */
using System;
using UnityEngine;
using DRAVATRO;
using DRAVATRO.Audio;
using DRAVATRO.Attribute;

public class PoliceCar : GroundVehicule
{
    [Header("SPAWN")]
    [SerializeField]
    protected GameObject m_InfantryPrefab = null;

    [SerializeField]
    protected Transform m_SpawnPoint = null;

    [SerializeField]
    protected float m_SpawnCooldown = 0;

    [SerializeField]
    protected int m_SpawnLimit = 0;

    [SerializeField]
    protected float m_SpawnRangeInTrafficJam = 0;

    protected float m_CurrentSpawnCooldown = 0;
    protected float m_CurrentSpawnNumber = 0;

    private AudioEventInterface m_Siren = null;

    [Enum(typeof(AudioID_Global), true)]
    public string m_SirenSound = AudioID_Global.NONE.ToString();

    bool m_FirstPoliceSpawn = true;

    protected override void Start()
    {
        base.Start();

        m_Siren = AudioManager.Instance.Play(m_SirenSound, gameObject);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        StopSirenSound();
    }


    #region ATTACK
    protected override void OnAttackEnter()
    {
        SetState(State.Spawn);
    }
    #endregion
    #region WAIT  
    protected override void OnWaitEnter()
    {
        // The result is tested as a condition, and only when the wait state is entered, not on
        // every wait update.
        if (RampageFunctions.FindClosestMonsterInRange(transform.position, m_SpawnRangeInTrafficJam))
        {
            SetState(State.Spawn);
        }
    }
    #endregion
    #region SPAWN
    protected override void OnSpawnEnter()
    {
        base.OnSpawnEnter();
    }

    protected override void OnSpawnUpdate()
    {
        // With the default limit of 0, nothing ever spawns.
        if (m_CurrentSpawnNumber >= m_SpawnLimit)
        {
            return;
        }

        // The timer counts up and Spawn resets it. With m_SpawnCooldown at 3, the first infantry
        // appears about 3 s after entering Spawn and then every 3 s.
        m_CurrentSpawnCooldown += Time.deltaTime;
        if (m_CurrentSpawnCooldown < m_SpawnCooldown)
        {
            return;
        }

        Spawn();
    }

    protected void StopSirenSound()
    {
        if (m_Siren != null)
        {
            m_Siren.Stop(null);
            // Clearing the flag makes later spawns skip the stop call. If no siren was returned,
            // the flag stays true.
            m_FirstPoliceSpawn = false;
        }
    }

    protected void Spawn()
    {
        if (m_FirstPoliceSpawn)
            StopSirenSound();

        m_CurrentSpawnCooldown = 0;
        m_CurrentSpawnNumber++;

        GameObject infantry = Instantiate(m_InfantryPrefab);
        infantry.transform.position = m_SpawnPoint.position;
        // The infantry is parented to the car's parent rather than the car, so destroying the car
        // does not take the infantry with it.
        infantry.transform.SetParent(transform.parent);
    }
    #endregion
}
