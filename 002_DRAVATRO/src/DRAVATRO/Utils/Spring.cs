/*
 * Damped spring that CameraShake integrates into its shake offset. The mass starts at rest on its
 * target; a force set or applied acts on the next Update only (an impulse), after which the
 * attraction pulls the mass back to the target while damping takes the given fraction of the
 * velocity each step. Velocity is capped at the maximum. GetForce is the force acting now
 * (pending impulse plus attraction), so force and velocity both fall to zero once it settles.
 */
using UnityEngine;

namespace DRAVATRO.Utils
{
    public class Spring
    {
        private float m_Damping;
        private float m_AttractionForce;
        private float m_MaxVelocity;

        private Vector3 m_Target = Vector3.zero;
        private Vector3 m_Position = Vector3.zero;
        private Vector3 m_Velocity = Vector3.zero;
        private Vector3 m_Force = Vector3.zero;

        public Vector3 Velocity { get { return m_Velocity; } }

        public Spring(float i_Damping, float i_AttractionForce, float i_MaxVelocity)
        {
            m_Damping = i_Damping;
            m_AttractionForce = i_AttractionForce;
            m_MaxVelocity = i_MaxVelocity;
        }

        public void Update(float i_DeltaTime)
        {
            m_Velocity += GetForce() * i_DeltaTime;
            m_Velocity *= 1f - m_Damping;
            if (m_Velocity.sqrMagnitude > m_MaxVelocity * m_MaxVelocity)
            {
                m_Velocity = m_Velocity.normalized * m_MaxVelocity;
            }
            m_Position += m_Velocity * i_DeltaTime;
            m_Force = Vector3.zero;
        }

        public Vector3 GetForce()
        {
            return m_Force + (m_Target - m_Position) * m_AttractionForce;
        }

        public void SetForce(Vector3 i_Force)
        {
            m_Force = i_Force;
        }

        public void ApplyForce(Vector3 i_Force)
        {
            m_Force += i_Force;
        }

        public void SetDamping(float i_Damping)
        {
            m_Damping = i_Damping;
        }

        /// <summary>
        /// Puts the mass at rest on a new target.
        /// </summary>
        public void ForceTarget(Vector3 i_Target)
        {
            m_Target = i_Target;
            m_Position = i_Target;
            m_Velocity = Vector3.zero;
            m_Force = Vector3.zero;
        }
    }
}
