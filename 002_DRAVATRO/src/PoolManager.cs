/*
 * Keeps prefab instances in two keyed dictionaries of ObjectPool, a dynamic one and a static one,
 * and moves instances between each pool's free and in-use linked lists instead of creating and
 * destroying them. The Add methods create a pool, load or take its prefab and pre-instantiate a
 * buffer of inactive copies under the pool's container. GetObjectForType takes a copy from the
 * free list, or instantiates one when the list is empty, and PoolObject puts it back. Every lookup
 * tries the dynamic dictionary first and then the static one, and PoolObject finds a pool by the
 * instance's name, so each pooled object's name must equal its pool key. Instances learn about
 * each change through the PoolOnAwake, PoolOnStart and PoolOnDestroy broadcast messages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A singleton kept across scene loads; both dictionaries are created in Awake and set to null in
/// OnDestroy, so every other method needs to run between those two.
/// </summary>
public class PoolManager : DRAVATRO.Singleton<PoolManager>
{
	public override void Awake()
	{
		// Assigned before base.Awake so the flag is already set whenever the base setup runs.
		m_DontDestroyOnLoad = true;
		base.Awake();

		// Parent of every pool's root object; it sits under this manager, so it lives and dies
		// with it.
		m_ListContainerRoot = new GameObject();
		m_ListContainerRoot.name = "PoolManagerList";
		m_ListContainerRoot.transform.SetParent(transform);

		m_ObjectPool = new Dictionary<string, ObjectPool>();
		m_StaticObjectPool = new Dictionary<string, ObjectPool>();
	}

	/// <summary>
	/// Builds a new list, so callers can keep iterating it while pools are added or removed.
	/// </summary>
	public List<ObjectPool> GetObjectPoolList()
	{
		List<ObjectPool> l_List = new List<ObjectPool>();
		foreach (KeyValuePair<string, ObjectPool> l_KeyValue in m_ObjectPool)
		{
			l_List.Add(l_KeyValue.Value);
		}
		return l_List;

	}

	public List<ObjectPool> GetStaticObjectPoolList()
	{
		List<ObjectPool> l_List = new List<ObjectPool>();
		foreach (KeyValuePair<string, ObjectPool> l_KeyValue in m_StaticObjectPool)
		{
			l_List.Add(l_KeyValue.Value);
		}
		return l_List;

	}

	/// <summary>
	/// Destroys the container hierarchy and then every instance of both dictionaries, in use or
	/// free, so objects still active in the scene are destroyed too.
	/// </summary>
	public override void OnDestroy()
	{
		Destroy(m_ListContainerRoot);

		foreach (KeyValuePair<string, ObjectPool> l_KeyValue in m_ObjectPool)
		{
			DestroyObjectPool(l_KeyValue.Value);
		}

		foreach (KeyValuePair<string, ObjectPool> l_KeyValue in m_StaticObjectPool)
		{
			DestroyObjectPool(l_KeyValue.Value);
		}

		m_ObjectPool.Clear();
		m_StaticObjectPool.Clear();
		m_ObjectPool = null;
		m_StaticObjectPool = null;

		base.OnDestroy();
	}

	void Start()
	{
		// Registers DrawCheats with the cheats manager under this type's name, which makes the
		// debug panel draw the pool table.
		DRAVATRO.CheatsManager.Instance.Register(GetType().ToString(), DrawCheats);
	}

	/// <summary>
	/// Number of copies pre-instantiated when a caller gives no amount.
	/// </summary>
	const int m_DefaultBufferAmount = 5;


	protected GameObject m_ListContainerRoot;

	Dictionary<string, ObjectPool> m_ObjectPool = null;
	Dictionary<string, ObjectPool> m_StaticObjectPool = null;

	/// <summary>
	/// Parking spot for inactive copies, at (-1000, -1000, -1000) in world space.
	/// </summary>
	readonly Vector3 m_vOffScreen = new Vector3(-1000.0f, -1000.0f, -1000.0f);



	/// <summary>
	/// Passes a loaded prefab to whichever dictionary already holds a pool for id_load, dynamic
	/// first; if neither does, the prefab is ignored.
	/// </summary>
	void OnDataLoadComplete(string id_load, UnityEngine.Object prefab)
	{
		if (m_ObjectPool.ContainsKey(id_load))
		{
			OnDataLoadComplete(m_ObjectPool, id_load, prefab);
		}
		else if (m_StaticObjectPool.ContainsKey(id_load))
		{
			OnDataLoadComplete(m_StaticObjectPool, id_load, prefab);
		}
	}

	/// <summary>
	/// Stores the prefab as the pool's template and, only when it is non-null, fills the free list
	/// with m_AmountToBuffer copies and then fires the pool's load callbacks. When it is null, no
	/// copies are made and the queued callbacks stay pending.
	/// </summary>
	void OnDataLoadComplete(Dictionary<string, ObjectPool> i_Dico, string id_load, UnityEngine.Object prefab)
	{
		i_Dico[id_load].m_Prefab = prefab as GameObject;

		//If we do get the prefab let's instantiate our buffered prefabs
		if (prefab != null)
		{
			int l_PrefabIndex = 0;
			int l_Amount = i_Dico[id_load].m_AmountToBuffer;

			LinkedList<GameObject> l_LinkedListRef = i_Dico[id_load].m_FreePooledObjects;

			for (l_PrefabIndex = 0; l_PrefabIndex < l_Amount; ++l_PrefabIndex)
			{
				var go = Instantiate(prefab) as GameObject;
				// Named after the key because PoolObject finds the pool through the object's name.
				go.name = id_load;
				// Sent before SetActive(false) because broadcast messages do not reach inactive
				// objects.
				go.BroadcastMessage("PoolOnAwake", null, SendMessageOptions.DontRequireReceiver);

				go.SetActive(false);
				go.transform.SetParent(i_Dico[id_load].m_Container);
				go.transform.position = m_vOffScreen;

				// AddFirst puts the newest copy at the head, which GetObjectForType hands out
				// first.
				l_LinkedListRef.AddFirst(go);
			}

			//Call if we have some callbacks
			if (i_Dico[id_load].m_OnLoadComplete != null)
				i_Dico[id_load].m_OnLoadComplete(id_load);

		}
	}


	/// <summary>
	/// Goes to the dynamic dictionary, the one ClearPool empties and PoolManagerInfo releases from.
	/// </summary>
	public void AddPrefabToPool(ResourcesAsset asset, ObjectPool.OnLoadComplete callbackOnLoadComplete = null, int amountToBuffer = m_DefaultBufferAmount)
	{
		AddPrefabToPool(ref m_ObjectPool, asset, callbackOnLoadComplete, amountToBuffer);
	}

	public void AddLoadedPrefabToPool(GameObject prefab, string type, ObjectPool.OnLoadComplete callbackOnLoadComplete = null, int amountToBuffer = m_DefaultBufferAmount)
	{
		AddLoadedPrefabToPool(ref m_ObjectPool, prefab, type, callbackOnLoadComplete, amountToBuffer);
	}




	/// <summary>
	/// Releases one reference under the asset's name; see the private overload for what happens at
	/// zero.
	/// </summary>
	public void RemovePrefabFromPool(ResourcesAsset asset, GameObject i_Prefab = null)
	{
		RemovePrefabFromPool(ref m_ObjectPool, asset.GetName(), i_Prefab);

	}

	public void RemovePrefabFromPool(string assetGuid, GameObject i_Prefab = null)
	{
		RemovePrefabFromPool(ref m_ObjectPool, assetGuid, i_Prefab);
	}

	/// <summary>
	/// Destroys every dynamic pool and its instances whatever their refcounts; static pools are
	/// untouched.
	/// </summary>
	public void ClearPool()
	{
		foreach (KeyValuePair<string, ObjectPool> l_KeyValue in m_ObjectPool)
		{
			DestroyObjectPool(l_KeyValue.Value);
		}
		m_ObjectPool.Clear();
	}

	public void AddPrefabToStaticPool(ResourcesAsset asset, ObjectPool.OnLoadComplete callbackOnLoadComplete = null, int amountToBuffer = m_DefaultBufferAmount)
	{
		AddPrefabToPool(ref m_StaticObjectPool, asset, callbackOnLoadComplete, amountToBuffer);
	}

	public void AddLoadedPrefabToStaticPool(GameObject prefab, string type, ObjectPool.OnLoadComplete callbackOnLoadComplete = null, int amountToBuffer = m_DefaultBufferAmount)
	{
		AddLoadedPrefabToPool(ref m_StaticObjectPool, prefab, type, callbackOnLoadComplete, amountToBuffer);
	}

	public void RemovePrefabFromStaticPool(ResourcesAsset asset, GameObject i_Prefab)
	{
		RemovePrefabFromPool(ref m_StaticObjectPool, asset.GetName(), i_Prefab);
	}

	public void RemovePrefabFromStaticPool(string assetGuid, GameObject i_Prefab)
	{
		RemovePrefabFromPool(ref m_StaticObjectPool, assetGuid, i_Prefab);
	}

	/// <summary>
	/// Destroys both free and in-use instances before the pool's own OnDestroy runs.
	/// </summary>
	private void DestroyObjectPool(ObjectPool objectPool)
	{
		objectPool.m_Prefab = null;

		//Destroy use and free objects
		foreach (GameObject obj in objectPool.m_FreePooledObjects)
			Destroy(obj);

		foreach (GameObject obj in objectPool.m_UsePooledObjects)
			Destroy(obj);

		objectPool.OnDestroy();
	}

	/// <summary>
	/// Puts an instance back into the pool that matches its name, then deactivates and parks it. In
	/// both the dynamic and the static branch the object moves to the free list only if it was found
	/// in the in-use list. A name
	/// that matches no pool only logs a warning and leaves the object as it is.
	/// </summary>
	public void PoolObject(GameObject prefab)
	{
		if (prefab == null)
		{
			return;
		}

		if (m_ObjectPool.ContainsKey(prefab.name))
		{
			LinkedListNode<GameObject> node = m_ObjectPool[prefab.name].m_UsePooledObjects.Find(prefab);
			if (node != null)
			{
				m_ObjectPool[prefab.name].m_UsePooledObjects.Remove(node);
				// Reuses the same node, so no new list node is allocated.
				m_ObjectPool[prefab.name].m_FreePooledObjects.AddFirst(node);
			}

			DeActivateObject(prefab, m_ObjectPool[prefab.name].m_Container);
		}
		else if (m_StaticObjectPool.ContainsKey(prefab.name))
		{
			LinkedListNode<GameObject> node = m_StaticObjectPool[prefab.name].m_UsePooledObjects.Find(prefab);
			if (node != null)
			{
				m_StaticObjectPool[prefab.name].m_UsePooledObjects.Remove(node);
				m_StaticObjectPool[prefab.name].m_FreePooledObjects.AddFirst(prefab);
			}

			DeActivateObject(prefab, m_StaticObjectPool[prefab.name].m_Container);
		}
		else
		{
			Debug.LogWarning("WARNING: No prefab named " + prefab.name + " in ObjectPool dictionary");
		}

	}

	/// <summary>
	/// Places the object at the world origin with no rotation.
	/// </summary>
	public GameObject GetObjectForType(string objectType, bool onlyPooled = false)
	{
		return GetObjectForType(objectType, Vector3.zero, Quaternion.identity, onlyPooled);
	}

	/// <summary>
	/// Takes the head of the free list or, when that list is empty and onlyPooled is false,
	/// instantiates a copy of m_Prefab, then puts the node at the front of the in-use list and
	/// activates it. For example, a pool buffered with 5 copies hands out a new instance on the
	/// sixth take when none has come back, leaving 6 in use and 0 free, which the panel shows as
	/// overhead 1. Returns null for an unknown type, or for an empty pool when onlyPooled is set.
	/// </summary>
	public GameObject GetObjectForType(string objectType, Vector3 position, Quaternion orient, bool onlyPooled = false)
	{
		LinkedListNode<GameObject> node = null;

		if (m_ObjectPool.ContainsKey(objectType))
		{
			if (m_ObjectPool[objectType].m_FreePooledObjects.Count > 0)
			{
				node = m_ObjectPool[objectType].m_FreePooledObjects.First;
				// First is read before RemoveFirst; the detached node keeps its value and can be
				// added to the in-use list.
				m_ObjectPool[objectType].m_FreePooledObjects.RemoveFirst();
			}
			else
			{
				if (onlyPooled == true)
				{
					return null;
				}

				GameObject go = Instantiate(m_ObjectPool[objectType].m_Prefab);
				go.BroadcastMessage("PoolOnAwake", null, SendMessageOptions.DontRequireReceiver);
				node = new LinkedListNode<GameObject>(go);
				// Named after the key so PoolObject can find this pool when the copy comes back.
				node.Value.name = objectType;
			}

			m_ObjectPool[objectType].m_UsePooledObjects.AddFirst(node);
		}
		else if (m_StaticObjectPool.ContainsKey(objectType))
		{
			if (m_StaticObjectPool[objectType].m_FreePooledObjects.Count > 0)
			{
				node = m_StaticObjectPool[objectType].m_FreePooledObjects.First;
				m_StaticObjectPool[objectType].m_FreePooledObjects.RemoveFirst();
			}
			else
			{
				if (onlyPooled == true)
				{
					return null;
				}

				GameObject go = Instantiate(m_StaticObjectPool[objectType].m_Prefab);
				go.BroadcastMessage("PoolOnAwake", null, SendMessageOptions.DontRequireReceiver);
				node = new LinkedListNode<GameObject>(go);
				node.Value.name = objectType;
			}

			m_StaticObjectPool[objectType].m_UsePooledObjects.AddFirst(node);
		}
		else
		{
			return null;
		}

		ActivateObject(node.Value, position, orient);
		return node.Value;

	}

	/// <summary>
	/// Copies the in-use list into a new array, most recently taken first, because takes use
	/// AddFirst; an unknown type logs an error and returns null.
	/// </summary>
	public GameObject[] GetUsePoolObject(string type)
	{
		if (m_ObjectPool.ContainsKey(type))
		{
			GameObject[] l_List = new GameObject[m_ObjectPool[type].m_UsePooledObjects.Count];
			Int32 i = 0;
			foreach (GameObject go in m_ObjectPool[type].m_UsePooledObjects)
			{
				l_List[i++] = go;
			}
			return l_List;
		}
		else
			if (m_StaticObjectPool.ContainsKey(type))
		{
			GameObject[] l_List = new GameObject[m_StaticObjectPool[type].m_UsePooledObjects.Count];
			Int32 i = 0;
			foreach (GameObject go in m_StaticObjectPool[type].m_UsePooledObjects)
			{
				l_List[i++] = go;
			}
			return l_List;
		}
		else
		{
			Debug.LogError("ERROR: No prefab named " + type + " in ObjectPool dictionnary");
			return null;
		}

	}

	/// <summary>
	/// Returns the most recently taken instance still in use, or null when none is in use or the
	/// type is unknown.
	/// </summary>
	public GameObject GetUsePoolFirstObject(string type)
	{
		if (m_ObjectPool.ContainsKey(type))
		{
			if (m_ObjectPool[type].m_UsePooledObjects.Count == 0)
			{
				return null;
			}
			return m_ObjectPool[type].m_UsePooledObjects.First.Value;
		}
		else
			if (m_StaticObjectPool.ContainsKey(type))
		{
			if (m_StaticObjectPool[type].m_UsePooledObjects.Count == 0)
			{
				return null;
			}
			return m_StaticObjectPool[type].m_UsePooledObjects.First.Value;
		}
		else
		{
			Debug.LogError("ERROR: No prefab named " + type + " in ObjectPool dictionnary");
			return null;
		}
	}

	/// <summary>
	/// An unknown type logs an error and counts as 0, so a result of 0 does not tell an empty pool
	/// from a missing one.
	/// </summary>
	public Int32 GetUsePoolObjectsCount(string type)
	{
		if (m_ObjectPool.ContainsKey(type))
		{
			return m_ObjectPool[type].m_UsePooledObjects.Count;
		}
		else
			if (m_StaticObjectPool.ContainsKey(type))
		{
			return m_StaticObjectPool[type].m_UsePooledObjects.Count;
		}
		else
		{
			Debug.LogError("ERROR: No prefab named " + type + " in ObjectPool dictionnary");
			return 0;
		}

	}

	public Int32 GetFreePoolObjectsCount(string type)
	{
		if (m_ObjectPool.ContainsKey(type))
		{
			return m_ObjectPool[type].m_FreePooledObjects.Count;
		}
		else
			if (m_StaticObjectPool.ContainsKey(type))
		{
			return m_StaticObjectPool[type].m_FreePooledObjects.Count;
		}
		else
		{
			Debug.LogError("ERROR: No prefab named " + type + " in ObjectPool dictionnary");
			return 0;
		}

	}

	/// <summary>
	/// Returns every in-use instance of a type to its free list; unknown types are ignored
	/// silently. Each node is added at the front, so the free list ends up in reverse in-use order.
	/// </summary>
	public void DeActivateObjectsByType(string type)
	{
		if (m_ObjectPool.ContainsKey(type))
		{
			LinkedList<GameObject> l_UsePooledObject = m_ObjectPool[type].m_UsePooledObjects;
			LinkedList<GameObject> l_FreePooledObject = m_ObjectPool[type].m_FreePooledObjects;

			while (l_UsePooledObject.Count != 0)
			{
				LinkedListNode<GameObject> node = l_UsePooledObject.First;
				l_UsePooledObject.RemoveFirst();
				DeActivateObject(node.Value, m_ObjectPool[type].m_Container);
				l_FreePooledObject.AddFirst(node);
			}
		}
		else if (m_StaticObjectPool.ContainsKey(type))
		{
			LinkedList<GameObject> l_UsePooledObject = m_StaticObjectPool[type].m_UsePooledObjects;
			LinkedList<GameObject> l_FreePooledObject = m_StaticObjectPool[type].m_FreePooledObjects;

			while (l_UsePooledObject.Count != 0)
			{
				LinkedListNode<GameObject> node = l_UsePooledObject.First;
				l_UsePooledObject.RemoveFirst();
				DeActivateObject(node.Value, m_StaticObjectPool[type].m_Container);
				l_FreePooledObject.AddFirst(node);
			}
		}
	}

	/// <summary>
	/// Broadcasts PoolOnDestroy while the object is still active so its components receive it, then
	/// hides it under the pool container at the parking spot. A null or already destroyed object is
	/// skipped.
	/// </summary>
	void DeActivateObject(GameObject i_Obj, Transform i_Container)
	{
		if (i_Obj == null)
		{
			return;
		}

		i_Obj.BroadcastMessage("PoolOnDestroy", null, SendMessageOptions.DontRequireReceiver);

		i_Obj.SetActive(false);
		i_Obj.transform.SetParent(i_Container);
		i_Obj.transform.position = m_vOffScreen;
	}

	/// <summary>
	/// Activates first because inactive objects get no messages, and unparents before setting the
	/// transform so position and rotation are world values; PoolOnStart is broadcast last, once the
	/// object is in place.
	/// </summary>
	void ActivateObject(GameObject i_Obj, Vector3 i_Position, Quaternion i_Rotation)
	{
		if (i_Obj == null)
		{
			return;
		}

		Transform l_Transform = i_Obj.transform;

		i_Obj.SetActive(true);

		l_Transform.SetParent(null);
		l_Transform.position = i_Position;
		l_Transform.rotation = i_Rotation;

		i_Obj.BroadcastMessage("PoolOnStart", null, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Creates a pool keyed by asset.GetName(), or adds a reference to an existing one. On a repeat
	/// add the callback runs at once if the prefab is present and is queued otherwise;
	/// amountToBuffer is then ignored, so the first caller's buffer size stays. A new pool is
	/// loaded synchronously with asset.Load and filled through OnDataLoadComplete.
	/// </summary>
	void AddPrefabToPool(ref Dictionary<string, ObjectPool> i_Dico, ResourcesAsset asset, ObjectPool.OnLoadComplete callbackOnLoadComplete = null, int amountToBuffer = m_DefaultBufferAmount)
	{
		string id = asset.GetName();
		//Increment subscriber if already present
		if (i_Dico.ContainsKey(id))
		{
			i_Dico[id].m_Refcount++;
			if (callbackOnLoadComplete != null)
			{
				//Already loaded, just call the callback
				if (i_Dico[id].m_Prefab != null)
				{
					callbackOnLoadComplete(id);
				}
				else
				{
					//Not loaded yet, add the callback to the OnLoadCAllback
					i_Dico[id].m_OnLoadComplete += callbackOnLoadComplete;
				}
			}
		}
		else
		{
			ObjectPool l_ObjectPool = new ObjectPool(amountToBuffer, callbackOnLoadComplete);
			i_Dico.Add(id, l_ObjectPool);

			l_ObjectPool.m_Root.transform.SetParent(m_ListContainerRoot.transform);
			l_ObjectPool.m_Root.name = id;

			GameObject l_LoadedGameObject = asset.Load<GameObject>();
			OnDataLoadComplete(i_Dico, id, l_LoadedGameObject);
		}
	}

	/// <summary>
	/// Same as AddPrefabToPool but with a prefab already in memory, so the buffer is filled here
	/// and the callbacks fire before it returns; guid is both the key and the name of every copy.
	/// </summary>
	void AddLoadedPrefabToPool(ref Dictionary<string, ObjectPool> i_Dico, GameObject prefab, string guid, ObjectPool.OnLoadComplete callbackOnLoadComplete = null, int amountToBuffer = m_DefaultBufferAmount)
	{
		//Increment subscriber if already present
		if (i_Dico.ContainsKey(guid))
		{
			i_Dico[guid].m_Refcount++;
			if (callbackOnLoadComplete != null)
			{
				//Already loaded, just call the callback
				if (i_Dico[guid].m_Prefab != null)
				{
					callbackOnLoadComplete(guid);
				}
				else
				{
					//Not loaded yet, add the callback to the OnLoadCAllback
					i_Dico[guid].m_OnLoadComplete += callbackOnLoadComplete;
				}
			}
		}
		else
		{
			ObjectPool l_ObjectPool = new ObjectPool(amountToBuffer, callbackOnLoadComplete);
			i_Dico.Add(guid, l_ObjectPool);

			l_ObjectPool.m_Root.transform.SetParent(m_ListContainerRoot.transform);
			l_ObjectPool.m_Root.name = guid;

			i_Dico[guid].m_Prefab = prefab;

			for (int i = 0; i < amountToBuffer; i++)
			{
				var go = (GameObject)Instantiate(prefab);
				go.name = guid;
				go.BroadcastMessage("PoolOnAwake", null, SendMessageOptions.DontRequireReceiver);

				go.SetActive(false);
				go.transform.SetParent(i_Dico[guid].m_Container);
				go.transform.position = m_vOffScreen;

				i_Dico[guid].m_FreePooledObjects.AddFirst(go);
			}

			//Call if we have some callbacks
			if (i_Dico[guid].m_OnLoadComplete != null)
				i_Dico[guid].m_OnLoadComplete(guid);

		}


	}



	/// <summary>
	/// Drops one reference. At zero the pool and all its instances, free or in use, are destroyed
	/// and the key is removed. Otherwise, if i_Prefab is the current template, a pooled instance (a
	/// free one first, else one in use) becomes the template, so later takes instantiate copies of
	/// it. With i_Prefab left null, that swap happens only when m_Prefab is already null or
	/// destroyed.
	/// </summary>
	void RemovePrefabFromPool(ref Dictionary<string, ObjectPool> i_Dico, string assetGuid, GameObject i_Prefab)
	{

		if (i_Dico.ContainsKey(assetGuid))
		{
			ObjectPool l_ObjectPool = i_Dico[assetGuid];

			l_ObjectPool.m_Refcount--;
			if (l_ObjectPool.m_Refcount == 0)
			{
				DestroyObjectPool(l_ObjectPool);
				i_Dico.Remove(assetGuid);
			}
			else if (l_ObjectPool.m_Prefab == i_Prefab)
			{
				if (l_ObjectPool.m_FreePooledObjects.Count != 0)
				{
					l_ObjectPool.m_Prefab = l_ObjectPool.m_FreePooledObjects.First.Value;
				}
				else if (l_ObjectPool.m_UsePooledObjects.Count != 0)
				{
					l_ObjectPool.m_Prefab = l_ObjectPool.m_UsePooledObjects.First.Value;
				}
			}

		}
		else
		{
			Debug.LogError("ERROR: No prefab named " + (i_Prefab != null ? i_Prefab.name : assetGuid) + " in ObjectPool dictionnary");
		}
	}

	/// <summary>
	/// One line per pool: name (ObjectPool.GetName), in use, free, buffer size and overhead, which is
	/// in use plus free minus buffer; for example 4 in use and 3 free with a buffer of 5 gives 2.
	/// Lines end with a carriage return only.
	/// </summary>
	public override string ToString()
	{
		string l_String = "PoolManagerStats\r";
		foreach (ObjectPool pool in m_ObjectPool.Values)
		{
			l_String = l_String + pool.GetName() + " " + pool.m_UsePooledObjects.Count + " " + pool.m_FreePooledObjects.Count + " " + pool.m_AmountToBuffer +
				" " + (pool.m_UsePooledObjects.Count + pool.m_FreePooledObjects.Count - pool.m_AmountToBuffer) + "\r";
		}

		foreach (ObjectPool pool in m_StaticObjectPool.Values)
		{
			l_String = l_String + pool.GetName() + " " + pool.m_UsePooledObjects.Count + " " + pool.m_FreePooledObjects.Count + " " + pool.m_AmountToBuffer +
				" " + (pool.m_UsePooledObjects.Count + pool.m_FreePooledObjects.Count - pool.m_AmountToBuffer) + "\r";
		}

		l_String = l_String + "\r";

		return l_String;
	}

	/// <summary>
	/// Draws the same columns as ToString as an IMGUI table, with widths as shares of the cheats
	/// window: 35% for names, 14% for each count and 18% for overhead. Always returns true.
	/// </summary>
	private bool DrawCheats()
	{
		var baseLabelStyle = DRAVATRO.CheatsManager.Instance.BaseStyleLabel;

		var leftAlignBaseStyle = new GUIStyle(baseLabelStyle);
		leftAlignBaseStyle.fixedWidth = DRAVATRO.CheatsManager.Instance.WindowSizeX * 0.35f;

		var nameLabelStyle = new GUIStyle(baseLabelStyle);
		nameLabelStyle.fixedWidth = DRAVATRO.CheatsManager.Instance.WindowSizeX * 0.18f;

		var valueLabelStyle = new GUIStyle(baseLabelStyle);
		valueLabelStyle.fixedWidth = DRAVATRO.CheatsManager.Instance.WindowSizeX * 0.14f;

		GUILayout.BeginHorizontal();
		GUILayout.Label("NAME", leftAlignBaseStyle);
		GUILayout.Label("USE", valueLabelStyle);
		GUILayout.Label("FREE", valueLabelStyle);
		GUILayout.Label("BUFFER", valueLabelStyle);
		GUILayout.Label("OVERHEAD", nameLabelStyle);
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label("Dynamic pools", leftAlignBaseStyle);
		GUILayout.EndHorizontal();

		foreach (var pool in m_ObjectPool.Values)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label("    " + pool.GetName(), leftAlignBaseStyle);
			GUILayout.Label(pool.m_UsePooledObjects.Count.ToString(), valueLabelStyle);
			GUILayout.Label(pool.m_FreePooledObjects.Count.ToString(), valueLabelStyle);
			GUILayout.Label(pool.m_AmountToBuffer.ToString(), valueLabelStyle);
			GUILayout.Label((pool.m_UsePooledObjects.Count + pool.m_FreePooledObjects.Count - pool.m_AmountToBuffer).ToString(), nameLabelStyle);
			GUILayout.EndHorizontal();
		}

		GUILayout.BeginHorizontal();
		GUILayout.Label("Static pools", baseLabelStyle);
		GUILayout.EndHorizontal();

		foreach (var pool in m_StaticObjectPool.Values)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label("    " + pool.GetName(), leftAlignBaseStyle);
			GUILayout.Label(pool.m_UsePooledObjects.Count.ToString(), valueLabelStyle);
			GUILayout.Label(pool.m_FreePooledObjects.Count.ToString(), valueLabelStyle);
			GUILayout.Label(pool.m_AmountToBuffer.ToString(), valueLabelStyle);
			GUILayout.Label((pool.m_UsePooledObjects.Count + pool.m_FreePooledObjects.Count - pool.m_AmountToBuffer).ToString(), leftAlignBaseStyle);
			GUILayout.EndHorizontal();
		}

		return true;
	}

}
