/*
 * Lets a scene list the pools it needs. Start pools the asset entries through ResourcesAsset.Pool
 * and hands already-loaded prefabs to the dynamic or static pools, keyed by prefab name. OnDestroy
 * releases each non-persistent entry once, and releases nothing while the application is quitting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PoolManagerInfo : MonoBehaviour
{
	bool m_ApplicationQuit;
	public List<PoolInfo> m_ObjectPoolInfo = new List<PoolInfo>();
	public List<PrefabInfo> m_LoadedPoolInfo = new List<PrefabInfo>();

	[Serializable]
	public class PoolInfo
	{
		public ResourcesAsset m_Asset;
		/// <summary>
		/// Copy count to buffer; it defaults to 1.
		/// </summary>
		public int m_Nb;
		public bool m_Persistent;

		public PoolInfo()
		{
			m_Asset = new ResourcesAsset();
			m_Nb = 1;
			m_Persistent = false;
		}
	}

	[Serializable]
	public class PrefabInfo
	{
		public GameObject m_Prefab;
		public int m_Nb;
		public bool m_Persistent;

		public PrefabInfo()
		{
			m_Prefab = null;
			m_Nb = 1;
			m_Persistent = false;
		}
	}

	void Start()
	{
		foreach (PoolInfo l_PoolInfo in m_ObjectPoolInfo)
		{
			l_PoolInfo.m_Asset.Pool(l_PoolInfo.m_Nb, l_PoolInfo.m_Persistent);
		}

		foreach (PrefabInfo l_PoolInfo in m_LoadedPoolInfo)
		{
			if (l_PoolInfo.m_Persistent == false)
			{
				// The prefab's name is the pool key, and OnDestroy passes the same name to release
				// it.
				PoolManager.Instance.AddLoadedPrefabToPool(l_PoolInfo.m_Prefab, l_PoolInfo.m_Prefab.name, null, l_PoolInfo.m_Nb);
			}
			else
			{
				PoolManager.Instance.AddLoadedPrefabToStaticPool(l_PoolInfo.m_Prefab, l_PoolInfo.m_Prefab.name, null, l_PoolInfo.m_Nb);
			}
		}
	}

	void OnDestroy()
	{
		if (m_ApplicationQuit == true)
			return;

		foreach (PoolInfo l_PoolInfo in m_ObjectPoolInfo)
		{
			if (l_PoolInfo.m_Persistent == false)
			{
				// Checked per entry because the manager nulls its dictionaries in its own
				// OnDestroy.
				if (PoolManager.Exists() && !PoolManager.IsDestroyed())
				{
					PoolManager.Instance.RemovePrefabFromPool(l_PoolInfo.m_Asset.GetName());
				}
			}
		}

		foreach (PrefabInfo l_PoolInfo in m_LoadedPoolInfo)
		{
			if (l_PoolInfo.m_Persistent == false)
			{
				if (PoolManager.Exists() && !PoolManager.IsDestroyed())
				{
					PoolManager.Instance.RemovePrefabFromPool(l_PoolInfo.m_Prefab.name);
				}
			}
		}

		m_ObjectPoolInfo.Clear();
		m_LoadedPoolInfo.Clear();
	}

	void OnApplicationQuit()
	{
		m_ApplicationQuit = true;
	}
}
