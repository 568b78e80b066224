/*
 * Each LateUpdate moves this object to the target's position on the chosen axes, optionally
 * keeping the offset measured in Awake, and can force a fixed facing direction. LateUpdate runs
 * after Update, so the target's movement for the frame is already applied.
 */
using UnityEngine;

public class FollowTransform : MonoBehaviour {

  [SerializeField]
  private Transform m_Target;

  [SerializeField]
  private bool m_FollowX;

  [SerializeField]
  private bool m_FollowY;

  [SerializeField]
  private bool m_FollowZ;

  [SerializeField]
  private Vector3 m_ForceLookAt = Vector3.zero;

  [SerializeField]
  private bool m_KeepInitialDistance = true;

  private Vector3 m_InitialDistance;

  private void Awake () {
    // The offset is stored as target minus self and subtracted later, so with all axes followed
    // the object keeps its Awake offset.
    m_InitialDistance = m_Target.position - transform.position;
  }

  private void LateUpdate () {
    Vector3 nextPos = m_KeepInitialDistance ? transform.position + m_InitialDistance : transform.position;
    if ( m_FollowX )
      nextPos.x = m_Target.position.x;
    if ( m_FollowY )
      nextPos.y = m_Target.position.y;
    if ( m_FollowZ )
      nextPos.z = m_Target.position.z;

    // Axes that are not followed start from the current position, so they stay where they are.
    // Take a camera at (0, 10, -10) and a target at (0, 5, 0), following x and z. When the target
    // moves to (3, 5, 2), the camera goes to (3, 10, -8).
    if ( m_KeepInitialDistance )
      transform.position = nextPos - m_InitialDistance;
    else
      transform.position = nextPos;

    // A zero vector leaves the rotation alone; any other value becomes the forward direction in
    // world space.
    if ( m_ForceLookAt.sqrMagnitude > 0.0f )
      transform.forward = m_ForceLookAt;
  }
}
