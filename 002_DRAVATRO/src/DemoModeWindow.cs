/*
 * Shows the localized collect and bonus-ticket text over the demo, with the bonus line shown only
 * in redemption mode without fixed tickets. Start registers open and close handlers on both the
 * operator menu and the arcade manager, so popups and errors alike hide the canister until they
 * close. OnDestroy removes the same handlers after checking that each manager still exists.
 */
using TMPro;
using UnityEngine;
using DRAVATRO;

public class DemoModeWindow : BaseWindow
{
    [SerializeField]
    private TextMeshProUGUI m_CollectText;
    [SerializeField]
    private TextMeshProUGUI m_BonusText;

    [SerializeField]
    public GameObject m_CanisterObj;

    protected void Start()
    {
        m_CollectText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_AttractMode_Collect);
        m_BonusText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_AttractMode_Bonus) + " " + Singleton<OperatorMenu>.Instance.JackpotTicket;
        m_BonusText.gameObject.SetActive(Singleton<OperatorMenu>.Instance.IsRedemptionMode() && !Singleton<OperatorMenu>.Instance.FixedTicketsEnabled);

        Singleton<OperatorMenu>.Instance.RegisterOperatorPopupOpen(OnOperatorOpen);
        Singleton<OperatorMenu>.Instance.RegisterOperatorPopupClose(OnOperatorClosed);
        Singleton<ArcadeManager>.Instance.RegisterErrorOpen(OnOperatorOpen);
        Singleton<ArcadeManager>.Instance.RegisterErrorClose(OnOperatorClosed);
    }

    private void OnDestroy()
    {
        if (Singleton<OperatorMenu>.Exists())
        {
            Singleton<OperatorMenu>.Instance.UnregisterOperatorPopupOpen(OnOperatorOpen);
            Singleton<OperatorMenu>.Instance.UnregisterOperatorPopupClose(OnOperatorClosed);
        }

        if (Singleton<ArcadeManager>.Exists())
        {
            Singleton<ArcadeManager>.Instance.UnregisterErrorOpen(OnOperatorOpen);
            Singleton<ArcadeManager>.Instance.UnregisterErrorClose(OnOperatorClosed);
        }
    }

    /// <summary>
    /// Handles both operator popups and arcade errors; each close event shows the canister
    /// unconditionally.
    /// </summary>
    private void OnOperatorOpen()
    {
        m_CanisterObj.SetActive(false);
    }

    private void OnOperatorClosed()
    {
        m_CanisterObj.SetActive(true);
    }
}
