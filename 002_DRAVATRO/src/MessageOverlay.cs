/*
 * Short localized message shown over a monster (evolved, bonus mode activated). The caller places
 * it at the monster's thorax screen point plus MESSAGE_OVERLAY_OFFSET, and the window closes
 * itself when its animation reports completion.
 */
using DRAVATRO;

using TMPro;

using UnityEngine;

public class MessageOverlay : BaseWindow
{
    /// <summary>
    /// Screen offset, in pixels, from a monster's thorax to the overlays and health bar shown
    /// above it.
    /// </summary>
    public static readonly Vector2 MESSAGE_OVERLAY_OFFSET = new Vector2(0f, 120f);

    [SerializeField]
    protected TextMeshProUGUI m_MessageText;

    public void SetMessage(LocID i_Message)
    {
        m_MessageText.text = Singleton<LocalizationManager>.Instance.GetString(i_Message);
    }

    // Call from animation
    protected void OnAnimationCompleted()
    {
        Close(false);
    }
}
