// Part of the Unity engine stand-in: Time, Input, KeyCode, Debug, Application, Screen, Resources, TextAsset and their enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		internal static float s_Time, s_UnscaledTime, s_DeltaTime, s_UnscaledDeltaTime, s_FixedTime, s_FixedUnscaledTime, s_FixedUnscaledDeltaTime;
		internal static float s_TimeScale = 1f, s_FixedDeltaTime = 0.02f;
		internal static int s_FrameCount;
		internal static bool s_InFixedUpdate;

		// Inside FixedUpdate, time and deltaTime give the fixed clock, as in Unity.
		public static float time { get { return s_InFixedUpdate ? s_FixedTime : s_Time; } }
		public static float deltaTime { get { return s_InFixedUpdate ? s_FixedDeltaTime : s_DeltaTime; } }
		public static float unscaledTime { get { return s_UnscaledTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = value; } }
		public static float fixedUnscaledTime { get { return s_FixedUnscaledTime; } }
		public static float fixedUnscaledDeltaTime { get { return s_FixedUnscaledDeltaTime; } }
		// The run's clock is the stepped one, so real time is the unscaled frame time.
		public static float realtimeSinceStartup { get { return s_UnscaledTime; } }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value; } }
		public static int frameCount { get { return s_FrameCount; } }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}

	// Keys and mouse buttons are what the host presses (Host.PressKey/HoldKey/PressMouse/HoldMouse); edges are per frame.
	public static class Input
	{
		internal static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Pressed = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> s_Current = new HashSet<KeyCode>(), s_Previous = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

		internal static void NewFrame()
		{
			s_Previous = s_Current;
			s_Current = new HashSet<KeyCode>(s_Held);
			s_Current.UnionWith(s_Pressed);
			s_Pressed.Clear();
		}

		internal static void Clear() { s_Held.Clear(); s_Pressed.Clear(); s_Current.Clear(); s_Previous.Clear(); s_Axes.Clear(); }

		public static bool GetKey(KeyCode k) { return s_Current.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return s_Current.Contains(k) && !s_Previous.Contains(k); }
		public static bool GetMouseButton(int b) { return GetKey(KeyCode.Mouse0 + b); }
		public static bool GetMouseButtonDown(int b) { return GetKeyDown(KeyCode.Mouse0 + b); }
		/// <summary>
		/// Gives 0 for a name the host has set no value for, where Unity throws an
		/// ArgumentException for an axis not defined in the input settings.
		/// </summary>
		public static float GetAxis(string i_Name) { float v; return s_Axes.TryGetValue(i_Name, out v) ? v : 0f; }
	}

	public static class Debug
	{
		static readonly object s_Lock = new object();
		static void Write(string i_Text) { lock (s_Lock) { Console.Out.WriteLine(i_Text); Console.Out.Flush(); } }
		public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Write("Warning: " + message); }
		public static void LogError(object message) { Write("Error: " + message); }
		public static void LogException(Exception exception) { Write("Error: " + exception); }
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German,
		Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian,
		Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
		Hugarian = Hungarian
	}

	public static class Application
	{
		internal static bool s_QuitRequested;
		internal static string s_DataFolder;

		internal static string DataFolder { get { return s_DataFolder ?? Path.Combine(Directory.GetCurrentDirectory(), "UnityData"); } }
		static string Folder(string i_Name) { string p = Path.Combine(DataFolder, i_Name); Directory.CreateDirectory(p); return p; }

		// Quit ends the host loop at the end of the frame, after OnApplicationQuit.
		public static void Quit() { s_QuitRequested = true; }
		/// <summary>
		/// Fixed at true; Unity gives false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// These paths lie under DataFolder (default ./UnityData), and each read creates the
		/// folder, unlike Unity's own per-platform locations.
		/// </summary>
		public static string dataPath { get { return Folder("Data"); } }
		public static string persistentDataPath { get { return Folder("Persistent"); } }
		public static string streamingAssetsPath { get { return Folder(Path.Combine("Data", "StreamingAssets")); } }
		/// <summary>
		/// Fixed values: Unity reads the device's language and network state, while here English
		/// and a local network are always reported.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 1920 by 1080, whatever display there is, where Unity reports the real screen or
		/// window size.
		/// </summary>
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
		// Not in Unity's API: lets the host make a binary asset.
		public TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
		public byte[] bytes { get { return m_Bytes; } }
		public override string ToString() { return text; }
	}

	// Backed by the registry the host fills with Host.RegisterResource. Load of a prefab gives the registered object itself.
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> s_Registry = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o;
			return s_Registry.TryGetValue(path, out o) && o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		// Every registered asset of type T directly in the folder path.
		public static T[] LoadAll<T>(string path) where T : Object
		{
			string prefix = path.TrimEnd('/') + "/";
			return s_Registry.Where(e => e.Key.StartsWith(prefix) && e.Key.IndexOf('/', prefix.Length) < 0 && e.Value is T && e.Value != null).Select(e => (T)e.Value).ToArray();
		}

		/// <summary>
		/// Loaded at once, so the request is already done; Unity loads it in the background.
		/// </summary>
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest { asset = Load<T>(path) }; }
		/// <summary>
		/// Does nothing here; Unity frees the asset's memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		// Everything alive: scene objects (also inactive), assets, and other engine objects, as an array of the given type.
		public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.ToArray(Engine.AllObjects(true).Where(type.IsInstanceOfType), type); }
	}
}
