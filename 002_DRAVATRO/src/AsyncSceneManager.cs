/*
 * Replaces the running scene with another in the background, step by step. It loads with
 * activation held back, waits until the caller allows activation, switches the active scene, hides
 * the old camera and root objects, then frees unused assets. A state machine ticked through
 * UpdateManager records the current step, and events report start, readiness, completion and
 * failure. Requests made while a change is running are queued, with only the latest kept, and the
 * queued one starts half a second after the finish event. A timeout counts down each frame and
 * applies only to the loading step.
 */
using System.Collections.Generic;
using DRAVATRO;
using GarleRex;

public class AsyncSceneManager : Singleton<AsyncSceneManager>
{
    public enum Error
    {
        None,
        Timeout,
        InvalidScene
    }

    public enum States
    {
        Idle,
        LoadingNew,
        WaitingActivation,
        DisablingOld,
        EnablingNew,
        ClosingOld
    }

    public event System.Action SceneChangeStarted;
    public event System.Action SceneChangeReady;
    public event System.Action SceneChangeFinished;
    public event System.Action<Error> SceneChangeFailed;
    
    /// <summary>
    /// Unity's async load stops reporting progress at 0.9 while allowSceneActivation is false.
    /// Reaching this value means the scene is loaded and is only waiting for activation.
    /// </summary>
    private const float SCENE_READY_TO_BE_ACTIVATED = 0.9f;

    private UnityEngine.Coroutine m_ChangeSceneCoroutine;

    private bool m_ReadyToActivate;
    private float m_Timeout;
    private UnityEngine.SceneManagement.Scene m_NewScene;
    private StateMachine m_StateMachine;

    private SceneID.ID m_CurrentScene;
    private SceneID.ID m_TargetScene;
    private List<UnityEngine.GameObject> m_RootGOCache = new List<UnityEngine.GameObject>();
    /// <summary>
    /// Holds one queued request. A newer request overwrites it, and None means nothing is waiting.
    /// </summary>
    private SceneID.ID m_NextSceneInLine;

    public string CurrentStateName { get { return ((States) m_StateMachine.CurrentState).ToString(); } }
    public SceneID.ID CurrentScene { get { return m_CurrentScene; } set { m_CurrentScene = value; } }
    public string CurrentSceneName { get { return m_CurrentScene.ToString(); } }
    public string TargetSceneName { get { return m_TargetScene.ToString(); } }
    public bool IsWaitingActivation { get { return m_StateMachine.CurrentState == (uint) AsyncSceneManager.States.WaitingActivation; } }

    public void Start()
    {
        InitializeSM();
    }

    private void InitializeSM()
    {
        m_StateMachine = new StateMachine();
        m_StateMachine.AddState((uint)AsyncSceneManager.States.Idle);
        m_StateMachine.AddState((uint)AsyncSceneManager.States.LoadingNew);
        m_StateMachine.AddState((uint)AsyncSceneManager.States.WaitingActivation);
        m_StateMachine.AddState((uint)AsyncSceneManager.States.DisablingOld);
        m_StateMachine.AddState((uint)AsyncSceneManager.States.EnablingNew);
        m_StateMachine.AddState((uint)AsyncSceneManager.States.ClosingOld);
        UpdateManager.Instance.RegisterListener(OnUpdateStateMachine);
        m_StateMachine.SetState((uint)AsyncSceneManager.States.Idle);
    }

    private void OnUpdateStateMachine()
    {
        m_StateMachine.OnUpdate();
    }

    public override void OnDestroy()
    {
        // UpdateManager may already be gone during shutdown, so the listeners are removed only if
        // it still exists.
        if (UpdateManager.Exists())
        {
            UpdateManager.Instance.UnregisterListener(OnUpdateTimeout);
            UpdateManager.Instance.UnregisterListener(OnUpdateStateMachine);
        }
       
        if (m_StateMachine != null)
        {
            m_StateMachine.Destroy();
        }

        base.OnDestroy();
    }

    /// <summary>
    /// A request for None is dropped. While a change is running or about to run, the new scene is
    /// queued instead, unless it is the one already loading. A request for the current scene is
    /// ignored. The default timeout of float.MaxValue never runs out in practice.
    /// </summary>
    public void ChangeScene(SceneID.ID i_SceneId, bool i_AutoActivate = true, float i_Timeout = float.MaxValue)
    {
        if (i_SceneId == SceneID.ID.None)
        {
            return;
        }

        if (m_ChangeSceneCoroutine != null || m_StateMachine.CurrentState != (uint) AsyncSceneManager.States.Idle || m_StateMachine.NextState != (uint) AsyncSceneManager.States.Idle)
        {
            if (i_SceneId == m_TargetScene)
            {
                return;
            }

            m_NextSceneInLine = i_SceneId;
            return;
        }

        if (i_SceneId == m_CurrentScene)
        {
            return;
        }

        m_TargetScene = i_SceneId;
        m_StateMachine.SetState((uint)AsyncSceneManager.States.LoadingNew);
        SceneChangeStarted.Call();
        // With i_AutoActivate false, the coroutine stops at WaitingActivation until Activate is
        // called.
        m_ReadyToActivate = i_AutoActivate;
        m_Timeout = i_Timeout;
        UpdateManager.Instance.RegisterListener(OnUpdateTimeout);
        m_ChangeSceneCoroutine = StartCoroutine(ChangeSceneCoroutine(i_SceneId.ToString()));
    }

