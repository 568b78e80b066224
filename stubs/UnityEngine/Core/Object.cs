// Part of the Unity engine stand-in: Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's object model: objects get increasing instance IDs and compare equal to null
	/// once destroyed, each GameObject keeps a component list that starts with its Transform, and
	/// lifecycle, destruction, cloning, coroutines and Invoke are handed to the internal Engine
	/// class.
	/// </summary>
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	// A destroyed object compares equal to null (fake null), as in Unity.
	public class Object
	{
		static int s_NextID;
		readonly int m_InstanceID;
		string m_Name = "";
		internal bool m_Destroyed;

		public Object()
		{
			// IDs here count up from 1 for every object, whereas Unity gives objects created at
			// runtime negative instance IDs.
			m_InstanceID = Interlocked.Increment(ref s_NextID);
			if (!(this is GameObject) && !(this is Component))
				Engine.Track(this);
		}

		public string name
		{
			get { Component c = this as Component; return c != null && c.m_GameObject != null ? c.m_GameObject.name : m_Name; }
			set { Component c = this as Component; if (c != null && c.m_GameObject != null) c.m_GameObject.name = value; else m_Name = value; }
		}
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return m_InstanceID; }

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.m_Destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
				return !Alive(a) && !Alive(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return Alive(o); }
		public override bool Equals(object o) { return o is Object || o == null ? this == (Object)o : false; }
		public override int GetHashCode() { return m_InstanceID; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Deferred to the end of the frame; a GameObject goes with its children and components.
		public static void Destroy(Object obj) { Engine.Destroy(obj, false); }
		public static void DestroyImmediate(Object obj) { Engine.Destroy(obj, true); }

		// Applies to the root GameObject of the object, which moves to the DontDestroyOnLoad scene.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).m_GameObject : null);
			if (go != null)
				go.transform.root.gameObject.m_SceneHandle = SceneManager.c_DontDestroyHandle;
		}

		public static Object Instantiate(Object original) { return Engine.Clone(original, null, false, false, Vector3.zero, Quaternion.identity); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object { return (T)Engine.Clone(original, parent, instantiateInWorldSpace, false, Vector3.zero, Quaternion.identity); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Clone(original, null, false, true, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Engine.Clone(original, parent, false, true, position, rotation); }

		// Active scene objects (and live ScriptableObjects), as an array of the asked type.
		public static Object[] FindObjectsOfType(Type type) { return Engine.ToArray(Engine.AllObjects(false).Where(type.IsInstanceOfType), type); }
		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
		public static T FindObjectOfType<T>() where T : Object
		{
			if (typeof(MonoBehaviour).IsAssignableFrom(typeof(T)))
				return (T)(Object)Engine.s_Behaviours.FirstOrDefault(mb => mb is T && !mb.m_Destroyed && !mb.m_GameObject.IsAsset && mb.m_GameObject.activeInHierarchy);
			return (T)Engine.AllObjects(false).FirstOrDefault(o => o is T);
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true, m_IsAsset;
		internal int m_SceneHandle;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			m_Transform = new Transform { m_GameObject = this };
			m_Components.Add(m_Transform);
			m_SceneHandle = SceneManager.CreationHandle;
			Engine.s_GameObjects.Add(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// This stub accepts any string as a tag, unlike Unity, which throws when the tag is not
		/// defined in the tag manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// This stub stores any int as the layer, while Unity logs an error and rejects values
		/// outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy { get { return m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy); } }
		internal bool IsAsset { get { return m_Transform.root.m_GameObject.m_IsAsset; } }

		public void SetActive(bool value)
		{
			if (value == m_ActiveSelf)
				return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			Engine.HierarchyChanged(this, was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType, true); }

		public T GetComponent<T>() { foreach (Component c in m_Components) if (c is T) return (T)(object)c; return default(T); }
		public Component GetComponent(Type type) { return m_Components.FirstOrDefault(type.IsInstanceOfType); }
		public T[] GetComponents<T>() { return m_Components.OfType<T>().ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return Tree(includeInactive).SelectMany(g => g.m_Components).OfType<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Tree(includeInactive).SelectMany(g => g.m_Components).OfType<T>().ToArray(); }

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
				if (t.m_GameObject.activeInHierarchy)
					foreach (Component c in t.m_GameObject.m_Components)
						if (c is T)
							return (T)(object)c;
			return default(T);
		}

		// This object and its descendants, depth first; inactive ones only when asked.
		internal IEnumerable<GameObject> Tree(bool i_IncludeInactive)
		{
			if (!i_IncludeInactive && !activeInHierarchy)
				yield break;
			yield return this;
			foreach (Transform child in m_Transform.m_Children.ToArray())
				foreach (GameObject g in child.m_GameObject.Tree(i_IncludeInactive))
					yield return g;
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Engine.SendMessage(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// Messages reach only active objects.
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool found = false;
			foreach (GameObject g in Tree(false).ToArray())
				found |= Engine.SendMessage(g, methodName, parameter);
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		// The first active object of the loaded scenes with the tag.
		public static GameObject FindGameObjectWithTag(string tag) { return Engine.s_GameObjects.FirstOrDefault(g => !g.m_Destroyed && !g.IsAsset && g.activeInHierarchy && g.tag == tag); }
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;
		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.m_Transform; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		// On a MonoBehaviour of an active object, switching drives OnEnable/OnDisable and the Update calls.
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (value == m_Enabled)
					return;
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && value)
					Engine.Wake(mb);
				else if (mb != null)
					Engine.Sleep(mb, false);
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started, m_Live;

		// Runs the routine at once up to its first yield; refused on an inactive object, as in Unity.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Engine.StartCoroutine(this, routine);
		}

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			var m = Engine.FindMessage(GetType(), methodName, value == null ? 0 : 1) ?? Engine.FindMessage(GetType(), methodName, 1);
			if (m == null || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null));
		}

		public void StopCoroutine(Coroutine routine) { if (routine != null) Engine.Finish(routine); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

		// Calls the method by name after the delay in scaled time, at the earliest in the next frame.
		public void Invoke(string methodName, float time) { Engine.s_Invokes.Add(new Engine.Invocation { m_Owner = this, m_Method = methodName, m_Time = Time.s_Time + time, m_Frame = Time.s_FrameCount }); }
		public void CancelInvoke(string methodName) { Engine.s_Invokes.RemoveAll(i => i.m_Owner == this && i.m_Method == methodName); }
	}

	public class ScriptableObject : Object
	{
		// Awake and OnEnable run on creation.
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.Send(so, "Awake");
			Engine.Send(so, "OnEnable");
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
