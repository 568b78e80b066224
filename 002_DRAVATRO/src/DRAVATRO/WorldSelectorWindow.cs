/*
 * World choice window of the WorldSelector scene. Because the window manager creates the
 * instance, a caller of LoadPopup receives it through a static callback fired once in Start, then
 * sets callback_Level. A world button passes its index to callback_Level and closes the window.
 */
using DRAVATRO;

public class WorldSelectorWindow : BaseWindow
{
    //	LoadPopup callback declaration.
    public delegate void LoadedCallback(WorldSelectorWindow ao_Popup);
    public delegate void m_CallbackLevel(int i_Level);

    /// <summary>
    /// Static so it survives from LoadPopup until the new instance's Start runs; null means no load
    /// is pending.
    /// </summary>
    private static LoadedCallback m_LoadedCallback;
    public m_CallbackLevel callback_Level;

    private void Start()
    {
        if (m_LoadedCallback != null)
        {
            m_LoadedCallback(this);
            m_LoadedCallback = null;
        }
    }

    //	OnClick_Level : OnClick function bind to each world button, with the world index.
    //	..................................................
    public void OnClick_Level(int i_Level)
    {
        if (callback_Level != null)
            callback_Level(i_Level);
        Close(false);
    }

    //	LoadPopup : to Load WorldSelectorWindow
    //	..................................................
    public static bool LoadPopup(LoadedCallback ao_Callback)
    {
        // Refuses while another load is pending or once the window manager is destroyed; false
        // tells the caller its callback will not fire.
        if (m_LoadedCallback == null && false == Singleton<WindowManager>.IsDestroyed())
        {
            m_LoadedCallback = ao_Callback;
            Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.WorldSelectorWindow, null);
            return true;
        }
        return false;
    }
}
