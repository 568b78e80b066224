/*
 * A bullet that arcs along a quadratic Bezier from its start to the target, timed so the trip
 * lasts straight-line distance over speed. It marks the landing point with a display object that
 * is removed on contact or arrival.
 */
using UnityEngine;

public class Grenade : Bullet
{
    [SerializeField]
    private GameObject m_TargetDisplayObj = null;

    [SerializeField]
    private float m_Height = 25.0f;

    private Vector3 m_ControlPoint;
    private GameObject m_TargetDisplayInstance;

    public override void FireAt(Vector3 i_Target, float i_Damage, float i_Speed)
    {
        base.FireAt(i_Target, i_Damage, i_Speed);

        m_StartTime = Time.time;
        // Here transform.position still equals m_StartPosition, so a target 20 units away at speed
        // 10 takes 2 s, however high the arc.
        m_RequiredTime = Vector3.Distance(transform.position, m_Target) / m_Speed;

        // The control point sits halfway along x and m_Height above the higher end, at the
        // target's z. With both ends level and the default 25, the arc tops out 12.5 above them.
        float x = m_StartPosition.x + (m_Target.x - m_StartPosition.x) / 2;
        float y = Mathf.Max(m_Target.y, m_StartPosition.y) + m_Height;
        m_ControlPoint = new Vector3(x, y, m_Target.z);

        DisplayTarget();
    }

    protected override void Update()
    {
        // The grenade stays still until FireAt has set a non-zero flight time.
        if (m_RequiredTime != 0)
        {
            float t = (Time.time - m_StartTime) / m_RequiredTime;
            transform.position = Bezier2(m_StartPosition, m_ControlPoint, m_Target, t);
            // On the frame t passes 1 the grenade is placed slightly beyond the target, then it
            // and its marker are destroyed.
            if (t > 1)
            {
                Destroy(m_TargetDisplayInstance);
                Destroy(gameObject);
            }
        }
    }

    protected override void OnTriggerEnter(Collider i_Collider)
    {
        Destroy(m_TargetDisplayInstance);
        base.OnTriggerEnter(i_Collider);
    }

    private void DisplayTarget()
    {
        m_TargetDisplayInstance = Instantiate(m_TargetDisplayObj);
        // m_Target already includes the one unit lift from Bullet.FireAt, so the marker sits 1.1
        // above the point passed in.
        m_TargetDisplayInstance.transform.position = m_Target + Vector3.up * 0.1f;
    }

    private static Vector3 Bezier2(Vector3 s, Vector3 p, Vector3 e, float t)
    {
        float r = 1f - t;
        return r * r * s + 2f * r * t * p + t * t * e;
    }
}
