/*
 * Shared load state of one asset bundle in AssetbundleManager: the bundle, whether its download
 * has finished, and how many loads hold it. The first load creates the entry, so the count starts
 * at one; the bundle is unloaded when the count falls back to zero.
 */
using UnityEngine;

namespace DRAVATRO.Assetbundles
{
    public class LoadedAssetbundle
    {
        public AssetBundle m_AssetBundle;
        public bool m_IsLoaded;
        public int m_ReferencedCount;

        /// <summary>
        /// A null bundle makes a placeholder for a download in progress.
        /// </summary>
        public LoadedAssetbundle(AssetBundle i_AssetBundle)
        {
            m_AssetBundle = i_AssetBundle;
            m_IsLoaded = i_AssetBundle != null;
            m_ReferencedCount = 1;
        }
    }
}
