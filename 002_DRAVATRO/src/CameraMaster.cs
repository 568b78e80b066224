/*
 * Copies this camera's field of view to every camera under it, only on frames where the value
 * changed. The child list is gathered once in Awake and includes this object's own camera.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraMaster : MonoBehaviour
{
  private Camera[] m_CameraChildren;
  private Camera m_Cam;
  private float m_PreviousFoV;

  private void Awake()
  {
    m_Cam = GetComponent<Camera>();
    m_CameraChildren = GetComponentsInChildren<Camera>();
    m_PreviousFoV = m_Cam.fieldOfView;
  }

  private void LateUpdate()
  {
    if (m_PreviousFoV != m_Cam.fieldOfView)
    {
      UpdateChildren(m_Cam.fieldOfView);
    }
    m_PreviousFoV = m_Cam.fieldOfView;
  }

  private void UpdateChildren(float i_FoV)
  {
    for (int i_CamIndex = 0; i_CamIndex < m_CameraChildren.Length; i_CamIndex++)
    {
      m_CameraChildren[i_CamIndex].fieldOfView = i_FoV;
    }
  }
}
