/*
 * Computes a spring-driven shake offset for a camera. The component starts disabled. StartShake
 * replaces the spring and applies a force, and UpdateShake adds scaled force. While enabled,
 * LateUpdate integrates spring velocity into ShakeModifier until force and velocity die down, then
 * Stop disables it. This component only exposes the offset and never moves the camera itself.
 */
using System.Collections.Generic;
using UnityEngine;
using DRAVATRO.Utils;

namespace DRAVATRO
{
    [RequireComponent(typeof(Camera))]
    public class CameraShake : Singleton<CameraShake>
    {
        // exposed to the inspector:

        public bool m_ForcePosition;

        public float m_Damping = 0.2f; // between 0 and 1, less is better
        public float m_AttractionForce = 20f;
        public float m_MaxVelocity = 30f;

        //Private variables
        private Dictionary<Transform, Vector3> m_Positions = new Dictionary<Transform, Vector3>();
        private Vector3 m_ShakeModifier = new Vector3();

        private float m_Intensity = 1.0f;
        /// <summary>
        /// Fixed step fed to the spring every frame instead of Time.deltaTime, so shake duration in
        /// seconds depends on frame rate.
        /// </summary>
        private float m_FrameTime = 0.05f;

        private Spring m_Spring;
        private Transform m_CameraTransform;

        //properties
        public Vector3 ShakeModifier { get { return m_ShakeModifier; } }

        public override void Awake()
        {
            base.Awake();
            m_Spring = new Spring( m_Damping, // Damping
                                    m_AttractionForce, // Attraction force
                                    m_MaxVelocity );    // Max velocity

            //shake off by default
            enabled = false;
        }

        void LateUpdate()
        {
            m_Spring.Update( m_FrameTime );

            if( m_Spring != null )
            {
                // At intensity 1, a velocity of (2,0,0) adds (0.1,0,0) per frame.
                m_ShakeModifier += m_Spring.Velocity * m_FrameTime * m_Intensity;
                // Both checks use squared magnitudes, so stopping needs force and velocity below
                // about 0.032.
                if( m_Spring.GetForce().sqrMagnitude < 0.001f )
                {
                    if( m_Spring.Velocity.sqrMagnitude < 0.001f )
                    {
                        Stop();
                    }
                }
            }
        }

        public void StartShake( Vector3      i_HitDirection,
                                Transform    i_Transform = null,
                                float        i_Damping = 0.2f,
                                float        i_AttractionForce = 20f )
        {
            // Built from the component's own settings, discarding any shake in progress.
            m_Spring = new Spring( m_Damping, m_AttractionForce, m_MaxVelocity );
            m_Spring.SetForce( i_HitDirection );
            enabled = true;
        }

        public void UpdateShake( Vector3    i_HitDirection,
                                 Transform  i_Transform,
                                 float      i_Intensity )
        {
            m_Intensity = i_Intensity;

            m_Spring.ApplyForce( i_HitDirection * i_Intensity );
            enabled = true;

            // Only the first position seen for each transform is kept.
            if( !m_Positions.ContainsKey( i_Transform ) )
            {
                m_Positions.Add( i_Transform, i_Transform.position );
            }
        }

        public void SetIntensity( float i_Intensity )
        {
            m_Intensity = i_Intensity;
        }

        public void SetDamping( float i_Damping )
        {
            m_Damping = i_Damping;
            m_Spring.SetDamping( i_Damping );
        }

        public void Stop()
        {
            // Without m_ForcePosition, the accumulated offset survives stopping.
            if( m_ForcePosition )
            {
                m_ShakeModifier = Vector3.zero;
            }

            m_Spring.ForceTarget( Vector3.zero );

            enabled = false;
        }
    }
}
