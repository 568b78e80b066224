/*
 * Yes/no popup whose outcome runs when the popup is destroyed. A caller registers through
 * LoadPopup, and the next popup to start hands itself to that one-shot callback so the caller can
 * fill in labels and callbacks. A button click only chooses which callback becomes callbackEnd,
 * and OnDestroy invokes it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ConfirmationPopup : DRAVATRO.BaseWindow
{
    [Header("Confirmation")]
    public TextMeshProUGUI m_TitleLabel;
    public TextMeshProUGUI m_MessageLabel;

    public m_CallbackEnd callbackEnd;
    public m_CallbackEnd callback_Accept;
    public m_CallbackEnd callback_Cancel;

    #region Popup loading
    public delegate void LoadedCallback(ConfirmationPopup ao_Popup);
    public delegate void m_CallbackEnd();

    private static LoadedCallback m_LoadedCallback;

    /// <summary>
    /// The callback is cleared after use, so each registration serves one popup.
    /// </summary>
    private void Start()
    {
        if (m_LoadedCallback != null)
        {
            m_LoadedCallback(this);
            m_LoadedCallback = null;
        }
    }
    #endregion

    #region Destruction

    private void OnDestroy()
    {
        if(callbackEnd!=null)
            callbackEnd();
    }

    #endregion

    public void OnClick_Accept()
    {
        callbackEnd = callback_Accept;
    }

    public void OnClick_Cancel()
    {
        callbackEnd = callback_Cancel;
    }

    public void SetInfoPopup(string _Title, string _message)
    {
        m_TitleLabel.text = _Title;
        m_MessageLabel.text = _message;
    }

    #region static functions

    /// <summary>
    /// Refused while a registration is pending or once the window manager is destroyed; a false
    /// result means nothing was registered.
    /// </summary>
    public static bool LoadPopup(LoadedCallback ao_Callback)
    {
        if (m_LoadedCallback == null && !DRAVATRO.WindowManager.IsDestroyed())
        {
            m_LoadedCallback = ao_Callback;
            return true;
        }

        return false;
    }

    #endregion
}
