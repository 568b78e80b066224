/*
 * In-place random reordering of a list (Fisher-Yates), drawn with UnityEngine.Random so it follows
 * the game's random state.
 */
using System.Collections.Generic;

public static class ListShuffleExtensions
{
	public static void Shuffle<T>(this List<T> i_List)
	{
		for (int i = i_List.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T item = i_List[i];
			i_List[i] = i_List[j];
			i_List[j] = item;
		}
	}
}
