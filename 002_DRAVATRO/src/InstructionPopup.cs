/*
 * Shows the instruction screen with the jackpot bonus for a fixed time and then hands over to the
 * countdown. Awake fills the texts and plays the objective sound. WindowIdle adds up the frame
 * time while the window is open, and after two seconds it closes this window and opens the
 * countdown popup.
 */
using DRAVATRO;

using DRAVATRO.Audio;

using TMPro;

using UnityEngine;

public class InstructionPopup : BaseWindow
{
    #region constant variables
    //  Some constants
    private const float DURATION = 2.0f;
    #endregion // constant variables

    #region inspector variables
    [SerializeField]
    private TextMeshProUGUI m_CollectText;

    [SerializeField]
    private TextMeshProUGUI m_BonusText;

    [SerializeField]
    private TextMeshProUGUI m_BonusValueText;

    [SerializeField]
    private GameObject m_BonusGroupObject;
    #endregion // inspector variables

    #region member variables
    float m_Duration;
    #endregion // member variables

    #region protected BaseWindow implementation

    /// <summary>
    /// Initializes the window and its text fields.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // Unscaled time lets the open and close animations ignore Time.timeScale.
        m_Animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        SetupText();
    }

    #endregion // protected BaseWindow implementation

    #region private member functions

    /// <summary>
    /// Setups the text fields.
    /// </summary>
    private void SetupText()
    {
        m_CollectText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_AttractMode_Collect);
        m_BonusText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_AttractMode_Bonus);
        m_BonusValueText.text = Singleton<OperatorMenu>.Instance.JackpotTicket.ToString();

        // The bonus row appears only in redemption mode when fixed tickets are off.
        m_BonusGroupObject.SetActive(Singleton<OperatorMenu>.Instance.IsRedemptionMode() && !Singleton<OperatorMenu>.Instance.FixedTicketsEnabled);

        Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_objective, null);
    }

    /// <summary>
    /// Callback when the window is fully openned.
    /// </summary>
    protected override void WindowIdle()
    {
        base.WindowIdle();

        //  Eat some time
        m_Duration += Time.deltaTime;
        // Counts scaled Time.deltaTime, so at a time scale of zero this timer does not advance
        // even though the animator does.
        if (m_Duration > DURATION)
        {
            // Closes this window before adding the countdown window.
            Close(false);
             Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.CountdownPopup, null);
        }
    }
    #endregion private member functions
}
