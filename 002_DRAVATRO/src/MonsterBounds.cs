/*
 * Keeps a monster's heading inside the camera's area on the ground plane. Each frame it turns the
 * mesh bounds, seen from above and optionally grown, into a rectangle. It tests that rectangle
 * against each edge of the CameraBounds polygon. On touching a new edge it reflects
 * transform.forward off that edge. It then waits until contact ends before another reflection off
 * the same edge.
 */
using UnityEngine;

public class MonsterBounds : MonoBehaviour {
    [Range(0, 50)]
    public float m_ExpandAmount;
    public MeshRenderer m_MeshRenderer;
    public CameraBounds m_CamBounds;

    /// <summary>
    /// Index of the camera edge last reflected from, or -1 when no edge is touched. It stops the
    /// same edge reflecting the heading again every frame of a contact.
    /// </summary>
    private int m_CurrentLineIntersect;
    private Vector3 m_PreviousScale;
    private Vector3 m_PreviousPosition;
    private Vector2[] m_MeshBounds;

    private void Awake()
    {
        if (m_MeshRenderer == null)
        {
            m_MeshRenderer = GetComponentInChildren<MeshRenderer>();
        }

        m_PreviousScale = m_MeshRenderer.transform.lossyScale;
        m_PreviousPosition = m_MeshRenderer.transform.position;
        m_MeshBounds = new Vector2[4];
        m_CurrentLineIntersect = -1;
        UpdateBounds();
    }

    private void LateUpdate()
    {
        if(m_MeshRenderer != null)
        {
            // The rectangle is rebuilt only when the mesh has moved or rescaled.
            if (m_PreviousScale != m_MeshRenderer.transform.lossyScale || m_PreviousPosition != m_MeshRenderer.transform.position)
            {
                UpdateBounds();
            }
            m_PreviousScale = m_MeshRenderer.transform.lossyScale;
            m_PreviousPosition = m_MeshRenderer.transform.position;

            if (m_CamBounds != null)
            {
                Vector2[] line;
                int lineIndex;

                if(LineIntersects(out line, out lineIndex))
                {
                    // Reflects only when the touched edge differs from the last one, so one
                    // contact with an edge turns the monster once.
                    if(m_CurrentLineIntersect != lineIndex)
                    {
                        Vector2 diff = line[1] - line[0];
                        // The x and z parts are perpendicular to the edge direction in the ground
                        // plane; the y part carries the current forward's y.
                        Vector3 normal = new Vector3(diff.y, transform.forward.y, -diff.x).normalized;
                        transform.forward = Vector3.Reflect(transform.forward, normal);
                        m_CurrentLineIntersect = lineIndex;
                    }
                }
                else
                {
                    m_CurrentLineIntersect = -1;
                }
            }
        }
    }

    private void UpdateBounds()
    {
        Bounds bounds = m_MeshRenderer.bounds;
        if (0 < m_ExpandAmount)
        {
            bounds.Expand(m_ExpandAmount);
        }

        // Corners go in loop order: 0 is (min x, min z), 1 is (min x, max z), 2 is (max x, max z),
        // 3 is (max x, min z). Consecutive indices, with 3 wrapping to 0, form the four sides.
        m_MeshBounds[0] = new Vector2(bounds.min.x, bounds.min.z);
        m_MeshBounds[2] = new Vector2(bounds.max.x, bounds.max.z);
        m_MeshBounds[1] = new Vector2(m_MeshBounds[0].x, m_MeshBounds[2].y);
        m_MeshBounds[3] = new Vector2(m_MeshBounds[2].x, m_MeshBounds[0].y);
    }

    private bool LineIntersects(out Vector2[] o_Line, out int o_LineIndex)
    {
        o_Line = new Vector2[2];
        o_LineIndex = -1;

        for (int i=0; i< m_CamBounds.CamBounds.Length; i++)
        {
            // The last camera point wraps to the first, so CamBounds is treated as a closed
            // polygon.
            int nextIndexCam = i != m_CamBounds.CamBounds.Length - 1 ? i + 1 : 0;
            
            for (int j=0; j< m_MeshBounds.Length; j++)
            {
                int nextIndexBound = j != m_MeshBounds.Length - 1 ? j + 1 : 0;

                if (FasterLineSegmentIntersection(m_CamBounds.CamBounds[i], m_CamBounds.CamBounds[nextIndexCam], m_MeshBounds[j], m_MeshBounds[nextIndexBound]))
                {
                    o_Line[0] = m_CamBounds.CamBounds[i];
                    o_Line[1] = m_CamBounds.CamBounds[nextIndexCam];
                    // Reports the first camera edge found touching any rectangle side, checked in
                    // camera-edge order.
                    o_LineIndex = i;
                    return true;
                }
            }
        }

        return false;
    }

    private bool FasterLineSegmentIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4) // line A, line B
    {
        // num0/num1 is the position along p1-p2 and num2/den the position along p3-p4; both must
        // lie in 0..1. For example, (0,0)-(2,0) and (1,-1)-(1,1) give num0=2, num1=4, num2=2,
        // den=4, so both are 0.5 and the segments cross.
        Vector2 ab = p2 - p1;
        Vector2 cd = p3 - p4;
        Vector2 ac = p1 - p3;

        float num0 = cd.y * ac.x - cd.x * ac.y;
        float num1 = ab.y * cd.x - ab.x * cd.y;
        float num2 = ab.x * ac.y - ab.y * ac.x;
        float den = ab.y * cd.x - ab.x * cd.y;

        //allow them to intersect at the end points
        bool isIntersection = true;
        // A zero denominator means parallel or collinear segments, which are never reported as
        // crossing.
        if (0 == num1 || 0 == den)
        {
            isIntersection = false;
        }
        
        // Signs are compared rather than dividing, so a negative denominator checks num0 between
        // num1 and 0 instead of between 0 and num1.
        if (0 < num1)
        {
            if (num0 < 0 || num0 > num1)
            {
                isIntersection = false;
            }
        }
        else
        {
            if (num0 > 0 || num0 < num1)
            {
                isIntersection = false;
            }
        }

        if (isIntersection && 0 < den)
        {
            if (num2 < 0 || num2 > den)
            {
                isIntersection = false;
            }
        }
        else
        {
            if (num2 > 0 || num2 < den)
            {
                isIntersection = false;
            }
        }

        return isIntersection;
    }
}
