/*
 * Runs an IMGUI debug window that lists cheat panels registered by other code as a name plus a
 * draw callback. The window opens when the left mouse button is pressed and both buttons are then
 * held for more than one second of real time. Update watches the mouse and sets m_Enable, and
 * OnGUI draws the window through DoMyWindow. DoMyWindow shows either the top menu (Exit, the FPS,
 * Memory and Logs toggles, and the panel list) or the selected panel's callback inside a scroll
 * view. All sizes derive from WindowSizeX/Y, 70% of the screen, and the style getters recompute
 * them on every access so they follow resolution changes. Opening and closing also switch the
 * WindowManager event system.
 */
using DRAVATRO.Cheats;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DRAVATRO.Cheats
{
    /// <summary>
    /// Callback of a panel; it is called inside the window's scroll view on every GUI pass while
    /// its panel is selected, and issues its own GUILayout calls there.
    /// </summary>
    public delegate bool DrawCheats();

    /// <summary>
    /// Name and draw callback of one registered panel; Register uses the callback as its identity.
    /// </summary>
    class CheatScriptData
    {
        public string m_Name;
        public DrawCheats m_Draw;
        public CheatScriptData(string i_Name, DrawCheats i_Draw)
        {
            m_Name = i_Name;
            m_Draw = i_Draw;
        }
    }
}
namespace DRAVATRO
{
    public class CheatsManager : Singleton<CheatsManager>
    {
        /// <summary>
        /// Fractions of screen size; on a 1920x1080 screen WindowSizeX is 1344 and WindowSizeY is
        /// 756.
        /// </summary>
        public const float MAINWINDOW_WIDTH = 0.7f;
        public const float MAINWINDOW_HEIGHT = 0.7f;

        private List<CheatScriptData> m_ScriptList;
        private bool m_Enable;
        /// <summary>
        /// Real-time moment after which holding both buttons opens the menu; set on every
        /// left-button press.
        /// </summary>
        private float m_Timer;
        /// <summary>
        /// Selected panel; null shows the top menu.
        /// </summary>
        private CheatScriptData m_ActiveCheat;
        /// <summary>
        /// Shared by the panel list and every panel, so the scroll position carries over between
        /// them.
        /// </summary>
        private Vector2 m_ScrollView = Vector2.zero;
        /// <summary>
        /// This starting size is in pixels, not a fraction; GUILayout.Window grows the rect to fit
        /// its layout.
        /// </summary>
        private Rect windowRect = new Rect(0, 0, MAINWINDOW_WIDTH, MAINWINDOW_HEIGHT);
        private const float OPEN_CHEATSMANAGER_TIME = 1.0f;

        private DebugFPS m_FPS;
        private DebugMemory m_Memory;

        private GUIStyle m_BaseStyleBtn;
        private GUIStyle m_BaseStyleLabel;
        private GUIStyle m_BaseStyleParagraph;
        private GUIStyle m_BaseStyleText;
        private GUIStyle m_BaseStyleToggle;
        private GUIStyle m_BaseStyleToggleOn;
        private GUIStyle m_BaseStyleSlider;
        private GUIStyle m_BaseStyleThumb;
        private Color m_LogColor = Color.white;

        public float WindowSizeX { get { return Screen.width * MAINWINDOW_WIDTH; } }
        public float WindowSizeY { get { return Screen.height * MAINWINDOW_HEIGHT; } }

        public Color LogColor
        {
            get { return m_LogColor; }
            set { m_LogColor = value; }
        }

        public GUIStyle BaseStyleBtn
        {
            get
            {
                // Created lazily because GUI.skin is read from OnGUI; sizes are refreshed on every
                // call. Font size is 4% of window width, e.g. 53 px when WindowSizeX is 1344.
                if (m_BaseStyleBtn == null) 
                {
                    m_BaseStyleBtn = new GUIStyle(GUI.skin.button);
                }

                m_BaseStyleBtn.fontSize =           (int)(WindowSizeX * 0.04f);
                m_BaseStyleBtn.margin =             new RectOffset(0, 0, 0, 0);
                m_BaseStyleBtn.richText =           true;
                m_BaseStyleBtn.wordWrap =           true;

                return m_BaseStyleBtn;
            }
        }

