/*
 * Loads content bundles at runtime from a local streaming-assets folder or a download server.
 * Initialize builds both base paths and starts a coroutine that fetches the local and/or server
 * manifest. Only after that succeeds does IsReady turn true, and loading is refused before then.
 * Each load or unload walks a bundle's dependency graph so that dependencies are handled before
 * the bundles that need them, choosing per bundle whichever manifest holds the newer build. Loaded
 * bundles are shared through m_Bundles with a reference count, and a placeholder entry marks a
 * download in progress so other coroutines wait for it instead of starting a second one.
 */
using System.Collections;
using System.Collections.Generic;
using DRAVATRO.Assetbundles;
using UnityEngine;

namespace DRAVATRO
{
    public sealed class AssetbundleManager : Singleton<AssetbundleManager>
    {
        /// <summary>
        /// Chooses whether Awake or Start calls Initialize; for any other value neither does, and
        /// Initialize has to be called by other code.
        /// </summary>
        [SerializeField]
        private LoadTime m_LoadTime;

        // Load in local
        private AssetBundleManifest m_LocalManifest;

        // Download the last compiled version from the server
        private AssetBundleManifest m_ServerManifest;

        private string m_LocalPath;
        /// <summary>
        /// Platform folder name; after Initialize it also carries the _manifest suffix and names
        /// the manifest bundle on both the local and the server path.
        /// </summary>
        private string m_Platform;

        // Have network connection to the server and all manifest are loaded
        private bool m_IsReady = false;

        // Launch more than one time the init, was making to two manifest.
        private bool m_InitLaunched = false;

        [SerializeField]
        private bool m_UseInEditor = false;

        [SerializeField]
        private bool m_ForceAddInScenesSettings = false;

        /// <summary>
        /// Flags, so Local, Server or both can be set; LoadManifest fetches each flagged manifest
        /// and needs all of them to succeed.
        /// </summary>
        [SerializeField]
        [Attribute.EnumFlags]
        private ManifestLocation m_ManifestLocation = ManifestLocation.Local;

        /// <summary>
        /// Base URL for server downloads; Initialize replaces it, either with its argument or with
        /// a URL built from the application's version and bundle name.
        /// </summary>
        [SerializeField]
        private string m_ServerPath = string.Empty;

        /// <summary>
        /// Bundle name to its shared load state. An entry is added before its download starts, so
        /// presence alone doesn't mean the bundle is usable; m_IsLoaded does.
        /// </summary>
        public readonly Dictionary<string, LoadedAssetbundle> m_Bundles = new Dictionary<string, LoadedAssetbundle>();

        public bool IsReady { get { return m_IsReady; } }

        public override void Awake()
        {
            // Set before base.Awake so the value is already in place when the singleton base runs
            // its own Awake.
            m_DontDestroyOnLoad = true;
            base.Awake();
            if (m_LoadTime == LoadTime.Awake)
                Initialize();
        }
        private void Start()
        {
            if (m_LoadTime == LoadTime.Start)
                Initialize();
        }

        public void Initialize(string serverPath = null)
        {
            // A second call while a manifest load is running, or after success, does nothing.
            // After a failed load m_InitLaunched is cleared again, so Initialize can be retried.
            if (IsReady || m_InitLaunched)
                return;
            m_InitLaunched = true;
            m_LocalPath = "file:///" + Application.streamingAssetsPath + "/";
            m_Platform = "windows";
            // A non-empty argument overrides the default server URL, which is otherwise made from
            // version, bundle name, a fixed branch and the platform folder.
            if (!string.IsNullOrEmpty(serverPath))
            {
                m_ServerPath = serverPath;
            }
            else
            {
                string version = ApplicationSettings.GetSVNVersion();
                string packageName = ApplicationSettings.GetBundleName();
                string branchName = "final";
                m_ServerPath = string.Format("https://s3.amazonaws.com/gameassetbundles/{0}/{1}/{2}/{3}/", packageName, branchName, version, m_Platform);
            }
            // Appended after the server URL is built, so the URL ends in the platform folder while
            // the manifest file name carries the suffix.
            m_Platform += "_manifest";

            StartCoroutine(LoadManifest());
        }
        /// <summary>
        /// Each flagged manifest is downloaded in turn and downloadSucess is ANDed across them, so
        /// with both flags set a failure on either leaves IsReady false.
        /// </summary>
        private IEnumerator LoadManifest()
        {
            bool downloadSucess = true;
            if((m_ManifestLocation & ManifestLocation.Local) == ManifestLocation.Local)
                using (WWW www = new WWW(m_LocalPath + m_Platform))
                {
                    yield return www;
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Debug.LogError("ERROR: " + www.error);
                        Debug.LogError("ERROR: Path : " + m_LocalPath + m_Platform);
                        downloadSucess = false;
                    }
                    else
                    {
                        // The manifest asset is read out, then its bundle is unloaded with false,
                        // which frees the bundle but keeps the loaded manifest object alive.
                        m_LocalManifest = www.assetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
                        yield return null;
                        // Unload the manifest
                        www.assetBundle.Unload(false);

                        downloadSucess = m_LocalManifest != null && downloadSucess;
                    }
                }

