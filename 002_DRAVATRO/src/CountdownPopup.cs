/*
 * Start-of-game countdown popup. Its animator runs on unscaled time, so it plays whatever
 * Time.timeScale is. When the countdown completes, the popup closes and the gameplay and threat
 * managers are told the game has started. Every active monster is then switched to its walk state,
 * the HUD fades in, and the music manager receives the countdown-end event.
 */
using DRAVATRO;
using DRAVATRO.Audio;

using TMPro;
using UnityEngine;

public class CountdownPopup : BaseWindow
{
    [SerializeField]
    TextMeshProUGUI m_RampageText;

    protected override void Awake()
    {
        base.Awake();

        m_Animator.updateMode = AnimatorUpdateMode.UnscaledTime;

        SetupText();
    }

    void SetupText()
    {
        m_RampageText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_General_Rampage);
    }

    void OnCountdownCompleted()
    {
        Close(false);
        Singleton<ArcadeGameplayManager>.Instance.GameStarted = true;
        // Turning this on lets ThreatManager start its once-per-second threat raise.
        Singleton<ThreatManager>.Instance.GameStart = true;
        Singleton<GameData>.Instance.ActiveMonsters.ForEach(StartMonsterWalk);
        Singleton<WindowManager>.Instance.GetWindow<ArcadeHUDWindow>().ActivateFadeIn();
        EventManager.TriggerEvent(MusicManager.BaseMessage.CountdownEnd.ToString());
    }

    void PlayCountdownSound()
    {
        Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_ingame_countdown);
    }

    void PlayEndOfCountdownSound()
    {
        Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_ingame_countdown_over);
    }

    void StartMonsterWalk(Monster i_Monster)
    {
        i_Monster.MonsterStateMachine.ChangeState(new MonsterWalk());
    }
}
