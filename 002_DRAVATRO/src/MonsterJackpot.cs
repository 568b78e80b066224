/*
 * Plays the jackpot celebration while the game is frozen. Entry sets the time scale to 0, switches
 * the animator and the two win sounds to unscaled or pause-ignoring playback, records the win and
 * starts a scripted jump toward the camera. OnUpdate drives that jump on unscaled time until
 * progress reaches 1 or the transition animation reports done. When the win animation ends, the
 * camera settings saved on entry, physics and time are restored, tickets are awarded and the
 * player is exited.
 */
using System.Collections.Generic;
using DRAVATRO;
using DRAVATRO.Audio;
using UnityEngine;

public class MonsterJackpot : MonsterState
{
    static readonly Quaternion JUMP_ROTATION = Quaternion.Euler(0f, 180f, 0f);

    private const string ANIMATION_TRIGGER = "BonusWin";

    private const float POSITION_X_RANGE = 10f;

    private const float CAMERA_LERP_SPEED = 3.0f;
    private const float CAMERA_LERP_DELAY = 0.0f;

    private const float JUMP_SPEED = 1.0f;
    private const float JUMP_DURATION = 0.55f;
    private const float JUMP_HEIGHT = 8.0f;
    private const float JUMP_DISTANCE = 22.0f;

    private float m_BaseCameraLerpSpeed;
    private float m_BaseCameraLerpDelay;

    private List<GameObject> m_JackpotFXs = new List<GameObject>();
    private bool m_JumpStarted = false;
    private float m_JumpProgress = 0f;

    private Vector3 m_JumpOrigin;
    private Vector3 m_JumpTarget;
    private Quaternion m_JumpOriginRotation;

    public override void OnEnter(MonsterStateMachine i_MonsterMovement)
    {
        base.OnEnter(i_MonsterMovement);

        m_BaseCameraLerpSpeed = CameraController.Instance.LerpSpeed;
        CameraController.Instance.LerpSpeed = CAMERA_LERP_SPEED;

        m_BaseCameraLerpDelay = CameraController.Instance.LerpDelay;
        CameraController.Instance.LerpDelay = CAMERA_LERP_DELAY;

        // With the time scale at 0 the physics step no longer runs, which is why the jump is moved
        // by hand in OnUpdate using unscaled time.
        Time.timeScale = 0f;

        m_Monster.StopStun();
        // Unscaled update mode lets the win animation keep playing while time is frozen.
        m_Monster.MonsterAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
        m_Monster.MonsterAnimator.SetTrigger(ANIMATION_TRIGGER);
        m_Monster.MonsterAnimator.speed = JUMP_SPEED;

        m_JumpStarted = true;
        m_JumpProgress = 0f;

        float middleScreen = Camera.main.ViewportToWorldPoint(new Vector2(0.5f, 0.5f)).x;

        m_JumpOrigin = m_Monster.transform.position;
        // The target is 22 units back along -z, and its x is kept within 10 units of the
        // screen-centre x; e.g. centre x 50 and monster x 65 gives target x 60.
        m_JumpTarget = m_Monster.transform.position + JUMP_DISTANCE * Vector3.back;
        m_JumpTarget.x = Mathf.Clamp(m_JumpTarget.x, middleScreen - POSITION_X_RANGE, middleScreen + POSITION_X_RANGE);
        m_JumpOriginRotation = m_Monster.transform.rotation;

        m_RigidBody.useGravity = false;

        // Jackpot has been won
        ScoreManager.ScoreInfos playerScoreInfos = Singleton<ScoreManager>.Instance.GetPlayerScoreInfos(m_Monster.MonsterControl.m_ID);
        playerScoreInfos.WinJackpot();
        Singleton<ScoreManager>.Instance.UpdateScore();

        // Pausing the listener silences every other sound; the two win sounds below set
        // ignoreListenerPause so they still play.
        AudioListener.pause = true;

        AudioEventInterface audioEvent = Singleton<AudioManager>.Instance.Play(m_Monster.MonsterStateMachine.m_BonusWinSound, m_Monster.gameObject);
        audioEvent.GetComponent<AudioSource>().ignoreListenerPause = true;

        audioEvent = Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_bonus_win, null);
        audioEvent.GetComponent<AudioSource>().ignoreListenerPause = true;
        
