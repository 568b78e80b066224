/*
 * End-of-round screen that records the game in the arcade stats, shows each player's result, and
 * counts down to leaving on its own. Awake does all the setup: it starts the countdown, fills the
 * player displays, saves, schedules the score wipe, and switches the audio to result mode. The
 * countdown waits until no loading window is open before it ticks, and the result screen is left
 * through OnClick_Next, either from the Next button or when the timer runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DRAVATRO;

public class ResultPopup : BaseWindow
{
    // =====================================
    // Public members
    // =====================================
    [Header("Result")]
    public TextMeshProUGUI m_TitleLabel;

    [Header("Countdown")]
    public TextMeshProUGUI m_Countdown;

    // =====================================
    // Private members
    // =====================================
    private float m_ResultTimer;

    public List<PlayerResultDisplay> m_PlayersResultDisplay;

    public float m_TimerStartBeep = 5;

    // =====================================
    // Superclass
    // =====================================

    protected override void Awake()
    {
        base.Awake();

        // The configured duration is shown at once, before the countdown coroutine begins to tick.
        m_ResultTimer = Singleton<GameSettings>.Instance.m_ResultScreenDuration;
        m_Countdown.text = m_ResultTimer.ToString("0");

        Singleton<ArcadeManager>.Instance.AddNewGameToStats();
        Singleton<ArcadeManager>.Instance.SendMetrics();

        StartCoroutine(Countdown());

        DisplayResults();

        //play sound "When Result appears"
        Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(DRAVATRO.Audio.AudioID_Global.result_appears);

        //player music - result music
        EventManager.TriggerEvent(MusicManager.BaseMessage.Cutscene.ToString());

        EventManager.TriggerEvent(FxEvent.BaseMessage.poolFx.ToString());

        Singleton<ArcadeGameplayManager>.Instance.ClearLoopingSounds();

        // Lifts any global audio pause so the result sound and music can be heard.
        AudioListener.pause = false;
    }

    protected override void Update()
    {
        base.Update();
        // Polled every frame for as long as the result screen exists.
        Singleton<ArcadeGameplayManager>.Instance.CheckForReadyPlayers();
    }

    //------------------------------------------------------
    // Public Methods
    //------------------------------------------------------

    public void OnClick_Next()
    {
        Close();
        Singleton<ArcadeGameplayManager>.Instance.ExitResultScreen();
    }

    // =====================================
    // Private Methods
    // =====================================

    private void DisplayResults()
    {
        for (int i = 0; i < m_PlayersResultDisplay.Count; ++i)
        {
            m_PlayersResultDisplay[i].Setup(this);
        }

        //this is specially for arcade mode
        Singleton<SaveGameManager>.Instance.SaveAllData();

        // Invoke finds the method by its name string, so renaming EraseScore breaks the call
        // without a compile error. The half-second delay runs the wipe after the displays are set
        // up and the data is saved.
        Invoke("EraseScore", 0.5f);
    }

    private void EraseScore()
    {
        Singleton<ScoreManager>.Instance.EraseAllScore();
    }

    IEnumerator Countdown()
    {
        while (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.LoadingWindow) != null)
        {
            yield return new WaitForEndOfFrame();
        }

        // With a duration of 10 the label shows 10, 9 … 0, one step per second, and the loop ends
        // when the timer reaches -1, about 11 seconds after the loading window went away.
        while (m_ResultTimer >= 0)
        {
            m_Countdown.text = m_ResultTimer.ToString("0");
            m_ResultTimer--;

            yield return new WaitForSeconds(1);
        }

        // Reached only when time runs out, and leaves the screen the same way the Next button
        // does.
        OnClick_Next();
    }
}