        public GUIStyle BaseStyleLabel
        {
            get
            {
                if (m_BaseStyleLabel == null)
                {
                    m_BaseStyleLabel = new GUIStyle(GUI.skin.label);
                }

                m_BaseStyleLabel.fontSize =         (int)(WindowSizeX * 0.03f);
                m_BaseStyleLabel.fixedWidth =       (int)(WindowSizeX * 0.2f);
                m_BaseStyleLabel.margin =           new RectOffset(0, 0, 0, 0);
                m_BaseStyleLabel.richText =         true;
                m_BaseStyleLabel.wordWrap =         true;

                return m_BaseStyleLabel;
            }
        }

        public GUIStyle BaseStyleParagraph
        {
            get
            {
                if (m_BaseStyleParagraph == null)
                {
                    m_BaseStyleParagraph = new GUIStyle(GUI.skin.label);
                }

                m_BaseStyleParagraph.fontSize =     (int)(WindowSizeX * 0.03f);
                m_BaseStyleParagraph.fixedWidth =   (int)(WindowSizeX * 0.2f);
                m_BaseStyleParagraph.margin =       new RectOffset(0, 0, 0, 0);
                // fixedWidth is set and then reset to 0, so paragraphs are not held to a fixed
                // width, unlike the label style.
                m_BaseStyleParagraph.fixedWidth =   0;
                m_BaseStyleParagraph.richText =     true;
                m_BaseStyleParagraph.wordWrap =     true;

                return m_BaseStyleParagraph;
            }
        }

        public GUIStyle BaseStyleText
        {
            get
            {
                if (m_BaseStyleText == null)
                {
                    m_BaseStyleText = new GUIStyle(GUI.skin.textField);
                }

                m_BaseStyleText.fontSize =          (int)(WindowSizeX * 0.03f);
                m_BaseStyleText.margin =            new RectOffset(0, 0, 0, 0);
                m_BaseStyleText.richText =          true;
                m_BaseStyleText.wordWrap =          true;

                return m_BaseStyleText;
            }
        }

        public GUIStyle BaseStyleToggle
        {
            get 
            {
                if (m_BaseStyleToggle == null)
                {
                    m_BaseStyleToggle = new GUIStyle(GUI.skin.button);
                }

                m_BaseStyleToggle.margin = new RectOffset(0, 0, 0, 0);
                // Toggle boxes are square, sized to one line of button text measured at full
                // window width.
                float l_height = BaseStyleBtn.CalcHeight(new GUIContent("X"), WindowSizeX);
                m_BaseStyleToggle.fixedWidth = l_height;
                m_BaseStyleToggle.fixedHeight = l_height;

                // Button behaviour drawn with the skin's unchecked toggle images;
                // BaseStyleToggleOn uses the checked images, so callers pick the style by state.
                m_BaseStyleToggle.normal.background =  GUI.skin.toggle.normal.background;
                m_BaseStyleToggle.active.background =  GUI.skin.toggle.active.background;
                m_BaseStyleToggle.hover.background =   GUI.skin.toggle.hover.background;
                m_BaseStyleToggle.focused.background = GUI.skin.toggle.focused.background;

                return m_BaseStyleToggle;
            }
        }

        public GUIStyle BaseStyleToggleOn
        {
            get
            {
                if (m_BaseStyleToggleOn == null)
                {
                    m_BaseStyleToggleOn = new GUIStyle(GUI.skin.button);
                }

                m_BaseStyleToggleOn.margin = new RectOffset(0, 0, 0, 0);
                float l_height = BaseStyleBtn.CalcHeight(new GUIContent("X"), WindowSizeX);
                m_BaseStyleToggleOn.fixedWidth = l_height;
                m_BaseStyleToggleOn.fixedHeight = l_height;

                m_BaseStyleToggleOn.normal.background =  GUI.skin.toggle.onNormal.background;
                m_BaseStyleToggleOn.active.background =  GUI.skin.toggle.onActive.background;
                m_BaseStyleToggleOn.hover.background =   GUI.skin.toggle.onHover.background;
                m_BaseStyleToggleOn.focused.background = GUI.skin.toggle.onFocused.background;

                return m_BaseStyleToggleOn;
            }
        }