        Singleton<ArcadeGameplayManager>.Instance.JackpotWon = true;
    }

    public override void OnUpdate()
    {
        // Stops moving once the jump completes or the transition animation has ended, whichever
        // comes first.
        if (!m_JumpStarted || m_JumpProgress >= 1f) return;

        m_JumpProgress += Time.unscaledDeltaTime / JUMP_DURATION;

        float distanceParameter = GameSettings.Instance.m_JumpDistanceCurve.Evaluate(m_JumpProgress);
        float heightParameter = GameSettings.Instance.m_JumpHeightCurve.Evaluate(m_JumpProgress);
        float rotationParameter = GameSettings.Instance.m_JumpRotationCurve.Evaluate(m_JumpProgress);

        Vector3 newPosition = Vector3.Lerp(m_JumpOrigin, m_JumpTarget, distanceParameter);
        // Height replaces y rather than offsetting the origin, so the vertical path comes only
        // from the curve scaled by 8.
        newPosition.y = heightParameter * JUMP_HEIGHT;
        m_Monster.transform.position = newPosition;

        m_Monster.transform.rotation = Quaternion.Lerp(
            m_JumpOriginRotation,
            JUMP_ROTATION,
            rotationParameter
        );

        // The landing shake fires once, on the frame progress crosses 1, because later frames
        // return early.
        if (m_JumpProgress >= 1f) m_Monster.MonsterLandingShake();
    }

    public override void OnAnimationDone(MonsterStateMachine.Animation i_Animation)
    {
        switch (i_Animation)
        {
            case MonsterStateMachine.Animation.Transition:
                JumpAnimationDone();
                break;

            case MonsterStateMachine.Animation.BonusWin:
                JackpotAnimationDone();
                break;
        }
    }

    public override void PlayFX(MonsterStateMachine.AnimationFX i_FX)
    {
        if (i_FX == MonsterStateMachine.AnimationFX.BonusWin)
        {
            m_JackpotFXs.Add(Singleton<FXManager>.Instance.DisplayJackpotCharFX(m_Monster));
            Singleton<FXManager>.Instance.DisplayJackpotWorldFX(m_Monster);
        }

        // The HUD win notice runs for every effect event this state receives, not only BonusWin.
        ArcadeHUDWindow map = (ArcadeHUDWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.HUDWindow);
        map.GetPlayerHUD(m_Monster.m_MonsterID).OnWinBonus();
    }

    private void JumpAnimationDone()
    {
        m_JumpStarted = false;
    }


    private void JackpotAnimationDone()
    {
        foreach (GameObject fx in m_JackpotFXs)
        {
            Singleton<PoolManager>.Instance.PoolObject(fx);
        }

        m_JackpotFXs.Clear();

        CameraController.Instance.LerpSpeed = m_BaseCameraLerpSpeed;
        CameraController.Instance.LerpDelay = m_BaseCameraLerpDelay;

        m_Monster.MonsterAnimator.speed = 1f;
        m_RigidBody.useGravity = true;
        m_Monster.MonsterAnimator.updateMode = AnimatorUpdateMode.Normal;

        Time.timeScale = 1f;

        m_StateMachine.SetJackpotCompleted();

        Singleton<ArcadeManager>.Instance.GiveTicket(m_Monster.MonsterControl.m_ID, Singleton<ScoreManager>.Instance.GetPlayerScoreInfos(m_Monster.MonsterControl.m_ID).ScaledTicket);
        Singleton<ArcadeManager>.Instance.SetPlayerExit(m_Monster.m_MonsterID);
        // If no player remains active the game goes to the result screen with audio still paused;
        // otherwise audio resumes and the threat manager is told the monster died.
        if (Singleton<ArcadeManager>.Instance.ActivePlayerCount() == 0)
        {
            Singleton<ArcadeGameplayManager>.Instance.GotoResultScreen();
        }
        else
        {
            AudioListener.pause = false;

            Singleton<ThreatManager>.Instance.MonsterDie();
        }
    }

    public override void OnFixedUpdate (){}

	public override void OnExit (){}
}
