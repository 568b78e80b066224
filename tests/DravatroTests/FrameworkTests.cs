/*
 * Tests for the framework managers, each on a fresh world from CoreTests.NewWorld: SaveGameManager
 * writing, backup fallback and reset of a one-int module, WindowManager ordering windows by layer
 * from prefabs registered with Host.RegisterResource, LocalizationManager text lookup,
 * AudioManager playback from a bank, MissionManager unlocking with a save round trip, and
 * LEDAnimation reading a JSON asset. Several managers are built on inactive objects, configured
 * and then activated, and Host.Step supplies the frames some of them need before anything is
 * checked.
 */
using System.Collections.Generic;
using System.IO;
using DRAVATRO;
using DRAVATRO.Audio;
using DRAVATRO.Localization;
using DRAVATRO.Missions;
using DRAVATRO.Serialization;
using DRAVATRO.UI;
using DRAVATRO.Window;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
	/// <summary>
	/// The single int the test module loads into and saves from; its reset callback sets it to 7.
	/// </summary>
	int m_Value;

	// The boot managers a save write needs (device id from the dongle manager) and a module holding one int; reset gives 7.
	SaveGameManager NewSaveModule()
	{
		CoreTests.NewWorld();
		var l_Go = new GameObject("ApplicationManager");
		l_Go.AddComponent<MatrixManager>();
		l_Go.AddComponent<ServerRequestManager>();
		var l_Manager = l_Go.AddComponent<SaveGameManager>();
		// Callbacks in order: read, write and reset. m_Value being 7 right after creation shows
		// the reset runs when the module is first registered with no save.
		l_Manager.Register("Module", r => m_Value = r.ReadInt32(), w => w.Write(m_Value), () => m_Value = 7);
		return l_Manager;
	}

	static void Damage(string i_Extension)
	{
		string l_Path = ApplicationManager.GetApplicationPersistentDirectory() + "savegame/Module" + i_Extension;
		byte[] l_Bytes = File.ReadAllBytes(l_Path);
		// Flipping every bit of the last byte is enough to make the file fail to read.
		l_Bytes[l_Bytes.Length - 1] ^= 0xFF;
		File.WriteAllBytes(l_Path, l_Bytes);
	}

	[Fact]
	public void SaveGameManagerWritesAndReadsAModuleAndFallsBackToTheBackupWhenTheSaveIsDamaged()
	{
		var l_Manager = NewSaveModule();
		Assert.Equal(7, m_Value);
		m_Value = 42;
		l_Manager.WriteSaveGame("Module");
		m_Value = 0;
		l_Manager.ReadSaveGame("Module");
		Assert.Equal(42, m_Value);

		// The backup still holds 42, so once the .svg holding 43 is damaged the read falls back to
		// 42.
		m_Value = 43;
		l_Manager.WriteSaveGame("Module");
		Damage(".svg");
		l_Manager.ReadSaveGame("Module");
		Assert.Equal(42, m_Value);
	}

	[Fact]
	public void SaveGameManagerResetsAndRewritesAModuleWhenSaveAndBackupAreDamaged()
	{
		var l_Manager = NewSaveModule();
		m_Value = 42;
		l_Manager.WriteSaveGame("Module");
		l_Manager.ReadSaveGame("Module");
		// Writing, reading and writing again leaves both a .svg and a .bkg on disk, so both can be
		// damaged.
		l_Manager.WriteSaveGame("Module");
		Damage(".svg");
		Damage(".bkg");
		l_Manager.ReadSaveGame("Module");
		Assert.Equal(7, m_Value);
		m_Value = 0;
		// The second read also gives 7, which shows the reset value was written back rather than
		// only set in memory.
		l_Manager.ReadSaveGame("Module");
		Assert.Equal(7, m_Value);
	}

	static void RegisterWindow(string i_Path, Layer.Group i_Group)
	{
		var l_Prefab = new GameObject(i_Path);
		// The prefab stays inactive so it does not start as a live window; each instance copies
		// its layer group.
		l_Prefab.SetActive(false);
		l_Prefab.AddComponent<RectTransform>();
		var l_Window = l_Prefab.AddComponent<BaseWindow>();
		l_Window.m_Layer = new Layer { m_Group = i_Group };
		l_Window.m_ButtonsToDisable = new EventButton[0];
		Host.RegisterResource(i_Path, l_Prefab);
	}

	[Fact]
	public void WindowManagerOpensWindowsOrderedByLayerAndRemovesOne()
	{
		CoreTests.NewWorld();
		var l_Root = new GameObject("Windows");
		l_Root.SetActive(false);
		l_Root.AddComponent<RectTransform>();
		// The root canvas gets a camera as its worldCamera, the same way window roots are set up
		// elsewhere.
		l_Root.AddComponent<Canvas>().worldCamera = l_Root.AddComponent<Camera>();
		Host.RegisterResource("Windows", l_Root);
		RegisterWindow("Windows/ErrorPopup", Layer.Group.Popup);
		RegisterWindow("Windows/AttractModeWindow", Layer.Group.Menu);
		var l_Infos = ScriptableObject.CreateInstance<WindowInfos>();
		// Ids and asset paths are parallel lists matched by index.
		l_Infos.m_Ids = new List<WindowID.ID> { WindowID.ID.ErrorPopup, WindowID.ID.AttractModeWindow };
		l_Infos.m_Assets = new List<ResourcesAsset> { new ResourcesAsset { m_Path = "Windows/ErrorPopup" }, new ResourcesAsset { m_Path = "Windows/AttractModeWindow" } };
		Host.RegisterResource("Windows/WindowInfos", l_Infos);

		var l_Go = new GameObject("ApplicationManager");
		// The object stays inactive until m_CanvasDepth is set, so WindowManager only starts after
		// its fields are filled.
		l_Go.SetActive(false);
		l_Go.AddComponent<CheatsManager>();
		var l_Manager = l_Go.AddComponent<WindowManager>();
		l_Manager.m_CanvasDepth = new List<int> { 0, 1 };
		l_Go.SetActive(true);

		l_Manager.AddWindow(WindowID.ID.ErrorPopup);
		l_Manager.AddWindow(WindowID.ID.AttractModeWindow);
		// Two steps are needed before the windows are listed and the popup has reached Idle.
		Host.Step();
		Host.Step();
		// ErrorPopup was added first but is listed last, and has sibling index 1, because the
		// Popup group orders above the Menu group.
		Assert.Equal(new[] { WindowID.ID.AttractModeWindow, WindowID.ID.ErrorPopup }, l_Manager.GetAllWindowIDs());
		BaseWindow l_Popup = l_Manager.GetWindow(WindowID.ID.ErrorPopup);
		Assert.Equal(1, l_Popup.transform.GetSiblingIndex());
		Assert.Equal(BaseWindow.WindowState.Idle, l_Popup.CurrentState);

		l_Manager.RemoveWindow(WindowID.ID.ErrorPopup);
		Host.Step();
		Assert.Equal(new[] { WindowID.ID.AttractModeWindow }, l_Manager.GetAllWindowIDs());
		// Unity-style equality makes a destroyed object compare equal to null.
		Assert.True(l_Popup == null);
	}

	[Fact]
	public void LocalizationManagerLoadsTheLanguageSheetAndGetStringBreaksLinesAndSwapsTicketWords()
	{
		CoreTests.NewWorld();
		var l_Sheet = new MemoryStream();
		var l_Entries = new Dictionary<string, string> { { "id_Win", "WIN*TICKETS" }, { "id_Operator_Tickets", "Tickets" }, { "id_Operator_Coupons", "Coupons" } };
		// The language sheet is the same serialized string dictionary that the save encoding uses,
		// stored at Languages/EN_0.
		DravatroSerializer<Dictionary<string, string>, string, string>.Write(new BinaryWriter(l_Sheet), l_Entries);
		Host.RegisterResource("Languages/EN_0", new TextAsset(l_Sheet.ToArray()));

		var l_Go = new GameObject("ApplicationManager");
		l_Go.SetActive(false);
		var l_Operator = l_Go.AddComponent<OperatorMenu>();
		var l_Manager = l_Go.AddComponent<LocalizationManager>();
		l_Manager.m_AvailableLanguages.Add(new AvailableLanguage { m_SystemLanguage = SystemLanguage.English, m_LanguageCode = LanguageCode.EN });
		l_Go.SetActive(true);

		Assert.Equal(LanguageCode.EN, l_Manager.CurrentLang);
		// A star in the text becomes a line break.
		Assert.Equal("WIN\nTICKETS", l_Manager.GetString("id_Win"));
		// Redemption unit 1 switches the ticket wording, so TICKETS becomes COUPONS in upper case
		// to match the uppercase text.
		l_Operator.m_SaveInfo = new OperatorMenu.OperatorMenuSaveInfo { m_RedemptionUnit = 1 };
		Assert.Equal("WIN\nCOUPONS", l_Manager.GetString("id_Win"));
	}

	[Fact]
	public void AudioManagerPlaysAnEventOfARegisteredBank()
	{
		CoreTests.NewWorld();
		var l_Bank = new GameObject("UI");
		l_Bank.SetActive(false);
		// The bank's events are children of the bank object; each one pairs an AudioSource that
		// has a clip with an AudioEvent of the same name.
		l_Bank.AddComponent<AudioBank>();
		var l_Event = new GameObject("ui_credit_inserted");
		l_Event.transform.SetParent(l_Bank.transform);
		l_Event.AddComponent<AudioSource>().clip = new AudioClip();
		l_Event.AddComponent<AudioEvent>().m_EventName = "ui_credit_inserted";
		Host.RegisterResource("Audio/Banks/UI", l_Bank);

		var l_Go = new GameObject("ApplicationManager");
		l_Go.AddComponent<AudioManager>();
		l_Go.AddComponent<AudioHandler>().m_Resource = new ResourcesAsset { m_Path = "Audio/Banks/UI" };
		// The bank loads over two steps, so Play is only called after both.
		Host.Step();
		Host.Step();

		AudioEventInterface l_Played = AudioManager.Instance.Play("ui_credit_inserted");
		Assert.NotNull(l_Played);
		Assert.True(l_Played.GetComponent<AudioSource>().isPlaying);
		Assert.True(AudioManager.Instance.IsPlaying(AudioID_Global.ui_credit_inserted));
	}

	[Fact]
	public void MissionUnlocksOnItsObjectiveAndStaysUnlockedThroughASaveWriteAndRead()
	{
		CoreTests.NewWorld();
		var l_Manager = new GameObject("ApplicationManager").AddComponent<MissionManager>();
		// An incremental mission with a final value of 3 and EQUAL_MORE: notifying 2 leaves it
		// locked, and adding 1 reaches 3 and unlocks it.
		l_Manager.m_InitialMissions.Add(new MissionInfo { m_Name = "Eat", m_Type = MissionTypeID.ID.Type_01, m_Incremantal = true, m_FinalFalue = 3, m_OBJECTIVE = MissionInfo.OBJECTIVE.EQUAL_MORE });
		l_Manager.ResetData();
		l_Manager.Notify(MissionTypeID.ID.Type_01, 2);
		Assert.False(l_Manager.IsMissionCompleted(0));
		l_Manager.Notify(MissionTypeID.ID.Type_01, 1);
		Assert.True(l_Manager.IsMissionCompleted(0));

		var l_Save = new MemoryStream();
		l_Manager.SaveGame(new BinaryWriter(l_Save));
		// Resetting between save and load shows the unlocked state comes from the saved data.
		l_Manager.ResetData();
		l_Save.Seek(0, SeekOrigin.Begin);
		l_Manager.LoadGame(new BinaryReader(l_Save));
		Assert.True(l_Manager.IsMissionCompleted(0));
	}

	// Two channels of 2 and 3 LEDs, channel 1 stored first; frame 0 = palette {1,1,1,2,2}, frame 1 = {2,2,2,2,2}.
	[Fact]
	public void LEDAnimationLoadsItsJsonAndReturnsTheColoursOfAFrame()
	{
		CoreTests.NewWorld();
		Host.RegisterResource("LED/Animations/Attract", new TextAsset(
			"{\"controller\":[2,3],\"used_channels\":[1,0],\"palette\":[0,0,0,255,0,0,0,0,255]," +
			"\"frames\":{\"delays\":[2,100],\"data\":[4,3,1,2,2,2,5,2]}}"));
		LEDAnimation l_Anim = LEDAnimation.LoadAnimation("LED/Animations/Attract");
		Assert.Equal(2, l_Anim.GetFrameCount());
		Assert.Equal(200, l_Anim.GetDurationInMilliSeconds());
		Assert.Equal(Color.red, l_Anim.GetLEDColor(0, 1, 2));
		Assert.Equal(new Color(0, 0, 1), l_Anim.GetLEDColor(0, 0, 1));
		Assert.Equal(new Color(0, 0, 1), l_Anim.GetLEDColor(1, 1, 0));
	}
}
