/*
 * Adds a cheat-menu button that replaces the running scene with the asset viewer, registering its
 * draw callback only when the cheats manager exists.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace DRAVATRO.AssetViewer
{
    public class AssetViewerCheats : MonoBehaviour
    {
        private void Start()
        {
            if (Singleton<CheatsManager>.Exists())
            {
                Singleton<CheatsManager>.Instance.Register("AssetViewer", DrawCheats);
            }
        }

        private bool DrawCheats()
        {
            GUIStyle style = Singleton<CheatsManager>.Instance.BaseStyleBtn;

            if (GUILayout.Button("Load Asset Viewer", style)) // ------------------- Button
            {
                // destroy old scene
                GameObject[] gameobjects = GameObject.FindObjectsOfType<GameObject>();
                for (int i = 0; i < gameobjects.Length; i++)
                {
                    Destroy(gameobjects[i]);
                }
                // load scene wtih asset viewer
                SceneManager.LoadSceneAsync(AssetViewerManager.PathScene, LoadSceneMode.Single);
            }

            // Always returns true to the cheats manager.
            return true;
        }
    }
}
