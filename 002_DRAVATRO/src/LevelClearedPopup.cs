/*
 * Banner that puts the current road number into the localized level-cleared text when created, and
 * closes itself when its animation reports completion.
 */
using DRAVATRO;

using TMPro;

using UnityEngine;

public class LevelClearedPopup : BaseWindow
{
    [SerializeField]
    private TextMeshProUGUI m_LevelClearedText;

    protected override void Awake()
    {
        base.Awake();
        SetupText();
    }

    private void SetupText()
    {
        m_LevelClearedText.text = string.Format(Singleton<LocalizationManager>.Instance.GetString(LocID.id_General_LevelCleared), Singleton<LevelManager>.Instance.RoadNumber.ToString());
    }

    // Call from animation
    private void OnAnimationCompleted()
    {
        Close(false);
    }
}
