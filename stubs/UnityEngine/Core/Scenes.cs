// Part of the Unity engine stand-in: SceneManager and Scene (named scenes whose content a builder from the host creates), UnityAction.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
	using UnityEngine.Events;

	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		/// <summary>
		/// GetRootGameObjects does not check that the scene is loaded, so an unloaded or invalid
		/// handle just yields whatever matching roots remain (none after Unload); Unity throws an
		/// ArgumentException for a scene that is not loaded.
		/// </summary>
		internal int m_Handle;
		public string name { get { var d = SceneManager.Data(m_Handle); return d == null ? null : d.m_Name; } }
		public bool IsValid() { var d = SceneManager.Data(m_Handle); return d != null && d.m_Loaded; }
		public void GetRootGameObjects(List<GameObject> rootGameObjects)
		{
			int h = m_Handle;
			rootGameObjects.Clear();
			rootGameObjects.AddRange(Engine.s_GameObjects.Where(g => g.m_Transform.m_Parent == null && !g.m_Destroyed && !g.m_IsAsset && g.m_SceneHandle == h));
		}
	}

	// A load is queued and handled at the end of the frame: progress goes to 0.9 and stays there while allowSceneActivation is false;
	// activation (Single) destroys every root object not kept by DontDestroyOnLoad, runs the scene's builder, then raises activeSceneChanged.
	public static class SceneManager
	{
		internal const int c_DontDestroyHandle = -1;
		internal class SceneData { internal string m_Name; internal int m_Handle; internal bool m_Loaded; }
		class SceneLoad : AsyncOperation { internal string m_Name; internal LoadSceneMode m_Mode; }

		static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
		internal static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
		static readonly List<SceneLoad> s_Pending = new List<SceneLoad>();
		static int s_Active, s_Building, s_NextHandle;

		public static event UnityAction<Scene, Scene> activeSceneChanged;

		static SceneManager() { Reset(); }

		// Clears scenes, registrations and handlers, and leaves one loaded, active, empty scene named "Boot".
		internal static void Reset()
		{
			s_Scenes.Clear();
			s_Builders.Clear();
			s_Pending.Clear();
			activeSceneChanged = null;
			s_Building = 0;
			s_Scenes[c_DontDestroyHandle] = new SceneData { m_Name = "DontDestroyOnLoad", m_Handle = c_DontDestroyHandle, m_Loaded = true };
			s_Active = NewScene("Boot").m_Handle;
		}

		internal static void Register(string i_Name, Action i_Builder) { s_Builders[i_Name] = i_Builder; }

		internal static SceneData Data(int i_Handle) { SceneData d; return s_Scenes.TryGetValue(i_Handle, out d) ? d : null; }
		internal static int CreationHandle { get { return s_Building != 0 ? s_Building : s_Active; } }

		static SceneData NewScene(string i_Name)
		{
			var d = new SceneData { m_Name = i_Name, m_Handle = ++s_NextHandle, m_Loaded = true };
			s_Scenes[d.m_Handle] = d;
			return d;
		}

		static IEnumerable<SceneData> Loaded { get { return s_Scenes.Values.Where(d => d.m_Loaded && d.m_Handle != c_DontDestroyHandle); } }

		public static Scene GetActiveScene() { return new Scene { m_Handle = s_Active }; }
		/// <summary>
		/// Only an exact name is matched, and the last loaded match wins; Unity also accepts a
		/// scene path.
		/// </summary>
		public static Scene GetSceneByName(string name) { var d = Loaded.LastOrDefault(s => s.m_Name == name); return new Scene { m_Handle = d == null ? 0 : d.m_Handle }; }

		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.IsValid() || scene.m_Handle == c_DontDestroyHandle)
				return false;
			int old = s_Active;
			s_Active = scene.m_Handle;
			if (old != s_Active)
				RaiseActiveSceneChanged(old);
			return true;
		}

		static void RaiseActiveSceneChanged(int i_Old)
		{
			if (activeSceneChanged == null)
				return;
			try { activeSceneChanged(new Scene { m_Handle = i_Old }, GetActiveScene()); }
			catch (Exception e) { Debug.LogException(e); }
		}

		public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			if (!s_Builders.ContainsKey(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			var op = new SceneLoad { m_Name = sceneName, m_Mode = mode, isDone = false, progress = 0f };
			s_Pending.Add(op);
			return op;
		}

		// Destroys the scene's root objects now; the last loaded scene cannot be unloaded.
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			SceneData d = Loaded.LastOrDefault(s => s.m_Name == sceneName);
			if (d == null || Loaded.Count() < 2)
			{
				Debug.LogWarning("Unloading scene '" + sceneName + "' is not possible: " + (d == null ? "it is not loaded." : "it is the last loaded scene."));
				return null;
			}
			Unload(d);
			if (s_Active == d.m_Handle)
			{
				s_Active = Loaded.First().m_Handle;
				RaiseActiveSceneChanged(d.m_Handle);
			}
			return new AsyncOperation();
		}

		static void Unload(SceneData d)
		{
			var roots = new List<GameObject>();
			new Scene { m_Handle = d.m_Handle }.GetRootGameObjects(roots);
			foreach (GameObject go in roots)
				Engine.Destroy(go, true);
			d.m_Loaded = false;
		}

		// End of frame: loads go in order, a held one holds the ones after it.
		internal static void Process()
		{
			while (s_Pending.Count > 0)
			{
				SceneLoad op = s_Pending[0];
				op.progress = 0.9f;
				if (!op.allowSceneActivation)
					return;
				s_Pending.RemoveAt(0);
				int old = s_Active;
				if (op.m_Mode == LoadSceneMode.Single)
					foreach (SceneData d in Loaded.ToArray())
						Unload(d);
				SceneData scene = NewScene(op.m_Name);
				if (op.m_Mode == LoadSceneMode.Single)
					s_Active = scene.m_Handle;
				s_Building = scene.m_Handle;
				try { s_Builders[op.m_Name]?.Invoke(); }
				catch (Exception e) { Debug.LogException(e); }
				finally { s_Building = 0; }
				op.progress = 1f;
				op.isDone = true;
				if (old != s_Active)
					RaiseActiveSceneChanged(old);
			}
		}
	}
}
