/*
 * Fills an error window for the arcade's fault states and keeps its text current while it is open.
 * Setup picks the title, error-type line and message for each error type. For an out-of-tickets
 * error it also starts a coroutine that waits for the ticket feeder to go idle and then appends
 * each player's owed tickets to the message. While the error is too many credits, every coin event
 * re-runs Setup so the shown coin total stays current. On fade-out, non-fatal errors take the
 * window off the stack and reset the HUD camera depth.
 */
using System.Collections;

using DRAVATRO;

using TMPro;

using UnityEngine;

public class ErrorPopup : BaseWindow
{
    #region Inspector variables

    public TextMeshProUGUI m_Title;
    public TextMeshProUGUI m_ErrorType;
    public TextMeshProUGUI m_Message;
    public TextMeshProUGUI m_SeeAttendant;
    #endregion Inspector variables

    #region Member variables

    private RectTransform m_RectTransfom;
    private ArcadeManager.ErrorType m_ArcadeError;
    /// <summary>
    /// Handle to the running WaitForFeeder coroutine, kept so a repeated out-of-tickets setup can
    /// stop it before starting another.
    /// </summary>
    private Coroutine m_WaitEnumerator;
    /// <summary>
    /// Set when WaitForFeeder starts and never cleared here, so later out-of-tickets Setup calls
    /// (the menu state re-checks the feeders every frame) return at once and the owed-ticket text,
    /// which the board reports only once, is not rebuilt; other error types still replace the text.
    /// </summary>
    private bool m_IsFeederCoroutineLaunched;
    /// <summary>
    /// Depth the HUD UI camera is set back to when a non-fatal error popup fades out.
    /// </summary>
    private float m_UICameraStartingDepth = 1.0f;
    #endregion Member variables

    #region Unity Lifecycle

    private void Start()
    {
        // Subscribes to coin events so a too-many-credits message can refresh its coin count;
        // OnDestroy removes the subscription.
        Singleton<ArcadeManager>.Instance.RegisterCoinReceived(OnCoinReceived);
    }

    private void OnDestroy()
    {
        // Unregisters only while the manager still exists, so teardown does not depend on which
        // object is destroyed first.
        if (Singleton<ArcadeManager>.Exists())
        {
            Singleton<ArcadeManager>.Instance.UnregisterCoinReceived(OnCoinReceived);
        }
    }
    #endregion Unity Lifecycle

    #region MonoBehaviour implementation

    /// <summary>
    /// Callback invoked when the fade out complete message is received.
    /// </summary>
    public override void OnFadeOutComplete()
    {
        //  We do not implement "OnFadeOutComplete" because its called when changing to GameScene.
        if (m_ArcadeError != ArcadeManager.ErrorType.FatalError)
        {
            // Fatal errors skip this whole block, so their window stays on the stack and the
            // camera depth is left unchanged.
            base.OnFadeOutComplete();

            // Remove the error from the window stack
            WindowManager.Instance.RemoveWindow(WindowID.ID.ErrorPopup);

            // Reset the camera depth
            WindowManager.Instance.UICamera(CanvasType.HUD).depth = m_UICameraStartingDepth;
        }
    }
    #endregion MonoBehaviour implementation

    #region Public Methods
    /// <summary>
    /// Initializes the popup information.
    /// </summary>
    /// <param name="i_ErrorType">Type of the error.</param>
    public void Setup(ArcadeManager.ErrorType i_ErrorType)
    {
        if (m_IsFeederCoroutineLaunched && i_ErrorType == ArcadeManager.ErrorType.OutOfTickets)
        {
            return;
        }

        // Stored so OnCoinReceived and OnFadeOutComplete can branch on the error currently shown.
        m_ArcadeError = i_ErrorType;

        // Set the Title Details
        switch (i_ErrorType)
        {
            case ArcadeManager.ErrorType.OutOfTickets:
            case ArcadeManager.ErrorType.FeederError:
                m_Title.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Error_TooManyCreditsTitle);
                // A feeder error gets the problem text and out of tickets gets the default text,
                // under the same title.
                m_ErrorType.text = i_ErrorType == ArcadeManager.ErrorType.FeederError ? Singleton<LocalizationManager>.Instance.GetString(LocID.id_OutOfTickets_Problem) : Singleton<LocalizationManager>.Instance.GetString(LocID.id_OutOfTickets_Default);
                // Emptied first because WaitForFeeder appends with +=, so the message ends up
                // holding only the owed-ticket lines.
                m_Message.text = string.Empty;

                if(i_ErrorType == ArcadeManager.ErrorType.OutOfTickets)
                {
                    if (m_WaitEnumerator != null)
                    {
                        StopCoroutine(m_WaitEnumerator);
                    }

                    // Only OutOfTickets starts the wait; for a feeder error the message stays
                    // empty.
                    m_WaitEnumerator = StartCoroutine(WaitForFeeder());
                }
                break;

            case ArcadeManager.ErrorType.FatalError:
                m_Title.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Error_TooManyCreditsTitle);
                // Fixed text rather than a localized string, followed by the manager's current
                // error message.
                m_ErrorType.text = "MALFUNCTION";
                m_Message.text = Singleton<ArcadeManager>.Instance.ErrorMessage;
                break;

