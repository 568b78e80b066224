/*
 * Singleton giving scene-wide access to the UiDisplayData asset set in the inspector.
 */
using DRAVATRO;
using UnityEngine;

public class DataRefs : Singleton<DataRefs>
{
    [SerializeField]
    private UiDisplayData m_UiDisplayData;

    public UiDisplayData UiDisplayData
    {
        get { return m_UiDisplayData; }
    }
}
