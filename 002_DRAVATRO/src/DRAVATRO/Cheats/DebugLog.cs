/*
 * Keeps the latest 30 log strings in a static list, newest first, and draws them below buttons
 * that clear the list and pick the text colour. The Conditional attribute removes calls to Clear
 * and Log unless DRAVATRO_CHEATMENUS is defined. The string overload always records; the object
 * overload records only while a DebugLog component is enabled.
 */
using DRAVATRO.Cheats;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace DRAVATRO.Cheats
{
    public class DebugLog : MonoBehaviour
    {
        private const int m_MaxLog = 30;
        public static LinkedList<string> m_Logs = new LinkedList<string>();
        private GUIStyle m_Style;

        /// <summary>
        /// True from enable to disable of a component instance; gates only the object overload of
        /// Log.
        /// </summary>
        private static bool m_IsPlaying;

        private int btnWidth;
        private GUIStyle btnStyle;

        [Conditional("DRAVATRO_CHEATMENUS")]
        public static void Clear()
        {
            m_Logs.Clear();
        }

        [Conditional("DRAVATRO_CHEATMENUS")]
        public static void Log(string i_Log)
        {
            // At capacity, the oldest node is reused: it is taken off the end, given the new text
            // and put at the front, so the count stays at 30 without allocating a node.
            if (m_Logs.Count >= m_MaxLog)
            {
                LinkedListNode<string> l_Node = m_Logs.Last;

                m_Logs.RemoveLast();

                l_Node.Value = i_Log;

                m_Logs.AddFirst(l_Node);
            }
            else
            {
                m_Logs.AddFirst(new LinkedListNode<string>(i_Log));
            }
        }

        [Conditional("DRAVATRO_CHEATMENUS")]
        public static void Log(object ao_Object)
        {
            if (m_IsPlaying)
            {
                if (ao_Object == null)
                {
                    Log("<null>");
                }
                else if (ao_Object.GetType() == typeof(string))
                {
                    Log((string)ao_Object);
                }
                else
                {
                    Log(ao_Object.ToString() + " (" + ao_Object.GetType().ToString() + ")");
                }
            }
        }

        private void Awake()
        {
            btnStyle =  Singleton<CheatsManager>.Instance.BaseStyleBtn;
            btnWidth = (int)(Singleton<CheatsManager>.Instance.WindowSizeX * 0.24f);

            m_Style = new GUIStyle(GUI.skin.label);

            m_Style.fontSize =              (int)(Singleton<CheatsManager>.Instance.WindowSizeX * 0.02f);
            m_Style.fixedWidth =            Singleton<CheatsManager>.Instance.WindowSizeX;
            m_Style.margin =                new RectOffset(0, 0, 0, 0);
            m_Style.richText =              true;
            m_Style.wordWrap =              true;
        }

        void Start()
        {
            m_IsPlaying = true;
        }

        void OnEnable()
        {
            m_IsPlaying = true;
        }

        void OnDisable()
        {
            m_IsPlaying = false;
        }

        public void OnGUI()
        {
            GUILayout.BeginHorizontal();
            // A leading gap of one button width shifts the four buttons to the right.
            GUILayout.Space(btnWidth);
            if (GUILayout.Button("Clear Logs", btnStyle, GUILayout.Width(btnWidth)))
            {
                // Clear is conditional too, so this button does nothing unless DRAVATRO_CHEATMENUS
                // is defined.
                Clear();
            }
            if (GUILayout.Button("White", btnStyle, GUILayout.Width(btnWidth)))
            {
                Singleton<CheatsManager>.Instance.LogColor = Color.white;
            }
            if (GUILayout.Button("Red", btnStyle, GUILayout.Width(btnWidth)))
            {
                Singleton<CheatsManager>.Instance.LogColor = Color.red;
            }

            if (GUILayout.Button("Green", btnStyle, GUILayout.Width(btnWidth)))
            {
                Singleton<CheatsManager>.Instance.LogColor = Color.green;
            }

            GUILayout.EndHorizontal();

            GUILayout.Space(Singleton<CheatsManager>.Instance.WindowSizeX * 0.06f);
            // The colour applies to all labels drawn after it in this pass.
            GUI.contentColor = Singleton<CheatsManager>.Instance.LogColor;

            foreach (string l_Log in m_Logs)
            {
                GUILayout.Label(l_Log, m_Style);
            }
        }
    }
}
