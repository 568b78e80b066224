/*
 * Shows or hides the game-over object in response to the boolean HideHUD event, listening from
 * Start until OnDestroy; true hides it and false shows it.
 */
using UnityEngine;
using UnityEngine.Events;
using DRAVATRO;

public class GameOverWindow : BaseWindow
{
    // Game Over GO is separated to be hidden by the HideHUD event.
    public GameObject m_GameOverGO;

    private void Start()
    {
        EventManager<bool>.StartListening(ArcadeHUDWindow.BaseMessage.HideHUD.ToString(), HideHUD);
    }

    private void OnDestroy()
    {
        EventManager<bool>.StopListening(ArcadeHUDWindow.BaseMessage.HideHUD.ToString(), HideHUD);
    }

    private void HideHUD(bool i_Hide)
    {
        m_GameOverGO.SetActive(!i_Hide);
    }
}
