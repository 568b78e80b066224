/*
 * Lists every entry in AssetbundleManager's m_Bundles, one line per bundle, showing its name,
 * loaded flag and reference count, inside a scroll view at least 500 pixels wide.
 */
using DRAVATRO.Assetbundles;
using System.Collections.Generic;
using UnityEngine;
namespace DRAVATRO.Assetbundles
{
    public class DebugAssetbundle : MonoBehaviour
    {
        private Vector2 scroll;
        /// <summary>
        /// Zero margins and padding with a fixed 15 px height keep the lines tightly packed.
        /// </summary>
        private GUIStyle style = new GUIStyle("label")
        {
            margin = new RectOffset(0, 0, 0, 0),
            padding = new RectOffset(0, 0, 0, 0),
            fixedHeight = 15f,
            alignment = TextAnchor.MiddleLeft,
            contentOffset = Vector2.zero,
        };

        void OnGUI()
        {
            scroll = GUILayout.BeginScrollView(scroll, "box", GUILayout.MinWidth(500f));
            foreach (KeyValuePair<string, LoadedAssetbundle> l_Bundle in Singleton<AssetbundleManager>.Instance.m_Bundles)
            {
                GUILayout.Label(string.Format("{0} - ({1} / {2})", l_Bundle.Key, l_Bundle.Value.m_IsLoaded, l_Bundle.Value.m_ReferencedCount), style);
            }
            GUILayout.EndScrollView();
        }
    }
}
