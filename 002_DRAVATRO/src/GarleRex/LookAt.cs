/*
 * Keeps the object rotated toward m_Target. Awake registers OnUpdate with the UpdateManager's
 * default dispatcher and OnDestroy removes it, while Refresh does a one-off turn from the context
 * menu that ignores auto-refresh and range.
 */
using DRAVATRO;
using UnityEngine;

namespace GarleRex
{
    public class LookAt : MonoBehaviour
    {
        [Tooltip("The target to look at.")]
        public Transform m_Target;
        
        [Tooltip("Whether the LookAt is refreshed every frame.")]
        public bool m_AutoRefresh;

        [Tooltip("The maximum distance past which the auto-refresh will not be applied. A value of 0 implies there is not limit.")]
        public float m_UpdateRange;

        [Tooltip("The up direction when LookAt is refreshed.")]
        public Vector3 m_WorldUp = Vector3.up;
        
        private void Awake()
        {
            Singleton<UpdateManager>.Instance.RegisterListener(OnUpdate);
        }
        
        private void OnUpdate()
        {
            if (CanBeUpdated())
            {
                transform.LookAt(m_Target, m_WorldUp);
            }
        }
        
        private void OnDestroy()
        {
            if (Singleton<UpdateManager>.Exists())
            {
                Singleton<UpdateManager>.Instance.UnregisterListener(OnUpdate);
            }
        }

        [ContextMenu("Refresh")]
        public void Refresh()
        {
            if (m_Target != null)
            {
                transform.LookAt(m_Target, m_WorldUp);
            }
        }

        private bool CanBeUpdated()
        {
            // The listener stays registered while the component is disabled, so enabled must be
            // checked here.
            if (!enabled
             || !m_AutoRefresh
             || m_Target == null)
            {
                return false;
            }
            
            // Zero or less means no limit; with a range of 10, a target 12 units away is not
            // tracked.
            return m_UpdateRange <= 0 || Vector3.Distance(transform.position, m_Target.position) <= m_UpdateRange;
        }
    }
}
