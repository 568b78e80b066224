/*
 * Runs a queue of coroutine steps one at a time while the loading window is shown, then closes the
 * window. Start builds the queue from static hooks that callers set before the window opens. These
 * are static operations, one-shot operations, an optional scene change preceded by a switch to the
 * Navigation scene, a wait that tops the display up to a minimum time, and an optional window to
 * open first or last. WindowIdle starts the head step only when none is running, and
 * PerformNextStep removes that step once it has finished.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DRAVATRO
{
    public sealed class LoadingWindow : BaseWindow
    {
        /// <summary>
        /// Signature of a queued step; a multicast instance is split into its single targets, and
        /// each one runs as its own step.
        /// </summary>
        public delegate IEnumerator LoadingOperation();
        public static WindowID.ID m_NextWindow = WindowID.ID.None;
        public static SceneID.ID m_NextScene = SceneID.ID.None;
        public static bool m_AddWindowBefore = false;
        /// <summary>
        /// Never cleared here, so these steps run again in every later loading window, unlike
        /// m_LoadingOperations, which is emptied once copied.
        /// </summary>
        public static LoadingOperation m_StaticLoadingOperations;
        /// <summary>
        /// Bundles loaded for the current scene; they are unloaded when the next scene is loaded.
        /// </summary>
        public static List<string> m_OldAssetbundleList = new List<string>();
        public static LoadingOperation m_LoadingOperations;

        [SerializeField]
        [Header("Loading Window")]
        private float m_MinimumDisplayTime = 2.0f;
        private float m_Timer = 0.0f;
        private bool m_IsWaitingStep = false;
        /// <summary>
        /// Steps still to run; the head stays in the list until it completes.
        /// </summary>
        private LinkedList<LoadingOperation> m_OperationsToExcecute = new LinkedList<LoadingOperation>();
        private void Start()
        {
            m_Timer = 0.0f;

            if (m_StaticLoadingOperations != null)
                foreach (var item in m_StaticLoadingOperations.GetInvocationList())
                    m_OperationsToExcecute.AddLast((LoadingOperation)item);

            if (m_LoadingOperations != null)
            {
                foreach (var item in m_LoadingOperations.GetInvocationList())
                    m_OperationsToExcecute.AddLast((LoadingOperation)item);

                m_LoadingOperations = null;
            }

            if (m_NextScene != SceneID.ID.None)
            {
                m_OperationsToExcecute.AddFirst(LoadEmptyLevel);

                m_OperationsToExcecute.AddLast(LoadNextScene);
            }

            // The wait comes after the scene load, so the time spent loading counts toward the
            // minimum.
            m_OperationsToExcecute.AddLast(WaitForEndOfMinimumTimer);

            // Resulting order with a scene, two operations A and B and m_AddWindowBefore set:
            // LoadNextWindow, LoadEmptyLevel, A, B, LoadNextScene, WaitForEndOfMinimumTimer;
            // without the flag, LoadNextWindow moves to the end.
            if (m_NextWindow != WindowID.ID.None)
            {
                if (m_AddWindowBefore == true)
                {
                    m_OperationsToExcecute.AddFirst(LoadNextWindow);
                }
                else
                {
                    m_OperationsToExcecute.AddLast(LoadNextWindow);
                }
            }

            m_IsWaitingStep = false;
        }

        protected override void WindowIdle()
        {
            // Counts from Start, including frames spent inside steps, which
            // WaitForEndOfMinimumTimer subtracts from the minimum.
            m_Timer += Time.deltaTime;

            // A step is still running; starting another here would run two steps at once.
            if (m_IsWaitingStep == true)
                return;

            // An empty queue means every step, including the minimum wait, has finished.
            if (m_OperationsToExcecute.Count > 0)
            {
                StartCoroutine(PerformNextStep());
            }
            else
                Close(false);
        }

        IEnumerator PerformNextStep()
        {
            m_IsWaitingStep = true;
            // The nested StartCoroutine waits for the step to end before the head is removed.
            yield return StartCoroutine(m_OperationsToExcecute.First.Value());
            m_OperationsToExcecute.RemoveFirst();
            m_IsWaitingStep = false;
        }

        IEnumerator LoadEmptyLevel()
        {
            // Single mode replaces the previous scene with the Navigation scene before
            // LoadNextScene swaps bundles.
            yield return SceneManager.LoadSceneAsync(SceneID.ID.Navigation.ToString(), LoadSceneMode.Single);
        }

        IEnumerator LoadNextScene()
        {
            // The scene name is the enum member name, so each SceneID.ID must match a scene name.
            string sceneName = m_NextScene.ToString();

            List<string> allAssets = null;
            // This optional per-scene asset lists the bundles the scene needs; without it no
            // bundles load and nothing is remembered for the next swap.
            var assetbundle = Resources.Load<Assetbundles.AssetbundleForScene>("AssetbundleForScene/" + sceneName);
            if (assetbundle != null)
            {
                allAssets = assetbundle.GetAllAssetbundleNames();
                for (int i = 0; i < allAssets.Count; i++)
                {
                    yield return AssetbundleManager.Instance.LoadAssetBundle(allAssets[i]);
                }
            }

            // The new bundles are loaded before the old list is unloaded.
            if (m_OldAssetbundleList != null && m_OldAssetbundleList.Count > 0)
            {
                for (int i = 0; i < m_OldAssetbundleList.Count; i++)
                {
                    yield return AssetbundleManager.Instance.UnLoadAssetBundle(m_OldAssetbundleList[i], true);
                }
            }
            // May be null, in which case the next scene change unloads nothing.
            m_OldAssetbundleList = allAssets;

            yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);

            AsyncSceneManager.Instance.CurrentScene = m_NextScene;
            // Reset so that a later loading window with no new request does not reload this scene.
            m_NextScene = SceneID.ID.None;

        }

        IEnumerator LoadNextWindow()
        {
            WindowManager.Instance.AddWindow(m_NextWindow);
            // Reset so that a later loading window does not reopen the same window.
            m_NextWindow = WindowID.ID.None;
            m_AddWindowBefore = false;
            yield break;
        }

        IEnumerator WaitForEndOfMinimumTimer()
        {
            // For example, a minimum of 2.0 with 0.6 seconds elapsed waits 1.4; past 2.0 there is
            // no wait.
            float timeToWait = m_MinimumDisplayTime - m_Timer;
            if (timeToWait > 0.0f)
                yield return new WaitForSeconds(timeToWait);
        }

    }
}
