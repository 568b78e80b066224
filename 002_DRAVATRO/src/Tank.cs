/*
 * A ground vehicle whose attack update aims its turret at m_FirePosition every frame. It picks a
 * front or back attack trigger from where the target lies relative to the driving direction, and
 * feeds the turret's local yaw to the animator as a smoothed blend.
 */
using UnityEngine;

public class Tank : GroundVehicule
{
    [SerializeField]
    private string m_AttackFrontTrigger = "";

    [SerializeField]
    private string m_AttackBackTrigger = "";

    [SerializeField]
    private string m_TurretBlend = "";

    [SerializeField]
    private Transform m_Turret = null;

    [SerializeField]
    private float m_TurretSpeed = 0;

    private float m_CurrentBlend = 0;

    protected override void OnAttackUpdate()
    {
        base.OnAttackUpdate();
        CheckTarget();
        SetTurret();
    }

    private void SetTurret()
    {
        bool isInFront = transform.position.x < m_FirePosition.x;

        // Front means the target is ahead in the direction of travel: larger x with m_Direction 1,
        // or not larger with -1.
        m_AttackTrigger = ((isInFront && m_Direction == 1) || (!isInFront) && m_Direction == -1) ? m_AttackFrontTrigger : m_AttackBackTrigger;
        m_Turret.LookAt(m_FirePosition);

        float Angle = m_Turret.transform.localRotation.eulerAngles.y;
        SetAnimatorBlend(GetBlend(Angle));
    }

    private float GetBlend(float angle)
    {
        // Yaw becomes a blend from -1 to 1. For example, 0 gives 0.5, 90 gives 1, 180 gives -0.5
        // and 270 gives 0.
        float tmpAngle = angle + 90;
        if (tmpAngle > 180)
        {
            tmpAngle -= 360;
        }
        return (tmpAngle) / 180;
    }

    private void SetAnimatorBlend(float i_Blend)
    {
        //Smooth transition + interpolation
        m_CurrentBlend = Mathf.Lerp(m_CurrentBlend, i_Blend, m_TurretSpeed * Time.deltaTime);
        m_Animator.SetFloat(m_TurretBlend, m_CurrentBlend);
    }
}
