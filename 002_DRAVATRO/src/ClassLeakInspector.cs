/*
 * Counts live instances per type name in a static table; GetStats lists one "name count" line per
 * type name.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ClassLeakInspector
{
	private static Dictionary<string, int> m_AllType = new Dictionary<string, int>();

	public static void AddStats(string i_Type)
	{
		if (!m_AllType.ContainsKey(i_Type))
		{
			m_AllType.Add(i_Type, 0);
		}
		m_AllType[i_Type]++;
	}

	/// <summary>
	/// Throws KeyNotFoundException if the name was never added with AddStats.
	/// </summary>
	public static void SubStats(string i_Type)
	{
		m_AllType[i_Type]--;
	}

	public static string GetStats()
	{
		string stats = string.Empty;
		foreach (KeyValuePair<string, int> item in m_AllType)
		{
			stats = stats + item.Key + " " + item.Value + "\n";
		}
		return stats;
	}
}
