/*
 * Per-scene list of the asset bundles a scene needs, read from Resources/AssetbundleForScene/
 * under the scene's name by the loading window, which loads them before the scene.
 */
using System.Collections.Generic;
using DRAVATRO.Attribute;
using UnityEngine;

namespace DRAVATRO.Assetbundles
{
    [CreateAssetMenu(fileName = "AssetbundleForScene", menuName = "Data/Create Assetbundle For Scene")]
    public class AssetbundleForScene : ScriptableObject
    {
        [AssetbundleSelector]
        public List<string> m_Assetbundles = new List<string>();

        public List<string> GetAllAssetbundleNames()
        {
            return m_Assetbundles;
        }
    }
}
