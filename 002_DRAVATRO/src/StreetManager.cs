/*
 * Recycles street segments along z. MoveLastStreet removes the segment with the smallest z and
 * places a new copy one road spacing past the farthest segment, alternating between the two repeat
 * prefabs. Only segments closer than m_VisibleRoad + 1 spacings beyond the removed segment's z
 * stay active. Start applies the same rule from z 0.
 */
using System.Collections.Generic;
using DRAVATRO;
using UnityEngine;

public class StreetManager : Singleton<StreetManager>
{
  public List<GameObject> m_StreetSegment;
  public GameObject m_RepeatStreet_1;

  public GameObject m_RepeatStreet_2;

  private int m_RepeatIndex = 1;

  private void Start()
  {
    HideAllStreetBeyond(0f);
  }

  public void MoveLastStreet()
  {
    GameObject l_CurretStreet = null;
    // The list needs at least one segment. The lowest z picks the segment to remove, and the
    // highest z anchors the new one.
    var l_Min = float.PositiveInfinity;
    var l_Max = float.NegativeInfinity;
    for (int i = 0; i < m_StreetSegment.Count; i++)
    {
      if (m_StreetSegment[i].transform.position.z < l_Min)
      {
        l_Min = m_StreetSegment[i].transform.position.z;
        l_CurretStreet = m_StreetSegment[i];
      }

      if (m_StreetSegment[i].transform.position.z > l_Max)
      {
        l_Max = m_StreetSegment[i].transform.position.z;
      }
    }

    var l_NextStreet = GetNextStreet();
    l_NextStreet.transform.SetParent(transform);

    // Keeps the removed segment's x and y. Example: segments at z 0, 50 and 100 with spacing 50
    // give a new one at z 150, and the one at 0 is removed.
    var l_NewPosition = l_CurretStreet.transform.position;
    l_NewPosition.z = l_Max + LevelManager.Instance.m_DistanceBetweenRoad;
    l_NextStreet.transform.position = l_NewPosition;

    m_StreetSegment.Remove(l_CurretStreet);
    DestroyImmediate(l_CurretStreet);

    m_StreetSegment.Add(l_NextStreet);

    // Example: base z 0, spacing 50 and m_VisibleRoad 2 keep segments below z 150 active and hide
    // the rest.
    HideAllStreetBeyond(l_Min);
  }

  private void HideAllStreetBeyond(float i_CurrentPos)
  {
    for (int i = 0; i < m_StreetSegment.Count; i++)
    {
      if (m_StreetSegment[i].transform.position.z < i_CurrentPos + LevelManager.Instance.m_DistanceBetweenRoad * (LevelManager.Instance.m_VisibleRoad + 1))
      {
        m_StreetSegment[i].SetActive(true);
      }
      else
      {
        m_StreetSegment[i].SetActive(false);
      }
    }
  }

  private GameObject GetNextStreet()
  {
    GameObject l_Street = null;
    // The index starts at 1, so the first new segment comes from m_RepeatStreet_1.
    if (m_RepeatIndex == 1)
    {
      l_Street = Instantiate(m_RepeatStreet_1);
      m_RepeatIndex = 2;
    }
    else
    {
      l_Street = Instantiate(m_RepeatStreet_2);
      m_RepeatIndex = 1;
    }

    return l_Street;
  }
}