        public GUIStyle BaseStyleSlider
        {
            get 
            {
                if (m_BaseStyleSlider == null)
                {
                    m_BaseStyleSlider = new GUIStyle(GUI.skin.horizontalSlider);
                }

                // Slider height follows the button style's single-line height.
                m_BaseStyleSlider.fixedHeight = BaseStyleBtn.CalcHeight(new GUIContent("X"), m_BaseStyleSlider.fixedWidth);
                m_BaseStyleSlider.margin = new RectOffset(0, 0, 0, 0);

                return m_BaseStyleSlider;
            }
        }

        public GUIStyle BaseStyleThumb
        {
            get
            {
                if (m_BaseStyleThumb == null)
                {
                    m_BaseStyleThumb = new GUIStyle(GUI.skin.horizontalSliderThumb);
                }

                // Thumb is a square matching the slider height.
                float l_height = BaseStyleSlider.fixedHeight;
                m_BaseStyleThumb.fixedWidth = l_height;
                m_BaseStyleThumb.fixedHeight = l_height;
                m_BaseStyleThumb.margin = new RectOffset(0, 0, 0, 0);

                return m_BaseStyleThumb;
            }
        }

        public override void Awake()
        {
            base.Awake();
            m_ScriptList = new List<CheatScriptData>();
            m_ActiveCheat = null;
        }

        public void OnGUI()
        {
            //Scrollbar sizing
            GUI.skin.verticalScrollbar.fixedWidth       = WindowSizeX * 0.073f;
            GUI.skin.verticalScrollbarThumb.fixedWidth  = WindowSizeX * 0.07f;
            GUI.skin.horizontalScrollbar.fixedHeight =    WindowSizeX * 0.03f;
            GUI.skin.horizontalScrollbarThumb.fixedHeight = WindowSizeX * 0.03f;

            // The scrollbar sizes above are written on every GUI pass, whether or not the menu is
            // open.
            if (m_Enable)
            {
                GUIStyle l_BoxStyle = new GUIStyle(GUI.skin.box);
                l_BoxStyle.fixedWidth = WindowSizeX;

                // windowRect is fed back each pass so the window keeps its computed size;
                // DoMyWindow re-centres it on screen every time.
                windowRect = GUILayout.Window(0, windowRect, DoMyWindow, "", l_BoxStyle);                                // Using our box style to setup a window.
            }
        }

        public bool IsEnabled()
        {
            return m_Enable;
        }

        public void Update()
        {
            // Opening is only checked while the menu is closed and no panel is selected.
            if (m_Enable == false)
            {
                if (m_ActiveCheat == null)
                {
                    //Comes up when holding the left and right mouse buttons
                    if (Input.GetMouseButtonDown(0))
                    {
                        // A left press starts the one-second wait. For example, after a press at
                        // 10.0 s, holding both buttons opens the menu on the first frame after
                        // 11.0 s; pressing again restarts the wait.
                        m_Timer = Time.realtimeSinceStartup + OPEN_CHEATSMANAGER_TIME;
                    }
                    else if (Input.GetMouseButton(0) && Input.GetMouseButton(1) && Time.realtimeSinceStartup > m_Timer)
                    {
                        m_Enable = true;
                        EnableEventSystem(m_Enable);
                    } 
                }
            }
        }

        /// <summary>
        /// Also clears the selected panel, so the next opening shows the top menu.
        /// </summary>
        public void Close()
        {
            m_Enable = false;
            m_ActiveCheat = null;
            EnableEventSystem(m_Enable);
        }

