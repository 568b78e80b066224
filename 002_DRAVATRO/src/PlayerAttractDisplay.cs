/*
 * Drives one player slot's attract-mode panel, which shows a ready label for a player already in
 * the game, or join and credit prompts for one who is not. Setup hides the panel when the operator
 * save data disables that slot's gun, stores the slot, reads credits, and registers a refresh for
 * when the operator popup closes, so credits changed there show up afterwards.
 * UpdateCreditsDisplay caches the credit count and then rebuilds every label, and OnDestroy
 * removes the callback Setup added.
 */
using DRAVATRO;
using TMPro;
using UnityEngine;

public class PlayerAttractDisplay : MonoBehaviour
{
    [SerializeField] public TextMeshProUGUI m_PlayerText;
    [SerializeField] public TextMeshProUGUI m_InsertCredits;
    [SerializeField] public TextMeshProUGUI m_Credits;
    [SerializeField] public TextMeshProUGUI m_PressButton;
    [SerializeField] public TextMeshProUGUI m_Ready;

    private ID m_ID;

    /// <summary>
    /// Only UpdateCreditsDisplay sets this, so calling UpdateLabels directly shows the last cached
    /// count.
    /// </summary>
    private int m_CurrentCredits;

    protected void OnDestroy()
    {
        Singleton<OperatorMenu>.Instance.UnregisterOperatorPopupClose(UpdateCreditsDisplay);
    }

    public void Setup(ID i_ID, AttractModeWindow i_Window)
    {
        // The slot's int value indexes the gun-enable array; a disabled slot is hidden but still
        // registers for credit refreshes below.
        gameObject.SetActive(Singleton<OperatorMenu>.Instance.m_SaveInfo.m_GunEnable[(int)i_ID]);
        m_ID = i_ID;
        UpdateCreditsDisplay();

        Singleton<OperatorMenu>.Instance.RegisterOperatorPopupClose(UpdateCreditsDisplay);
    }

    public void UpdateLabels()
    {
        // Players are numbered from one on screen: a slot whose int value is 0 shows the short
        // player label followed by 1.
        m_PlayerText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_General_PlayerShort) + ((int)m_ID + 1);
        if (!Singleton<ArcadeManager>.Instance.IsPlayerPlaying(m_ID))
        {
            m_Ready.text = string.Empty;
            if (Singleton<OperatorMenu>.Instance.IsFreeGameMode)
            {
                m_InsertCredits.text = string.Empty;
                m_PressButton.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_AttractMode_PlayerPressBtn);
                m_Credits.text = string.Empty;
            }
            else
            {
                // PaymentType 0 picks the insert-credit prompt; any other value picks the
                // request-more-credits prompt.
                m_InsertCredits.text = Singleton<LocalizationManager>.Instance.GetString((Singleton<OperatorMenu>.Instance.PaymentType == 0) ? LocID.id_AttractMode_PlayerInsertCredit : LocID.id_AttractMode_PlayerRequestMoreCredit);
                m_Credits.text = string.Format(Singleton<LocalizationManager>.Instance.GetString(LocID.id_General_PlayerCredits), m_CurrentCredits, Singleton<OperatorMenu>.Instance.CreditsPerGame);
                m_PressButton.text = string.Empty;
            }
        }
        else
        {
            // An active player's panel shows only the ready text; even the player label set above
            // is cleared.
            m_PlayerText.text = string.Empty;
            m_InsertCredits.text = string.Empty;
            m_Credits.text = string.Empty;
            m_PressButton.text = string.Empty;
            m_Ready.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_AttractMode_PlayerReady);
        }
    }

    private void UpdateCreditsDisplay()
    {
        if (Singleton<OperatorMenu>.Instance.IsCreditsSharingEnabled)
        {
            // With sharing on, every panel shows the same pooled total instead of its own coins.
            m_CurrentCredits = Singleton<ArcadeManager>.Instance.GetTotalCoinCount();
        }
        else
        {
            m_CurrentCredits = Singleton<ArcadeManager>.Instance.GetPlayerCoinAmount(m_ID);
        }
        UpdateLabels();
    }

    private void EnableText(ID i_ID, bool i_Enable)
    {
        if (i_ID == m_ID)
        {
            gameObject.SetActive(i_Enable);
        }
    }

    private void OnUpdateCreditsDisplay()
    {
        UpdateCreditsDisplay();
    }
}
