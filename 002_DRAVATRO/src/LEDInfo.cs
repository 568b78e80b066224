/*
 * Lists the animation names, which come from an enum and are returned as strings in the order they
 * are declared.
 */
using System;
using UnityEngine;

public class LEDInfo
{
	/// <summary>
	/// The names are read once, and every caller gets this same array.
	/// </summary>
	private static string[] sLedAnimNames = Enum.GetNames(typeof(LEDInfo.LedAnimNames));

	public static string[] GetLedAnimNames
	{
		get
		{
			return LEDInfo.sLedAnimNames;
		}
	}

    public enum LedAnimNames
    {
        BD_attract_01,
        BD_evolve,
        BD_idle_01,
        BD_idle_02,
        BD_idle_03,
        BD_idle_04,
        BG_attract_01,
        BG_evolve,
        BG_idle_01,
        BG_idle_02,
        BG_idle_03,
        BG_idle_04,
        Desk_evolve,
        Desk_idle_01,
        Desk_idle_02,
        Desk_idle_03,
        Desk_mini_evolve,
        Desk_mini_idle_01,
        Desk_mini_idle_02,
        Desk_mini_idle_03
    }
}
