/*
 * Tracks where the gameplay camera's four viewport corners meet the Ground layer, stored as x/z
 * points in CamBounds. Bounds are computed on Awake and after that only when the camera's field of
 * view or position changes.
 */
using UnityEngine;

public class CameraBounds : MonoBehaviour
{
    public Camera m_GameplayCamera;

    private float m_PreviousFOV;
    private Vector3 m_PreviousPosition;
    private Vector2[] m_CameraBounds;
    private int m_GroundMask;

    public Vector2[] CamBounds { get { return m_CameraBounds;  } }

    #region Unity Callbacks

    private void Awake()
    {
        if (m_GameplayCamera == null)
        {
            m_GameplayCamera = Camera.main;
        }

        // Bit mask for the Ground layer alone, so the raycasts ignore every other layer.
        m_GroundMask = 1 << LayerMask.NameToLayer("Ground");

        m_CameraBounds = new Vector2[4];
        UpdateBounds();
    }

    private void Update()
    {
        if (m_GameplayCamera != null)
        {
            // Compared against last frame's values; a change in rotation alone does not trigger a
            // recompute.
            if(m_PreviousFOV != m_GameplayCamera.fieldOfView || m_PreviousPosition != m_GameplayCamera.transform.position)
            {
                UpdateBounds();
            }

            m_PreviousFOV = m_GameplayCamera.fieldOfView;
            m_PreviousPosition = m_GameplayCamera.transform.position;
        }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Update bounds from quad points to ray ground position.
    /// </summary>
    private void UpdateBounds()
    {
        for(int i = 0; i < m_CameraBounds.Length; i++)
        {
            Ray inputRay = m_GameplayCamera.ViewportPointToRay(GetPointByIndex(i));
            RaycastHit hitInfo;
            // When a ray misses the ground, that corner keeps its previous value, which starts at
            // zero.
            if(Physics.Raycast(m_GameplayCamera.transform.position, inputRay.direction, out hitInfo, Mathf.Infinity, m_GroundMask))
            {
                m_CameraBounds[i] = new Vector2(hitInfo.point.x, hitInfo.point.z);
            }
        }
    }

    /// <summary>
    /// Get the viewport point by index.
    /// </summary>
    /// <param name="i_Index"></param>
    /// <returns></returns>
    private Vector3 GetPointByIndex(int i_Index)
    {
        // Indices run around the viewport: 0 bottom-left, 1 top-left, 2 top-right, 3 bottom-right.
        // Any other index falls back to bottom-left.
        switch(i_Index)
        {
            case 0: return Vector3.zero;
            case 1: return Vector3.up;
            case 2: return new Vector3(1, 1, 0);
            case 3: return new Vector3(1, 0, 0);
            default: return Vector3.zero;
        }
    }

    #endregion
}
