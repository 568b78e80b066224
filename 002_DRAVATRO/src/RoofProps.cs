/*
 * Zeroes the body's velocity on any physics step where it moves upward, so it can fall but not
 * rise.
 */
using UnityEngine;

public class RoofProps : MonoBehaviour
{
  private Rigidbody m_Rigidbody;

  private void Awake()
  {
    m_Rigidbody = GetComponent<Rigidbody>();
  }

  private void FixedUpdate()
  {
    if (m_Rigidbody.velocity.y > 0) m_Rigidbody.velocity = Vector3.zero;
  }
}
