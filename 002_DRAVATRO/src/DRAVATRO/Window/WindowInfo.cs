/*
 * Per-window record the window manager sorts and positions: component, transform, layer, creation
 * time, id and depth.
 */
using UnityEngine;

namespace DRAVATRO.Window
{
    internal class WindowInfo
    {
        public BaseWindow m_Window;
        public RectTransform m_Transform;
        public int m_Layer;
        public float m_TimeCreated;
        public WindowID.ID m_ID;
        public float m_Size;
    }
}