        private void DoMyWindow(int windowID)
        {
            // Centring uses the current rect size, so the window stays centred as its content
            // resizes it.
            windowRect.center = new Vector2(Screen.width / 2, Screen.height / 2);

            GUIStyle l_Style = new GUIStyle(GUI.skin.box);
            l_Style.fontSize = (int)(WindowSizeX * 0.04f);
            l_Style.fontStyle = FontStyle.Bold;
            l_Style.alignment = TextAnchor.MiddleCenter;
            l_Style.fixedWidth = WindowSizeX;

            GUILayout.BeginHorizontal();
            GUILayout.Label(m_ActiveCheat != null ? m_ActiveCheat.m_Name : "Cheats", l_Style);
            GUILayout.EndHorizontal();
            GUILayout.Space(WindowSizeX * 0.01f);

            if (m_ActiveCheat == null)
            {
                GUILayout.BeginHorizontal();
                if (GUILayout.Button("Exit", BaseStyleBtn, GUILayout.Width(WindowSizeX * 0.247f)))
                {
                    Close();
                }

                // The first press adds the component to this object, where it starts enabled;
                // later presses toggle it. Memory and Logs work the same way.
                if (GUILayout.Button("FPS", BaseStyleBtn, GUILayout.Width(WindowSizeX * 0.248f)))
                {
                    m_FPS = GetComponent<DebugFPS>();
                    if (m_FPS == null)
                    {
                        m_FPS = gameObject.AddComponent<DebugFPS>();
                    }
                    else
                    {
                        m_FPS.enabled = !m_FPS.enabled;
                    }
                }

                if (GUILayout.Button("Memory", BaseStyleBtn, GUILayout.Width(WindowSizeX * 0.248f)))
                {
                    m_Memory = GetComponent<DebugMemory>();
                    if (m_Memory == null)
                    {
                        m_Memory = gameObject.AddComponent<DebugMemory>();
                    }
                    else
                    {
                        m_Memory.enabled = !m_Memory.enabled;
                    }
                }

                if (GUILayout.Button("Logs", BaseStyleBtn, GUILayout.Width(WindowSizeX * 0.247f)))
                {
                    DebugLog l_Log = GetComponent<DebugLog>();
                    if (l_Log == null)
                    { 
                        l_Log = gameObject.AddComponent<DebugLog>();
                    }
                    else
                    {
                        l_Log.enabled = !l_Log.enabled;
                    }
                }
                GUILayout.EndHorizontal();
                // While the memory display is on, it takes the place of the panel list.
                if (m_Memory != null && m_Memory.enabled)
                {

                    m_Memory.DrawMemory();
                }
                else
                {
                    //Scroll View Use Vector2.Zero to restart from the top, use member variable to continue scrolling.
                    m_ScrollView = GUILayout.BeginScrollView(m_ScrollView, GUILayout.Width(WindowSizeX), GUILayout.Height(WindowSizeY));
                    foreach (CheatScriptData l_Cheat in m_ScriptList)
                    {
                        if (GUILayout.Button(l_Cheat.m_Name, BaseStyleBtn, GUILayout.Width(WindowSizeX * 0.99f)))
                        {
                            m_ActiveCheat = l_Cheat;
                            // Zeroing the size lets GUILayout.Window fit the window to the new
                            // content instead of keeping the previous larger size.
                            windowRect.width = 0f;
                            windowRect.height = 0f;
                        }
                    }
                    GUILayout.EndScrollView();
                }

            }
            else
            {

                if (GUILayout.Button("Back", BaseStyleBtn, GUILayout.Width(WindowSizeX * 0.99f)))
                {
                    windowRect.width = 0f;
                    windowRect.height = 0f;
                    m_ActiveCheat = null;
                    // Returning skips drawing the old panel in this pass, since m_ActiveCheat is
                    // now null.
                    return;
                }

                GUILayout.Space(WindowSizeX * 0.01f);

                m_ScrollView = GUILayout.BeginScrollView(m_ScrollView, BaseStyleBtn, GUILayout.Width(WindowSizeX), GUILayout.Height(WindowSizeY));
                m_ActiveCheat.m_Draw();
                GUILayout.EndScrollView();
            }
        }

        /// <summary>
        /// Duplicate callbacks are ignored even under a different name, while the same name with a
        /// different callback is added again.
        /// </summary>
        public void Register(string i_Name, DrawCheats i_Draw)
        {
            if (m_ScriptList.Exists(x => x.m_Draw == i_Draw))
            {
                return;
            }

            m_ScriptList.Add(new CheatScriptData(i_Name, i_Draw));
        }

        public void UnRegister(DrawCheats i_Draw)
        {
            try
            {
                // Removes the first entry with this callback; an unknown callback leaves the list
                // unchanged.
                m_ScriptList.Remove(m_ScriptList.Find(x => x.m_Draw == i_Draw));
            }
            catch { }
        }

        /// <summary>
        /// Opens or closes without the mouse gesture; unlike Close, it keeps the selected panel.
        /// </summary>
        public void ToggleCheatMenu(bool i_Enable)
        {
            m_Enable = i_Enable;
            EnableEventSystem(m_Enable);
        }

        public void EnableEventSystem(bool i_Enable)
        {
            // Does nothing when no WindowManager instance exists.
            if (Singleton<WindowManager>.Exists())
            {
                Singleton<WindowManager>.Instance.SetEventSystem(i_Enable);
            }
        }
    }
}
