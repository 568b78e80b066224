/*
 * Starts Unity crash reporting with the project ID when one is set. It then flags the singleton to
 * persist across scene loads before the base Awake runs.
 */
namespace DRAVATRO
{
    using UnityEngine;
    using UnityEngine.CrashLog;

    public class ExceptionManager : Singleton<ExceptionManager>
    {
        public string mUPID = "YOUR_CRASH_REPORTING_PROJECT_ID";

        public override void Awake()
        {
            if (!string.IsNullOrEmpty(this.mUPID))
            {
                CrashReporting.Init(this.mUPID, string.Empty, string.Empty);
            }
            Singleton<ExceptionManager>.m_DontDestroyOnLoad = true;
            base.Awake();
        }
    }
}