    private void OnUpdateTimeout()
    {
        m_Timeout -= UnityEngine.Time.deltaTime;
        if(m_Timeout <= 0f)
            UpdateManager.Instance.UnregisterListener(OnUpdateTimeout);
    }

    private System.Collections.IEnumerator ChangeSceneCoroutine(string i_SceneName)
    {
        var oldScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
        var oldMainCamera = UnityEngine.Camera.main;

        if (oldMainCamera != null)
        {
            // Untagging the old camera keeps Camera.main from returning it once the new scene's
            // camera exists.
            oldMainCamera.tag = "Untagged";
        }

        UnityEngine.Debug.Log("Loading " + m_TargetScene.ToString());
        var load = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(i_SceneName, UnityEngine.SceneManagement.LoadSceneMode.Single);
        load.allowSceneActivation = false;

        while (load.progress < SCENE_READY_TO_BE_ACTIVATED)
        {
            // OnUpdateTimeout decrements m_Timeout each frame. This check is the only place where
            // it fails a change.
            if (m_Timeout <= 0f)
            {
                StopChange(AsyncSceneManager.Error.Timeout);
                yield break;
            }

            yield return null;
        }

        // Loading is done, so the timeout no longer applies from here on.
        UpdateManager.Instance.UnregisterListener(OnUpdateTimeout);
        m_StateMachine.SetState((uint)AsyncSceneManager.States.WaitingActivation);
        UnityEngine.Debug.Log("Waiting for m_ReadyToActivate");
        SceneChangeReady.Call();

        while (m_ReadyToActivate == false)
        {
            yield return null;
        }

        load.allowSceneActivation = true;
        
        while (load.isDone == false)
        {
            yield return null;
        }

        m_StateMachine.SetState((uint)AsyncSceneManager.States.DisablingOld);
        if (oldMainCamera != null)
        {
            oldMainCamera.gameObject.SetActive(false);
        }

        m_RootGOCache.Clear();
        // The old root objects are deactivated only if the old scene is still valid after the
        // single-mode load.
        if (oldScene.IsValid())
        {
            oldScene.GetRootGameObjects(m_RootGOCache);
            m_RootGOCache.ForEach(go => go.SetActive(false));
        }

        UnityEngine.Debug.Log("Deactivating Camera.main and " + m_CurrentScene.ToString() + "'s GameObjects");

        m_NewScene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(i_SceneName);
        if (m_NewScene.name == null)
        {
            StopChange(AsyncSceneManager.Error.InvalidScene);
            yield break;
        }

        m_StateMachine.SetState((uint)AsyncSceneManager.States.EnablingNew);
        UnityEngine.SceneManagement.SceneManager.SetActiveScene(m_NewScene);
        UnityEngine.Debug.Log("Activating " + m_TargetScene.ToString());
        
        // On the very first change there is no old scene to clean up, so the change ends here
        // without unloading assets.
        if(m_CurrentScene == SceneID.ID.None)
        {
            FinishSceneChange();
            yield break;
        }
        
        m_StateMachine.SetState((uint)AsyncSceneManager.States.ClosingOld);
        UnityEngine.Debug.Log("Unloading " + m_CurrentScene.ToString());
        UnityEngine.Debug.Log("100% deactivated");
        while (load.isDone == false)
        {
            yield return null;
        }

        // The same variable now tracks the unused-asset unload. The garbage collection after it
        // runs once that unload is complete.
        load = UnityEngine.Resources.UnloadUnusedAssets();
        while (load.isDone == false)
        {
            yield return null;
        }

        UnityEngine.Debug.Log("Unused assets unloaded");
        System.GC.Collect();
        FinishSceneChange();
    }

    /// <summary>
    /// The state returns to Idle and the coroutine handle is cleared here, so a queued request can
    /// start. The finish event itself is raised one frame later.
    /// </summary>
    private void FinishSceneChange()
    {
        m_CurrentScene = m_TargetScene;
        m_TargetScene = SceneID.ID.None;
        StartCoroutine(CallFinishAfterFrame());
        m_StateMachine.SetState((uint)AsyncSceneManager.States.Idle);
        m_ChangeSceneCoroutine = null;
        UnityEngine.Debug.Log("Scene change done!");
    }

    private System.Collections.IEnumerator CallFinishAfterFrame()
    {
        yield return null;
        SceneChangeFinished.Call();
        // Waits half a second after the finish event before starting the queued scene. ChangeScene
        // ignores it if it matches the scene that is now current.
        yield return new UnityEngine.WaitForSeconds(0.5f);
        if (m_NextSceneInLine != SceneID.ID.None)
        {
            ChangeScene(m_NextSceneInLine, true, float.MaxValue);
            m_NextSceneInLine = SceneID.ID.None;
        }
    }

    /// <summary>
    /// Stops the running change, returns to Idle with no target so later requests run, and raises
    /// SceneChangeFailed for any error other than None.
    /// </summary>
    private void StopChange(Error i_Error)
    {
        UpdateManager.Instance.UnregisterListener(OnUpdateTimeout);
        StopCoroutine(m_ChangeSceneCoroutine);
        m_ChangeSceneCoroutine = null;
        m_TargetScene = SceneID.ID.None;
        m_StateMachine.SetState((uint)AsyncSceneManager.States.Idle);

        if (i_Error != AsyncSceneManager.Error.None)
        {
            SceneChangeFailed.Call(i_Error);
        }
    }

    /// <summary>
    /// Lets a change waiting at WaitingActivation continue. If called earlier, the coroutine passes
    /// that step without stopping.
    /// </summary>
    public void Activate()
    {
        m_ReadyToActivate = true;
    }
}
