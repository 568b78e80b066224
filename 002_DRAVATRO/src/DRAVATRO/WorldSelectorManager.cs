/*
 * Declares the scene and window identifier enums used across the project, plus a selector that
 * turns the chosen level index into a scene load. On Start the selector registers for the world
 * selector popup and, once that popup is loaded, points its level callback at OnLevelStart.
 * OnLevelStart picks the scene, names the HUD as the window to open after it, and adds the loading
 * window.
 */
using UnityEngine;

namespace DRAVATRO
{
    public class SceneID
    {
        /// <summary>
        /// Fields such as m_Level1 are stored by numeric value, so the numbers of existing entries
        /// must not change.
        /// </summary>
        public enum ID
        {
            None = 0,

            ApplicationLauncher = 1,
            ExampleScene = 25,
            AssetViewer = 27,
            Navigation = 29,
            ResultScene = 30,
            WorldSelector = 90,
            CameraTest = 91,
            Test = 92,
        }
    }

    public class WindowID
    {
        public enum ID
        {
            None = 0,

            HUDWindow = 1,
            BackgroundWindow = 2,
            MainMenuWindow = 3,
            MessagePopup = 4,
            LoadingWindow = 5,

            OperatorPopup = 6,
            AttractModeWindow = 7,
            LevelSelectorWindow = 8,
            WorldSelectorWindow = 9,
            GameOverWindow = 10,
            DemoModeWindow = 11,
            ErrorPopup = 12,
            FadeWindow = 13,
            ResultPopup = 14,
            TutorialPopup = 15,
            CountdownPopup = 16,
            InstructionPopup = 17,
            MessageOverlay = 18,
            LadyInRedOverlay = 19,
            BonusModeActivatedOverlay = 20,
            TransitionWindow = 21,
            EvolvedOverlay = 22,
            LevelClearedPopup = 23,
            CutsceneWindow = 24
        }
    }
}

public class WorldSelectorManager : MonoBehaviour
{
    public DRAVATRO.SceneID.ID m_Level1;
    public DRAVATRO.SceneID.ID m_Level2;
    public DRAVATRO.SceneID.ID m_Level3;

    private void Start()
    {
        WorldSelectorWindow.LoadPopup(WorldSelectorPopupLoaded);
    }

    protected void WorldSelectorPopupLoaded(WorldSelectorWindow ao_Popup)
    {
        ao_Popup.callback_Level = OnLevelStart;
    }

    private void OnLevelStart(int i_Level)
    {
        // Index 0, and any value other than 1 or 2, loads m_Level1.
        switch (i_Level)
        {
            case 0:
            default:
                DRAVATRO.LoadingWindow.m_NextScene = m_Level1;
                break;
            case 1:
                DRAVATRO.LoadingWindow.m_NextScene = m_Level2;
                break;
            case 2:
                DRAVATRO.LoadingWindow.m_NextScene = m_Level3;
                break;
        }

        // Both static targets are set before the loading window is added.
        DRAVATRO.LoadingWindow.m_NextWindow = DRAVATRO.WindowID.ID.HUDWindow;

        DRAVATRO.WindowManager.Instance.AddWindow(DRAVATRO.WindowID.ID.LoadingWindow);
    }
}
