/*
 * Pause overlay that shows the sound and music options as active or inactive icons and handles the
 * pause buttons. The icons are read from OptionsManager on Start and again after each sound
 * toggle. Quitting opens a ConfirmationPopup, and its accept callback removes the HUD and loads
 * the main menu through the loading window.
 */
using UnityEngine;
using UnityEngine.UI;
using DRAVATRO;

public class PausePopup : BaseWindow
{
    // =====================================
    // Public members
    // =====================================
    public Image m_IcoSound;
    public Image m_IcoMusic;

    public Sprite m_IcoSound_Active;
    public Sprite m_IcoSound_Inactive;
    public Sprite m_IcoMusic_Active;
    public Sprite m_IcoMusic_Inactive;

    //------------------------------------------------------
    // MonoBehaviour Methods
    //------------------------------------------------------

    void Start()
    {
        SetupPopup();
    }

    //------------------------------------------------------
    // Public Methods
    //------------------------------------------------------

    void SetupPopup()
    {
        // Each icon follows the current state of its flag, so calling this again after any option
        // change brings the popup back in line.
        if (Singleton<OptionsManager>.Instance.SoundsActive)
        {
            m_IcoSound.sprite = m_IcoSound_Active;
        }
        else
        {
            m_IcoSound.sprite = m_IcoSound_Inactive;
        }

        if (Singleton<OptionsManager>.Instance.MusicActive)
        {
            m_IcoMusic.sprite = m_IcoMusic_Active;
        }
        else
        {
            m_IcoMusic.sprite = m_IcoMusic_Inactive;
        }
    }

    public void OnClick_Sound()
    {
        // The icons are read again straight after the flip, so they show whatever SoundsActive and
        // MusicActive report once AudioActive has changed.
        Singleton<OptionsManager>.Instance.AudioActive = !Singleton<OptionsManager>.Instance.AudioActive;
        SetupPopup();
    }

    public void OnClick_Quit()
    {
        ConfirmationPopup.LoadPopup(QuitMessagePopupLoaded);
    }

    protected void QuitMessagePopupLoaded(ConfirmationPopup ao_Popup)
    {
        ao_Popup.SetInfoPopup("Quit game?", "Are you sure you want to quit?");
        // The confirmation popup keeps this callback, so nothing happens unless the player
        // accepts.
        ao_Popup.callback_Accept = OnAcceptQuit;
    }

    public void OnAcceptQuit()
    {
        Close();
        Singleton<WindowManager>.Instance.RemoveWindow(WindowID.ID.HUDWindow);
        // The destination is set before the loading window is added, so it is already in place
        // when that window is created.
        LoadingWindow.m_NextWindow = WindowID.ID.MainMenuWindow;
        Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoadingWindow);
    }

    public void OnClick_Restart()
    {

    }

    public void OnClick_Resume()
    {
        Close();
    }
}