            if ((m_ManifestLocation & ManifestLocation.Server) == ManifestLocation.Server)
                using (WWW www = new WWW(m_ServerPath + m_Platform))
                {
                    yield return www;
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Debug.LogError("ERROR: " + www.error);
                        Debug.LogError("ERROR: Path : " + m_ServerPath + m_Platform);
                        downloadSucess = false;
                    }
                    else
                    {
                        m_ServerManifest = www.assetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
                        yield return null;
                        // Unload the manifest
                        www.assetBundle.Unload(false);

                        downloadSucess = m_ServerManifest != null && downloadSucess;
                    }
                }

            // Ready only if every requested manifest loaded; m_InitLaunched is released either
            // way.
            m_IsReady = downloadSucess;
            m_InitLaunched = false;
        }

        /// <summary>
        /// Returns null both for unknown names and for bundles whose download is still running or
        /// didn't succeed.
        /// </summary>
        public AssetBundle GetAssetBundle(string bundleName)
        {
            if (m_Bundles.ContainsKey(bundleName) && m_Bundles[bundleName].m_IsLoaded)
                return m_Bundles[bundleName].m_AssetBundle;
            return null;
        }

        /// <summary>
        /// Picks which manifest describes a bundle. With both manifests, a bundle known locally
        /// uses the server manifest only if the server holds a valid and different hash, and a
        /// bundle unknown locally uses the server manifest. With only one manifest loaded, that one
        /// is used. For example, local hash X and server hash Y give the server manifest, while
        /// equal hashes or an invalid server hash give the local one.
        /// </summary>
        private AssetBundleManifest GetManifest(string assetbundle)
        {
            if (m_LocalManifest != null)
            {
                // Server manifest exist
                if (m_ServerManifest != null)
                {
                    Hash128 hashLocal = m_LocalManifest.GetAssetBundleHash(assetbundle);

                    if (hashLocal.isValid)
                    {
                        Hash128 hashServer = m_ServerManifest.GetAssetBundleHash(assetbundle);

                        // The hash is valid, test if the same at the local manifest
                        if (hashServer.isValid)
                        {
                            // Is the a new version on the server, use it
                            if (hashServer != hashLocal)
                                return m_ServerManifest;
                            // We are using the same version that is available from the manifest
                            return m_LocalManifest;
                        }
                        // Invalid server hash, using local version
                        return m_LocalManifest;
                    }
                    return m_ServerManifest;
                }
                return m_LocalManifest;
            }
            return m_ServerManifest;
        }
        /// <summary>
        /// Each public entry starts a coroutine on this component and returns it, so callers can
        /// yield on the Coroutine to wait until the work ends.
        /// </summary>
        public Coroutine UnLoadAssetBundle(string bundleName, bool forceUnload)
        {
            return StartCoroutine(UnLoadAssetBundleCoroutine(bundleName, forceUnload));
        }
        public Coroutine UnLoadAllAssetBundle(bool forceUnload)
        {
            return StartCoroutine(UnLoadAllAssetBundleCoroutine(forceUnload));
        }
        public Coroutine LoadAssetBundle(string bundleName)
        {
            return StartCoroutine(LoadAssetbundleCoroutine(bundleName));
        }

        private IEnumerator LoadAssetbundleCoroutine(string bundleName)
        {
            if (!IsReady)
            {
                Debug.LogError("ERROR: Wait for the assetbundle system to be ready before trying to access it.");
                yield break;
            }

            // The list is ordered so each bundle comes after all of its dependencies. New direct
            // dependencies are inserted at the current index, and the index only advances once an
            // entry has none left to add. For A needing B and B needing C, the list goes [A], [B,
            // A], [C, B, A], and then C, B and A load in that order. The Contains check keeps
            // every name once, so shared or circular dependencies still end the loop.
            List<string> dependencies = new List<string>();
            dependencies.Add(bundleName);

            for (int index = 0, count = dependencies.Count; index < count;)
            {
                string dependency = dependencies[index];

                AssetBundleManifest manifest = GetManifest(dependency);

                bool added = false;
                string[] AllDependencies = manifest.GetDirectDependencies(dependency);
                foreach (string _dep in AllDependencies)
                {
                    if (!dependencies.Contains(_dep))
                    {
                        added = true;
                        dependencies.Insert(index, _dep);
                        ++count;
                    }
                }

                if (!added)
                {
                    ++index;

                    // The first request for a bundle adds an unloaded placeholder before
                    // downloading, so any other coroutine reaching the same name takes the waiting
                    // branch instead of downloading it again.
                    if (!m_Bundles.ContainsKey(dependency))
                    {
                        m_Bundles.Add(dependency, new LoadedAssetbundle(null));
                        // The base path follows the manifest chosen for this bundle, so a bundle
                        // whose newer hash is on the server is fetched from the server.
                        string urlDep = ((manifest == m_LocalManifest) ? m_LocalPath : m_ServerPath) + dependency;
                        // Passing the manifest hash lets Unity reuse a cached copy with that hash
                        // and download only when it differs.
                        using (WWW www = WWW.LoadFromCacheOrDownload(urlDep, manifest.GetAssetBundleHash(dependency)))
                        {
                            yield return www;
                            if (!string.IsNullOrEmpty(www.error))
                            {
                                Debug.Log(www.error);
                                // Release anyone waiting on the placeholder and drop it so a later request can retry.
                                m_Bundles[dependency].m_IsLoaded = true;
                                m_Bundles.Remove(dependency);
                            }
                            else
                            {
                                m_Bundles[dependency].m_AssetBundle = www.assetBundle;
                                m_Bundles[dependency].m_IsLoaded = true;
                            }
                        }
                    }
                    else
                    {
                        // A bundle already listed gains one reference and the coroutine waits for
                        // the pending download, so callers resume only after every bundle in the
                        // chain has finished.
                        LoadedAssetbundle pending = m_Bundles[dependency];
                        pending.m_ReferencedCount += 1;
                        // Monobehaviour not alway declare loaded right after the download get completed need to wait one frame.
                        while (!pending.m_IsLoaded)
                            yield return null;
                    }
                }
            }
        }
        /// <summary>
        /// Walks dependencies in the same order as loading and drops one reference from each listed
        /// bundle. A bundle whose count reaches zero waits for any pending download, is unloaded
        /// and is removed from m_Bundles. forceUnload is passed to AssetBundle.Unload, where true
        /// also destroys objects already loaded from the bundle.
        /// </summary>
        private IEnumerator UnLoadAssetBundleCoroutine(string bundleName, bool forceUnload)
        {
            // Nothing happens for a name that was never loaded.
            if (m_Bundles.ContainsKey(bundleName))
            {
                // Each unload keeps its own list, so overlapping unloads do not disturb each other.
                List<string> dependencies = new List<string>();
                dependencies.Add(bundleName);

                for (int index = 0, count = dependencies.Count; index < count;)
                {
                    string dependency = dependencies[index];

                    AssetBundleManifest manifest = GetManifest(dependency);

                    bool added = false;
                    string[] AllDependencies = manifest.GetDirectDependencies(dependency);
                    foreach (string _dep in AllDependencies)
                    {
                        if (!dependencies.Contains(_dep))
                        {
                            added = true;
                            dependencies.Insert(index, _dep);
                            ++count;
                        }
                    }

                    if (!added)
                    {
                        ++index;

                        if (m_Bundles.ContainsKey(dependency))
                        {
                            LoadedAssetbundle bundle = m_Bundles[dependency];
                            if (--bundle.m_ReferencedCount == 0)
                            {
                                while (!bundle.m_IsLoaded)
                                    yield return null;

                                if (bundle.m_AssetBundle != null)
                                {
                                    bundle.m_AssetBundle.Unload(forceUnload);
                                    m_Bundles.Remove(dependency);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Waits for each entry's download to finish, then unloads it regardless of its reference
        /// count and removes it. Only entries present at the start are handled; bundles requested
        /// meanwhile stay listed.
        /// </summary>
        private IEnumerator UnLoadAllAssetBundleCoroutine(bool forceUnload)
        {
            foreach (KeyValuePair<string, LoadedAssetbundle> entry in new List<KeyValuePair<string, LoadedAssetbundle>>(m_Bundles))
            {
                while (!entry.Value.m_IsLoaded)
                    yield return null;

                if (entry.Value.m_AssetBundle != null)
                    entry.Value.m_AssetBundle.Unload(forceUnload);

                LoadedAssetbundle current;
                if (m_Bundles.TryGetValue(entry.Key, out current) && current == entry.Value)
                    m_Bundles.Remove(entry.Key);
            }
        }
        // Debug purpose 
        public Dictionary<string, LoadedAssetbundle> GetDebugAssetbundles()
        {
            // Returns the live dictionary itself, so changes made through it change the manager's
            // state.
            return m_Bundles;
        }
    }
}
