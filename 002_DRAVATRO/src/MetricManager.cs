/*
 * Queues gameplay metric events and posts them to the server in batches. AddMetric turns each
 * event into a dictionary holding the time, the metric id, the build version and numbered
 * arguments, and appends it to a capped queue. SendMetrics takes up to 50 entries from the front
 * of the queue and sends them when forced, or when both the delay and the count thresholds are
 * met. Each sent batch is stored under an increasing id that MetricRequestCallback uses to find it
 * again; on success, the callback force-sends whatever is still queued. Only the once-ever id list
 * passes through the save system, as enum names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using DRAVATRO;
using DRAVATRO.Serialization;
using DRAVATRO.SaveGame;

public class MetricManager : Singleton<MetricManager>
{
    public int m_MinimumCountPerPackage = 3;
    /// <summary>
    /// Seconds, compared in SendMetrics against the rounded real time elapsed since the last send.
    /// </summary>
    public int m_MinimumSecondsBetweenRequest = 2 * 60; // 2 minutes.

    public bool m_Verbose = true;

    public delegate void GameSessionCallback();
    public GameSessionCallback m_BackgroundCallback;
    public GameSessionCallback m_ForegroundCallback;

    /// <summary>
    /// Start resets this to the current real time, so the first timed send waits the full delay
    /// counted from Start.
    /// </summary>
    private float m_LastSentTime = 0;
    private List<object> m_UnsentMetricJSONDataList = new List<object>();

    private List<ValnorexMetricIDs> m_OneTimePerSessionMetricIDSentList = new List<ValnorexMetricIDs>();
    /// <summary>
    /// SaveGame writes this list and LoadGame rebuilds it.
    /// </summary>
    private List<ValnorexMetricIDs> m_OneTimeEverMetricIDSentList = new List<ValnorexMetricIDs>();

    /// <summary>
    /// Next batch id; it rises only when a non-empty batch is actually sent.
    /// </summary>
    private int m_WaitingMetricIndexCounter = 0;

    private List<ProcessingMetricInfo> m_ProcessingMetricList = new List<ProcessingMetricInfo>();

    public override void Awake()
    {
        m_DontDestroyOnLoad = true;
        base.Awake();
        this.m_LastSentTime = 0f;
    }

    /// <summary>
    /// Once the queue holds 100 entries, AddMetric drops new events but still returns true.
    /// </summary>
    private const int MAX_UNSENT_COUNT = 100;
    private const int UNSENT_BATCH_SEND = 50;

    // Use this for initialization

    public void Start()
    {
        m_LastSentTime = Time.realtimeSinceStartup;
        // Registers load, save and reset under the class's type name as its key.
        SaveGameManager.Instance.Register(GetType().ToString(), LoadGame, SaveGame, ResetData);
    }

    public bool AddMetric(ValnorexMetricIDs ao_MetricID, params object[] ao_Arguments)
    {
        var l_dictMetric = new Dictionary<string, object>();

        // Truncated to whole seconds since startup, so 125.8 becomes 125.
        var l_Time = (int)(Time.realtimeSinceStartup);

        l_dictMetric.Add("t", l_Time);
        l_dictMetric.Add("mid", (int)ao_MetricID);
        l_dictMetric.Add("version", SvnVersion.Version);

        var l_Index = 0;
        for (var i = 0; i < ao_Arguments.Length; i++)
        {
            // Key "a6" is skipped: arguments 0 to 5 become a0 to a5, argument 6 becomes a7 and
            // argument 7 becomes a8.
            if (i == 6)
            {
                l_Index++;
            }

            l_dictMetric.Add("a" + l_Index, ao_Arguments[i]);
            l_Index++;
        }
        if (m_UnsentMetricJSONDataList.Count < MAX_UNSENT_COUNT)
            m_UnsentMetricJSONDataList.Add(l_dictMetric);
        return true;
    }

    protected void ResetData()
    {
        m_UnsentMetricJSONDataList = new List<object>();
        m_OneTimeEverMetricIDSentList = new List<ValnorexMetricIDs>();
        m_OneTimePerSessionMetricIDSentList = new List<ValnorexMetricIDs>();
        m_ProcessingMetricList = new List<ProcessingMetricInfo>();
        m_WaitingMetricIndexCounter = 0;
    }

    protected void SaveGame(BinaryWriter ao_OutputStream)
    {
        var l_OneTimeEverMetricCount = m_OneTimeEverMetricIDSentList.Count;
        DravatroSerializer<int>.Write(ao_OutputStream, l_OneTimeEverMetricCount);
        for (var i = 0; i < l_OneTimeEverMetricCount; i++)
        {
            // Writes enum names rather than numbers, so LoadGame parses them back by name.
            DravatroSerializer<string>.Write(ao_OutputStream, m_OneTimeEverMetricIDSentList[i].ToString());
        }
    }

    protected void LoadGame(BinaryReader ao_InputStream)
    {
        var l_OneTimeEverMetricCount = 0;
        DravatroSerializer<int>.Read(ao_InputStream, ref l_OneTimeEverMetricCount);

        m_OneTimeEverMetricIDSentList = new List<ValnorexMetricIDs>();

        for (var i = 0; i < l_OneTimeEverMetricCount; i++)
        {
            var l_LoadedMetricType = string.Empty;
            DravatroSerializer<string>.Read(ao_InputStream, ref l_LoadedMetricType);
            // A name that no longer parses is logged and skipped, so the list can be shorter than
            // the stored count, while the stream still reads past every string.
            try
            {
                m_OneTimeEverMetricIDSentList.Add((ValnorexMetricIDs)Enum.Parse(typeof(ValnorexMetricIDs), l_LoadedMetricType));
            }
            catch (Exception)
            {
                Debug.LogWarning("MetricManager: metric ID '" + l_LoadedMetricType + "' is not supported anymore.");
            }
        }
    }

    public void SendMetrics(bool ab_ForceSend = false)
    {
        if (m_UnsentMetricJSONDataList.Count > 0)
        {
            var l_SecondsSinceLastSent = (Time.realtimeSinceStartup - m_LastSentTime);
            // With the defaults, 119.6 seconds rounds to 120 and qualifies if at least 3 events
            // are queued, while 119.4 does not; a forced send skips both checks.
            if (ab_ForceSend || ((Mathf.Round(l_SecondsSinceLastSent)) >= m_MinimumSecondsBetweenRequest && m_UnsentMetricJSONDataList.Count >= m_MinimumCountPerPackage))
            {
                var l_MetricList = new List<object>();

                // With 73 entries queued, 50 are taken and 23 remain for the next send.
                var l_MetricsToSend = Mathf.Clamp(m_UnsentMetricJSONDataList.Count, 0, UNSENT_BATCH_SEND);
                for (var i = 0; i < l_MetricsToSend; i++)
                {
                    // Null entries are left out of the batch but are still removed by RemoveRange
                    // below.
                    if (m_UnsentMetricJSONDataList[i] != null)
                        l_MetricList.Add(m_UnsentMetricJSONDataList[i]);
                }

                m_UnsentMetricJSONDataList.RemoveRange(0, l_MetricsToSend);

                if (l_MetricList.Count > 0)
                {
                    // The current counter is passed as user data before it is incremented below,
                    // so the request and its stored record carry the same id.
                    ServerRequestManager.Instance.SendRequest("metric", l_MetricList, ServerRequestManager.Instance.ServerAddress, MetricRequestCallback, m_WaitingMetricIndexCounter, false, true, true);

                    var l_MetricInfo = new ProcessingMetricInfo();
                    l_MetricInfo.m_ProcessingID = m_WaitingMetricIndexCounter++;
                    l_MetricInfo.m_MetricJSONData = l_MetricList;
                    m_ProcessingMetricList.Add(l_MetricInfo);
                }

                // The timer restarts even when every taken entry was null and nothing was sent.
                m_LastSentTime = Time.realtimeSinceStartup;
            }
        }
    }

    /// <summary>
    ///     Callback for metric request.
    /// </summary>
    public void MetricRequestCallback(int ai_RequestResultCode, Dictionary<string, object> ao_RequestData, object ao_UserData)
    {
        // User data must be the int batch id given to SendRequest.
        var l_ProcessID = (int)ao_UserData;

        ProcessingMetricInfo l_ProcessingMetricInfo = null;

        for (var i = 0; i < m_ProcessingMetricList.Count; i++)
        {
            if (m_ProcessingMetricList[i].m_ProcessingID == l_ProcessID)
            {
                l_ProcessingMetricInfo = m_ProcessingMetricList[i];
                m_ProcessingMetricList.RemoveAt(i);
                break;
            }
        }

        // An id that is unknown or already handled is ignored.
        if (l_ProcessingMetricInfo == null)
        {
            return;
        }

        Debug.Log("Metric Request Callback: " + ai_RequestResultCode);

        // A failed batch is logged but not put back in the queue, so its events are lost.
        if (ai_RequestResultCode == ServerRequestManager.ERROR)
        {
            DebugPrint(l_ProcessingMetricInfo.m_MetricJSONData, false, l_ProcessID);
            return;
        }

        if (m_UnsentMetricJSONDataList.Count > 0)
        {
            Debug.Log("Metrics Sent With Success. Sending remaining " + m_UnsentMetricJSONDataList.Count);
            // Forcing the send here chains batches: each successful reply triggers the next batch
            // of up to 50 until the queue is empty.
            SendMetrics(true);
        }
        DebugPrint(l_ProcessingMetricInfo.m_MetricJSONData, true, l_ProcessID);
    }

    private void DebugPrint(object ao_Metric, bool ab_Success, int ai_ProcessID)
    {
        if (m_Verbose)
        {
            // Each entry must be a dictionary with a "mid" key, as AddMetric builds them.
            var l_MetricGroup = (List<object>)ao_Metric;
            var l_MetricID = string.Empty;

            l_MetricID = "(";

            for (var i = 0; i < l_MetricGroup.Count; i++)
            {
                l_MetricID = l_MetricID + " " + (ValnorexMetricIDs)((((Dictionary<string, object>)l_MetricGroup[i])["mid"]).ResultToInt());
            }

            l_MetricID += " )";

            if (ab_Success)
            {
                Debug.Log("Metric group #" + ai_ProcessID + " " + l_MetricID);
            }
            else
            {
                Debug.LogError("Failed to send metric group #" + ai_ProcessID + " " + l_MetricID);
            }
        }
    }

    private void ApplicationGoingToBackground(string ao_Empty)
    {
        // The string argument is ignored; only the registered delegate is invoked.
        if (m_BackgroundCallback != null)
        {
            m_BackgroundCallback();
        }
    }

    private void ApplicationWillEnterForeground(string ao_Empty)
    {
        if (m_ForegroundCallback != null)
        {
            m_ForegroundCallback();
        }
    }

    public int UnsentCount {
        get
        {
            return m_UnsentMetricJSONDataList.Count;
        }
    }

    public void ClearUnsentList()
    {
        // Only the waiting queue is cleared; batches already in flight stay tracked and still get
        // their callbacks.
        m_UnsentMetricJSONDataList.Clear();
    }

    private class ProcessingMetricInfo
    {
        public int m_ProcessingID;

        public object m_MetricJSONData;

        public ProcessingMetricInfo()
        {
            // Stays -1 until SendMetrics assigns the batch id.
            m_ProcessingID = -1;
            m_MetricJSONData = null;
        }
    }
}
