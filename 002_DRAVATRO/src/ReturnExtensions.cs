/*
 * Turns a loosely typed value into a number: a JSON value from MiniJSON (long or double), a
 * number string (as the coin and ticket backups store), or any other number such as a memory size.
 * Doubles are truncated; a string that is not a number throws FormatException.
 */
using System;
using System.Globalization;

public static class ReturnExtensions
{
	public static int ResultToInt(this object i_Result)
	{
		if (i_Result is string)
		{
			return int.Parse((string)i_Result, CultureInfo.InvariantCulture);
		}
		if (i_Result is double || i_Result is float)
		{
			return (int)Convert.ToDouble(i_Result);
		}
		return (int)Convert.ToInt64(i_Result);
	}

	public static uint ResultToUint(this object i_Result)
	{
		if (i_Result is string)
		{
			return uint.Parse((string)i_Result, CultureInfo.InvariantCulture);
		}
		if (i_Result is double || i_Result is float)
		{
			return (uint)Convert.ToDouble(i_Result);
		}
		return (uint)Convert.ToInt64(i_Result);
	}
}