            case ArcadeManager.ErrorType.TooManyCredits:
                m_Title.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Error_TooManyCreditsTitle);
                m_ErrorType.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Error_TooManyCreditsInfo);
                // The coin total is read once here and formatted into the localized template;
                // OnCoinReceived calls Setup again to refresh it.
                m_Message.text = string.Format(Singleton<LocalizationManager>.Instance.GetString(LocID.id_Error_TooManyCreditsMessage), Singleton<ArcadeManager>.Instance.GetTotalCoinCount().ToString());
                break;

            case ArcadeManager.ErrorType.BoardError:
                m_Title.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Error_TooManyCreditsTitle);
                m_ErrorType.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Error_BoardFailed);
                m_Message.text = Singleton<ArcadeManager>.Instance.ErrorMessage;
                break;
        }

        // Set after the switch, so it is filled for every error type, including any the switch
        // does not handle.
        m_SeeAttendant.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Error_SeeAttendant);
    }

    #endregion Public Methods

    #region Private Methods

    private void OnCoinReceived(ushort i_Coin1, ushort i_Coin2, ushort i_CoinsP3, ushort i_CoinsP4)
    {
        // Coin events are ignored for every other error type.
        if(m_ArcadeError == ArcadeManager.ErrorType.TooManyCredits)
        {
            Setup(m_ArcadeError);
        }
    }

    private IEnumerator WaitForFeeder()
    {
        m_IsFeederCoroutineLaunched = true;

        // Polls once per frame until the feeder is idle, logging an error on every frame it waits.
        while (Singleton<ArcadeManager>.Instance.IsTicketFeederBusy())
        {
            Debug.LogError("Ticket Feeder Is Busy!!!");
            yield return null;
        }

        ushort ticketsOwed1 = 0;
        ushort ticketsOwed2 = 0;
        ushort ticketsOwed3 = 0;
        ushort ticketsOwed4 = 0;

        // The counts start at zero, and the manager writes the owed values through the refs.
        Singleton<ArcadeManager>.Instance.GetTicketsOwed(ref ticketsOwed1, ref ticketsOwed2, ref ticketsOwed3, ref ticketsOwed4);

        // Each line is the localized player word with the player digit appended directly, then the
        // count and the tickets word. For example, "Player", 12 and "Tickets" give "Player1 12
        // Tickets". Lines are separated by blank lines.
        m_Message.text += Singleton<LocalizationManager>.Instance.GetString(LocID.id_General_Player) + "1 " + ticketsOwed1.ToString() + " " + Singleton<LocalizationManager>.Instance.GetString(LocID.id_OutOfTickets_Tickets);
        m_Message.text += "\n\n" + Singleton<LocalizationManager>.Instance.GetString(LocID.id_General_Player) + "2 " + ticketsOwed2.ToString() + " " + Singleton<LocalizationManager>.Instance.GetString(LocID.id_OutOfTickets_Tickets);
        m_Message.text += "\n\n" + Singleton<LocalizationManager>.Instance.GetString(LocID.id_General_Player) + "3 " + ticketsOwed3.ToString() + " " + Singleton<LocalizationManager>.Instance.GetString(LocID.id_OutOfTickets_Tickets);

        // Waits one more frame and then ends the coroutine.
        yield return null;
    }

    #endregion Private Methods
}
