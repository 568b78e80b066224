/*
 * Holds the bookkeeping for one pool of scene objects: an empty root GameObject whose transform
 * serves as the container, linked lists of free and in-use objects, a buffer size, a reference
 * count that starts at one, and an optional load-complete callback. Every constructed pool adds a
 * root object to the scene.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts;
using DRAVATRO;
using UnityEngine.SceneManagement;

public class ObjectPool
{
	public Transform		m_Container;
	public GameObject		m_Root;
	public GameObject		m_Prefab;
	public LinkedList<GameObject>	m_FreePooledObjects;
	public LinkedList<GameObject>	m_UsePooledObjects;
	public int						m_AmountToBuffer;

	public int				m_Refcount;

	public delegate void OnLoadComplete(string i_Key);

	public OnLoadComplete m_OnLoadComplete;

	public ObjectPool()
	{
		m_FreePooledObjects = new LinkedList<GameObject> ();
		m_UsePooledObjects = new LinkedList<GameObject> ();
		m_Root = new GameObject ();
		m_Container = m_Root.transform;
		m_Prefab = null;
		m_AmountToBuffer = 0;
		m_Refcount = 1;

		m_OnLoadComplete = null;
	}

	/// <summary>
	/// Chaining to this() creates the lists and root before these fields are set.
	/// </summary>
	public ObjectPool(int i_AmountToBuffer, OnLoadComplete i_OnLoadComplete) : this()
	{
		m_AmountToBuffer = i_AmountToBuffer;
		m_OnLoadComplete = i_OnLoadComplete;
	}

	/// <summary>
	/// Destroys the root and sets the lists to null, so the pool cannot be used afterwards.
	/// </summary>
	public void OnDestroy()
	{
		m_FreePooledObjects.Clear ();
		m_FreePooledObjects = null;
		m_UsePooledObjects.Clear ();
		m_UsePooledObjects = null;

		GameObject.Destroy (m_Root);
		m_Root = null;
	}

	public void SetName(string i_Name)
	{
		if (m_Root != null)
			m_Root.name = i_Name;
	}

	/// <summary>
	/// The prefab's name, or the root's name (the pool's key) when the prefab failed to load.
	/// </summary>
	public string GetName()
	{
		return m_Prefab != null ? m_Prefab.name : m_Root.name;
	}
}
