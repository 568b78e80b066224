/*
 * A bullet that first rises to a random point above and beside its launch spot, hovers, then flies
 * straight at the target set in FireAt. Update steps through READYING, AIMING and FIRING, adding x
 * drift at the SetHoverSpeed rate in the first two. The firing leg reuses Bullet's straight flight
 * from wherever hovering ended.
 */
using UnityEngine;

public class HomingRocket : Bullet
{
    [SerializeField]
    private float m_AimingStateHeight = 6.0f;
    [SerializeField]
    private float m_AimingStateHeightVariance = 3.0f;
    [SerializeField]
    private float m_AimingStateMaxWidth = 5.0f;

    private float m_AimingWaitTime;

    private Vector3 m_AimingStatePosition;
    private HomingState m_State;

    private float m_HoverSpeed = 0.0f;

    protected override void Update()
    {
        if (m_State == HomingState.READYING)
        {
            // m_AimingWaitTime is also the lerp factor, so the rocket reaches the aiming point
            // after about one second.
            transform.position = Vector3.Lerp(m_StartPosition, m_AimingStatePosition, m_AimingWaitTime);
            transform.position += new Vector3(m_HoverSpeed * Time.deltaTime, 0.0f, 0.0f);
            m_AimingWaitTime += Time.deltaTime;
            if (m_AimingWaitTime > 1.0f)
            {
                m_State = HomingState.AIMING;
            }
        }
        else if(m_State == HomingState.AIMING)
        {
            transform.position += new Vector3(m_HoverSpeed * Time.deltaTime, 0.0f, 0.0f);
            // AIMING counts the same timer back down from just over 1, so hovering lasts about
            // another second.
            m_AimingWaitTime -= Time.deltaTime;
            if (m_AimingWaitTime < 0)
            {
                // Resetting the start makes Bullet.Update head from the hover point toward
                // m_Target. Both ends then stay fixed, so the flight direction no longer changes.
                m_StartPosition = transform.position;
                m_State = HomingState.FIRING;
            }
        }
        else if(m_State == HomingState.FIRING)
        {
            base.Update();
        }
    }

    public void SetHoverSpeed(float i_HoverSpeed)
    {
        m_HoverSpeed = i_HoverSpeed;
    }

    public override void FireAt(Vector3 i_Target, float i_Damage, float i_Speed)
    {
        base.FireAt(i_Target, i_Damage, i_Speed);

        // With the defaults the aiming point is up to 5 units either side on x and 3 to 9 units
        // up, with z unchanged.
        m_AimingStatePosition = transform.position 
            + new Vector3(Random.Range(-m_AimingStateMaxWidth, m_AimingStateMaxWidth),
            m_AimingStateHeight + Random.Range(-m_AimingStateHeightVariance, m_AimingStateHeightVariance), 0.0f);
    }

    private enum HomingState
    {
        /// <summary>
        /// READYING is the enum's default value, so every rocket starts in it.
        /// </summary>
        READYING,
        AIMING,
        FIRING
    }
}
