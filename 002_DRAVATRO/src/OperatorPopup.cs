/*
 * Operator settings and statistics popup that mirrors values held by the OperatorMenu singleton
 * into on-screen OperatorMenuInfo widgets and writes them back. Awake collects every widget under
 * the settings and statistics panels into a dictionary keyed by its m_Type string. LoadGame copies
 * OperatorMenu values into that dictionary, and SaveGame copies them back and persists everything
 * through SaveGameManager. A single cursor, m_Selected, is moved by keypad keys, KaboomManager
 * button callbacks or gun selection. m_PropertySelected switches the up and down inputs from
 * moving the cursor to changing the selected widget's value, and each change is saved at once.
 * Resume, QuitGame, the stats reset and the gun tool action all save before they finish.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DRAVATRO;

/// <summary>
/// Extends BaseWindow: Awake and Update call the base versions first, and Resume ends with
/// BaseWindow's Close.
/// </summary>
public class OperatorPopup : BaseWindow
{
    private const int NUM_SETTINGS_OM = 27;
    private const int NUM_SETTINGS_SM = 45;

    /// <summary>
    /// Unity tags on the three option groups that MoveCursor cycles through. Each must match a tag
    /// defined in the project, and FindGameObjectWithTag only returns active objects carrying it.
    /// </summary>
    private const string GENERICOPTIONS = "GenericOptions";
    private const string SPECIFICOPTIONS = "SpecificOptions";
    private const string BOTTOMOPTIONS = "BottomOptions";

    public Text m_Version;
    public Text m_FirmwareVersion;
    public Text m_LifeTimeStats;
    public Text m_SinceResetStats;
    public GameObject m_OperatorParent;
    public GameObject m_StatsParent;
    public Selectable m_OperatorFirst;
    public Selectable m_StatsFirst;

    /// <summary>
    /// True while the selected widget is in edit mode, when up and down change its value instead of
    /// moving the cursor. OnPress_SelectKey toggles it and Start resets it.
    /// </summary>
    [HideInInspector]
    public bool m_PropertySelected;
    /// <summary>
    /// Keyed by each widget's m_Type, which must equal a SETTINGS_TYPE name exactly, because every
    /// lookup uses the enum's ToString(). A widget whose type matches no name still gets Setup
    /// calls but is never loaded or saved.
    /// </summary>
    Dictionary<string, OperatorMenuInfo> m_Settings = new Dictionary<string, OperatorMenuInfo>();
    /// <summary>
    /// Current cursor target. Many methods dereference it without a null check, so ShowOperatorMenu
    /// in Start sets it before the button callback is registered.
    /// </summary>
    Selectable m_Selected;
    Coroutine m_WaitingForInput;
    
    /// <summary>
    /// Entry names double as dictionary keys, so renaming an entry unlinks it from its widget;
    /// lookups here use only the names, never the numeric values. The Count entries separate the
    /// settings, statistics and remaining groups.
    /// </summary>
    public enum SETTINGS_TYPE
    {
        CreditsPerGame,
        GameAudioVolume,
        AttractModeVolume,
        PaymentType,
        CanShareCredits,
        RedemptionMode,
        ElectronicTicket,
        TicketValue,
        MinimumTicket,
        PointPerTicket,
        JackpotTicket,
        Difficulty,
        Language,
        WorldSelection,
        WorldTimer,
        CharacterSelection,
        CharacterTimer,
        StartGameFailSafeTimer,
        GunFrequence,
        Gun1,
        Gun2,
        Gun3,
        Gun4,
        TicketHelicopters,
        LedOption,
        ReplayCountdown,
        OperatorMenuCount,
        LT_Games,
        LT_Credits,
        LT_ContinuesTakenTotal,
        LT_ContinuesOfferedTotal,
        LT_ContinuesTakenSingle,
        LT_ContinuesOfferedSingle,
        LT_ContinuesTakenMulti,
        LT_ContinuesOfferedMulti,
        LR_Games,
        LR_Credits,
        LR_ContinuesTakenTotal,
        LR_ContinuesOfferedTotal,
        LR_ContinuesTakenSingle,
        LR_ContinuesOfferedSingle,
        LR_ContinuesTakenMulti,
        LR_ContinuesOfferedMulti,
        LR_Date,
        StatMenuCount,
        InternetGameLauncher,
        IsNewJersey,
        FixedTickets,
        RedemptionUnit,
        AverageGameBonus,
        OthersCount
    };

    UnityEngine.UI.GraphicRaycaster m_GraphicRaycaster;
    PointerEventData m_PointerEventData;
    List<RaycastResult> m_RaycastResult;
    /// <summary>
    /// Seconds left before another gun click is accepted. It is set to 0.25 after each click and
    /// counted down in Update.
    /// </summary>
    float m_ClickDisabled = 0;

    /// <summary>
    /// Both panels are activated first because GetComponentsInChildren skips inactive objects by
    /// default. Start hides the statistics panel again through ShowOperatorMenu.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        m_OperatorParent.SetActive(true);
        m_StatsParent.SetActive(true);

        OperatorMenuInfo[] OperatorSettings = m_OperatorParent.GetComponentsInChildren<OperatorMenuInfo>();
        OperatorMenuInfo[] LifeSettings = m_StatsParent.GetComponentsInChildren<OperatorMenuInfo>();

        foreach (OperatorMenuInfo element in OperatorSettings)
        {
            if (!string.IsNullOrEmpty(element.m_Type))
            {
                // Dictionary.Add throws on a repeated key, so two widgets sharing an m_Type across
                // either panel abort Awake. Widgets with an empty m_Type are left out and never
                // loaded or saved.
                m_Settings.Add(element.m_Type, element);
            }
        }

        foreach (OperatorMenuInfo element in LifeSettings)
        {
            if (!string.IsNullOrEmpty(element.m_Type))
            {
                m_Settings.Add(element.m_Type, element);
            }
        }
    }

    protected void Start()
    {
        ShowOperatorMenu();

        m_PropertySelected = false;
        m_Version.text = "Version: " + SvnVersion.Version;

        int firmwareVersion = Singleton<KaboomManager>.Instance.GetFirmwareRevision();
        // The localized text is used as a format string, with the firmware revision as its only
        // argument.
        m_FirmwareVersion.text = string.Format(Singleton<LocalizationManager>.Instance.GetString(LocID.id_Operator_FirmwareVersion), firmwareVersion);

        LoadGame();
        Singleton<OperatorMenu>.Instance.OnOperatorPopupOpen();

        // Paired with the unregister in OnDestroy so the callback does not outlive this window.
        Singleton<KaboomManager>.Instance.RegisterOnKeyboardEventCallback(OnKeyEvent);

        m_GraphicRaycaster = GetComponentInParent<UnityEngine.UI.GraphicRaycaster>();
        m_PointerEventData = new PointerEventData(null);
        m_RaycastResult = new List<RaycastResult>();
    }

    protected override void Update()
    {
        base.Update();
        
        UpdateControls();

        // Counted in unscaled time, so the click debounce still runs out when Time.timeScale is
        // zero.
        if (m_ClickDisabled > 0)
        {
            m_ClickDisabled -= Time.unscaledDeltaTime;
        }
    }

    private void UpdateControls()
    {
        // Keypad 1, 3 and 2 act as up, down and select. The else-if chain handles at most one of
        // them per frame, checking up first.
        if (Input.GetKeyDown(KeyCode.Keypad1))
        {
            OnPress_UpKey();
        }
        else if (Input.GetKeyDown(KeyCode.Keypad3))
        {
            OnPress_DownKey();
        }
        else if (Input.GetKeyDown(KeyCode.Keypad2))
        {
            OnPress_SelectKey();
        }
    }

    protected void OnDestroy()
    {
        // Skips the unregister when no KaboomManager instance exists, such as during teardown.
        if(Singleton<KaboomManager>.Exists())
        {
            Singleton<KaboomManager>.Instance.UnregisterOnKeyboardEventCallback(OnKeyEvent);
        }
    }

    /// <summary>
    /// Forwards a gun trigger to the first UI element hit by the raycaster, but only if that
    /// GameObject itself has an IPointerClickHandler. Clicks within 0.25 s of the last accepted one
    /// are dropped. For example, triggers at 0.0 s and 0.1 s click once, and a third at 0.3 s
    /// clicks again.
    /// </summary>
    private void PlayerPressTrigger(Vector3 i_Pos, ID i_Player)
    {
        m_RaycastResult.Clear();
        m_GraphicRaycaster.Raycast(m_PointerEventData, m_RaycastResult);
        if (m_RaycastResult.Count > 0)
        {
            IPointerClickHandler clickableItem = m_RaycastResult[0].gameObject.GetComponent<IPointerClickHandler>();
            if (clickableItem != null && m_ClickDisabled <= 0)
            {
                clickableItem.OnPointerClick(m_PointerEventData);
                m_ClickDisabled = .25f;
            }
        }
    }

    /// <summary>
    /// Re-reads every value from OperatorMenu and redraws the widgets without saving.
    /// </summary>
    public void Refresh()
    {
        LoadGame();
    }

    /// <summary>
    /// Copies OperatorMenu values into the widgets. SetSettingsValue skips keys that have no
    /// widget, and the bool options are stored as 1 or 0.
    /// </summary>
    private void LoadGame()
    {
        SetSettingsValue(SETTINGS_TYPE.CreditsPerGame, Singleton<OperatorMenu>.Instance.CreditsPerGame);
        SetSettingsValue(SETTINGS_TYPE.GameAudioVolume, Singleton<OperatorMenu>.Instance.GameAudioVolume);
        SetSettingsValue(SETTINGS_TYPE.AttractModeVolume, Singleton<OperatorMenu>.Instance.AttractAudioVolume);
        SetSettingsValue(SETTINGS_TYPE.PaymentType, Singleton<OperatorMenu>.Instance.PaymentType);
        SetSettingsValue(SETTINGS_TYPE.Difficulty, Singleton<OperatorMenu>.Instance.Difficulty);
        SetSettingsValue(SETTINGS_TYPE.Language, Singleton<OperatorMenu>.Instance.Language);
        SetSettingsValue(SETTINGS_TYPE.RedemptionMode, Singleton<OperatorMenu>.Instance.RedemptionMode);
        SetSettingsValue(SETTINGS_TYPE.ElectronicTicket, Singleton<OperatorMenu>.Instance.ElectronicTicket);
        SetSettingsValue(SETTINGS_TYPE.MinimumTicket, Singleton<OperatorMenu>.Instance.MinimumTicket);
        SetSettingsValue(SETTINGS_TYPE.TicketValue, Singleton<OperatorMenu>.Instance.TicketValue);
        SetSettingsValue(SETTINGS_TYPE.PointPerTicket, Singleton<OperatorMenu>.Instance.PointPerTicket);
        SetSettingsValue(SETTINGS_TYPE.JackpotTicket, Singleton<OperatorMenu>.Instance.JackpotTicket);
        SetSettingsValue(SETTINGS_TYPE.IsNewJersey, Singleton<OperatorMenu>.Instance.IsNewJersey ? 1 : 0);
        SetSettingsValue(SETTINGS_TYPE.FixedTickets, Singleton<OperatorMenu>.Instance.FixedTickets);
        SetSettingsValue(SETTINGS_TYPE.RedemptionUnit, Singleton<OperatorMenu>.Instance.RedemptionUnit);
        SetSettingsValue(SETTINGS_TYPE.AverageGameBonus, Singleton<OperatorMenu>.Instance.AverageGameBonus);
        SetSettingsValue(SETTINGS_TYPE.WorldSelection, Singleton<OperatorMenu>.Instance.WorldSelection);
        SetSettingsValue(SETTINGS_TYPE.WorldTimer, Singleton<OperatorMenu>.Instance.WorldSelectionTimer);
        SetSettingsValue(SETTINGS_TYPE.StartGameFailSafeTimer, Singleton<OperatorMenu>.Instance.StartGameFailSafeTimer);
        // Read straight from OperatorMenu's m_SaveInfo field rather than through a property, and
        // written back the same way in SaveGame.
        SetSettingsValue(SETTINGS_TYPE.CanShareCredits, Singleton<OperatorMenu>.Instance.m_SaveInfo.m_CanShareCredits);
        SetSettingsValue(SETTINGS_TYPE.TicketHelicopters, Singleton<OperatorMenu>.Instance.TicketHelicopters ? 1 : 0);
        SetSettingsValue(SETTINGS_TYPE.LedOption, Singleton<OperatorMenu>.Instance.LedOption);
        SetSettingsValue(SETTINGS_TYPE.ReplayCountdown, Singleton<OperatorMenu>.Instance.ReplayCountdown);

        SetSettingsValue(SETTINGS_TYPE.LT_Games, Singleton<OperatorMenu>.Instance.LifeTimeGames);
        SetSettingsValue(SETTINGS_TYPE.LT_Credits, Singleton<OperatorMenu>.Instance.LifeTimeCredits);
        SetSettingsValue(SETTINGS_TYPE.LT_ContinuesTakenTotal, Singleton<OperatorMenu>.Instance.LifeTimeContinuesTakenTotal);
        SetSettingsValue(SETTINGS_TYPE.LT_ContinuesOfferedTotal, Singleton<OperatorMenu>.Instance.LifeTimeContinuesOfferedTotal);
        SetSettingsValue(SETTINGS_TYPE.LT_ContinuesTakenSingle, Singleton<OperatorMenu>.Instance.LifeTimeContinuesTakenSingle);
        SetSettingsValue(SETTINGS_TYPE.LT_ContinuesOfferedSingle, Singleton<OperatorMenu>.Instance.LifeTimeContinuesOfferedSingle);
        SetSettingsValue(SETTINGS_TYPE.LT_ContinuesTakenMulti, Singleton<OperatorMenu>.Instance.LifeTimeContinuesTakenMulti);
        SetSettingsValue(SETTINGS_TYPE.LT_ContinuesOfferedMulti, Singleton<OperatorMenu>.Instance.LifeTimeContinuesOfferedMulti);

        SetSettingsValue(SETTINGS_TYPE.LR_Games, Singleton<OperatorMenu>.Instance.LastResetGames);
        SetSettingsValue(SETTINGS_TYPE.LR_Credits, Singleton<OperatorMenu>.Instance.LastResetCredits);
        SetSettingsValue(SETTINGS_TYPE.LR_ContinuesTakenTotal, Singleton<OperatorMenu>.Instance.LastResetContinuesTakenTotal);
        SetSettingsValue(SETTINGS_TYPE.LR_ContinuesOfferedTotal, Singleton<OperatorMenu>.Instance.LastResetContinuesOfferedTotal);
        SetSettingsValue(SETTINGS_TYPE.LR_ContinuesTakenSingle, Singleton<OperatorMenu>.Instance.LastResetContinuesTakenSingle);
        SetSettingsValue(SETTINGS_TYPE.LR_ContinuesOfferedSingle, Singleton<OperatorMenu>.Instance.LastResetContinuesOfferedSingle);
        SetSettingsValue(SETTINGS_TYPE.LR_ContinuesTakenMulti, Singleton<OperatorMenu>.Instance.LastResetContinuesTakenMulti);
        SetSettingsValue(SETTINGS_TYPE.LR_ContinuesOfferedMulti, Singleton<OperatorMenu>.Instance.LastResetContinuesOfferedMulti);

        // Packs the reset date into one int, with the year above bit 16, the month in bits 8 to 15
        // and the day in bits 0 to 7. For example, month 12 and day 31 give (year << 16) | 3072 |
        // 31.
        SetDate((Singleton<OperatorMenu>.Instance.LastResetYear << 16) | (Singleton<OperatorMenu>.Instance.LastResetMonth << 8) | Singleton<OperatorMenu>.Instance.LastResetDay);

        // Passes this popup to every widget's Setup once all values are assigned.
        SetupSettings();
    }

    /// <summary>
    /// Writes every widget back into OperatorMenu, statistics included, and then persists. A type
    /// with no widget reads as 0 and overwrites the stored value with 0. Values are truncated, so
    /// 2.9 saves as 2.
    /// </summary>
    private void SaveGame()
    {
        Singleton<OperatorMenu>.Instance.CreditsPerGame = GetSettingsValue(SETTINGS_TYPE.CreditsPerGame);
        Singleton<OperatorMenu>.Instance.GameAudioVolume = GetSettingsValue(SETTINGS_TYPE.GameAudioVolume);
        Singleton<OperatorMenu>.Instance.AttractAudioVolume = GetSettingsValue(SETTINGS_TYPE.AttractModeVolume);
        Singleton<OperatorMenu>.Instance.PaymentType = GetSettingsValue(SETTINGS_TYPE.PaymentType);
        Singleton<OperatorMenu>.Instance.Difficulty = GetSettingsValue(SETTINGS_TYPE.Difficulty);
        Singleton<OperatorMenu>.Instance.Language = GetSettingsValue(SETTINGS_TYPE.Language);
        Singleton<OperatorMenu>.Instance.RedemptionMode = GetSettingsValue(SETTINGS_TYPE.RedemptionMode);
        Singleton<OperatorMenu>.Instance.ElectronicTicket = GetSettingsValue(SETTINGS_TYPE.ElectronicTicket);
        Singleton<OperatorMenu>.Instance.MinimumTicket = GetSettingsValue(SETTINGS_TYPE.MinimumTicket);
        Singleton<OperatorMenu>.Instance.TicketValue = GetSettingsValue(SETTINGS_TYPE.TicketValue);
        Singleton<OperatorMenu>.Instance.PointPerTicket = GetSettingsValue(SETTINGS_TYPE.PointPerTicket);
        Singleton<OperatorMenu>.Instance.JackpotTicket = GetSettingsValue(SETTINGS_TYPE.JackpotTicket);
        // Booleans come back true only for exactly 1, so any other stored value, such as 2, saves
        // as false.
        Singleton<OperatorMenu>.Instance.IsNewJersey = GetSettingsValue(SETTINGS_TYPE.IsNewJersey) == 1;
        Singleton<OperatorMenu>.Instance.FixedTickets = GetSettingsValue(SETTINGS_TYPE.FixedTickets);
        Singleton<OperatorMenu>.Instance.RedemptionUnit = GetSettingsValue(SETTINGS_TYPE.RedemptionUnit);
        Singleton<OperatorMenu>.Instance.AverageGameBonus = GetSettingsValue(SETTINGS_TYPE.AverageGameBonus);
        Singleton<OperatorMenu>.Instance.WorldSelection = GetSettingsValue(SETTINGS_TYPE.WorldSelection);
        Singleton<OperatorMenu>.Instance.WorldSelectionTimer = GetSettingsValue(SETTINGS_TYPE.WorldTimer);
        Singleton<OperatorMenu>.Instance.StartGameFailSafeTimer = GetSettingsValue(SETTINGS_TYPE.StartGameFailSafeTimer);
        Singleton<OperatorMenu>.Instance.m_SaveInfo.m_CanShareCredits = GetSettingsValue(SETTINGS_TYPE.CanShareCredits);
        Singleton<OperatorMenu>.Instance.TicketHelicopters = GetSettingsValue(SETTINGS_TYPE.TicketHelicopters) == 1;
        Singleton<OperatorMenu>.Instance.LedOption = GetSettingsValue(SETTINGS_TYPE.LedOption);
        Singleton<OperatorMenu>.Instance.ReplayCountdown = GetSettingsValue(SETTINGS_TYPE.ReplayCountdown);

        Singleton<OperatorMenu>.Instance.LifeTimeGames = GetSettingsValue(SETTINGS_TYPE.LT_Games);
        Singleton<OperatorMenu>.Instance.LifeTimeCredits = GetSettingsValue(SETTINGS_TYPE.LT_Credits);
        Singleton<OperatorMenu>.Instance.LifeTimeContinuesTakenTotal = GetSettingsValue(SETTINGS_TYPE.LT_ContinuesTakenTotal);
        Singleton<OperatorMenu>.Instance.LifeTimeContinuesOfferedTotal = GetSettingsValue(SETTINGS_TYPE.LT_ContinuesOfferedTotal);
        Singleton<OperatorMenu>.Instance.LifeTimeContinuesTakenSingle = GetSettingsValue(SETTINGS_TYPE.LT_ContinuesTakenSingle);
        Singleton<OperatorMenu>.Instance.LifeTimeContinuesOfferedSingle = GetSettingsValue(SETTINGS_TYPE.LT_ContinuesOfferedSingle);
        Singleton<OperatorMenu>.Instance.LifeTimeContinuesTakenMulti = GetSettingsValue(SETTINGS_TYPE.LT_ContinuesTakenMulti);
        Singleton<OperatorMenu>.Instance.LifeTimeContinuesOfferedMulti = GetSettingsValue(SETTINGS_TYPE.LT_ContinuesOfferedMulti);

        Singleton<OperatorMenu>.Instance.LastResetGames = GetSettingsValue(SETTINGS_TYPE.LR_Games);
        Singleton<OperatorMenu>.Instance.LastResetCredits = GetSettingsValue(SETTINGS_TYPE.LR_Credits);
        Singleton<OperatorMenu>.Instance.LastResetContinuesTakenTotal = GetSettingsValue(SETTINGS_TYPE.LR_ContinuesTakenTotal);
        Singleton<OperatorMenu>.Instance.LastResetContinuesOfferedTotal = GetSettingsValue(SETTINGS_TYPE.LR_ContinuesOfferedTotal);
        Singleton<OperatorMenu>.Instance.LastResetContinuesTakenSingle = GetSettingsValue(SETTINGS_TYPE.LR_ContinuesTakenSingle);
        Singleton<OperatorMenu>.Instance.LastResetContinuesOfferedSingle = GetSettingsValue(SETTINGS_TYPE.LR_ContinuesOfferedSingle);
        Singleton<OperatorMenu>.Instance.LastResetContinuesTakenMulti = GetSettingsValue(SETTINGS_TYPE.LR_ContinuesTakenMulti);
        Singleton<OperatorMenu>.Instance.LastResetContinuesOfferedMulti = GetSettingsValue(SETTINGS_TYPE.LR_ContinuesOfferedMulti);

        // Reverses the packing done in LoadGame. For packed (Y << 16) | 0x0C1F, shifting right by
        // 16 gives Y. Shifting right by 8 and masking with 0xFF gives 12, and the mask keeps year
        // bits out of the month. Masking alone gives 31.
        Singleton<OperatorMenu>.Instance.LastResetYear = GetDate() >> 16;
        Singleton<OperatorMenu>.Instance.LastResetMonth = (GetDate() >> 8) & 0x00FF;
        Singleton<OperatorMenu>.Instance.LastResetDay = GetDate() & 0x00FF;

        SetupSettings();

        // Raises the event named by PlayerJoinText.BaseMessage.Reset on every save.
        EventManager.TriggerEvent(PlayerJoinText.BaseMessage.Reset.ToString());

        // Persists all data, so every increment, decrement, stats reset and exit reaches storage
        // immediately.
        Singleton<SaveGameManager>.Instance.SaveAllData();
    }

    /// <summary>
    /// Indexes the dictionary directly, unlike the guarded getters. A missing LR_Date widget
    /// therefore throws KeyNotFoundException, and the same is true of SetDate.
    /// </summary>
    private int GetDate()
    {
        return m_Settings[SETTINGS_TYPE.LR_Date.ToString()].m_DateValue;
    }

    /// <summary>
    /// Returns 0 when no widget has this type. Otherwise the stored float is cast to int,
    /// truncating toward zero.
    /// </summary>
    private int GetSettingsValue(SETTINGS_TYPE i_Type)
    {
        if (m_Settings.ContainsKey(i_Type.ToString()))
        {
            return (int)m_Settings[i_Type.ToString()].m_CurrentValue;
        }
        return 0;
    }

    /// <summary>
    /// Same lookup as GetSettingsValue, but returns the float without truncation.
    /// </summary>
    private float GetSettingsFloatValue(SETTINGS_TYPE i_Type)
    {
        if (m_Settings.ContainsKey(i_Type.ToString()))
        {
            return m_Settings[i_Type.ToString()].m_CurrentValue;
        }
        return 0;
    }

    private void SetDate(int i_Value)
    {
        m_Settings[SETTINGS_TYPE.LR_Date.ToString()].m_DateValue = i_Value;
    }

    /// <summary>
    /// Ignores types that have no widget, so LoadGame can offer values for widgets that are not in
    /// the scene.
    /// </summary>
    private void SetSettingsValue(SETTINGS_TYPE i_Type, int i_Value)
    {
        if (m_Settings.ContainsKey(i_Type.ToString()))
        {
            m_Settings[i_Type.ToString()].m_CurrentValue = i_Value;
        }
    }

    private void SetSettingsValue(SETTINGS_TYPE i_Type, float i_Value)
    {
        if (m_Settings.ContainsKey(i_Type.ToString()))
        {
            m_Settings[i_Type.ToString()].m_CurrentValue = i_Value;
        }
    }

    /// <summary>
    /// Passes this popup to every registered widget, statistics included. LoadGame and SaveGame
    /// both end with this call.
    /// </summary>
    private void SetupSettings()
    {
        foreach (KeyValuePair<string, OperatorMenuInfo> element in m_Settings)
        {
            element.Value.Setup(this);
        }
    }

    /// <summary>
    /// Clears m_IsOperatorActive before saving. The audio volume is applied only after SaveGame has
    /// written the new volume values into OperatorMenu.
    /// </summary>
    public void Resume()
    {
        Singleton<OperatorMenu>.Instance.m_IsOperatorActive = false;
        SaveGame();
        Singleton<OperatorMenu>.Instance.ChangeAudioVolume();
        Close(false);
        Singleton<OperatorMenu>.Instance.OnOperatorPopupClose();
    }

    /// <summary>
    /// Saves before asking KaboomManager to quit and then ends the process, so the settings reach
    /// storage first.
    /// </summary>
    public void QuitGame()
    {
        SaveGame();
        Singleton<KaboomManager>.Instance.QuitToWindows();
        Process.GetCurrentProcess().Kill();
    }

    /// <summary>
    /// In edit mode, down lowers the selected widget's value and saves at once. A selected item
    /// without an OperatorMenuInfo does nothing. Outside edit mode, down moves the cursor.
    /// </summary>
    void OnPress_DownKey()
    {
        if (m_PropertySelected) //Decrement property
        {
            OperatorMenuInfo info = m_Selected.GetComponent<OperatorMenuInfo>();
            if (info != null)
            {
                info.Decrement();
                SaveGame();
            }
        }
        else
        {
            MoveCursor(KaboomButton.Button.BUTTON_DOWN_PRESS);
        }
    }

    /// <summary>
    /// Mirror of OnPress_DownKey: in edit mode up raises the value and saves, otherwise it moves
    /// the cursor up.
    /// </summary>
    void OnPress_UpKey()
    {
        if (m_PropertySelected) //Increment property
        {
            OperatorMenuInfo info = m_Selected.GetComponent<OperatorMenuInfo>();
            if (info != null)
            {
                info.Increment();
                SaveGame();
            }
        }
        else
        {
            MoveCursor(KaboomButton.Button.BUTTON_UP_PRESS);
        }
    }

    /// <summary>
    /// Left and right only move the cursor, mapped onto up and down, and are ignored in edit mode.
    /// </summary>
    void OnPress_LeftKey()
    {
        if (!m_PropertySelected)
        {
            MoveCursor(KaboomButton.Button.BUTTON_UP_PRESS);
        }
    }

    void OnPress_RightKey()
    {
        if (!m_PropertySelected)
        {
            MoveCursor(KaboomButton.Button.BUTTON_DOWN_PRESS);
        }
    }

    /// <summary>
    /// Moves the cursor to the nearest active sibling of m_Selected in the given direction. When
    /// none is found, it jumps to another tagged group. Going down cycles Generic, Specific, Bottom
    /// and back to Generic, and going up runs the reverse. The Specific group is skipped when it is
    /// not active.
    /// </summary>
    private void MoveCursor(KaboomButton.Button i_Button)
    {
        Selectable Next = null;

        Transform newDirection = null;
        // FindGameObjectWithTag only returns active objects, so a hidden Specific group counts as
        // absent here.
        bool HasSpecificTag = GameObject.FindGameObjectWithTag(SPECIFICOPTIONS) != null ? true : false;

        int Index = m_Selected.transform.GetSiblingIndex();
        switch (i_Button)
        {
            case KaboomButton.Button.BUTTON_UP_PRESS:
                bool FinishSearch = false;
                if (Index > 0)
                {
                    // Stops at the nearest active earlier sibling. If that sibling has no
                    // Selectable, the search still ends and the cursor jumps to another group. For
                    // example, at index 3 with child 2 inactive and child 1 active, Next becomes
                    // child 1's Selectable.
                    for (int counter = Index; counter > 0; --counter)
                    {
                        if (m_Selected.transform.parent.GetChild(counter - 1).gameObject.activeSelf)
                        {
                            Next = m_Selected.transform.parent.GetChild(counter - 1).GetComponentInChildren<Selectable>();

                            if (Next != null)
                            {
                                FinishSearch = true;
                            }
                            break;
                        }
                    }
                }

                if (FinishSearch == false)
                {
                    // Each target group must be active. A failed FindGameObjectWithTag returns
                    // null, and reading .transform on null throws.
                    switch (m_Selected.transform.parent.tag)
                    {
                        case GENERICOPTIONS:
                            newDirection = GameObject.FindGameObjectWithTag(BOTTOMOPTIONS).transform;
                            break;
                        case SPECIFICOPTIONS:
                            newDirection = GameObject.FindGameObjectWithTag(GENERICOPTIONS).transform;
                            break;
                        case BOTTOMOPTIONS:
                            if (HasSpecificTag)
                            {
                                newDirection = GameObject.FindGameObjectWithTag(SPECIFICOPTIONS).transform;
                            }
                            else
                            {
                                newDirection = GameObject.FindGameObjectWithTag(GENERICOPTIONS).transform;
                            }
                            break;
                    }

                    if (newDirection != null)
                    {
                        // Scans from the end, so moving up into a group lands on its bottom-most
                        // active row. If that row has no Selectable, Next stays null and the
                        // cursor does not move.
                        for (int i = newDirection.childCount - 1; i >= 0; --i)
                        {
                            if (newDirection.GetChild(i).gameObject.activeSelf)
                            {
                                Next = newDirection.GetChild(i).GetComponentInChildren<Selectable>();
                                break;
                            }
                        }
                    }
                    else if(Next == null)
                    {
                        // Reached only when the parent carries none of the three tags. The cursor
                        // wraps to the last child that has a Selectable, without checking whether
                        // that child is active.
                        for (int i = m_Selected.transform.parent.childCount - 1; i >= 0; --i)
                        {
                            Next = m_Selected.transform.parent.GetChild(i).GetComponentInChildren<Selectable>();
                            if (Next != null)
                            {
                                break;
                            }
                        }
                    }
                }

                break;
            case KaboomButton.Button.BUTTON_DOWN_PRESS:
                bool FinishSearch2 = false;
                // Down mirrors the up search: it looks for the nearest active later sibling first,
                // then moves on to the next group in the cycle.
                if (Index < m_Selected.transform.parent.childCount - 1)
                {
                    for (int counter = Index; counter < m_Selected.transform.parent.childCount - 1; ++counter)
                    {
                        if (m_Selected.transform.parent.GetChild(counter + 1).gameObject.activeSelf)
                        {
                            Next = m_Selected.transform.parent.GetChild(counter + 1).GetComponentInChildren<Selectable>();
                            if (Next != null)
                            {
                                FinishSearch2 = true;
                            }
                            break;
                        }
                    }
                }

                if (FinishSearch2 == false)
                {
                    switch (m_Selected.transform.parent.tag)
                    {
                        case GENERICOPTIONS:
                            if (HasSpecificTag)
                            {
                                newDirection = GameObject.FindGameObjectWithTag(SPECIFICOPTIONS).transform;
                            }
                            else
                            {
                                newDirection = GameObject.FindGameObjectWithTag(BOTTOMOPTIONS).transform;
                            }
                            break;
                        case SPECIFICOPTIONS:
                            newDirection = GameObject.FindGameObjectWithTag(BOTTOMOPTIONS).transform;
                            break;
                        case BOTTOMOPTIONS:
                            newDirection = GameObject.FindGameObjectWithTag(GENERICOPTIONS).transform;
                            break;
                    }

                    if (newDirection != null)
                    {
                        // Scans from the start, so moving down into a group lands on its first
                        // active row.
                        for (int i = 0; i < newDirection.childCount; ++i)
                        {
                            if (newDirection.GetChild(i).gameObject.activeSelf)
                            {
                                Next = newDirection.GetChild(i).GetComponentInChildren<Selectable>();
                                break;
                            }
                        }
                    }
                    else if(Next == null)
                    {
                        // The same wrap for an untagged parent, this time to the first active
                        // child that has a Selectable.
                        for (int i = 0; i < m_Selected.transform.parent.childCount; ++i)
                        {
                            if (m_Selected.transform.parent.GetChild(i).gameObject.activeSelf)
                            {
                                Next = m_Selected.transform.parent.GetChild(i).GetComponentInChildren<Selectable>();
                                if (Next != null)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    
                }

                break;
        }

        // The previous item is un-highlighted only when a target was found, so a failed move
        // leaves the highlight in place. Plain buttons are un-highlighted by turning their first
        // child's Text white, which undoes the green set in Select.
        if (Next != null)
        {
            OperatorMenuInfo oldInfo = m_Selected.GetComponent<OperatorMenuInfo>();
            if(oldInfo != null)
            {
                oldInfo.Deselect();
            }
            else if(m_Selected.transform.childCount > 0)
            {
                Text text = m_Selected.transform.GetChild(0).GetComponentInChildren<Text>();
                if (text != null)
                    text.color = Color.white;
            }

            m_Selected = Next;
            Select(m_Selected);
        }
    }

    /// <summary>
    /// Moves the highlight to i_Selection with the same un-highlight and Select steps as
    /// MoveCursor, leaving m_PropertySelected unchanged.
    /// </summary>
    public void SelectWithGun(Selectable i_Selection)
    {
        OperatorMenuInfo oldInfo = m_Selected.GetComponent<OperatorMenuInfo>();
        if (oldInfo != null)
        {
            oldInfo.Deselect();
        }
        else if (m_Selected.transform.childCount > 0)
        {
            Text text = m_Selected.transform.GetChild(0).GetComponentInChildren<Text>();
            if (text != null)
                text.color = Color.white;
        }

        m_Selected = i_Selection;
        Select(m_Selected);
    }

    /// <summary>
    /// Outside edit mode, sends a pointer click to the selected object so that buttons fire their
    /// click handlers. It enters edit mode only when the object is an OperatorMenuInfo widget. In
    /// edit mode, a second press leaves edit mode and re-selects the widget.
    /// </summary>
    void OnPress_SelectKey()
    {
        if (!m_PropertySelected)
        {
            OperatorMenuInfo info = m_Selected.GetComponent<OperatorMenuInfo>();
            PointerEventData pointer = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(m_Selected.gameObject, pointer, ExecuteEvents.pointerClickHandler);

            if (info != null)
            {
                m_PropertySelected = true;
            }
        }
        else
        {
            m_PropertySelected = false;
            Select(m_Selected);
        }
    }

    /// <summary>
    /// Clears the credits in ArcadeManager and then toggles the operator menu through OperatorMenu.
    /// </summary>
    public void OnClick_ClearCredits(int i_ID)
    {
        UnityEngine.Debug.Log("CLEAR CREDITS");
        Singleton<ArcadeManager>.Instance.ClearCredits();
        Singleton<OperatorMenu>.Instance.ToggleOperatorMenu();
    }

    public void OnClick_ClearAllCredits()
    {
        OnClick_ClearCredits(0);
    }

    public void OnClick_GameStats()
    {
        ShowOperatorStats();
    }

    public void OnClick_ResumeGame()
    {
        Singleton<OperatorMenu>.Instance.ToggleOperatorMenu();
    }
    
    public void OnClick_GunTool()
    {
        //Close them both
        Singleton<WindowManager>.Instance.RemoveWindow(DRAVATRO.WindowID.ID.AttractModeWindow);
        // Resume on the registered OperatorPopup saves, applies the volume, closes the window and
        // clears m_IsOperatorActive.
        OperatorPopup w = Singleton<WindowManager>.Instance.GetWindow(DRAVATRO.WindowID.ID.OperatorPopup) as OperatorPopup;
        if (w != null)
        {
            w.Resume();
        }

        // Set only after Resume, because Resume resets the flag to false and would overwrite an
        // earlier assignment. LoadScene by name then needs a scene called GunTool in the build
        // settings, and it replaces the current scene.
        Singleton<OperatorMenu>.Instance.m_IsOperatorActive = true;

        // Load gun options window.
        SceneManager.LoadScene("GunTool");
    }

    /// <summary>
    /// Turns the current item's label white, then returns to the settings panel. The selected item
    /// must have a first child with a Text component, or setting the color throws.
    /// </summary>
    public void OnClick_RestartNow()
    {
        if (m_Selected != null)
        {
            m_Selected.transform.GetChild(0).GetComponent<Text>().color = Color.white;
        }

        OnClick_Back();
    }

    public void OnClick_QuitGame()
    {
        QuitGame();
    }

    /// <summary>
    /// OperatorMenu resets first, and LoadGame then pulls the reset values into the widgets.
    /// Without that step, SaveGame would write the old widget values back over the reset.
    /// </summary>
    public void OnClick_ResetStats()
    {
        Singleton<OperatorMenu>.Instance.ResetStats();
        LoadGame();
        SaveGame();
    }

    public void OnClick_Back()
    {
        ShowOperatorMenu();
    }

    /// <summary>
    /// Switches to the settings panel and puts the cursor on m_OperatorFirst. It does not
    /// un-highlight the previous item, so OnClick_RestartNow whitens that item first.
    /// </summary>
    void ShowOperatorMenu()
    {
        m_OperatorParent.SetActive(true);
        m_StatsParent.SetActive(false);
        m_Selected = m_OperatorFirst;
        Select(m_Selected);
    }

    /// <summary>
    /// Whitens the current label before switching to the statistics panel, and starts the cursor at
    /// m_StatsFirst. The selected item must have a first child with a Text component.
    /// </summary>
    void ShowOperatorStats()
    {
        m_Selected.transform.GetChild(0).GetComponent<Text>().color = Color.white;
        m_OperatorParent.SetActive(false);
        m_StatsParent.SetActive(true);
        m_Selected = m_StatsFirst;
        Select(m_Selected);
    }

    /// <summary>
    /// Hides both panels while keeping the cursor on the current item.
    /// </summary>
    void ShowConnectWifi()
    {
        m_Selected.transform.GetChild(0).GetComponent<Text>().color = Color.white;
        m_OperatorParent.SetActive(false);
        m_StatsParent.SetActive(false);
        Select(m_Selected);
    }

    /// <summary>
    /// Selectable.Select makes the item the EventSystem's current selection. Widgets then highlight
    /// themselves through OperatorMenuInfo.Select, and other items turn their first child's Text
    /// green.
    /// </summary>
    void Select(Selectable i_Selectable)
    {
        i_Selectable.Select();

        OperatorMenuInfo info = i_Selectable.GetComponent<OperatorMenuInfo>();
        if (info != null)
        {
            info.Select();
        }
        else if (i_Selectable.transform.childCount > 0)
        {
            Transform child = i_Selectable.transform.GetChild(0);
            if (child != null)
            {
                Text text = child.GetComponentInChildren<Text>();
                if (text != null)
                    text.color = Color.green;
            }
        }
    }

    /// <summary>
    /// Cabinet button callback from KaboomManager. Presses map to the same handlers as the keypad
    /// keys, and release events are ignored.
    /// </summary>
    private void OnKeyEvent(KaboomButton.Button aun16Button)
    {
        switch (aun16Button)
        {
            case KaboomButton.Button.BUTTON_UP_PRESS:
                {
                    OnPress_UpKey();
                    break;
                }
            case KaboomButton.Button.BUTTON_UP_RELEASE:
                {
                    break;
                }
            case KaboomButton.Button.BUTTON_SELECT_PRESS:
                {
                    OnPress_SelectKey();
                    break;
                }
            case KaboomButton.Button.BUTTON_SELECT_RELEASE:
                {
                    break;
                }
            case KaboomButton.Button.BUTTON_DOWN_PRESS:
                {
                    OnPress_DownKey();
                    break;
                }
            case KaboomButton.Button.BUTTON_DOWN_RELEASE:
                {
                    break;
                }
        };
    }
}
