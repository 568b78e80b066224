/*
 * Shared settings of the asset viewer: the scene the cheats button loads, whether models are
 * framed in one shared box or by their own bounds, and the rotation a model returns to when its
 * view is reset.
 */
using UnityEngine;

namespace DRAVATRO.AssetViewer
{
    public static class AssetViewerManager
    {
        /// <summary>
        /// Scene names are SceneID member names.
        /// </summary>
        public static string PathScene = SceneID.ID.AssetViewer.ToString();

        public static bool m_IsNormalizeModel = false;

        public static Quaternion m_RotateIdle = Quaternion.identity;
    }
}
