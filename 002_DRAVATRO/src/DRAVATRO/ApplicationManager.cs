/*
 * Framework manager of the boot object: present for the whole run (kept across scene loads), it
 * tells the game it was started through the boot scene (Exists) and gives the folder where saves
 * and other persistent files go. IsOnTheFly is set in the inspector when a scene is played on its
 * own, without the boot flow.
 */
using UnityEngine;

namespace DRAVATRO
{
    public class ApplicationManager : Singleton<ApplicationManager>
    {
        [SerializeField]
        private bool m_IsOnTheFly = false;

        public bool IsOnTheFly { get { return m_IsOnTheFly; } }

        public override void Awake()
        {
            m_DontDestroyOnLoad = true;
            base.Awake();
        }

        /// <summary>
        /// Ends with a separator, so callers append a folder or file name directly.
        /// </summary>
        public static string GetApplicationPersistentDirectory()
        {
            return Application.persistentDataPath + "/";
        }
    }
}
