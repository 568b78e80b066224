/*
 * The host's part of the Unity player, which would load the boot scene: Boot registers what the boot managers load
 * (data assets, blank window placeholders, the mixer, the sound bank, LED animations, the language sheet) and the
 * empty scenes the game loads, then builds the boot scene's root object ApplicationManager with the boot managers in
 * their wake order and their inspector values, and activates it. Main boots and then steps frames at a fixed time
 * step from the lines typed on standard input: a key name presses it for one frame, a number runs that many seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using DRAVATRO;
using DRAVATRO.Audio;
using DRAVATRO.Localization;
using DRAVATRO.Serialization;
using DRAVATRO.UI;
using DRAVATRO.Window;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace DravatroHost
{
	public static class Cabinet
	{
		public const float c_TimeStep = 1f / 60f;

		// The windows the jobs open, each with the class on its prefab (the cutscene window has no class of its own).
		static readonly Dictionary<WindowID.ID, Type> s_Windows = new Dictionary<WindowID.ID, Type>
		{
			{ WindowID.ID.AttractModeWindow, typeof(AttractModeWindow) }, { WindowID.ID.DemoModeWindow, typeof(DemoModeWindow) },
			{ WindowID.ID.TransitionWindow, typeof(TransitionWindow) }, { WindowID.ID.LoadingWindow, typeof(LoadingWindow) },
			{ WindowID.ID.HUDWindow, typeof(ArcadeHUDWindow) }, { WindowID.ID.InstructionPopup, typeof(InstructionPopup) },
			{ WindowID.ID.CountdownPopup, typeof(CountdownPopup) }, { WindowID.ID.OperatorPopup, typeof(OperatorPopup) },
			{ WindowID.ID.ErrorPopup, typeof(ErrorPopup) }, { WindowID.ID.ResultPopup, typeof(ResultPopup) },
			{ WindowID.ID.MessagePopup, typeof(MessagePopup) }, { WindowID.ID.LevelClearedPopup, typeof(LevelClearedPopup) },
			{ WindowID.ID.CutsceneWindow, typeof(BaseWindow) },
		};

		static readonly string[] s_Scenes = { "Navigation", "Test", "ResultScene", "WorldSelector", "GunTool", "AssetViewer" };

		// The board stand-in's own entry point for what the board would report (coins, keypad, buttons, feeder faults).
		[DllImport("KaboomAdrioFxPlusFourFeeders64")] static extern int StandIn_InjectEvent(int i_Kind, int i_Value);

		static int Main(string[] i_Args)
		{
			Boot();
			string l_Line;
			while (!Host.Quitting && (l_Line = Console.ReadLine()) != null)
				if (!HandleLine(l_Line.Trim()))
					Console.WriteLine("? " + l_Line);
			// The player's teardown: every object is destroyed, which stops the board's and the LEDs' threads.
			Host.Reset();
			return 0;
		}

		/// <summary>
		/// One input line: a KeyCode name (Mouse0/Mouse1 for the mouse buttons) pressed for one frame and released the next,
		/// "hold K" / "release K" for a key held over frames, a number of seconds of game time to run, "click Label" for the
		/// next IMGUI button with that text, "screen" to print the open windows, the IMGUI texts of the last frame and the active scene, or
		/// "board KIND VALUE" for an event of the board stand-in (StandIn_InjectEvent). False if not understood.
		/// </summary>
		public static bool HandleLine(string i_Line)
		{
			string[] l_Words = i_Line.Split(new[] { ' ' }, 2), l_Board = i_Line.Split(' ');
			float l_Seconds;
			KeyCode l_Key;
			int l_Kind, l_Value;
			if (i_Line.Length == 0)
				return true;
			if (float.TryParse(i_Line, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out l_Seconds))
				Host.Run(l_Seconds, c_TimeStep);
			else if (l_Words.Length == 2 && (l_Words[0] == "hold" || l_Words[0] == "release") && Enum.TryParse(l_Words[1], out l_Key))
				Host.HoldKey(l_Key, l_Words[0] == "hold");
			else if (l_Words.Length == 2 && l_Words[0] == "click")
				GUILayout.ClickNext(l_Words[1]);
			else if (l_Board.Length == 3 && l_Board[0] == "board" && int.TryParse(l_Board[1], out l_Kind) && int.TryParse(l_Board[2], out l_Value))
				StandIn_InjectEvent(l_Kind, l_Value);
			else if (i_Line == "screen")
				Console.WriteLine("Windows: " + (WindowManager.Exists() ? string.Join(", ", WindowManager.Instance.GetAllWindows().Select(w => w.name)) : "") + " | GUI: " + string.Join(" | ", GUILayout.DrawnTexts) + " | Scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			else if (Enum.TryParse(i_Line, out l_Key) && Enum.IsDefined(typeof(KeyCode), l_Key))
			{
				Host.PressKey(l_Key);
				Host.Step(c_TimeStep);
				Host.Step(c_TimeStep);
			}
			else
				return false;
			return true;
		}

		/// <summary>
		/// Registers the assets and scenes, builds the boot root and activates it (Awake in the order below); returns the root.
		/// </summary>
		public static GameObject Boot()
		{
			RegisterAssets();
			foreach (string l_Scene in s_Scenes)
				Host.RegisterScene(l_Scene);

			var l_Root = new GameObject("ApplicationManager");
			l_Root.SetActive(false);
			l_Root.AddComponent<ApplicationManager>();
			l_Root.AddComponent<ExceptionManager>();
			l_Root.AddComponent<CheatsManager>();
			l_Root.AddComponent<GarleRex.UpdateManager>();
			l_Root.AddComponent<PoolManager>();
			l_Root.AddComponent<SaveGameManager>().m_FileVersion = 5;
			l_Root.AddComponent<MatrixManager>();
			l_Root.AddComponent<ServerRequestManager>();
			l_Root.AddComponent<AudioManager>();
			Child(l_Root, "AudioHandler").AddComponent<AudioHandler>().m_Resource = new ResourcesAsset { m_Path = "Audio/Global" };
			l_Root.AddComponent<MusicManager>();
			l_Root.AddComponent<CutsceneManager>();
			l_Root.AddComponent<LocalizationManager>().m_AvailableLanguages.Add(new AvailableLanguage { m_SystemLanguage = SystemLanguage.English, m_LanguageCode = LanguageCode.EN });
			l_Root.AddComponent<WindowManager>().m_CanvasDepth = new List<int> { 0, 1 };
			var l_Kaboom = l_Root.AddComponent<KaboomManager>();
			l_Kaboom.m_KaboomBoard = KaboomManager.KaboomBoard.KaboomAdrioFxPlusFourFeeders;
			l_Kaboom.m_BackupCoins = l_Kaboom.m_BackupTickets = true;
			l_Root.AddComponent<LEDManager>().m_ControllerChannelDescription = new List<int> { 8, 8, 8 };
			l_Root.AddComponent<OperatorMenu>();
			l_Root.AddComponent<DRAVATROInputManager>();
			l_Root.AddComponent<ArcadeManager>();
			var l_Settings = l_Root.AddComponent<GameSettings>();
			l_Settings.m_MainMenuIdleDuration = 30f;
			l_Settings.m_AttractModeDuration = 30f;
			l_Settings.m_ReadyToPlayCountdownDuration = 10f;
			l_Settings.m_AllReadyToPlayCountdownDuration = 5f;
			l_Settings.m_TutorialStepMaxDuration = 5f;
			l_Settings.m_ContinueIncentiveDuration = 5f;
			l_Settings.m_TicketBonusDuration = 3f;
			l_Settings.m_ResultScreenDuration = 10f;
			l_Settings.m_RespawnInvincibilityDuration = l_Settings.m_MutationDuration = l_Settings.m_MutationInvincibilityDuration = 3f;
			l_Settings.m_MonsterStatsData = ScriptableObject.CreateInstance<MonsterStatsData>();
			l_Settings.m_MonsterStatsData.m_MonsterStatsList = Enumerable.Range(0, 3).Select(i => new MonsterStatsData.MonsterStats()).ToList();
			l_Root.AddComponent<ThreatManager>().m_ThreatData = Threats();
			l_Root.AddComponent<ScoreManager>().m_ScoreData = Scores();
			l_Root.AddComponent<DifficultyManager>();
			var l_AI = l_Root.AddComponent<AIManager>();
			l_AI.m_AIData = ScriptableObject.CreateInstance<AIData>();
			l_AI.m_AIData.m_MonsterPriorityList = Enumerable.Range(0, 3).Select(i => new AIData.MonsterPriority { m_Building = 1, m_Mutagen = 1, m_Killing = 1 }).ToList();
			l_Root.AddComponent<AttractModeManager>();
			l_Root.AddComponent<DataRefs>();
			l_Root.AddComponent<MetricManager>();
			l_Root.AddComponent<AsyncSceneManager>();
			l_Root.AddComponent<MissionManager>();
			l_Root.AddComponent<ArcadeGameplayManager>().m_DemoScene = SceneID.ID.Test;
			l_Root.AddComponent<IntegrationTest>();
			l_Root.AddComponent<DRAVATRO.AssetViewer.AssetViewerCheats>();
			l_Root.SetActive(true);
			return l_Root;
		}

		static ThreatData Threats()
		{
			var l_Data = ScriptableObject.CreateInstance<ThreatData>();
			l_Data.m_TimeIncrement = 1f;
			l_Data.m_ThreatInfoByLevel = new[] { 0, 300, 600 }.Select(u => new ThreatManager.ThreatLevel { m_ThreatUnitsToIncreaseThreatLevel = u }).ToList();
			return l_Data;
		}

		static ScoreData Scores()
		{
			var l_Data = ScriptableObject.CreateInstance<ScoreData>();
			foreach (FieldInfo l_Field in typeof(ScoreData).GetFields())
				l_Field.SetValue(l_Data, 100);
			return l_Data;
		}

		static void RegisterAssets()
		{
			Host.RegisterResource("Audio/Master", new AudioMixer());
			Host.RegisterResource("Audio/Global", SoundBank());
			var l_Settings = new MemoryStream();
			// The game server's base, as ServerRequestManager names it; the run reaches it through the http_proxy setting.
			var l_Bundle = new DRAVATRO.ApplicationSetting.BundleInfo { m_MainServerURL = "http://m.studio.example/rampage/" };
			new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(l_Settings, l_Bundle);
			Host.RegisterResource("ApplicationSettings", new TextAsset(l_Settings.ToArray()));

			var l_Sheet = new MemoryStream();
			string l_Data = Path.Combine(Path.GetDirectoryName(typeof(Cabinet).Assembly.Location), "Data");
			var l_Entries = File.ReadAllLines(Path.Combine(l_Data, "EN.txt")).Where(l => l.Contains('=')).ToDictionary(l => l.Split('=')[0], l => l.Substring(l.IndexOf('=') + 1));
			using (var l_Writer = new BinaryWriter(l_Sheet))
				DravatroSerializer<Dictionary<string, string>, string, string>.Write(l_Writer, l_Entries);
			Host.RegisterResource("Languages/EN_0", new TextAsset(l_Sheet.ToArray()));

			// Channel 0 the right side (BD_), 1 the left side (BG_), 2 the desk; each animation lights its channel.
			foreach (string l_Name in LEDInfo.GetLedAnimNames)
				Host.RegisterResource("LED/Animations/" + l_Name, new TextAsset(LEDJson(l_Name.StartsWith("BD_") ? 0 : l_Name.StartsWith("BG_") ? 1 : 2)));

			Host.RegisterResource("Windows", WindowRoot());
			var l_Infos = ScriptableObject.CreateInstance<WindowInfos>();
			l_Infos.m_Ids = s_Windows.Keys.ToList();
			l_Infos.m_Assets = s_Windows.Keys.Select(id => new ResourcesAsset { m_Path = "Windows/" + id }).ToList();
			Host.RegisterResource("Windows/WindowInfos", l_Infos);
			foreach (var l_Window in s_Windows)
				Host.RegisterResource("Windows/" + l_Window.Key, WindowPrefab(l_Window.Key, l_Window.Value));
		}

		// Two frames of 0.5 s, the channel's 8 LEDs lit then dark, run-length coded as RLE.cs reads it.
		static string LEDJson(int i_Channel)
		{
			return "{\"controller\":[8,8,8],\"used_channels\":[" + i_Channel + "],\"frames\":{\"delays\":[2,500],\"data\":[2,8,1,2,8,0]},"
				+ "\"palette\":[0,0,0," + (i_Channel == 0 ? "255,0,0" : i_Channel == 1 ? "0,0,255" : "0,255,0") + "]}";
		}

		// One sound event for every AudioID_Global name, each a source with a one-second clip.
		static GameObject SoundBank()
		{
			GameObject l_Bank = Prefab("Global");
			l_Bank.AddComponent<AudioBank>();
			foreach (AudioID_Global l_ID in Enum.GetValues(typeof(AudioID_Global)))
			{
				GameObject l_Event = Child(l_Bank, l_ID.ToString());
				var l_Clip = new AudioClip();
				Set(l_Clip, "m_Length", 1f);
				Set(l_Clip, "m_Samples", 44100);
				l_Event.AddComponent<AudioSource>().clip = l_Clip;
				l_Event.AddComponent<AudioEvent>().m_EventName = l_ID.ToString();
			}
			return l_Bank;
		}

		static GameObject WindowRoot()
		{
			GameObject l_Root = Prefab("Windows");
			l_Root.AddComponent<RectTransform>();
			l_Root.AddComponent<Canvas>().worldCamera = Child(l_Root, "Camera").AddComponent<Camera>();
			l_Root.AddComponent<UnityEngine.EventSystems.EventSystem>();
			return l_Root;
		}

		static GameObject WindowPrefab(WindowID.ID i_ID, Type i_Class)
		{
			GameObject l_Prefab = Prefab(i_ID.ToString());
			l_Prefab.AddComponent<RectTransform>();
			var l_Window = (BaseWindow)l_Prefab.AddComponent(i_Class);
			if (i_ID == WindowID.ID.OperatorPopup)
				OperatorWidgets((OperatorPopup)l_Window);
			Fill(l_Prefab);
			l_Window.m_ButtonsToDisable = new EventButton[0];
			l_Window.m_Layer = new Layer { m_Group = i_ID == WindowID.ID.LoadingWindow || i_ID == WindowID.ID.TransitionWindow ? Layer.Group.Loading
				: i_ID.ToString().EndsWith("Popup") ? Layer.Group.Popup : Layer.Group.Menu };
			return l_Prefab;
		}

		// Settings rows (GenericOptions) and buttons (BottomOptions) on the settings panel, statistics rows and buttons on the
		// statistics panel: a row for every SETTINGS_TYPE, each row with its two labels, each button with its label first.
		static void OperatorWidgets(OperatorPopup i_Popup)
		{
			i_Popup.m_OperatorParent = Child(i_Popup.gameObject, "Operator");
			i_Popup.m_StatsParent = Child(i_Popup.gameObject, "Stats");
			GameObject l_Settings = Child(i_Popup.m_OperatorParent, "Settings"), l_Stats = Child(i_Popup.m_StatsParent, "Statistics");
			l_Settings.tag = "GenericOptions";
			l_Stats.tag = "GenericOptions";
			foreach (string l_Type in Enum.GetNames(typeof(OperatorPopup.SETTINGS_TYPE)))
			{
				GameObject l_Row = Child(l_Type.StartsWith("LT_") || l_Type.StartsWith("LR_") ? l_Stats : l_Settings, l_Type);
				l_Row.AddComponent<Selectable>();
				Child(l_Row, "Labels_Option").AddComponent<Text>();
				Child(l_Row, "Labels_Value").AddComponent<Text>();
				var l_Info = l_Row.AddComponent<OperatorMenuInfo>();
				l_Info.m_Type = l_Type;
				l_Info.m_LabelOptionLocID = LocID.NONE.ToString();
				l_Info.m_LocalizedValues = new string[0];
				l_Info.m_PropertyStep = 1;
				l_Info.m_PropertyMaxLimit = l_Type == "LR_Date" ? 31 : 100000;
				l_Info.m_ValueType = l_Type == "LR_Date" ? OperatorMenuInfo.ValueType.Date : OperatorMenuInfo.ValueType.Number;
			}
			i_Popup.m_OperatorFirst = l_Settings.transform.GetChild(0).GetComponent<Selectable>();
			i_Popup.m_StatsFirst = Buttons(i_Popup, i_Popup.m_StatsParent, "Back", "ResetStats");
			Buttons(i_Popup, i_Popup.m_OperatorParent, "QuitGame", "GunTool", "ClearAllCredits", "GameStats", "ResumeGame");
		}

		static Selectable Buttons(OperatorPopup i_Popup, GameObject i_Panel, params string[] i_Names)
		{
			GameObject l_Group = Child(i_Panel, "Buttons");
			l_Group.tag = "BottomOptions";
			foreach (string l_Name in i_Names)
			{
				GameObject l_Button = Child(l_Group, l_Name);
				Child(l_Button, "Label").AddComponent<Text>().text = l_Name;
				l_Button.AddComponent<Button>();
				var l_Click = l_Button.AddComponent<ClickCall>();
				l_Click.m_Target = i_Popup;
				l_Click.m_Method = "OnClick_" + l_Name;
			}
			return l_Group.transform.GetChild(0).GetComponent<Selectable>();
		}

		/// <summary>
		/// Gives every null serialized engine-object field of the components on the object a blank object of the field's type
		/// (a component on a new child), and every null or empty list or array of them three; a blank script component gets
		/// blank engine objects (texts, images, objects) in turn, but no further scripts.
		/// </summary>
		static void Fill(GameObject i_Object, bool i_EngineOnly = false)
		{
			foreach (MonoBehaviour l_Component in i_Object.GetComponents<MonoBehaviour>())
				for (Type t = l_Component.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) || f.IsInitOnly)
							continue;
						Type l_Element = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) ? f.FieldType.GetGenericArguments()[0] : null;
						object l_Value = f.GetValue(l_Component);
						if (typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) && (UnityEngine.Object)l_Value == null)
							f.SetValue(l_Component, Blank(f.FieldType, i_Object, f.Name, i_EngineOnly));
						else if (l_Element != null && typeof(UnityEngine.Object).IsAssignableFrom(l_Element) && (!i_EngineOnly || l_Element.Assembly == typeof(Component).Assembly) && (l_Value == null || ((IList)l_Value).Count == 0))
						{
							var l_List = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(l_Element));
							for (int i = 0; i < 3; i++)
								l_List.Add(Blank(l_Element, i_Object, f.Name + i, i_EngineOnly));
							if (f.FieldType.IsArray)
							{
								Array l_Array = Array.CreateInstance(l_Element, 3);
								l_List.CopyTo(l_Array, 0);
								f.SetValue(l_Component, l_Array);
							}
							else
								f.SetValue(l_Component, l_List);
						}
					}
		}

		static UnityEngine.Object Blank(Type i_Type, GameObject i_Parent, string i_Name, bool i_EngineOnly)
		{
			if (i_EngineOnly && i_Type.Assembly != typeof(Component).Assembly)
				return null;
			if (i_Type == typeof(GameObject))
				return Child(i_Parent, i_Name);
			if (typeof(Component).IsAssignableFrom(i_Type))
			{
				if (i_Type.IsAbstract || IsManager(i_Type))
					return null;
				Component l_Blank = Child(i_Parent, i_Name).AddComponent(i_Type);
				if (l_Blank is MonoBehaviour && i_Type.Assembly != typeof(Component).Assembly)
					Fill(l_Blank.gameObject, true);
				return l_Blank;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(i_Type))
				return i_Type.IsAbstract ? null : ScriptableObject.CreateInstance(i_Type);
			bool l_Plain = !i_Type.IsAbstract && i_Type != typeof(UnityEngine.Object) && i_Type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
			return l_Plain ? (UnityEngine.Object)Activator.CreateInstance(i_Type, true) : null;
		}

		static bool IsManager(Type i_Type)
		{
			for (Type t = i_Type; t != null; t = t.BaseType)
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Singleton<>))
					return true;
			return false;
		}

		// A prefab root: inactive from the start so that nothing on it wakes; RegisterResource makes it an asset.
		static GameObject Prefab(string i_Name)
		{
			var l_Prefab = new GameObject(i_Name);
			l_Prefab.SetActive(false);
			return l_Prefab;
		}

		static GameObject Child(GameObject i_Parent, string i_Name)
		{
			var l_Child = new GameObject(i_Name);
			l_Child.transform.SetParent(i_Parent.transform, false);
			return l_Child;
		}

		static void Set(object i_Target, string i_Field, object i_Value)
		{
			i_Target.GetType().GetField(i_Field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(i_Target, i_Value);
		}
	}

	/// <summary>
	/// A placeholder button's click, as a button's persistent click call in a prefab: the method named on the target.
	/// </summary>
	public class ClickCall : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
	{
		public MonoBehaviour m_Target;
		public string m_Method;

		public void OnPointerClick(UnityEngine.EventSystems.PointerEventData i_Data)
		{
			m_Target.GetType().GetMethod(m_Method, Type.EmptyTypes).Invoke(m_Target, null);
		}
	}
}
