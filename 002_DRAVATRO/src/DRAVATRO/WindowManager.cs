/*
 * Opens, orders and closes UI windows. AddWindow loads the window asset through WindowInfos,
 * instantiates it, records a WindowInfo and calls UpdateLayers. UpdateLayers sorts all records by
 * layer, then creation time, and applies that order as sibling index and z depth under the first
 * window root. Awake creates one root per CanvasType from the "Windows" resource, keeps each
 * across scene loads and sets its camera depth from m_CanvasDepth. Removal closes the window and
 * drops its record, and the lookup helpers scan the sorted list, so their results follow that
 * order.
 */
using DRAVATRO.Attribute;
using DRAVATRO.Cheats;
using DRAVATRO.Window;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DRAVATRO
{
    public class WindowManager : Singleton<WindowManager>
    {
        /// <summary>
        /// One camera depth per CanvasType, in enum order; Awake reads one entry for each enum
        /// name.
        /// </summary>
        [FollowEnum(typeof(CanvasType))]
        public List<int> m_CanvasDepth;
        bool m_DisableBackButton;

        /// <summary>
        /// Only ever incremented, to make each load key unique.
        /// </summary>
        private int m_NbWindows = 0;
        private WindowInfos m_WindowInfos;
        private List<Transform> m_WindowRoot = new List<Transform>();
        /// <summary>
        /// Kept sorted by UpdateLayers: index 0 is the back-most window and the last entry is the
        /// front-most.
        /// </summary>
        private List<WindowInfo> m_WindowsList = new List<WindowInfo>();

        /// <summary>
        /// Callbacks keyed by the load id built in AddWindow; each is removed once invoked.
        /// </summary>
        private Dictionary<string, Action<BaseWindow>> m_LoadedCallbacks = new Dictionary<string, Action<BaseWindow>>();

        private List<Camera> m_CameraUI = new List<Camera>();
        private List<Canvas> m_RootCanvas = new List<Canvas>();

        public Camera UICamera(CanvasType i_Canvas)
        {
            // Indexed by enum value; valid only after Awake has built the roots.
            return m_CameraUI[(int)i_Canvas];
        }

        public Canvas RootCanvas(CanvasType i_Canvas)
        {
            return m_RootCanvas[(int)i_Canvas];
        }

        public override void Awake()
        {
            base.Awake();

            m_WindowInfos = Resources.Load<WindowInfos>("Windows/WindowInfos");
            var root = Resources.Load<GameObject>("Windows");

            if (root != null)
            {
                string[] canvasType = Enum.GetNames(typeof(CanvasType));
                for (int i = 0; i < canvasType.Length; ++i)
                {
                    var temp = GameObject.Instantiate(root);
                    temp.name = root.name + " " + canvasType[i];
                    // Each root survives scene loads, so windows parented under it are not
                    // destroyed with a scene.
                    DontDestroyOnLoad(temp);
                    m_WindowRoot.Add(temp.GetComponent<RectTransform>());
                    m_RootCanvas.Add(m_WindowRoot[i].GetComponent<Canvas>());
                    m_CameraUI.Add(m_RootCanvas[i].worldCamera);
                    m_CameraUI[i].depth = m_CanvasDepth[i];
                    // Spaces the roots 1000 units apart per depth step along x; for example, depth
                    // 2 shifts a root by 2000.
                    temp.transform.position += new Vector3(m_CameraUI[i].depth * 1000, 0, 0);
                }
            }
            else
                Debug.LogError("ERROR: Window root must be in a Resources folder!");
        }

        void Start()
        {
            // Registers the open-window list for the cheats panel under this type's name.
            Singleton<CheatsManager>.Instance.Register(GetType().ToString(), DrawCheats);
        }

        void Update()
        {
        }

        public void AddWindow(WindowID.ID i_ID, Action<BaseWindow> i_WindowLoaded = null)
        {
            // Layer -1 means the window's own GetLayer value is used, resolved in SetupWindow.
            AddWindow(i_ID, -1, i_WindowLoaded);
        }

        public void AddWindow(WindowID.ID i_ID, int i_Layer, Action<BaseWindow> i_WindowLoaded = null)
        {
            m_DisableBackButton = true;

            // For example, window id 3 with layer -1 on the fifth load gives "3;-1;4". The counter
            // keeps keys distinct when the same window is opened twice, since Dictionary.Add
            // throws on a repeated key.
            string loadID = ((int)i_ID) + ";" + i_Layer + ";" + m_NbWindows++;

            if (i_WindowLoaded != null)
                m_LoadedCallbacks.Add(loadID, i_WindowLoaded);

            // The asset is fetched and passed on directly, so the window is set up and its
            // callback invoked before AddWindow returns.
            GetResourceCallback(loadID, m_WindowInfos.GetWindow(i_ID));
        }

        public void RemoveWindow(BaseWindow i_Window)
        {
            // An unknown window or id is ignored.
            RemoveWindowInternal(GetWindowInfo(i_Window));
        }

        public void RemoveWindow(WindowID.ID i_ID)
        {
            RemoveWindowInternal(GetWindowInfo(i_ID));
        }

        public void RemoveWindows(WindowID.ID i_ID)
        {
            // Closes every open window with this id, not just the front-most.
            RemoveWindowsInternal(GetWindowInfos(i_ID));
        }

        /// <summary>
        /// Drops only the record, without closing the window; searches from the front and removes
        /// the first match.
        /// </summary>
        public void FinalizeRemoveWindow(BaseWindow i_Window)
        {
            for (int i = m_WindowsList.Count - 1; i >= 0; --i)
            {
                if (m_WindowsList[i].m_Window == i_Window)
                {
                    m_WindowsList.RemoveAt(i);
                    break;
                }
            }
        }

        public BaseWindow GetWindow(WindowID.ID i_ID)
        {
            // Searches from the end of the sorted list, so with duplicates the front-most instance
            // is returned.
            var window = GetWindowInfo(i_ID);
            return window != null ? window.m_Window : null;
        }

        public T GetWindow<T>() where T : BaseWindow
        {
            T result;
            // Scans from the start, so unlike GetWindow(ID) this returns the back-most match.
            foreach (var item in m_WindowsList)
            {
                result = item.m_Window as T;
                if (result != null)
                    return result;
            }
            return null;
        }

        public BaseWindow[] GetWindows(WindowID.ID i_ID)
        {
            return GetWindowsInternal(i_ID);
        }

        public BaseWindow[] GetAllWindows()
        {
            // Back-to-front order, as sorted by UpdateLayers.
            BaseWindow[] windows = new BaseWindow[m_WindowsList.Count];
            for (int i = 0; i < m_WindowsList.Count; ++i)
                windows[i] = m_WindowsList[i].m_Window;
            return windows;
        }

        public WindowID.ID[] GetAllWindowIDs()
        {
            WindowID.ID[] windows = new WindowID.ID[m_WindowsList.Count];
            for (int i = 0; i < m_WindowsList.Count; ++i)
                windows[i] = m_WindowsList[i].m_ID;
            return windows;
        }

        public void SetLayer(BaseWindow i_Window, int i_Layer)
        {
            SetLayerInternal(GetWindowInfo(i_Window), i_Layer);
        }

        public void SetLayer(WindowID.ID i_ID, int i_Layer)
        {
            SetLayerInternal(GetWindowInfo(i_ID), i_Layer);
        }

        /// <summary>
        /// True if any of the given ids is open; false for an empty argument list.
        /// </summary>
        public bool WindowOpen(params WindowID.ID[] i_IDs)
        {
            foreach (var window in m_WindowsList)
                for (int i = 0; i < i_IDs.Length; ++i)
                    if (window.m_ID == i_IDs[i])
                        return true;
            return false;
        }

        private void SetLayerInternal(WindowInfo i_Info, int i_Layer)
        {
            // Expects a window that is currently open; re-sorting applies the new layer at once.
            i_Info.m_Layer = i_Layer;
            UpdateLayers();
        }

        private BaseWindow[] GetWindowsInternal(WindowID.ID i_ID)
        {
            var windows = GetWindowInfos(i_ID);
            BaseWindow[] result = new BaseWindow[windows.Count];
            for (int i = 0; i < windows.Count; ++i)
                result[i] = windows[i].m_Window;
            return result;
        }

        private void RemoveWindowInternal(WindowInfo i_Info)
        {
            if (i_Info != null)
            {
                // Close runs before the record is removed.
                i_Info.m_Window.Close(false);
                m_WindowsList.Remove(i_Info);
            }
        }

        private void RemoveWindowsInternal(List<WindowInfo> i_Infos)
        {
            // The infos arrive front-most first, so this loop closes them from the back-most
            // upward.
            for (int i = i_Infos.Count - 1; i >= 0; --i)
            {
                i_Infos[i].m_Window.Close(false);
                m_WindowsList.Remove(i_Infos[i]);
            }
        }

        private WindowInfo GetWindowInfo(BaseWindow i_Window)
        {
            // Searches from the end, so the front-most match is found first.
            for (int i = m_WindowsList.Count - 1; i >= 0; --i)
                if (m_WindowsList[i].m_Window == i_Window)
                    return m_WindowsList[i];
            return null;
        }

        private WindowInfo GetWindowInfo(WindowID.ID i_ID)
        {
            for (int i = m_WindowsList.Count - 1; i >= 0; --i)
                if (m_WindowsList[i].m_ID == i_ID)
                    return m_WindowsList[i];
            return null;
        }

        private List<WindowInfo> GetWindowInfos(WindowID.ID i_ID)
        {
            List<WindowInfo> result = new List<WindowInfo>();
            for (int i = m_WindowsList.Count - 1; i >= 0; --i)
                if (m_WindowsList[i].m_ID == i_ID)
                    result.Add(m_WindowsList[i]);
            return result;
        }

        /// <summary>
        /// Parses the id and layer back out of the load key built in AddWindow.
        /// </summary>
        private void GetResourceCallback(string i_LoadID, UnityEngine.Object i_Ressource)
        {
            m_DisableBackButton = false;

            var split = i_LoadID.Split(';');
            int id = int.Parse(split[0]);
            int layer = int.Parse(split[1]);
            // With no asset, nothing is created and the callback is not invoked.
            if (i_Ressource != null)
            {
                var obj = (GameObject)GameObject.Instantiate(i_Ressource);
                obj.name = i_Ressource.name;

                SetupWindow(obj, (WindowID.ID)id, layer);
                if (m_LoadedCallbacks.ContainsKey(i_LoadID))
                {
                    m_LoadedCallbacks[i_LoadID].Invoke(obj.GetComponent<BaseWindow>());
                    m_LoadedCallbacks.Remove(i_LoadID);
                }
            }
        }

        private void SetupWindow(GameObject i_Obj, WindowID.ID i_ID, int i_Layer)
        {
            WindowInfo info = new WindowInfo();
            info.m_Window = i_Obj.GetComponent<BaseWindow>();
            info.m_Transform = i_Obj.GetComponent<RectTransform>();
            info.m_ID = i_ID;
            info.m_Layer = i_Layer == -1 ? info.m_Window.GetLayer() : i_Layer;
            info.m_TimeCreated = Time.realtimeSinceStartup;
            float maxSize = 0;
            List<Transform> childrenList = new List<Transform>();
            childrenList.Add(i_Obj.transform);
            // Breadth-first walk over the whole hierarchy. m_Size ends up as the largest local z
            // of any transform, or 0 if none is positive; local z is relative to each parent, not
            // summed.
            while (childrenList.Count > 0)
            {
                if (childrenList[0].localPosition.z > maxSize)
                    maxSize = childrenList[0].localPosition.z;
                for (int i = 0; i < childrenList[0].childCount; i++)
                {
                    childrenList.Add(childrenList[0].GetChild(i));
                }
                childrenList.RemoveAt(0);
            }
            info.m_Size = maxSize;

            m_WindowsList.Add(info);

            // Every window goes under the first root, whatever its canvas type.
            info.m_Transform.SetParent(m_WindowRoot[0]);
            // A zero offset and size delta make the window fill the root when its anchors are
            // stretched.
            info.m_Transform.anchoredPosition = Vector2.zero;
            info.m_Transform.sizeDelta = Vector2.zero;
            info.m_Transform.localScale = Vector3.one;

            UpdateLayers();
        }

        private void UpdateLayers()
        {
            m_WindowsList.Sort(SortWindows);

            float totalLayerSize = 0;
            for (int i = 0; i < m_WindowsList.Count; ++i)
            {
                // Later siblings draw over earlier ones in Unity UI, so list order becomes draw
                // order.
                m_WindowsList[i].m_Transform.SetSiblingIndex(i);
                totalLayerSize += m_WindowsList[i].m_Size;
            }

            // Each window is pushed back by the total size of the windows in front of it: sizes
            // 10, 5 and 0 from back to front give z values of 5, 0 and 0.
            for (int i = 0; i < m_WindowsList.Count; ++i)
            {
                totalLayerSize -= m_WindowsList[i].m_Size;
                m_WindowsList[i].m_Transform.localPosition = new Vector3(0, 0, totalLayerSize);
            }
        }

        private int SortWindows(WindowInfo i_A, WindowInfo i_B)
        {
            // A lower layer sorts first; on equal layers the older window goes behind, so creation
            // times 1.0 and 3.5 give -1.
            var C = i_A.m_Layer - i_B.m_Layer;
            if (C != 0)
                return C;
            return i_A.m_TimeCreated.CompareTo(i_B.m_TimeCreated);
        }

        private bool DrawCheats()
        {
            var style = CheatsManager.Instance.BaseStyleLabel;
            foreach (var item in m_WindowsList)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label("    " + item.m_Window.gameObject.name, style);
                GUILayout.EndHorizontal();
            }
            return true;
        }

        public void SetEventSystem(bool i_IsCheatActive)
        {
            List<EventSystem> components = new List<EventSystem>();
            for (int i = 0; i < m_WindowRoot.Count; ++i)
                components.AddRange(m_WindowRoot[i].GetComponentsInChildren<EventSystem>());
            // EventSystems under every root are switched off while the cheat view is active and
            // back on otherwise.
            for (int i = 0; i < components.Count; ++i)
                components[i].enabled = !i_IsCheatActive;
        }
    }
}
