/*
 * Debris of a monster's hit on a building block: glass debris shows only for a window, and of the
 * wall debris objects only the one of the wall's surface type shows.
 */
using UnityEngine;

public class FxAttack : MonoBehaviour
{
    public GameObject m_GlassDebris;
    /// <summary>
    /// Indexed by Building.SurfaceType.
    /// </summary>
    public GameObject[] m_WallDebris;

    public void SetGlassDebris(bool i_Active)
    {
        m_GlassDebris.SetActive(i_Active);
    }

    public void SetWallDebris(Building.SurfaceType i_SurfaceType)
    {
        for (int i = 0; i < m_WallDebris.Length; i++)
        {
            m_WallDebris[i].SetActive(i == (int)i_SurfaceType);
        }
    }
}
