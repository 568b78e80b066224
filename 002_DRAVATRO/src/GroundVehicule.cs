/*
 * Drives a vehicle that advances on its target and stops behind other ground enemies blocking the
 * road. The travel direction and facing are fixed the first time a target is known. Each Seek step
 * casts the collider's box one unit along x toward the target; a hit on the ground-enemy layer
 * holds the vehicle and switches it to Wait, which GroundEnemy turns back into Seek after one
 * second.
 */
using UnityEngine;

public class GroundVehicule : GroundEnemy
{
	/// <summary>
	/// Zero until the first target is seen, then +1 or -1; it is never set again, so a vehicle
	/// never turns around.
	/// </summary>
	protected float m_Direction = 0.0f;

	private Collider m_Collider = null; 

	protected override void Start()
	{
		base.Start();
		AITarget = DRAVATRO.Singleton<AIManager>.Instance.AddTarget(gameObject, AITarget.TargetType.Enemy);

		m_Collider = GetComponent<Collider>();
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		if (m_CurrentTarget != null && m_Direction == 0.0f)
		{
			bool lLeft = transform.position.x < m_CurrentTarget.transform.position.x;
			m_Direction = lLeft ? 1 : -1;
			SetOrientation();
		}
	}

	protected override void OnSeekUpdate()
	{
		if (m_CurrentTarget != null && m_CurrentTarget.IsActiveAndAlive && CheckIfRoadBlock() == true)
		{
			// The base Seek update still runs in the same frame after switching to Wait.
			SetState(State.Wait);
		}
		base.OnSeekUpdate();
	}

	protected override void OnSeekFixedUpdate()
	{
		if (m_CurrentTarget != null && m_CurrentTarget.IsActiveAndAlive && CheckIfRoadBlock() == true)
			return;

		base.OnSeekFixedUpdate();
	}

	private bool CheckIfRoadBlock()
	{
		Vector3 lDirection = (m_CurrentTarget.transform.position - transform.position);

		RaycastHit lHit;
		// Only the x part of the direction is cast, so a blocker counts only straight ahead on the
		// road.
		return Physics.BoxCast(m_Collider.bounds.center, m_Collider.bounds.extents, Vector3.Scale(lDirection, Vector3.right), out lHit, Quaternion.identity, 1.0f, 1 << (LayerManager.GetLayerIndex(DRAVATRO.Singleton<LayerManager>.Instance.GroundEnemies)));
	}

	protected override void PlayMuzzleFx()
	{
        DRAVATRO.Singleton<FXManager>.Instance.DisplayMuzzleFlash(m_GunMuzzlePos.position, true);
	}
}
