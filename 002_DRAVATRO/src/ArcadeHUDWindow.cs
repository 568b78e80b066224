/*
 * Runs the in-game HUD. Start schedules a chain in which camera position updates begin after
 * DELAY_BEFORE_CAMERA_UPDATE_ACTIVATION and the instruction popup opens
 * DELAY_BEFORE_INSTRUCTION_POPUP later. The HUD canvas starts fully transparent and fades in only
 * once the popup has opened and ActivateFadeIn has been called. Join, respawn, death, jackpot and
 * quit events all rerun Setup, which refreshes each PlayerHUD's active and alive state. Threat
 * changes are forwarded to the music as a level, and OnDestroy removes exactly the listeners Start
 * adds.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using DRAVATRO;
using GarleRex;

public class ArcadeHUDWindow : BaseWindow
{
    public enum BaseMessage
    {
        HideHUD = 0,
        ShowHudMessage
    }

    [SerializeField] private TextMeshProUGUI m_Timer;
    [SerializeField] private TextMeshProUGUI m_RoadNumber;
    [SerializeField] private TextMeshProUGUI m_ThreatLevel;
    [SerializeField] private CanvasGroup m_HudCanvasGroup;
    [SerializeField] private GameObject m_PauseQueue;
    public GameObject m_HudGO;

    public List<PlayerHUD> m_ListPlayerHud;

    public enum HUDMessageType
    {
        Success = 0,
        Failed,
        ActBegin,
        ActComplete,
        ShotTarget
    }

    /// <summary>
    /// Only ActivateFadeIn sets this, and it is cleared once alpha reaches 1.
    /// </summary>
    bool m_FadingIn = false;
    private float m_ElapsedTime = 0;
    
    private bool m_Paused;
    private bool m_InstructionDisplayed;

    /// <summary>
    /// Both delays feed this.Invoke one after the other, so the popup opens 5 + 1 = 6 after Start.
    /// </summary>
    const float DELAY_BEFORE_CAMERA_UPDATE_ACTIVATION = 5;
    const float DELAY_BEFORE_INSTRUCTION_POPUP = 1;

    /// <summary>
    /// This is the Lerp factor per frame: at 60 fps, 8 / 60 ≈ 0.13 of the remaining gap to 1 closes
    /// each frame. Lerp alone only approaches 1, so FADE_IN_THRESHOLD is the tolerance at which
    /// alpha is snapped to exactly 1.
    /// </summary>
    const float FADE_IN_SPEED = 8;
    const float FADE_IN_THRESHOLD = 0.01f;

    protected override void Awake()
    {
        base.Awake();

        m_HudCanvasGroup.alpha = 0;
    }

    private void OnDestroy()
    {
        EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerJoined.ToString(), PlayerJoin);
        EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerRespawn.ToString(), PlayerRespawn);
        EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerDeath.ToString(), PlayerDeath);
        EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerJackpot.ToString(), PlayerJackpot);
        EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerQuit.ToString(), PlayerQuit);

        // Guarded so teardown does not touch Instance when no ThreatManager exists any more.
        if (Singleton<ThreatManager>.Exists())
        {
            Singleton<ThreatManager>.Instance.OnThreatChange -= SetThreatLevel;
        }
    }

    void Start()
    {
        Setup();
        m_PauseQueue.SetActive(false);
        EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerJoined.ToString(), PlayerJoin);
        EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerRespawn.ToString(), PlayerRespawn);
        EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerDeath.ToString(), PlayerDeath);
        EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerJackpot.ToString(), PlayerJackpot);
        EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerQuit.ToString(), PlayerQuit);

        Singleton<ThreatManager>.Instance.OnThreatChange += SetThreatLevel;
        // Sends the current level once, so the music matches it without waiting for the next
        // change.
        SetThreatLevel();

        this.Invoke(ActivateCameraUpdate, DELAY_BEFORE_CAMERA_UPDATE_ACTIVATION);
    }
    public PlayerHUD GetPlayerHUD(ID i_ID)
    {
        // The list is indexed by the ID's int value, so its order must match the ID values.
        return m_ListPlayerHud[(int)i_ID];
    }

    private void ActivateCameraUpdate()
    {
        CameraController.Instance.PositionIsUpdating = true;
        this.Invoke(DisplayInstructionPopup, DELAY_BEFORE_INSTRUCTION_POPUP);
    }

    private void DisplayInstructionPopup()
    {
        Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.InstructionPopup, null);
        m_InstructionDisplayed = true;
    }

    protected override void Update()
    {
        base.Update();

        // Until the popup has opened, fading is held back even if ActivateFadeIn was already
        // called; base.Update still runs every frame.
        if (!m_InstructionDisplayed)
        {
            return;
        }

        FadeIn();
    }

    public void ActivateFadeIn() => m_FadingIn = true;

    private void FadeIn()
    {
        if (!m_FadingIn)
        {
            return;
        }

        m_HudCanvasGroup.alpha = Mathf.Lerp(m_HudCanvasGroup.alpha, 1, FADE_IN_SPEED * Time.deltaTime);
        if (m_HudCanvasGroup.alpha.ApproximateTo(1, FADE_IN_THRESHOLD))
        {
            m_HudCanvasGroup.alpha = 1;

            m_FadingIn = false;
        }
    }

    public void AnimOUT()
    {
        GetComponent<Animator>().SetTrigger("WindowOUT");
    }

    private void Pause()
    {
        m_Paused = !m_Paused;
        // With timeScale 0, Time.deltaTime is 0, so FadeIn makes no progress while paused.
        Time.timeScale = m_Paused ? 0.0f : 1.0f;
        
        m_PauseQueue.SetActive(m_Paused);
    }

    private void Setup()
    {
        StartCoroutine(SetupRoutine());
    }

    IEnumerator SetupRoutine()
    {
        // problem where some time, some infos are not 100% sure it is setup as it might interact with ArcadeManager on Awake
        // so wait a frame to be sure
        yield return null;

        // Each player event starts its own routine, and every one re-reads ArcadeManager and
        // GameData after its frame wait, so overlapping runs end on current values.
        for (int i = 0; i < m_ListPlayerHud.Count; i++)
        {
            bool active = Singleton<ArcadeManager>.Instance.IsPlayerPlaying(m_ListPlayerHud[i].m_ID);
            bool life = Singleton<GameData>.Instance.IsMonsterAlive(m_ListPlayerHud[i].m_ID);

            m_ListPlayerHud[i].SetActive(active, life);
        }
    }

    private void PlayerDeath(ID i_ID)
    {
        Setup();
    }

    private void PlayerJackpot(ID i_ID)
    {
        Setup();
    }

    private void PlayerQuit(ID i_ID)
    { 
        Setup();
    }

    private void PlayerRespawn(ID i_ID)
    {
        Setup();
    }

    private void PlayerJoin(ID i_ID)
    {
        Setup();
    }

    private void HideHUD(bool i_Hide)
    {
        m_HudGO.SetActive(!i_Hide);
    }

    private void SetThreatLevel()
    {
        int threat = 0;
        if (Singleton<ArcadeGameplayManager>.Instance.GameStarted)
        {
            // The value 0 means the game has not started, so threat index 0 is sent as 1, index 1
            // as 2, and so on.
            threat = Singleton<ThreatManager>.Instance.CurrentThreatIndex + 1;
        }

        EventManager<int>.TriggerEvent(MusicManager.BaseMessage.Treat.ToString(), threat);
    }
}
