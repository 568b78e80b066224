/*
 * Base of the game's manager components: one instance per type, reached through the static
 * Instance. Awake registers the component as the instance; a second one of the same type that
 * wakes while the first is alive destroys its own GameObject. Instance also finds a component
 * that has not run the base Awake yet (ScoreManager's Awake never calls it), and Exists reports
 * whether an instance can be reached. A subclass that must outlive scene loads sets the static
 * m_DontDestroyOnLoad before calling base.Awake. OnDestroy clears the instance and raises the flag
 * that IsDestroyed reports, so teardown code can tell that the manager is gone.
 */
using UnityEngine;

namespace DRAVATRO
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T ms_Instance;
        private static bool ms_IsDestroyed = false;

        /// <summary>
        /// Static, so one value per T; read by Awake, so it must be set before base.Awake.
        /// </summary>
        protected static bool m_DontDestroyOnLoad = false;

        public static T Instance
        {
            get
            {
                if (ms_Instance == null)
                {
                    ms_Instance = FindObjectOfType<T>();
                }
                return ms_Instance;
            }
        }

        public static bool Exists()
        {
            return Instance != null;
        }

        public static bool IsDestroyed()
        {
            return ms_IsDestroyed;
        }

        public virtual void Awake()
        {
            if (ms_Instance != null && ms_Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            ms_Instance = this as T;
            ms_IsDestroyed = false;

            if (m_DontDestroyOnLoad)
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        /// <summary>
        /// Singleton clean up: only the registered instance (or one never registered) clears it, so a
        /// destroyed newcomer leaves the live instance in place.
        /// </summary>
        public virtual void OnDestroy()
        {
            if (ms_Instance == null || ms_Instance == this)
            {
                ms_Instance = null;
                ms_IsDestroyed = true;
            }
        }
    }
}
