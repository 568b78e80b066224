/*
 * Generic titled message window. Because the window manager creates the instance, a caller of
 * LoadPopup receives it through a static callback fired once in Start, then fills it with
 * SetInfoPopup. Only one load can be pending at a time, and callbackEnd runs when the popup is
 * destroyed.
 */
using DRAVATRO;

using TMPro;

using UnityEngine;

public class MessagePopup : BaseWindow
{
	//	LoadPopup callback declaration.
	public delegate void LoadedCallback(MessagePopup ao_Popup);
    public delegate void m_CallbackEnd();

    #region Inspector variables
    [Header("Message")]
    public TextMeshProUGUI m_TitleLabel;
    public TextMeshProUGUI m_MessageLabel;
    #endregion Inspector variables

    #region Member variables
	/// <summary>
	/// Static so it survives from LoadPopup until the new instance's Start runs; null means no load
	/// is pending.
	/// </summary>
	private static LoadedCallback m_LoadedCallback;
    public m_CallbackEnd callbackEnd;
    #endregion Member variables

    #region Unity Lifecycle

    //	Start : Called before the first frame update.
    //	..................................................
    private void Start()
    {
        //	Callback invoking.
        if (m_LoadedCallback != null)
        {
            m_LoadedCallback(this);
            // Cleared after use so the callback fires only once and the next LoadPopup is
            // accepted.
            m_LoadedCallback = null;
        }
    }

    private void OnDestroy()
    {
        // Runs on destruction, whichever way the window was closed.
        if (callbackEnd != null)
            callbackEnd();
    }
    #endregion Unity Lifecycle

    #region On Button Click

    //	OnClick_Resume : OnClick function bind to Resume button.
    //	..................................................
    public void OnClick_Resume()
    {
        Close(false);
    }

    #endregion On Button Click

    #region Updates

    public void SetInfoPopup(string _Title, string _message)
    {
        m_TitleLabel.text    = _Title;
        m_MessageLabel.text = _message;
    }

    #endregion Updates

    #region Popup

    //	LoadPopup : to Load MessagePopup
    //	..................................................
    public static bool    LoadPopup(LoadedCallback ao_Callback)
    {
        // Refuses while another load is pending or once the window manager is destroyed; false
        // tells the caller its callback will not fire.
        if (m_LoadedCallback == null && false == Singleton<WindowManager>.IsDestroyed())
        {
            m_LoadedCallback = ao_Callback;
            Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.MessagePopup, null);
            return true;
        }
        return false;
    }

    #endregion Popup
}
