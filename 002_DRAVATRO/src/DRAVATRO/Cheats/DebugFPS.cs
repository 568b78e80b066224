/*
 * Shows frame rate and time per frame, averaged over blocks of 20 frames rather than measured per
 * frame.
 */
using UnityEngine;

namespace DRAVATRO.Cheats
{
    public class DebugFPS : MonoBehaviour
    {
        private const int m_NbSample = 20;
        private int m_FrameCount;
        /// <summary>
        /// Nonzero start, so before the first sample the display reads 100 FPS instead of dividing
        /// by zero.
        /// </summary>
        private float m_CurrentDeltaTime = 0.01f;
        private float m_WorkDeltaTime;
        private GUIStyle m_Style;

        private void Awake()
        {
            m_Style = new GUIStyle(GUI.skin.label);

            m_Style.fontSize   =                 (int)(Singleton<CheatsManager>.Instance.WindowSizeX * 0.03f);
            m_Style.fixedWidth =                 Singleton<CheatsManager>.Instance.WindowSizeX;
            m_Style.margin =                     new RectOffset(0, 0, 0, 0);
            m_Style.richText =                   true;
            m_Style.wordWrap =                   true;

        }

        private void OnEnable()
        {
            m_FrameCount = Time.frameCount + m_NbSample;
            m_WorkDeltaTime = Time.unscaledTime;
        }

        private void Update()
        {
            if (Time.frameCount >= m_FrameCount)
            {
                // Every 20 frames, the real time since the previous sample is divided by 20. For
                // example, 0.5 s gives 25 ms per frame, shown as FPS 40.00 and TPF 25.00 ms.
                // Unscaled time keeps the reading independent of Time.timeScale.
                m_FrameCount = Time.frameCount + m_NbSample;
                m_CurrentDeltaTime = ((Time.unscaledTime - m_WorkDeltaTime) / m_NbSample);
                m_WorkDeltaTime = Time.unscaledTime;
            }
        }

        public void OnGUI()
        {
            // Uses the log colour picked in DebugLog's buttons.
            GUI.contentColor = Singleton<CheatsManager>.Instance.LogColor;
            GUILayout.BeginHorizontal();
            GUILayout.Label("FPS " + (1 / m_CurrentDeltaTime).ToString("N2"), m_Style);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("TPF " + (m_CurrentDeltaTime * 1000).ToString("N2") + " ms", m_Style);
            GUILayout.EndHorizontal();
        }
    }
}
