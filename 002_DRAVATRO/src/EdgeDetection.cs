using UnityEngine;


public class EdgeDetection : MonoBehaviour
{
    [SerializeField] private float m_Distance = 5f;
    [SerializeField] private Vector3 m_BoxCastOffset;
    [SerializeField] private Vector3 m_BoxCastSize = Vector3.one;

    private int m_Mask;
    private RaycastHit[] m_RaycastHits = new RaycastHit[3];

    private Bounds BoxCastBounds
    {
        get
        {
            Vector3 center = transform.position + m_BoxCastOffset;
            Vector3 size = m_BoxCastSize + (Vector3.forward * m_Distance);
            center += Vector3.forward * m_Distance * 0.5f;
            return new Bounds(center, size);
        }
    }

    void Awake()
    {
        m_Mask = 1 << LayerMask.NameToLayer("Building");
    }

    public bool CanGrabEdge(Vector3 i_SourcePoint, out MonsterStateMachine.LedgeInfo o_LedgeInfo)
    {
        MonsterStateMachine.LedgeInfo ledgeInfo = new MonsterStateMachine.LedgeInfo();
        ledgeInfo.m_GrabPoint = Vector3.zero;
        ledgeInfo.m_IsLeftEdge = false;
        ledgeInfo.m_Collider = null;

        int hitCount = Physics.BoxCastNonAlloc(transform.position + m_BoxCastOffset, m_BoxCastSize * 0.5f, Vector3.forward, m_RaycastHits, Quaternion.identity, m_Distance, m_Mask);
        float distance = float.PositiveInfinity;
        Vector3 closestEdge = Vector3.zero;

        for (int i = 0; i < hitCount; i++)
        {
            bool isLeftEdge = false;
            BoxCollider targetBoxCollider = m_RaycastHits[i].collider as BoxCollider;
            Vector3 edge = GetClosestEdge(i_SourcePoint, targetBoxCollider, out isLeftEdge);
            float horizontalDistance = Mathf.Abs(edge.x - i_SourcePoint.x);

            if(horizontalDistance < distance)
            {
                closestEdge = edge;
                distance = horizontalDistance;
                ledgeInfo.m_IsLeftEdge = isLeftEdge;
                ledgeInfo.m_Collider = targetBoxCollider;
            }
        }

        if(PointInsideBounds(closestEdge.x))
        {
            ledgeInfo.m_GrabPoint = closestEdge;
            o_LedgeInfo = ledgeInfo;
            return true;
        }

        o_LedgeInfo = ledgeInfo;
        return false;
    }

    public Vector3 GetClosestEdge(Vector3 i_SourcePoint, BoxCollider i_BoxCollider, out bool o_IsLeftEdge)
    {
        o_IsLeftEdge = false;
        Vector3 rightPoint = i_BoxCollider.bounds.min;    // Since its an edge, the min position (Left of the room) is actually on the right border.
        Vector3 leftPoint = rightPoint;
        leftPoint.x = i_BoxCollider.bounds.max.x;

        if ((i_SourcePoint - leftPoint).sqrMagnitude < (i_SourcePoint - rightPoint).sqrMagnitude)
        {
            return leftPoint;
        }
        else
        {
            o_IsLeftEdge = true;
            return rightPoint;
        }
    }

    private bool PointInsideBounds(float i_PointX)
    {
        Bounds bounds = BoxCastBounds;
        return i_PointX >= bounds.min.x && i_PointX <= bounds.max.x;
    }

#if UNITY_EDITOR
    private void OnDrawGizmosSelected()
    {
        Bounds bounds = BoxCastBounds;
        Vector3 limitOffset = Vector3.forward * bounds.size.z * 0.5f;
        Gizmos.DrawLine(bounds.min, bounds.max - limitOffset);
        Gizmos.DrawLine(bounds.max - limitOffset, bounds.max);
    }
#endif
}
