// Part of the Unity engine stand-in: the player loop (messages by reflection, lifecycle, destroy queue, Instantiate, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class Engine
	{
		internal class Invocation { internal MonoBehaviour m_Owner; internal string m_Method; internal float m_Time; internal int m_Frame; }
		class RefComparer : IEqualityComparer<object>
		{
			public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
		}

		internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> s_Invokes = new List<Invocation>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly List<WeakReference> s_Tracked = new List<WeakReference>();
		static readonly Dictionary<ValueTuple<Type, string, int>, MethodInfo> s_Methods = new Dictionary<ValueTuple<Type, string, int>, MethodInfo>();
		static readonly HashSet<Type> s_CoreTypes = new HashSet<Type> { typeof(object), typeof(Object), typeof(GameObject), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform) };
		const BindingFlags c_Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static bool s_AtEndOfFrame, s_QuitSent;

		// Objects that are neither GameObjects nor components (ScriptableObjects, materials, text assets...), for the Find* lookups.
		internal static void Track(Object o) { lock (s_Tracked) s_Tracked.Add(new WeakReference(o)); }

		internal static IEnumerable<Object> AllObjects(bool i_IncludeAll)
		{
			foreach (GameObject go in s_GameObjects.ToArray())
			{
				if (go.m_Destroyed || !i_IncludeAll && (go.IsAsset || !go.activeInHierarchy))
					continue;
				yield return go;
				foreach (Component c in go.m_Components.ToArray())
					yield return c;
			}
			Object[] tracked;
			lock (s_Tracked)
			{
				s_Tracked.RemoveAll(w => !(w.Target as Object));
				tracked = s_Tracked.Select(w => w.Target as Object).Where(o => o).ToArray();
			}
			foreach (Object o in tracked)
				if (i_IncludeAll || o is ScriptableObject)
					yield return o;
		}

		internal static Object[] ToArray(IEnumerable<Object> i_Objects, Type i_Type)
		{
			Object[] src = i_Objects.ToArray();
			Array a = Array.CreateInstance(i_Type, src.Length);
			Array.Copy(src, a, src.Length);
			return (Object[])a;
		}

		// ---- messages ----------------------------------------------------------------------------------

		// The most derived method of that name and parameter count, at any access level, declared below the engine's base classes.
		internal static MethodInfo FindMessage(Type i_Type, string i_Name, int i_Args)
		{
			var key = ValueTuple.Create(i_Type, i_Name, i_Args);
			MethodInfo found;
			lock (s_Methods)
				if (s_Methods.TryGetValue(key, out found))
					return found;
			for (Type t = i_Type; found == null && t != null && !s_CoreTypes.Contains(t); t = t.BaseType)
				found = t.GetMethods(c_Instance).FirstOrDefault(m => m.Name == i_Name && !m.ContainsGenericParameters && m.GetParameters().Length == i_Args);
			lock (s_Methods)
				s_Methods[key] = found;
			return found;
		}

		// Exceptions thrown by scripts are logged and the loop goes on, as in Unity.
		internal static object Call(object i_Target, MethodInfo i_Method, object[] i_Args)
		{
			try { return i_Method.Invoke(i_Target, i_Args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		internal static object Send(object i_Target, string i_Name, params object[] i_Args)
		{
			MethodInfo m = FindMessage(i_Target.GetType(), i_Name, i_Args.Length);
			return m == null ? null : Call(i_Target, m, i_Args.Length == 0 ? null : i_Args);
		}

		internal static bool SendMessage(GameObject i_Object, string i_Name, object i_Value)
		{
			bool found = false;
			if (!i_Object.activeInHierarchy)
				return false;
			foreach (MonoBehaviour mb in i_Object.m_Components.OfType<MonoBehaviour>().ToArray())
			{
				MethodInfo m = FindMessage(mb.GetType(), i_Name, i_Value == null ? 0 : 1) ?? FindMessage(mb.GetType(), i_Name, i_Value == null ? 1 : 0);
				if (m == null || mb.m_Destroyed)
					continue;
				found = true;
				Call(mb, m, m.GetParameters().Length == 1 ? new[] { i_Value } : null);
			}
			return found;
		}

		static void Broadcast(string i_Name)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Live || !mb.m_Started || mb.m_Destroyed)
					continue;
				MethodInfo m = FindMessage(mb.GetType(), i_Name, 0);
				if (m != null)
					Call(mb, m, null);
			}
		}

		// ---- lifecycle ---------------------------------------------------------------------------------

		// Awake once, then OnEnable if enabled, for a behaviour of an active object in a scene.
		internal static void Wake(MonoBehaviour mb)
		{
			GameObject go = mb.m_GameObject;
			if (mb.m_Destroyed || !go.activeInHierarchy || go.IsAsset)
				return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Send(mb, "Awake");
			}
			if (mb.m_Enabled && !mb.m_Live && !mb.m_Destroyed && go.activeInHierarchy)
			{
				mb.m_Live = true;
				Send(mb, "OnEnable");
			}
		}

		internal static void Sleep(MonoBehaviour mb, bool i_StopCoroutines)
		{
			if (i_StopCoroutines)
				StopCoroutines(mb, c => true);
			if (!mb.m_Live)
				return;
			mb.m_Live = false;
			Send(mb, "OnDisable");
		}

		// After SetActive or SetParent: runs Awake/OnEnable or OnDisable over the subtree whose activeInHierarchy changed.
		internal static void HierarchyChanged(GameObject go, bool i_WasActive)
		{
			bool now = go.activeInHierarchy;
			if (now != i_WasActive)
				Propagate(go, now);
		}

		static void Propagate(GameObject go, bool i_Active)
		{
			foreach (MonoBehaviour mb in go.m_Components.OfType<MonoBehaviour>().ToArray())
				if (i_Active)
					Wake(mb);
				else
					Sleep(mb, true);
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (child.m_GameObject.m_ActiveSelf && go.activeInHierarchy == i_Active)
					Propagate(child.m_GameObject, i_Active);
		}

		// RequireComponent types are added first; Awake and OnEnable run at once on an active object.
		internal static Component AddComponent(GameObject go, Type i_Type, bool i_Wake)
		{
			if (i_Type == typeof(Transform))
				return go.m_Transform;
			if (i_Type == typeof(RectTransform))
				return ToRectTransform(go);
			foreach (RequireComponent r in i_Type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { r.m_Type0, r.m_Type1 })
					if (t != null && go.GetComponent(t) == null)
						AddComponent(go, t, i_Wake);
			var c = (Component)Activator.CreateInstance(i_Type, true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				s_Behaviours.Add(mb);
				if (i_Wake)
					Wake(mb);
			}
			return c;
		}

		// A RectTransform takes the place of the object's Transform, keeping its hierarchy and pose.
		static RectTransform ToRectTransform(GameObject go)
		{
			Transform old = go.m_Transform;
			if (old is RectTransform)
				return (RectTransform)old;
			var rt = new RectTransform { m_GameObject = go, m_Parent = old.m_Parent, m_Children = old.m_Children, m_LocalPosition = old.m_LocalPosition, m_LocalRotation = old.m_LocalRotation, m_LocalScale = old.m_LocalScale };
			foreach (Transform child in rt.m_Children)
				child.m_Parent = rt;
			if (old.m_Parent != null)
				old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
			go.m_Components[0] = go.m_Transform = rt;
			old.m_Destroyed = true;
			return rt;
		}

		// ---- destroy -----------------------------------------------------------------------------------

		internal static void Destroy(Object o, bool i_Now)
		{
			if (ReferenceEquals(o, null) || o.m_Destroyed)
				return;
			if (!i_Now)
			{
				if (!s_DestroyQueue.Contains(o))
					s_DestroyQueue.Add(o);
				return;
			}
			GameObject go = o as GameObject;
			Component c = o as Component;
			if (go != null)
			{
				Kill(go);
				if (go.m_Transform.m_Parent != null)
					go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
			}
			else if (c is Transform)
				Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
			else if (c != null)
			{
				// This removes a component even when another component on the object requires it
				// through RequireComponent, whereas Unity refuses and logs an error naming the
				// dependent component.
				if (c is MonoBehaviour)
					KillBehaviour((MonoBehaviour)c);
				c.m_GameObject.m_Components.Remove(c);
				c.m_Destroyed = true;
			}
			else
			{
				if (o is ScriptableObject)
				{
					Send(o, "OnDisable");
					Send(o, "OnDestroy");
				}
				o.m_Destroyed = true;
			}
		}

		static void Kill(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c is MonoBehaviour)
					KillBehaviour((MonoBehaviour)c);
				c.m_Destroyed = true;
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				Kill(child.m_GameObject);
			go.m_Destroyed = true;
			s_GameObjects.Remove(go);
		}

		// OnDestroy only for a behaviour that was awoken; the object still compares alive inside it.
		static void KillBehaviour(MonoBehaviour mb)
		{
			if (mb.m_Destroyed)
				return;
			Sleep(mb, true);
			if (mb.m_Awoken)
				Send(mb, "OnDestroy");
			StopCoroutines(mb, c => true);
			s_Invokes.RemoveAll(i => i.m_Owner == mb);
			s_Behaviours.Remove(mb);
			mb.m_Destroyed = true;
		}

		// ---- Instantiate -------------------------------------------------------------------------------

		// Copies a GameObject hierarchy (or the one a component is on) with its components' serialized fields; references into the copied
		// hierarchy point at the copy. Awake/OnEnable run before returning if the copy is active. Other objects are copied field by field.
		internal static Object Clone(Object i_Original, Transform i_Parent, bool i_WorldStays, bool i_SetPose, Vector3 i_Position, Quaternion i_Rotation)
		{
			if (i_Original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<object, object>(new RefComparer());
			GameObject src = i_Original as GameObject ?? (i_Original is Component ? ((Component)i_Original).m_GameObject : null);
			if (src == null)
			{
				var copy = (Object)New(i_Original.GetType());
				map[i_Original] = copy;
				CopyFields(i_Original, copy, map, 0);
				copy.name = i_Original.name + "(Clone)";
				if (copy is ScriptableObject)
				{
					Send(copy, "Awake");
					Send(copy, "OnEnable");
				}
				return copy;
			}
			GameObject dst = CloneTree(src, map);
			foreach (var pair in map.ToArray())
				if (pair.Key is Component)
					CopyFields(pair.Key, pair.Value, map, 0);
			dst.name = src.name + "(Clone)";
			Transform t = dst.m_Transform, s = src.m_Transform;
			dst.m_SceneHandle = SceneManager.CreationHandle;
			if (i_Parent != null)
			{
				t.m_Parent = i_Parent;
				i_Parent.m_Children.Add(t);
			}
			if (i_SetPose)
			{
				t.position = i_Position;
				t.rotation = i_Rotation;
			}
			else if (i_Parent == null || i_WorldStays)
			{
				t.position = s.position;
				t.rotation = s.rotation;
			}
			if (dst.activeInHierarchy)
				Propagate(dst, true);
			return (Object)map[i_Original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var dst = new GameObject(src.name) { tag = src.tag, layer = src.layer, hideFlags = src.hideFlags };
			dst.m_ActiveSelf = src.m_ActiveSelf;
			Transform s = src.m_Transform, d = src.m_Transform is RectTransform ? ToRectTransform(dst) : dst.m_Transform;
			d.m_LocalPosition = s.m_LocalPosition;
			d.m_LocalRotation = s.m_LocalRotation;
			d.m_LocalScale = s.m_LocalScale;
			map[src] = dst;
			map[s] = d;
			foreach (Component c in src.m_Components.Where(c => !(c is Transform)))
			{
				var n = (Component)New(c.GetType());
				n.m_GameObject = dst;
				dst.m_Components.Add(n);
				if (n is Behaviour)
					((Behaviour)n).m_Enabled = ((Behaviour)c).m_Enabled;
				if (n is MonoBehaviour)
					s_Behaviours.Add((MonoBehaviour)n);
				map[c] = n;
			}
			foreach (Transform child in s.m_Children)
			{
				Transform ct = CloneTree(child.m_GameObject, map).m_Transform;
				ct.m_Parent = d;
				d.m_Children.Add(ct);
			}
			return dst;
		}

		static object New(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return FormatterServices.GetUninitializedObject(t); }
		}

		static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }
		static bool IsSystem(Type t) { return t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System.")); }

		// What Unity serializes: primitives, enums, strings, engine objects and values, [Serializable] classes and structs, arrays and lists of them.
		static bool Serializable(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Serializable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			return !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && (IsEngine(t) || t.IsDefined(typeof(SerializableAttribute), false) && !IsSystem(t));
		}

		// Engine types copy all their fields; script types their public and [SerializeField] ones.
		static void CopyFields(object i_Src, object i_Dst, Dictionary<object, object> map, int i_Depth)
		{
			for (Type t = i_Src.GetType(); t != null && !s_CoreTypes.Contains(t); t = t.BaseType)
			{
				bool engine = IsEngine(t);
				foreach (FieldInfo f in t.GetFields(c_Instance))
					if (!f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
						&& (engine || !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType)))
						f.SetValue(i_Dst, CopyValue(f.GetValue(i_Src), map, i_Depth + 1));
			}
		}

		static object CopyValue(object v, Dictionary<object, object> map, int i_Depth)
		{
			if (v == null)
				return null;
			Type t = v.GetType();
			object mapped;
			if (v is Object)
				return map.TryGetValue(v, out mapped) ? mapped : v;
			if (t.IsPrimitive || t.IsEnum || v is string || v is Type || t.IsValueType && IsEngine(t) || i_Depth > 10)
				return v;
			var a = v as Array;
			if (a != null && a.Rank == 1)
			{
				Array c = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					c.SetValue(CopyValue(a.GetValue(i), map, i_Depth + 1), i);
				return c;
			}
			if (t.IsGenericType && v is IDictionary)
			{
				var d = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in (IDictionary)v)
					d[CopyValue(e.Key, map, i_Depth + 1)] = CopyValue(e.Value, map, i_Depth + 1);
				return d;
			}
			if (t.IsGenericType && v is IList)
			{
				var l = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v)
					l.Add(CopyValue(e, map, i_Depth + 1));
				return l;
			}
			if (IsSystem(t) || typeof(Delegate).IsAssignableFrom(t))
				return v;
			object copy = t.IsValueType ? v : New(t);
			CopyFields(v, copy, map, i_Depth);
			return copy;
		}

		// ---- coroutines --------------------------------------------------------------------------------

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator i_Routine)
		{
			var co = new Coroutine { m_Owner = mb };
			co.m_Stack.Push(i_Routine);
			s_Coroutines.Add(co);
			Advance(co);
			return co;
		}

		// Runs the routine to its next yield: a yielded IEnumerator (also a CustomYieldInstruction) runs nested, anything else is waited on.
		static void Advance(Coroutine co)
		{
			while (!co.m_Done)
			{
				IEnumerator top = co.m_Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co, false);
					return;
				}
				if (co.m_Done)
					return;
				if (!moved)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0)
						Finish(co, true);
					continue;
				}
				object cur = top.Current;
				if (cur is IEnumerator)
				{
					co.m_Stack.Push((IEnumerator)cur);
					continue;
				}
				co.m_Wait = cur;
				co.m_Frame = Time.s_FrameCount;
				co.m_YieldedAtEndOfFrame = s_AtEndOfFrame;
				if (cur is WaitForSeconds)
					co.m_WaitUntil = Time.s_Time + ((WaitForSeconds)cur).m_Seconds;
				if (cur is Coroutine)
					((Coroutine)cur).m_Waiters.Add(co);
				return;
			}
		}

		// A coroutine that completes resumes the ones waiting on it at once; a stopped one lets them go on the next frame.
		internal static void Finish(Coroutine co, bool i_Completed = false)
		{
			if (co.m_Done)
				return;
			co.m_Done = true;
			co.m_Stack.Clear();
			if (i_Completed)
				foreach (Coroutine w in co.m_Waiters.ToArray())
					if (!w.m_Done && w.m_Wait == co)
						Advance(w);
		}

		internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> i_Match)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
				if (ReferenceEquals(co.m_Owner, mb) && !co.m_Done && i_Match(co))
					Finish(co);
		}

		// Every wait resumes at the earliest in the frame after the yield; WaitForEndOfFrame at the end of the frame.
		static bool Ready(Coroutine co)
		{
			object w = co.m_Wait;
			if (w is WaitForEndOfFrame)
				return s_AtEndOfFrame && !(co.m_Frame == Time.s_FrameCount && co.m_YieldedAtEndOfFrame);
			if (s_AtEndOfFrame || co.m_Frame == Time.s_FrameCount)
				return false;
			if (w is WaitForSeconds)
				return Time.s_Time >= co.m_WaitUntil;
			if (w is AsyncOperation)
				return ((AsyncOperation)w).isDone;
			if (w is Coroutine)
				return ((Coroutine)w).m_Done;
			return true;
		}

		static void RunCoroutines(bool i_EndOfFrame)
		{
			s_AtEndOfFrame = i_EndOfFrame;
			foreach (Coroutine co in s_Coroutines.ToArray())
				if (!co.m_Done && Ready(co))
					Advance(co);
			s_AtEndOfFrame = false;
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		static void RunInvokes()
		{
			foreach (Invocation i in s_Invokes.ToArray())
			{
				if (i.m_Frame >= Time.s_FrameCount || Time.s_Time < i.m_Time || !s_Invokes.Remove(i) || i.m_Owner.m_Destroyed)
					continue;
				MethodInfo m = FindMessage(i.m_Owner.GetType(), i.m_Method, 0);
				if (m == null)
					Debug.LogError("Trying to Invoke method: " + i.m_Owner.GetType().Name + "." + i.m_Method + " couldn't be called.");
				else
					Call(i.m_Owner, m, null);
			}
		}

		// ---- the frame ---------------------------------------------------------------------------------

		// Start runs once before a behaviour's first Update (an IEnumerator Start runs as a coroutine).
		static void RunStarts()
		{
			for (bool any = true; any;)
			{
				any = false;
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				{
					if (!mb.m_Live || mb.m_Started || mb.m_Destroyed)
						continue;
					mb.m_Started = any = true;
					var routine = Send(mb, "Start") as IEnumerator;
					if (routine != null && !mb.m_Destroyed)
						mb.StartCoroutine(routine);
				}
			}
		}

		internal static void Step(float i_Dt)
		{
			Time.s_FrameCount++;
			Time.s_UnscaledDeltaTime = i_Dt;
			Time.s_UnscaledTime += i_Dt;
			Time.s_DeltaTime = i_Dt * Time.s_TimeScale;
			Time.s_Time += Time.s_DeltaTime;
			Input.NewFrame();
			RunStarts();
			// Fixed steps repeat until fixed time catches up with scaled time, with no upper
			// limit, unlike Unity, which caps the catch-up with Time.maximumDeltaTime. For
			// example, a 1 s frame with a 0.02 s fixed step runs FixedUpdate about 50 times here.
			while (Time.s_FixedDeltaTime > 0f && Time.s_FixedTime + Time.s_FixedDeltaTime <= Time.s_Time)
			{
				Time.s_FixedTime += Time.s_FixedDeltaTime;
				Time.s_FixedUnscaledDeltaTime = Time.s_TimeScale > 0f ? Time.s_FixedDeltaTime / Time.s_TimeScale : Time.s_FixedDeltaTime;
				Time.s_FixedUnscaledTime += Time.s_FixedUnscaledDeltaTime;
				Time.s_InFixedUpdate = true;
				try { Broadcast("FixedUpdate"); }
				finally { Time.s_InFixedUpdate = false; }
			}
			Broadcast("Update");
			RunCoroutines(false);
			RunInvokes();
			Broadcast("LateUpdate");
			// OnGUI is sent once per frame here, while Unity calls it several times per frame,
			// once for each GUI event such as layout and repaint.
			Broadcast("OnGUI");
			RunCoroutines(true);
			while (s_DestroyQueue.Count > 0)
			{
				Object[] queue = s_DestroyQueue.ToArray();
				s_DestroyQueue.Clear();
				foreach (Object o in queue)
					Destroy(o, true);
			}
			SceneManager.Process();
			if (Application.s_QuitRequested && !s_QuitSent)
			{
				s_QuitSent = true;
				SendToAll("OnApplicationQuit");
			}
		}

		internal static void SendToAll(string i_Name, params object[] i_Args)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Awoken && !mb.m_Destroyed)
					Send(mb, i_Name, i_Args);
		}

		// Destroys every object (scripts get OnDisable/OnDestroy) and empties the loop's lists.
		internal static void Reset()
		{
			for (int pass = 0; pass < 3 && s_GameObjects.Count > 0; pass++)
				foreach (GameObject go in s_GameObjects.ToArray())
					if (go.m_Transform.m_Parent == null)
						Destroy(go, true);
			Object[] tracked;
			lock (s_Tracked)
				tracked = s_Tracked.Select(w => w.Target as Object).Where(o => !ReferenceEquals(o, null)).ToArray();
			foreach (Object o in tracked)
				Destroy(o, true);
			lock (s_Tracked)
				s_Tracked.Clear();
			s_GameObjects.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_DestroyQueue.Clear();
			s_QuitSent = false;
		}
	}
}
