/*
 * Tutorial overlay whose text panel is either shown with a message or hidden. Only the message
 * label is written; the title label keeps whatever it was given in the scene.
 */
using UnityEngine;
using TMPro;
using DRAVATRO;

public class TutorialPopup : BaseWindow
{
    // =====================================
    // Public members
    // =====================================

    [Header("Text Popup")]
    public GameObject m_TextPopup;
    public TextMeshProUGUI m_TitleLabel;
    public TextMeshProUGUI m_MessageLabel;

    // =====================================
    // Superclass
    // =====================================

    protected override void Awake()
    {
        base.Awake();
    }

    //------------------------------------------------------
    // Public Methods
    //------------------------------------------------------

    public void ShowText(string i_Text)
    {
        // Calling this again while the panel is visible just replaces the message.
        m_TextPopup.SetActive(true);
        m_MessageLabel.text = i_Text;
    }

    public void RemoveText()
    {
        m_TextPopup.SetActive(false);
    }
}
