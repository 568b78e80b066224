/*
 * Serializable reference to one asset. It loads from a named asset bundle, or from Resources by
 * m_Path when the bundle name is null or empty. Load and LoadAsync both make that choice. Every
 * Instantiate overload loads synchronously through Load<T> and then clones the result. The bundle
 * must already be open in AssetbundleManager; otherwise loading logs an error and returns null,
 * and LoadAsync never calls its callback. Pool passes this reference to PoolManager instead of
 * loading it here.
 */
using UnityEngine;
using System.Collections;
using DRAVATRO;

[System.Serializable]
public class ResourcesAsset
{
    public string m_Path;
    public string m_GUID;
    public string m_Assetbundle;


    /// <summary>
    /// m_Assetbundle stays null here, which selects Resources loading.
    /// </summary>
    public ResourcesAsset()
    {
        m_GUID = string.Empty;
        m_Path = string.Empty;
    }

    public ResourcesAsset(ResourcesAsset i_Copy)
    {
        m_GUID = i_Copy.m_GUID;
        m_Path = i_Copy.m_Path;
        m_Assetbundle = i_Copy.m_Assetbundle;
    }

    public string GetPath()
    {
        return m_Path;
    }

    public string GetPoolPath()
    {
        // Drops the last segment, so "Props/Crates/Box" gives "Props/Crates". m_Path must contain
        // a '/', because LastIndexOf returns -1 otherwise and Remove(-1) throws.
        return m_Path.Remove(m_Path.LastIndexOf("/"));
    }

    public string GetName()
    {
        // "Props/Crates/Box.prefab" gives "Box".
        return System.IO.Path.GetFileNameWithoutExtension(m_Path);
    }

    public void Pool(int i_Qty, bool i_Persistent)
    {
        // Persistent requests go to the static pool and others to the regular pool, each with
        // i_Qty.
        if (!i_Persistent)
            DRAVATRO.Singleton<PoolManager>.Instance.AddPrefabToPool(this, null, i_Qty);
        else
            DRAVATRO.Singleton<PoolManager>.Instance.AddPrefabToStaticPool(this, null, i_Qty);

    }

    /// <summary>
    /// A coroutine, started with StartCoroutine; the callback receives null if the asset is missing
    /// or is not a T.
    /// </summary>
    public IEnumerator LoadAsync<T>(System.Action<T> loadCallback) where T : UnityEngine.Object
    {
        if (!string.IsNullOrEmpty(m_Assetbundle))
        {
            AssetBundle bundle = AssetbundleManager.Instance.GetAssetBundle(m_Assetbundle);

            if (bundle != null)
            {
                AssetBundleRequest request = bundle.LoadAssetAsync<T>(m_Path);
                yield return request;

                if (loadCallback != null)
                    loadCallback(request.asset as T);
            }
            else
                Debug.LogError("[ResourcesAsset.LoadAsync`1] Unable to get " + m_Assetbundle + " -- You need to open it before trying to access it.");
        }
        else
        {
            ResourceRequest request = Resources.LoadAsync<T>(m_Path);
            yield return request;

            if (loadCallback != null)
                loadCallback(request.asset as T);
        }
    }

    public Object Load()
    {
        return Load<Object>();
    }

    public T Load<T>() where T : UnityEngine.Object
    {
        if (!string.IsNullOrEmpty(m_Assetbundle))
        {
            AssetBundle bundle = AssetbundleManager.Instance.GetAssetBundle(m_Assetbundle);

            if (bundle != null)
                return bundle.LoadAsset<T>(m_Path);
            else
            {
                Debug.LogError("[ResourcesAsset.Load`1] Unable to get " + m_Assetbundle + " -- You need to open it before trying to access it.");
                return null;
            }
        }
        else
            return Resources.Load<T>(m_Path);
    }

    public GameObject Instantiate()
    {
        return GameObject.Instantiate(Load<GameObject>());
    }

    public GameObject Instantiate(Vector3 position, Quaternion rotation)
    {
        return GameObject.Instantiate(Load<GameObject>(), position, rotation);
    }

    public GameObject Instantiate(Transform parent, bool worldPositionStays = true)
    {
        return GameObject.Instantiate(Load<GameObject>(), parent, worldPositionStays);
    }

    public T Instantiate<T>() where T : UnityEngine.Object
    {
        return GameObject.Instantiate(Load<T>());
    }

    public T Instantiate<T>(Vector3 position, Quaternion rotation) where T : UnityEngine.Object
    {
        return GameObject.Instantiate(Load<T>(), position, rotation);
    }

    public T Instantiate<T>(Transform parent, bool worldPositionStays = true) where T : UnityEngine.Object
    {
        return GameObject.Instantiate(Load<T>(), parent, worldPositionStays);
    }
}
