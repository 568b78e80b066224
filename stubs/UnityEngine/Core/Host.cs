// Part of the Unity engine stand-in: Host, the stand-in's own API through which a host program or a test plays the player's part.
using System;

namespace UnityEngine
{
	// Frame order in Step: time advances, key/mouse edges, Start of new behaviours, FixedUpdate for each fixed step that fits in the
	// scaled time, Update, coroutines (null, WaitForSeconds, AsyncOperation, Coroutine, custom), Invokes, LateUpdate, OnGUI,
	// WaitForEndOfFrame coroutines, deferred Destroy, pending scene loads, then OnApplicationQuit once if Application.Quit was called.
	// Scenes: after Reset one empty scene named "Boot" is loaded and active; new GameObjects belong to the active scene (or to a scene
	// being built). Prefabs: build the prefab object inactive (SetActive(false) before adding components, so no Awake runs on it), then
	// RegisterResource it: it becomes an asset, outside every scene, active again and never sent messages; Instantiate copies it into the
	// active scene. The clock is the stepped one: Time.realtimeSinceStartup is the unscaled time of the steps.
	public static class Host
	{
		// Destroys everything, clears scenes, resources, input and time (timeScale 1), drops the quit request, reseeds Random.
		public static void Reset()
		{
			Engine.Reset();
			SceneManagement.SceneManager.Reset();
			Resources.s_Registry.Clear();
			Input.Clear();
			Time.s_Time = Time.s_UnscaledTime = Time.s_DeltaTime = Time.s_UnscaledDeltaTime = Time.s_FixedTime = 0f;
			Time.s_FixedUnscaledTime = Time.s_FixedUnscaledDeltaTime = 0f;
			Time.s_TimeScale = 1f;
			Time.s_FixedDeltaTime = 0.02f;
			Time.s_FrameCount = 0;
			Application.s_QuitRequested = false;
			Random.s_Random = new System.Random(0);
		}

		public static void Step(float dt = 1f / 60f) { Engine.Step(dt); }

		// Steps frames until the given unscaled time has passed or the game quits.
		public static void Run(float seconds, float dt = 1f / 60f)
		{
			double end = Time.s_UnscaledTime + seconds - dt * 0.001;
			while (Time.s_UnscaledTime < end && !Quitting)
				Step(dt);
		}

		public static bool Quitting { get { return Application.s_QuitRequested; } }

		// Held for the next frame only: GetKeyDown that frame.
		public static void PressKey(KeyCode k) { Input.s_Pressed.Add(k); }
		public static void HoldKey(KeyCode k, bool held) { if (held) Input.s_Held.Add(k); else Input.s_Held.Remove(k); }
		public static void PressMouse(int button) { PressKey(KeyCode.Mouse0 + button); }
		public static void HoldMouse(int button, bool held) { HoldKey(KeyCode.Mouse0 + button, held); }

		public static void RegisterResource(string path, Object asset)
		{
			Resources.s_Registry[path] = asset;
			GameObject go = asset as GameObject;
			if (go == null)
				return;
			go = go.transform.root.gameObject;
			go.m_IsAsset = true;
			go.m_ActiveSelf = true;
			go.m_SceneHandle = 0;
			foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
			{
				mb.m_Live = false;
				Engine.StopCoroutines(mb, c => true);
			}
		}

		public static void RegisterScene(string name, Action builder = null) { SceneManagement.SceneManager.Register(name, builder); }

		// Root of Application.dataPath, persistentDataPath, streamingAssetsPath; default ./UnityData.
		public static string DataFolder { get { return Application.DataFolder; } set { Application.s_DataFolder = value; } }
	}
}
