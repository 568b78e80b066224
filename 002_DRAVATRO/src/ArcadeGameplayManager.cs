/*
 * Drives a single persistent state machine that moves the cabinet between the idle menu, a
 * self-playing demo, the intro cutscene, gameplay and the result screen, one state per frame
 * through Update. Coin events, operator menu open and close, and player key presses all feed the
 * same shared countdown (m_WaitTimer) and per-player ready flags, which the menu update turns into
 * a game start once the countdown reaches zero. Transitions between scenes go through fades and
 * the loading window, with m_QuitMenuToDemo and m_Loading guarding against starting a fade twice.
 * When started with integrationtests=true, a chain of coroutines plays attract and world runs
 * unattended, logs frame time and memory, and quits.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using DRAVATRO.Audio;
using System.Collections;
using System.IO;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine.Profiling;
using TMPro;
using DRAVATRO;

public class ArcadeGameplayManager : Singleton<ArcadeGameplayManager>
{
    #region typedef

    public enum BaseMessage
    {
        GameStart,
    }

    public enum State
    {
        MenuState,
        DemoState,
        TrailerState,
        ChooseWorld,
        IntroState,
        PlayState,
        IntegrationTest,
        ResultScreen,
        None
    }

    public delegate void GameStartAction();
    public delegate void GameOverAction();
    public delegate bool PlayerInputKey();

    #endregion

    /// <summary>
    /// Shortest countdown value (seconds) that RemoveTimeFromWaitTimer can leave, and the real-time
    /// delay AddCoint waits before crediting a player again.
    /// </summary>
    const float LOCKINPUTTIME = 0.1f;

    #region Members

    [HideInInspector]
    public string m_CurrentTimeForStats;
    /// <summary>
    /// Mirrors the state machine only for changes made through ChangeState; direct
    /// m_StateMachine.SetState calls in the test coroutines leave it unchanged.
    /// </summary>
    State m_CurrentState = State.MenuState;

    /// <summary>
    /// Whole-second part of m_WaitTimer from the previous frame, compared each frame so each
    /// countdown sound plays once per second instead of every frame.
    /// </summary>
    int m_WaitTimerRounded = 0;
    float m_GameTime = 0;

    [Header("ATTRACT MODE")]
    float m_AttractTimer = -1f;
    /// <summary>
    /// Ready-to-play countdown in seconds; -1 is the starting value, and coins, operator events and
    /// player joins reload it from GameSettings.
    /// </summary>
    float m_WaitTimer = -1f;

    /// <summary>
    /// Indexed by (int)ID for ID.One to ID.Three; true once a player has joined, so
    /// CheckForReadyPlayer does not charge or announce the same player twice.
    /// </summary>
    bool[] m_SetPlayerReady = new bool[3];
    bool m_SetPlayerOneReady = false;
    bool m_SetPlayerTwoReady = false;
    bool m_SetPlayerThreeReady = false;
    bool m_JackpotWon = false;
    bool m_WillEnterMenu = true;



    /// <summary>
    /// Set when a fade toward (or out of) the demo has begun, so the per-frame timer checks do not
    /// start a second fade; cleared by CancelDemo, LoadDemoMode, OnDemoStateExit and a menu
    /// fade-out that finds credit.
    /// </summary>
    public bool m_QuitMenuToDemo = false;
    bool m_DemoModeloaded = false;

    /// <summary>
    /// True from the start of a demo fade until the matching fade-in completes or CancelDemo runs.
    /// </summary>
    bool m_Loading;

    /// <summary>
    /// One entry per player slot, set to 0.25 s on join and lowered by Update every frame with no
    /// floor, so values keep going negative after expiry.
    /// </summary>
    float[] m_PressStartCooldowns = new float[4];
    float m_SecondsSinceLastBoardCheck = 0;

    public Transform m_CharacterContainer;
    public List<GameObject> m_CharacterPrefabs;

    GameStartAction m_OnGameStart = null;
    GameOverAction m_OnGameOver = null;

    StateMachine m_StateMachine = null;
    public SceneID.ID m_CheatScene = SceneID.ID.None;
    public SceneID.ID m_SelectScene = SceneID.ID.None;

    [SerializeField] float m_TrailerFrequency = 240f;

    public Action<ID> m_OnPlayerReady;
    public Action<float> m_OnAttractTimerChange;
    public Action m_OnPlayerReset;

    /// <summary>
    /// Remembers players who pressed their key during the demo in free play, so they are rejoined
    /// automatically in the menu after the demo's exit clears m_SetPlayerReady; cleared in
    /// OnMenuStateExit.
    /// </summary>
    bool[] m_FreeModeJoined = new bool[3];

    public SceneID.ID m_DemoScene = SceneID.ID.None;

    #endregion

    #region Properties

    public float[] PressStartCooldowns { get { return m_PressStartCooldowns; } }
    public bool DemoModeloaded { get { return m_DemoModeloaded; } }

    public State CurrentState
    {
        get { return m_CurrentState; }

    }

    public GameStartAction OnGameStart
    {
        get { return m_OnGameStart; }
        set { m_OnGameStart = value; }
    }

    public GameOverAction OnGameOver
    {
        get { return m_OnGameOver; }
        set { m_OnGameOver = value; }
    }

    public float GameTime
    {
        get { return m_GameTime; }
    }

    public bool JackpotWon
    {
        get { return m_JackpotWon; }
        set { m_JackpotWon = value; }
    }

    public bool Loading
    {
        get { return m_Loading; }
    }

    public bool GameStarted { get; set; } = false;

    #endregion

    public override void Awake()
    {
        // Must be set before base.Awake, which reads it to keep this object alive across the
        // Single-mode scene loads used by the demo.
        m_DontDestroyOnLoad = true;
        base.Awake();
        // Arguments are read before InitSM because InitSM checks m_IntegrationTestMode to decide
        // whether to start the test coroutine.
        AnalyseArguments();
        InitSM();
    }

    void Update()
    {
        if (m_StateMachine != null)
        {
            m_StateMachine.OnUpdate();
        }
        else
        {
            // Rebuilds the state machine lazily if it is missing, which also re-enters MenuState
            // and runs its enter callback again.
            InitSM();
        }
        for (int cPressStartCnt = 0; cPressStartCnt < m_PressStartCooldowns.Length; cPressStartCnt++)
        {
            m_PressStartCooldowns[cPressStartCnt] -= Time.deltaTime;
        }
    }

    void InitSM()
    {
        // Each state registers LOAD (enter), UPDATE (per frame) and UNLOAD (exit) callbacks;
        // ResultScreen and None have none, so nothing runs per frame while they are active.
        m_StateMachine = new StateMachine();

        m_StateMachine.AddState((int)State.MenuState);
        m_StateMachine.AddCallback((int)State.MenuState, StateMachine.CallbackType.LOAD, OnMenuStateEnter);
        m_StateMachine.AddCallback((int)State.MenuState, StateMachine.CallbackType.UNLOAD, OnMenuStateExit);
        m_StateMachine.AddCallback((int)State.MenuState, StateMachine.CallbackType.UPDATE, OnMenuStateUpdate);

        m_StateMachine.AddState((int)State.DemoState);
        m_StateMachine.AddCallback((int)State.DemoState, StateMachine.CallbackType.LOAD, OnDemoStateEnter);
        m_StateMachine.AddCallback((int)State.DemoState, StateMachine.CallbackType.UPDATE, OnDemoStateUpdate);
        m_StateMachine.AddCallback((int)State.DemoState, StateMachine.CallbackType.UNLOAD, OnDemoStateExit);

        m_StateMachine.AddState((int)State.ChooseWorld);
        m_StateMachine.AddCallback((int)State.ChooseWorld, StateMachine.CallbackType.LOAD, OnChooseWorldEnter);
        m_StateMachine.AddCallback((int)State.ChooseWorld, StateMachine.CallbackType.UPDATE, OnChooseWorldUpdate);

        m_StateMachine.AddState((int)State.IntroState);
        m_StateMachine.AddCallback((int)State.IntroState, StateMachine.CallbackType.LOAD, OnIntroEnter);
        m_StateMachine.AddCallback((int)State.IntroState, StateMachine.CallbackType.UPDATE, OnIntroUpdate);
        m_StateMachine.AddCallback((int)State.IntroState, StateMachine.CallbackType.UNLOAD, OnIntroExit);

        m_StateMachine.AddState((int)State.PlayState);
        m_StateMachine.AddCallback((int)State.PlayState, StateMachine.CallbackType.LOAD, OnPlayStateEnter);
        m_StateMachine.AddCallback((int)State.PlayState, StateMachine.CallbackType.UPDATE, OnPlayStateUpdate);
        m_StateMachine.AddCallback((int)State.PlayState, StateMachine.CallbackType.UNLOAD, OnPlayStateExit);

        m_StateMachine.AddState((int)State.ResultScreen);

        m_StateMachine.AddState((int)State.None);

        // The test coroutine is started before the first SetState, so it begins while the state
        // machine is already built.
        if (m_IntegrationTestMode)
        {
            InitIntegrationTest();
        }
        m_StateMachine.SetState((int)State.MenuState);
    }

    /// <summary>
    /// The only path that keeps CurrentState in step with the state machine; the mirror changes at
    /// once, the machine's exit and enter callbacks run on its next Update.
    /// </summary>
    public void ChangeState(State newState)
    {
        m_StateMachine.SetState((int)newState);
        m_CurrentState = newState;
    }

    #region Argument Analyser

    void AnalyseArguments()
    {
        string[] cArgsCmd = System.Environment.GetCommandLineArgs();

        // The first argument is the executable path, so with one or fewer entries no option was
        // given and all defaults stay as they are.
        if (cArgsCmd.Length <= 1)
        {
            return;
        }

        m_IntegrationTestMode = false;
        m_World = new List<int>();
        // Integer Random.Range excludes the upper bound, so the test uses 1 to 3 bots, one per seat.
        m_NbBot = UnityEngine.Random.Range(1, 4);
        for (int cArgCnt = 1; cArgCnt < cArgsCmd.Length; cArgCnt++)
        {
            // Options are lowercased and split on '=', so "World=2" becomes ["world","2"]; an
            // argument with no '=' or with more than one is skipped.
            string[] cArg = cArgsCmd[cArgCnt].ToLower().Split('=');
            if (cArg.Length == 2)
            {
                switch (cArg[0])
                {
                    case "integrationtests":
                        if (cArg[1] == "true")
                        {
                            m_IntegrationTestMode = true;
                        }
                        break;
                    case "world":
                        // Int32.Parse throws FormatException on a non-numeric value such as
                        // world=abc, which leaves Awake before InitSM runs.
                        m_World.Add(Int32.Parse(cArg[1]));
                        break;
                    case "loop":
                        if (cArg[1] == "true")
                        {
                            m_LoopIntegrationTest = true;
                        }
                        break;
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Clears the local join flags for all three players and then the ready state kept by
    /// ArcadeManager.
    /// </summary>
    public void ResetPlayers()
    {
        m_SetPlayerReady[(int)ID.One] = false;
        m_SetPlayerReady[(int)ID.Two] = false;
        m_SetPlayerReady[(int)ID.Three] = false;

        ArcadeManager.Instance.ResetPlayers();
    }

    public void ResetPlayers(ID i_ID)
    {
        m_SetPlayerReady[(int)i_ID] = false;
    }

    public bool IsPlayerReady(ID i_ID)
    {
        return m_SetPlayerReady[(int)i_ID];
    }

    public void ReleaseRT()
    {
        // FindObjectsOfTypeAll also returns textures not referenced by any loaded scene, so
        // leftover temporary buffers are found and released before the collection.
        RenderTexture[] cRenderTextures = (RenderTexture[])UnityEngine.Resources.FindObjectsOfTypeAll(typeof(RenderTexture));
        for (int i = 0; i < cRenderTextures.Length; i++)
        {
            if (cRenderTextures[i].name.StartsWith("TempBuffer"))
            {
                RenderTexture.ReleaseTemporary(cRenderTextures[i]);
            }
        }
        System.GC.Collect();
    }

    /// <summary>
    /// Runs on every return to the menu, including after the demo, the cheat return and the result
    /// screen.
    /// </summary>
    void OnMenuStateEnter()
    {
        ReleaseRT();
        ArcadeManager.Instance.CheckNewJerseySetting();
        ArcadeManager.Instance.CheckTicketFeeder();
        WindowManager.Instance.RemoveWindow(WindowID.ID.HUDWindow);
        WindowManager.Instance.AddWindow(WindowID.ID.AttractModeWindow);

        // Coin, operator popup and clear-credit callbacks are registered here on each menu entry.
        ArcadeManager.Instance.RegisterCoinReceived(OnCoinAdded);
        ArcadeManager.Instance.m_InAttractMode = true;

        OperatorMenu.Instance.RegisterOperatorPopupClose(OnOperatorClosed);
        OperatorMenu.Instance.RegisterOperatorPopupOpen(OnOperatorOpen);

        OperatorMenu.Instance.RegisterClearCredits(OnClearCredits);

        OperatorMenu.Instance.ChangeAudioVolume();

        // Starts the idle countdown that MenuIdleUpdate decrements before switching to the demo.
        m_AttractTimer = GameSettings.Instance.m_MainMenuIdleDuration;

        ArcadeManager.Instance.CheckIfPlayerIsReady();
        // The board check waits one frame through DelayCheckBoard instead of running during the
        // state change.
        StartCoroutine(DelayCheckBoard());

        // LEDs restart only on the first menu entry and after ExitResultScreen sets the flag
        // again, so a demo-to-menu return keeps the running attract animation.
        if (m_WillEnterMenu)
        {
            PlayLEDAnimation();
        }
        m_WillEnterMenu = false;

        // Assets unloaded by the previous scene are freed on menu entry, after the temporary
        // render textures were released.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    public void PlayLEDAnimation()
    {
        LEDManager.Instance.StopAllLEDAnimations();
        LEDManager.Instance.SetLEDAnimation();
        LEDManager.Instance.PlayLEDAnimation(LEDManager.Instance.sLedAttractRight, LEDManager.PlaybackMode.PBM_LOOP, 0, 1, null);
        LEDManager.Instance.PlayLEDAnimation(LEDManager.Instance.sLedAttractLeft, LEDManager.PlaybackMode.PBM_LOOP, 0, 1, null);
        LEDManager.Instance.PlayLEDAnimation(LEDManager.Instance.sLedIdleDesk, LEDManager.PlaybackMode.PBM_LOOP, 0, 1, null);
    }

    /// <summary>
    /// Waits one frame, then asks ArcadeManager to check the board; used on menu entry and every
    /// two seconds of play.
    /// </summary>
    IEnumerator DelayCheckBoard()
    {
        yield return null;
        ArcadeManager.Instance.CheckBoard();
    }
        

    void OnMenuStateUpdate()
    {
        ArcadeManager.Instance.CheckTicketFeeder();

        // Readiness is checked first so a player who joins this frame already moves the menu from
        // the idle branch to the countdown branch.
        CheckForReadyPlayers();
        if (! ArcadeManager.Instance.IsAnyPlayerReady())
        {
            MenuIdleUpdate();
        }
        else
        {
            MenuPlayerReadyUpdate();
        }
    }

    /// <summary>
    /// Runs only while no player is ready; counts the idle time down and starts a fade to the demo
    /// when it expires.
    /// </summary>
    void MenuIdleUpdate()
    {
        if (OperatorMenu.Instance.m_IsOperatorActive || ArcadeManager.Instance.ArcadeError != ArcadeManager.ErrorType.NONE)
        {
            return;
        }

        // The idle timer only decreases while no operator menu or level selector window is open,
        // the coin feeder is empty and there is no arcade error; otherwise it holds its value.
        if (!OperatorMenu.Instance.m_IsOperatorActive &&
            WindowManager.Instance.GetWindow(WindowID.ID.LevelSelectorWindow) == null &&
            ArcadeManager.Instance.IsCoinFeederEmpty() &&
            ArcadeManager.Instance.ArcadeError == ArcadeManager.ErrorType.NONE)
        {
            m_AttractTimer -= Time.deltaTime;
            // m_QuitMenuToDemo keeps the fade from being requested again on each frame after the
            // timer reaches zero.
            if (m_AttractTimer <= 0 && !m_QuitMenuToDemo)
            {
                m_QuitMenuToDemo = true;
                TransitionWindow.FadeOut(OnMenuFadeOutCompleted);
                m_Loading = true;
            }
        }
    }

    /// <summary>
    /// Checks credits again after the fade, since a coin or a join may have arrived during it; if
    /// someone has credit (paid) or is ready (free play) the menu stays active.
    /// </summary>
    void OnMenuFadeOutCompleted()
    {
        if ((!OperatorMenu.Instance.IsFreeGameMode &&
                ArcadeManager.Instance.GetPlayerCoinAmount(ID.One) == 0 &&
                ArcadeManager.Instance.GetPlayerCoinAmount(ID.Two) == 0 &&
                ArcadeManager.Instance.GetPlayerCoinAmount(ID.Three) == 0) ||
            (OperatorMenu.Instance.IsFreeGameMode && !ArcadeManager.Instance.IsAnyPlayerReady()))
        {
            ChangeState(State.DemoState);
        }
        else
        {
            m_AttractTimer = GameSettings.Instance.m_MainMenuIdleDuration;
            m_QuitMenuToDemo = false;
            TransitionWindow.FadeIn(OnMenuFadeINCompleted);
        }
    }

    /// <summary>
    /// Skips one second of the countdown but keeps it within 0.1 s and the full ready duration; for
    /// example with a timer of 0.5, the result is clamped from -0.5 up to 0.1, so the start still
    /// happens through the next menu update.
    /// </summary>
    public void RemoveTimeFromWaitTimer()
    {
        m_WaitTimer = Mathf.Clamp(m_WaitTimer - 1f, LOCKINPUTTIME, GameSettings.Instance.m_ReadyToPlayCountdownDuration);
    }

    /// <summary>
    /// Runs while at least one player is ready: publishes the countdown to listeners, counts it
    /// down, plays one tick per whole second and starts the intro when it ends.
    /// </summary>
    void MenuPlayerReadyUpdate()
    {
        if (ArcadeManager.Instance.ArcadeError != ArcadeManager.ErrorType.NONE)
        {
            return;
        }

        if (!ArcadeManager.Instance.FeederHasError() &&
            !OperatorMenu.Instance.m_IsOperatorActive && !AttractModeManager.Instance.InAttractMode)
        {
            if (m_OnAttractTimerChange != null)
            {
                m_OnAttractTimerChange(m_WaitTimer);
            }
            bool cCanResetCountdown = false;

            // Keypad2 ends the countdown at once, except while the operator popup is open.
            if (Input.GetKeyDown(KeyCode.Keypad2) || cCanResetCountdown)
            {
                bool cIsOperatorPopup = WindowManager.Instance.GetWindow(WindowID.ID.OperatorPopup) != null;
                if (!cIsOperatorPopup)
                {
                    m_WaitTimer = 0;
                }
            }

            m_WaitTimer -= Time.deltaTime;

            // When the timer reaches zero the GameStart event fires before the switch to
            // IntroState, so listeners see it while the menu state is still current.
            if (m_WaitTimer != -1f && m_WaitTimer <= 0)
            {
                EventManager.TriggerEvent(BaseMessage.GameStart.ToString());
                ChangeState(State.IntroState);
            }
            //use rounded value to trigger once when counting down
            else if (m_WaitTimerRounded != Mathf.FloorToInt(m_WaitTimer))
            {
                // Example: a timer falling from 3.02 to 2.99 changes the floor from 3 to 2, so one
                // tick plays; when it drops below 1 the floor becomes 0 and the final countdown
                // sound plays instead.
                m_WaitTimerRounded = Mathf.FloorToInt(m_WaitTimer);

                if (m_WaitTimerRounded > 0)
                {
                    AudioManager.Instance.Play(AudioID_Global.ui_countdown, null);
                }
                else
                {
                    AudioManager.Instance.Play(AudioID_Global.ui_countdown_over, null);
                }
            }
        }
    }

    /// <summary>
    /// Polls each player's join key; called every frame from the menu, demo, world choice, intro
    /// and play updates, and also after a coin or cheat start.
    /// </summary>
    public void CheckForReadyPlayers()
    {
        CheckForReadyPlayer(ID.One);
        CheckForReadyPlayer(ID.Two);
        CheckForReadyPlayer(ID.Three);

        if (m_SetPlayerOneReady && !ArcadeManager.Instance.IsPlayerPlaying(ID.One))
        {
            m_SetPlayerOneReady = false;
        }

        if (m_SetPlayerTwoReady && !ArcadeManager.Instance.IsPlayerPlaying(ID.Two))
        {
            m_SetPlayerTwoReady = false;
        }
        if (m_SetPlayerThreeReady && !ArcadeManager.Instance.IsPlayerPlaying(ID.Three))
        {
            m_SetPlayerThreeReady = false;
        }
    }

    /// <summary>
    /// Skips players already marked ready; otherwise a player joins when, in paid mode,
    /// ArcadeManager allows them and their key is pressed, or in free play when their key is
    /// pressed or they already joined during the demo.
    /// </summary>
    void CheckForReadyPlayer(ID i_ID)
    {
        if (!m_SetPlayerReady[(int)i_ID])
        {
            if (((!OperatorMenu.Instance.IsFreeGameMode && ArcadeManager.Instance.m_PlayersCanJoin[i_ID]) && DRAVATROInputManager.Instance.GetPlayerKeyDown(i_ID)) ||
                ((OperatorMenu.Instance.IsFreeGameMode && DRAVATROInputManager.Instance.GetPlayerKeyDown(i_ID))) ||
                ((OperatorMenu.Instance.IsFreeGameMode && m_FreeModeJoined[(int)i_ID])))
            {
                // Nothing happens while the operator menu is active; the join is checked again on
                // a later frame.
                if (!OperatorMenu.Instance.m_IsOperatorActive)
                {
                    if (OperatorMenu.Instance.IsFreeGameMode)
                    {
                        // A free-play join during the demo stops attract mode and is remembered in
                        // m_FreeModeJoined, so after the demo ends and clears the flags the player
                        // is rejoined in the menu without pressing again.
                        if (m_StateMachine.CurrentState == (int)State.DemoState)
                        {
                            m_FreeModeJoined[(int)i_ID] = true;
                            AttractModeManager.Instance.StopAttractMode();
                        }
                        else
                        {
                            CancelDemo();
                        }

                        // Coins are decremented in free play as well as in paid mode.
                        ArcadeManager.Instance.DecrementCoins(i_ID);
                        SetPlayerReady(i_ID);
                        m_SetPlayerReady[(int)i_ID] = true;
                    }
                    else if (m_StateMachine.CurrentState != (int)State.DemoState)
                    {
                        ArcadeManager.Instance.DecrementCoins(i_ID);
                        SetPlayerReady(i_ID);
                        m_SetPlayerReady[(int)i_ID] = true;

                        CancelDemo();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Notifies listeners, starts the 0.25 s press-start cooldown for that slot and restarts the
    /// countdown, using the shorter or longer GameSettings duration depending on whether every
    /// player is already playing.
    /// </summary>
    void SetPlayerReady(ID i_PlayerID)
    {
        if (m_OnPlayerReady != null)
        {
            m_OnPlayerReady(i_PlayerID);
        }

        m_PressStartCooldowns[(int)i_PlayerID] = 0.25f;

        if (ArcadeManager.Instance.AllPlayerPlaying())
        {
            m_WaitTimer = GameSettings.Instance.m_AllReadyToPlayCountdownDuration;
        }
        else
        {
            m_WaitTimer = GameSettings.Instance.m_ReadyToPlayCountdownDuration;
        }
    }

    /// <summary>
    /// Ends the carry-over of free-play demo joins once the menu is left, so they do not carry into
    /// the next game.
    /// </summary>
    void OnMenuStateExit()
    {
        for (int i = 0; i < m_FreeModeJoined.Length; i++)
            m_FreeModeJoined[i] = false;
    }

    void OnDemoStateEnter()
    {
        AttractModeManager.Instance.LoadAttractMode();

        m_AttractTimer = GameSettings.Instance.m_AttractModeDuration;

        // Starts the demo at the threat amount stored for level index 1, so the self-playing game
        // does not begin at zero threat.
        int cThreatValue = ThreatManager.Instance.m_ThreatData.m_ThreatInfoByLevel[1].m_ThreatUnitsToIncreaseThreatLevel;
        ThreatManager.Instance.ThreatValue = cThreatValue;
        ThreatManager.Instance.GameStart = true;

        StartCoroutine(LoadDemoMode());
    }

    /// <summary>
    /// Loads the demo scene in Single mode, replacing the open scenes; this object survives because
    /// Awake marked it to persist.
    /// </summary>
    IEnumerator LoadDemoMode()
    {
        AsyncOperation cSceneLoad = SceneManager.LoadSceneAsync(m_DemoScene.ToString(), LoadSceneMode.Single);

        while (!cSceneLoad.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        m_DemoModeloaded = true;

        // Marks every slot ready in ArcadeManager so all characters are controlled by AI during
        // the demo; the local join flags stay false, so real players can still join.
        for (int cPlayerCnt = 0; cPlayerCnt < m_SetPlayerReady.Length; cPlayerCnt++)
        {
            ArcadeManager.Instance.SetPlayerReady((ID) cPlayerCnt);
        }

        WindowManager.Instance.AddWindow(WindowID.ID.DemoModeWindow);

        var cWindow = WindowManager.Instance.GetWindow(WindowID.ID.AttractModeWindow) as AttractModeWindow;
        if (cWindow != null)
            cWindow.CloseWindow();

        m_QuitMenuToDemo = false;

        // One frame passes after the scene and windows are set up before AI is switched on.
        yield return null;

        AIManager.Instance.SetAIActive(true);


        for (int i = 0; i < GameData.Instance.Monsters.Count; i++)
        {
            // Every monster is forced to level 2 with no level-up effect so the demo shows a set
            // difficulty.
            GameData.Instance.Monsters[i].MonsterLevel.ForceSetLevel_NoEffect(2);
        }


        EventManager<int>.TriggerEvent(MusicManager.BaseMessage.Treat.ToString(), 0);

        TransitionWindow.FadeIn(OnDemoFadeINCompleted);
        CameraController.Instance.PositionIsUpdating = true;
        CameraController.Instance.IntroZoomOutProgress = 1.0f;
        GameStarted = true;
    }

    void OnDemoFadeINCompleted()
    {
        m_Loading = false;
    }

    /// <summary>
    /// An arcade error returns to the menu through the loading window; an open operator menu
    /// returns to the menu directly; otherwise the demo runs until m_AttractTimer expires and then
    /// fades out.
    /// </summary>
    void OnDemoStateUpdate()
    {
        if(ArcadeManager.Instance.ArcadeError != ArcadeManager.ErrorType.NONE)
        {
            LoadingWindow.m_NextScene = SceneID.ID.Navigation;
            WindowManager.Instance.AddWindow(WindowID.ID.LoadingWindow);
            ChangeState(State.MenuState);
            return;
        }
        if (!ArcadeManager.Instance.FeederHasError())
        {
            if (OperatorMenu.Instance.m_IsOperatorActive)
            {
                Singleton<ArcadeGameplayManager>.Instance.ChangeState(ArcadeGameplayManager.State.MenuState);
            }
            else
            {
                m_AttractTimer -= Time.deltaTime;

                CheckForReadyPlayers();

                // The timer is only acted on once the scene has finished loading, so a slow load
                // does not cut the demo short.
                if (m_DemoModeloaded && m_AttractTimer <= 0 && !m_QuitMenuToDemo)
                {
                    TransitionWindow.FadeOut(OnDemoFadeOutCompleted);
                    m_QuitMenuToDemo = true;
                    m_Loading = true;
                }
            }
        }
    }

    /// <summary>
    /// Runs once the fade out of the demo finishes: queues the navigation scene, switches to the
    /// menu (which runs OnDemoStateExit) and fades back in.
    /// </summary>
    void OnDemoFadeOutCompleted()
    {
        LoadingWindow.m_NextScene = SceneID.ID.Navigation;
        WindowManager.Instance.AddWindow(WindowID.ID.LoadingWindow);
        ChangeState(State.MenuState);
        TransitionWindow.FadeIn(OnMenuFadeINCompleted);
    }

    void OnMenuFadeINCompleted()
    {
        m_Loading = false;
    }
    /// <summary>
    /// Undoes the demo: clears joins, restarts the menu idle timer, turns AI off, unloads the demo
    /// scene and attract assets, erases demo scores and restores menu music and zero threat.
    /// </summary>
    void OnDemoStateExit()
    {
        ResetPlayers();
        m_AttractTimer = GameSettings.Instance.m_MainMenuIdleDuration;
        AIManager.Instance.SetAIActive(false);
        SceneManager.UnloadSceneAsync(m_DemoScene.ToString());

        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        AttractModeManager.Instance.UnloadAttractMode();

        m_DemoModeloaded = false;
        m_QuitMenuToDemo = false;

        AttractModeManager.Instance.InAttractMode = false;
        WindowManager.Instance.RemoveWindow(WindowID.ID.DemoModeWindow);
        ScoreManager.Instance.EraseAllScore();

        EventManager.TriggerEvent(MusicManager.BaseMessage.Menu.ToString());
        EventManager.TriggerEvent(FxEvent.BaseMessage.poolFx.ToString());
        ThreatManager.Instance.ThreatValue = 0;
        ThreatManager.Instance.GameStart = false;
        GameStarted = false;

        // Looping vehicle and water sounds from the demo would keep playing in the menu unless
        // stopped here.
        ClearLoopingSounds();
    }

    /// <summary>
    /// Aborts a pending demo fade by removing the transition window and clearing the fade and
    /// loading flags.
    /// </summary>
    public void CancelDemo()
    {
        WindowManager.Instance.RemoveWindow(WindowID.ID.TransitionWindow);
        m_QuitMenuToDemo = false;
        m_Loading = false;
    }

    public void ClearLoopingSounds()
    {
        AudioManager.Instance.StopAll(AudioID_Global.props_fire_hydrant_water_spilling_loop);
        AudioManager.Instance.StopAll(AudioID_Global.enemy_police_car_move);
        AudioManager.Instance.StopAll(AudioID_Global.enemy_police_car_move_loop);
        AudioManager.Instance.StopAll(AudioID_Global.enemy_army_tank_move_loop);
        AudioManager.Instance.StopAll(AudioID_Global.enemy_army_helicopter_move_loop);
        AudioManager.Instance.StopAll(AudioID_Global.enemy_swat_helicopter_move_loop);
    }

    void OnChooseWorldEnter()
    {
        ArcadeManager.Instance.m_InAttractMode = false;
        AttractModeManager.Instance.InAttractMode = false;
        // If a loading window is still open, the world selector load waits until it closes rather
        // than adding a second loading window.
        if (WindowManager.Instance.GetWindow(WindowID.ID.LoadingWindow) != null)
        {
            StartCoroutine(WaitForLoadingEnd());
            return;
        }
        LoadingWindow.m_NextScene = SceneID.ID.WorldSelector;
        WindowManager.Instance.AddWindow(WindowID.ID.LoadingWindow);
        WindowManager.Instance.RemoveWindow(WindowID.ID.HUDWindow);
    }

    void OnChooseWorldUpdate()
    {
        CheckForReadyPlayers();
    }

    /// <summary>
    /// Polls once per frame until the loading window is gone, then requests the world selector
    /// scene the same way OnChooseWorldEnter does.
    /// </summary>
    IEnumerator WaitForLoadingEnd()
    {
        while (WindowManager.Instance.GetWindow(WindowID.ID.LoadingWindow) != null)
        {
            yield return null;
        }
        LoadingWindow.m_NextScene = SceneID.ID.WorldSelector;
        WindowManager.Instance.AddWindow(WindowID.ID.LoadingWindow);
        WindowManager.Instance.RemoveWindow(WindowID.ID.HUDWindow);
    }

    /// <summary>
    /// The chosen scene is used by OnPlayStateEnter when no cheat scene is set.
    /// </summary>
    void OnAcceptWorld(SceneID.ID i_Scene)
    {
        m_SelectScene = i_Scene;
        ChangeState(State.PlayState);
    } 

    void OnIntroEnter()
    {
        ThreatManager.Instance.ThreatValue = 0;
        ThreatManager.Instance.GameStart = false;
        ArcadeManager.Instance.m_InAttractMode = false;

        OperatorMenu.Instance.ChangeAudioVolume();

        // Subscribed on each intro entry and removed in OnIntroCutsceneFinished, so the handler
        // runs once per intro.
        CutsceneManager.Instance.CutsceneFinished += OnIntroCutsceneFinished;

        AttractModeWindow cWindow = WindowManager.Instance.GetWindow(WindowID.ID.AttractModeWindow) as AttractModeWindow;
        if (cWindow != null)
            cWindow.CloseWindow();

        StartCoroutine(IntroCutscene());
    }

    IEnumerator IntroCutscene()
    {
        // The cutscene starts after the end of the current frame, so the attract window closed
        // just above is gone before it plays.
        yield return new WaitForEndOfFrame();
        CutsceneManager.Instance.PlayCutscene(CutsceneManager.Cutscenes.Intro);

        EventManager.TriggerEvent(MusicManager.BaseMessage.Cutscene.ToString());
        LEDManager.Instance.StopAllLEDAnimations();
        LEDManager.Instance.PlayLEDAnimation(LEDManager.Instance.sLedIdleRight, LEDManager.PlaybackMode.PBM_LOOP, 0, 1, null);
        LEDManager.Instance.PlayLEDAnimation(LEDManager.Instance.sLedIdleLeft, LEDManager.PlaybackMode.PBM_LOOP, 0, 1, null);
        LEDManager.Instance.PlayLEDAnimation(LEDManager.Instance.sLedIdleDesk, LEDManager.PlaybackMode.PBM_LOOP, 0, 1, null);
    }

    /// <summary>
    /// Unsubscribes before changing state so a later cutscene end does not trigger a second switch
    /// to PlayState.
    /// </summary>
    void OnIntroCutsceneFinished()
    {
        CutsceneManager.Instance.CutsceneFinished -= OnIntroCutsceneFinished;
        ChangeState(State.PlayState);
    }

    void OnIntroUpdate()
    {
        CheckForReadyPlayers();
    }

    void OnIntroExit()
    {
        AudioManager.Instance.Play(AudioID_Global.ui_beacon_signal_end, null);
    }

    /// <summary>
    /// Forces a given scene: stores it, registers any players pressing now and goes straight to
    /// PlayState, where the cheat scene takes priority over m_SelectScene.
    /// </summary>
    public void OnCheatStartScene(SceneID.ID i_CheatScene)
    {
        m_CheatScene = i_CheatScene;
        CheckForReadyPlayers();
        ChangeState(State.PlayState);
    }

    public void OnCheatReturnToStart()
    {
        LoadingWindow.m_NextScene = SceneID.ID.Navigation;

        WindowManager.Instance.AddWindow(WindowID.ID.LoadingWindow);
        WindowManager.Instance.RemoveWindow(WindowID.ID.HUDWindow);
        ChangeState(State.MenuState);
    }

    /// <summary>
    /// Prepares a round: creates the stats file, clears the jackpot flag, picks the next scene and
    /// loads the Test scene, adding the HUD once it becomes active.
    /// </summary>
    void OnPlayStateEnter()
    {
        CreateStatsTextFile();

        ArcadeManager.Instance.m_InAttractMode = false;

        OperatorMenu.Instance.ChangeAudioVolume();

        JackpotWon = false;
        bool cLoadScene = true;
        // Only the object named ApplicationManager loads a scene; any other instance just adds the
        // HUD to the current scene.
        if (name == "ApplicationManager")
        {
            LoadingWindow.m_NextScene = m_CheatScene == SceneID.ID.None ? m_SelectScene : m_CheatScene;
        }
        else
        {
            cLoadScene = false;
            LoadingWindow.m_NextScene = SceneID.ID.None;
        }

        if(cLoadScene)
        {
            SceneManager.LoadSceneAsync(SceneID.ID.Test.ToString());
            // The handler is added after the load request and removes itself on the first
            // active-scene change, so the HUD is added once.
            SceneManager.activeSceneChanged += OnPlaySceneLoaded;
        }
        else
        {
            WindowManager.Instance.AddWindow(WindowID.ID.HUDWindow);
        }
        m_GameTime = 0;


        ThreatManager.Instance.ThreatValue = 0;
        ThreatManager.Instance.GameStart = false;
    }

    void OnPlaySceneLoaded(Scene i_ReplacedScene, Scene i_NextScene)
    {
        SceneManager.activeSceneChanged -= OnPlaySceneLoaded;
        WindowManager.Instance.AddWindow(WindowID.ID.HUDWindow);
    }

    /// <summary>
    /// Names the file from the current month, day, year, hour and minute; WriteAllText replaces any
    /// file that already has that name.
    /// </summary>
    void CreateStatsTextFile()
    {
        m_CurrentTimeForStats = System.DateTime.Now.ToString("MM-dd-yy_HH-mm");
        File.WriteAllText(Application.dataPath + "\\Stats_" + m_CurrentTimeForStats + ".txt", " ");
    }

    void OnPlayStateUpdate()
    {
        CheckForReadyPlayers();

        m_GameTime += Time.deltaTime;

        m_SecondsSinceLastBoardCheck += Time.deltaTime;
        // At 60 frames per second the accumulator passes 2 after about 121 frames, so the board is
        // checked roughly every two seconds.
        if (m_SecondsSinceLastBoardCheck > 2f)
        {
            StartCoroutine(DelayCheckBoard());
            m_SecondsSinceLastBoardCheck = 0;
        }
    }

    void OnPlayStateExit()
    {
        GameStarted = false;
    }

    /// <summary>
    /// Switches to the result screen through the loading window, naming the ResultPopup as the next
    /// window; a round that ended without the jackpot is reported to the operator menu as failed.
    /// </summary>
    public void GotoResultScreen()
    {
        EventManager.TriggerEvent(FxEvent.BaseMessage.poolFx.ToString());
        LoadingWindow.m_NextScene = SceneID.ID.ResultScene;
        LoadingWindow.m_NextWindow = WindowID.ID.ResultPopup;
        WindowManager.Instance.RemoveWindow(WindowID.ID.HUDWindow);
        WindowManager.Instance.AddWindow(WindowID.ID.LoadingWindow);
        MusicManager.Instance.StopMusic();
        ChangeState(State.ResultScreen);
        
        if(!m_JackpotWon)
        {
            OperatorMenu.Instance.FailJackpot();
        }
    }

    /// <summary>
    /// Setting m_WillEnterMenu makes the next menu entry restart the attract LED animation.
    /// </summary>
    public void ExitResultScreen()
    {
        ScoreManager.Instance.ResetAllScores();
        LoadingWindow.m_NextScene = SceneID.ID.Navigation;
        WindowManager.Instance.AddWindow(WindowID.ID.LoadingWindow, null);
        m_WillEnterMenu = true;
        ChangeState(State.MenuState);
    }

    /// <summary>
    /// The four coin counts are not read; any coin stops the demo or trailer or cancels a pending
    /// fade, restarts the countdown and checks for joins at once.
    /// </summary>
    void OnCoinAdded(ushort aUn16CoinCount1, ushort aUn16CoinCount2, ushort aUn16CoinCount3, ushort aUn16CoinCount4)
    {
        if (m_StateMachine.CurrentState == (int)State.DemoState)
        {
            AttractModeManager.Instance.StopAttractMode();
        }
        else if (m_StateMachine.CurrentState == (int)State.TrailerState)
        {
            CutsceneManager.Instance.StopCutscene(CutsceneManager.Cutscenes.Trailer);
        }
        else
        {
            CancelDemo();
        }

        m_WaitTimer = ArcadeManager.Instance.AllPlayerPlaying() ? GameSettings.Instance.m_AllReadyToPlayCountdownDuration : GameSettings.Instance.m_ReadyToPlayCountdownDuration;
        CheckForReadyPlayers();
    }

    public void OnClearCredits()
    {
        if(m_OnPlayerReset != null)
        {
            m_OnPlayerReset();
        }
    }

    /// <summary>
    /// The countdown restarts from its full duration after the operator menu closes, and
    /// ArcadeManager re-checks who is ready.
    /// </summary>
    public void OnOperatorClosed()
    {
        m_WaitTimer = ArcadeManager.Instance.AllPlayerPlaying() ? GameSettings.Instance.m_AllReadyToPlayCountdownDuration : GameSettings.Instance.m_ReadyToPlayCountdownDuration;
        ArcadeManager.Instance.CheckIfPlayerIsReady();
    }

    /// <summary>
    /// Opening the operator menu stops the demo or trailer, or cancels a pending fade, and restarts
    /// the countdown, like a coin insert.
    /// </summary>
    public void OnOperatorOpen()
    {
        if (m_StateMachine.CurrentState == (int)State.DemoState)
        {
            AttractModeManager.Instance.StopAttractMode();
        }
        else if (m_StateMachine.CurrentState == (int)State.TrailerState)
        {
            CutsceneManager.Instance.StopCutscene(CutsceneManager.Cutscenes.Trailer);
        }
        else
        {
            CancelDemo();
        }

        m_WaitTimer = ArcadeManager.Instance.AllPlayerPlaying() ? GameSettings.Instance.m_AllReadyToPlayCountdownDuration : GameSettings.Instance.m_ReadyToPlayCountdownDuration;

    }

    public void RegisterOnPlayerReadyEventCallback(Action<ID> i_Action)
    {
        m_OnPlayerReady += i_Action;
    }
    public void UnregisterOnPlayerReadyEventCallback(Action<ID> i_Action)
    {
        m_OnPlayerReady -= i_Action;
    }

    public void RegisterOnAttractTimerChangeUpdate(Action<float> i_Action)
    {
        m_OnAttractTimerChange += i_Action;
    }
    public void UnregisterOnAttractTimerChangeUpdate(Action<float> i_Action)
    {
        m_OnAttractTimerChange -= i_Action;
    }


    #region Test manager


    /// <summary>
    /// Number of bot players StartWorld readies; AnalyseArguments sets it to 1 to 3.
    /// </summary>
    int m_NbBot = 1;

    bool m_NextWorld = false;
    /// <summary>
    /// Unscaled time by which the current test scene must finish; SceneCrashTimer ends the run once
    /// it passes.
    /// </summary>
    float m_TimeMaxForScene = 0;

    List<string> m_SceneLoaded;

    bool m_IntegrationTestQuitGame = false;
    bool m_LoopIntegrationTest = false;

    List<int> m_World;
    public bool IntegrationMode
    {
        get { return m_IntegrationTestMode; }
    }

    bool m_IntegrationTestMode = false;

    float m_StartTime;

    void InitIntegrationTest()
    {
        m_StartTime = Time.fixedUnscaledTime;
        StartCoroutine(IntegrationTest());
    }

    float m_StartSceneTimeStemp = 0;


    /// <summary>
    /// Runs the test: attract mode for 300 s, then a world run, repeated while loop=true; then
    /// returns to the menu, dumps memory and sets the quit flag.
    /// </summary>
    IEnumerator IntegrationTest()
    {
        StartCoroutine(IntegrationTestQuitGame());

        Coroutine DeltaTime = null;
        // The frame-time checker is only used for a single run, not for looping runs.
        if (!m_LoopIntegrationTest)
        {
            DeltaTime = StartCoroutine(IntegrationTestDeltaTimeChecker());
        }

        m_IntegrationTestMode = false;
        do
        {
            yield return AttractMode(300);

            yield return StartWorld(0);

        }while(m_LoopIntegrationTest);

        yield return EndedTest();

        if(DeltaTime != null)
        {
            StopCoroutine(DeltaTime);
        }

        m_IntegrationTestQuitGame = true;
    }

    /// <summary>
    /// Polls once per frame; after the quit flag is set it waits 2 real seconds, logs the pool
    /// state and quits.
    /// </summary>
    IEnumerator IntegrationTestQuitGame()
    {
        while (true)
        {
            yield return null;
            if (m_IntegrationTestQuitGame)
            {
                yield return new WaitForSecondsRealtime(2f);
                UnityEngine.Debug.Log(PoolManager.Instance.ToString());
                yield return null;
                m_IntegrationTestQuitGame = false;
                Application.Quit();
                break;
            }
        }
    }

    /// <summary>
    /// Logs each frame longer than 0.05 s (below 20 frames per second); because the check uses
    /// post-decrement, it stops after 201 warnings, when MaxLog has counted down from 200 to 0.
    /// </summary>
    IEnumerator IntegrationTestDeltaTimeChecker()
    {
        int MaxLog = 200;
        while (true)
        {
            if(Time.unscaledDeltaTime > 0.05f)
            {
                UnityEngine.Debug.Log("WARNING: delta time " + Time.unscaledDeltaTime + " dépasse 20 frames seconde");
                if(MaxLog-- <= 0)
                {
                    UnityEngine.Debug.Log("WARNING: trop de log de delta time. Arrete le logger");
                    break;
                }
            }
            yield return null;
        }
    }

    void PrintClassInfo()
    {
        UnityEngine.Debug.Log(ClassLeakInspector.GetStats());
    }

    void PrintMemoryUsage()
    {
        string cLogs = "MEMORY:\n";
        cLogs += "MonoHeapSize              " + Profiler.GetMonoHeapSizeLong() + "\n";
        cLogs += "MonoHeapUsedSize          " + Profiler.GetMonoUsedSizeLong() + "\n";
        cLogs += "TempAllocatorSize         " + Profiler.GetTempAllocatorSize() + "\n";
        cLogs += "TotalAllocatedMemory      " + Profiler.GetTotalAllocatedMemoryLong() + "\n";
        cLogs += "TotalReservedMemory       " + Profiler.GetTotalReservedMemoryLong() + "\n";
        cLogs += "TotalUnusedReservedMemory " + Profiler.GetTotalUnusedReservedMemoryLong() + "\n";
        // Elapsed time is in whole seconds since InitIntegrationTest; the MEMORY markers delimit
        // the block in the log.
        cLogs += "Time                      " + ((int)(Time.fixedUnscaledTime - m_StartTime)).ToString() + "\n" + ":MEMORY";

        UnityEngine.Debug.Log(cLogs);
    }

    void PrintEventInfo()
    {
        UnityEngine.Debug.Log("EVENT: \n " + EventManagerInfos.GetInfos() + "\n:EVENT");
    }

    /// <summary>
    /// Groups every loaded object by name and type into [count, 0, size of the first instance
    /// seen].
    /// </summary>
    void PrintAllInfo()
    {
        string cLogs = "LEAK ALL OBJECTS: \n";
        Dictionary<String, int[]> cObjectCount = new Dictionary<string, int[]>();
        UnityEngine.Object[] cAll = Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object));
        foreach (var cObject in cAll)
        {
            string cName = cObject.name + " " + cObject.GetType();
            if (cObjectCount.ContainsKey(cName))
            {
                cObjectCount[cName][0]++;
            }
            else
            {
                long cSizeMemory = Profiler.GetRuntimeMemorySizeLong(cObject);
                cObjectCount.Add(cName, new int[] { 1, 0, (int)cSizeMemory });
            }
        }
        foreach (var cKeyValue in cObjectCount)
        {
            // Each line gives key, count, 0, size and count times size; for example three objects
            // of 1024 bytes log "3 0 1024 3072".
            cLogs += cKeyValue.Key + " " + cKeyValue.Value[0] + " " + cKeyValue.Value[1] + " " + cKeyValue.Value[2] + " " + cKeyValue.Value[0] * cKeyValue.Value[2] + "\n";
        }
        UnityEngine.Debug.Log(cLogs + " :LEAD ALL OBJECTS END");
    }

    /// <summary>
    /// Returns to the menu and waits i_Time real seconds, during which the menu idle timer can
    /// switch to the demo on its own.
    /// </summary>
    IEnumerator AttractMode(float i_Time)
    {
        UnityEngine.Debug.Log("START ATTRACT MODE");

        if (m_StateMachine.CurrentState != (int)State.MenuState)
        {
            m_StateMachine.SetState((int)State.MenuState);
        }

        yield return new WaitForSecondsRealtime(i_Time);

        UnityEngine.Debug.Log("START ATTRACT MODE ENDED");
    }

    /// <summary>
    /// Polls every frame until the active scene name contains "Navigation", then waits 2 s and logs
    /// memory, object and class statistics.
    /// </summary>
    IEnumerator WaitForNavigation()
    {
        while (true)
        {
            if (SceneManager.GetActiveScene().name.Contains("Navigation"))
            {
                yield return new WaitForSeconds(2f);
                PrintMemoryUsage();
                PrintAllInfo();
                PrintClassInfo();
                break;
            }
            yield return null;
        }
    }

    void SceneUnLoadedAttractmode(string i_Name)
    {
        StartCoroutine(WaitForNavigation());
    }

    /// <summary>
    /// Readies m_NbBot distinct random player seats (0 to 2) with credits, waits for the world
    /// selector scene, then waits until m_NextWorld is set.
    /// </summary>
    IEnumerator StartWorld(int i_WorldIndex)
    {
        UnityEngine.Debug.Log("START WORLD");

        m_NextWorld = false;
        m_SceneLoaded = new List<string>();

        bool[] occupied = new bool[4];
        for (int i = 0; i < m_NbBot; i++)
        {
            int id = 0;
            // Draws again until it finds an unused seat; since m_NbBot is at most 3, there is
            // always a free seat among the three.
            do
            {
                id = UnityEngine.Random.Range(0, 3);
            }
            while (occupied[id]);

            ArcadeManager.Instance.SetPlayerReady((ID) id);
            KaboomManager.Instance.AddCoinToPlayer((ID) id, OperatorMenu.Instance.CreditsPerGame);
            occupied[id] = true;
        }

        yield return new WaitForSeconds(2f);
        // Gives the run 240 s (4 minutes) before SceneCrashTimer ends the test; SceneLoaded pushes
        // the deadline back on each new scene.
        m_TimeMaxForScene = Time.unscaledTime + 240f;
        while (!SceneManager.GetActiveScene().name.Contains("WorldSelector"))
        {
            yield return null;
        }
        yield return new WaitForSeconds(3f);

        Coroutine Crash = null;
        if (!m_LoopIntegrationTest)
        {
            Crash = StartCoroutine(SceneCrashTimer());
        }

        Coroutine LogTime = null;
        if (!m_LoopIntegrationTest)
        {
            LogTime = StartCoroutine(IntegrationTestLogTime());
        }

        while (!m_NextWorld)
        {
            yield return null;
        }

        if(Crash != null)
        {
            StopCoroutine(Crash);
        }

        if(LogTime != null)
        {
            StopCoroutine(LogTime);
        }

        UnityEngine.Debug.Log("WORLD ENDED");
    }

    IEnumerator IntegrationTestLogTime()
    {
        while (true)
        {
            yield return new WaitForSecondsRealtime(1);

            UnityEngine.Debug.Log("TIME: " + (Time.time - m_StartSceneTimeStemp));
        }
    }

    void PlayerDeath(ID i_ID)
    {
        StartCoroutine(AddCoint(i_ID));
    }
    /// <summary>
    /// Waits LOCKINPUTTIME in real time, then gives the player one game's worth of credits again so
    /// the bot keeps playing.
    /// </summary>
    IEnumerator AddCoint(ID i_ID)
    {
        yield return new WaitForSecondsRealtime(LOCKINPUTTIME);
        KaboomManager.Instance.AddCoinToPlayer(i_ID, OperatorMenu.Instance.CreditsPerGame);
    }

    void TimelineStart()
    {
        m_StartSceneTimeStemp = Time.time;
    }

    /// <summary>
    /// Restarts the 240 s deadline and logs an error when a scene is reported loaded twice without
    /// being unloaded in between.
    /// </summary>
    void SceneLoaded(string i_SceneName)
    {
        m_TimeMaxForScene = Time.unscaledTime + 240f;
        if (m_SceneLoaded.Contains(i_SceneName))
        {
            UnityEngine.Debug.Log("ERROR: Scene already loaded " + i_SceneName);
        }
        m_SceneLoaded.Add(i_SceneName);
    }
    
    void SceneUnLoaded(string i_SceneName)
    {
        // The list only exists once StartWorld has run, so an unload reported earlier is ignored.
        if (m_SceneLoaded != null && i_SceneName != null)
        {
            m_SceneLoaded.Remove(i_SceneName);
        }
    }

    IEnumerator SceneCrashTimer()
    {
        while (true)
        {
            // Once the deadline passes and quitting is not already under way, logs the error and
            // sets the quit flag after the end of the frame.
            if (m_TimeMaxForScene < Time.unscaledTime && !m_IntegrationTestQuitGame)
            {
                UnityEngine.Debug.Log("ERROR: La scene prend trop de temps avant de terminer (plus de 4 minutes)");
                yield return new WaitForEndOfFrame();
                m_IntegrationTestQuitGame = true;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Returns to the menu and waits for the navigation scene so the final memory dump is logged
    /// before the caller sets the quit flag.
    /// </summary>
    IEnumerator EndedTest()
    {
        if (m_StateMachine.CurrentState != (int)State.MenuState)
        {
            m_StateMachine.SetState((int)State.MenuState);
        }
        yield return WaitForNavigation();
    }

    #endregion
};
