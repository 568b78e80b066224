/*
 * Switches a level-select panel between four looks: current, locked, unlocked and disabled. Each
 * method sets the background, the button, the level label, every star and the lock icon, so the
 * result never depends on the previous look.
 */
using DRAVATRO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelPanel : MonoBehaviour
{
    public Button m_Button;
    public Image m_BG;
    public TMP_Text m_Level;
    public Image[] m_Stars;
    public Image m_LockIco;

    /// <summary>
    /// Current: clickable and numbered, with no stars shown yet.
    /// </summary>
    public void SetCurrentLevel()
    {
        m_BG.enabled = true;
        m_Button.interactable = true;
        m_Level.enabled = true;

        foreach (Image l_Image in m_Stars)
        {
            l_Image.enabled = false;
        }
        m_LockIco.enabled = false;
    }
    /// <summary>
    /// Locked: background and lock icon only, with no number and no clicks.
    /// </summary>
    public void SetLockLevel()
    {
        m_BG.enabled = true;
        m_Button.interactable = false;
        m_Level.enabled = false;

        foreach (Image l_Image in m_Stars)
        {
            l_Image.enabled = false;
        }
        m_LockIco.enabled = true;
    }
    /// <summary>
    /// Unlocked: the same as current but with every star shown.
    /// </summary>
    public void SetUnlockedLevel()
    {
        m_BG.enabled = true;
        m_Button.interactable = true;
        m_Level.enabled = true;

        foreach (Image l_Image in m_Stars)
        {
            l_Image.enabled = true;
        }
        m_LockIco.enabled = false;

    }
    /// <summary>
    /// Disabled hides every element, the background included, and blocks clicks.
    /// </summary>
    public void SetDisabledLevel()
    {
        m_BG.enabled = false;
        m_Button.interactable = false;
        m_Level.enabled = false;

        foreach (Image l_Image in m_Stars)
        {
            l_Image.enabled = false;
        }
        m_LockIco.enabled = false;
    }
}
