/*
 * Adds obstacle stopping to a wandering vehicle. Each fixed step it casts a short ray ahead along
 * its travel direction. On a hit it switches to Wait, and after a one-second pause it goes back to
 * Wander, which casts again.
 */
using UnityEngine;

using DRAVATRO;
using DRAVATRO.Audio;

public class CivilianVehicule : BaseCivilian
{
    private static float WAIT_DURATION = 1.0f;

    private float m_WaitCurrentDelay;

    private Collider m_Collider;
    private int m_Layer;

   	protected override void Start()
	{
        base.Start();

	    m_Collider = GetComponent<Collider>();
        // Converts the ground-enemies layer index into a single-bit mask for the raycast.
        m_Layer = 1 << LayerManager.GetLayerIndex(LayerManager.Instance.GroundEnemies);
    }

    protected override void OnWanderFixedUpdate()
    {
        RaycastHit hit;
        // The ray starts at the collider's centre and runs half the vehicle's width plus one unit,
        // so it reaches one unit past the front. Unity's raycast skips colliders the ray starts
        // inside, so the vehicle's own collider is not reported.
        if (Physics.Raycast(m_Collider.bounds.center,
            Vector3.right * m_CurrentDirection,
            out hit,
            m_Collider.bounds.extents.x + 1.0f,
            m_Layer))
        {
            SetState(State.Wait);
            return;
        }

        base.OnWanderFixedUpdate();
    }

    /// <summary>
    /// The timer counts up and resets on leaving, so every stop lasts just over one second before
    /// another check ahead.
    /// </summary>
    protected override void OnWaitUpdate()
    {
        m_WaitCurrentDelay += Time.deltaTime;
        if (m_WaitCurrentDelay > CivilianVehicule.WAIT_DURATION)
        {
            m_WaitCurrentDelay = 0.0f;
            SetState(State.Wander);
        }
    }
}
