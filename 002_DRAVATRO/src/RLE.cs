/*
 * Run-length code of the exported LED animations ("delays" and each frame block of "data").
 * The coded form is a list of (count, value) pairs, each pair standing for count copies of value:
 * {3, 40, 1, 100} decodes to {40, 40, 40, 100}. A span is given by its start and length in the
 * coded array, a length of -1 meaning "to the end". A span of odd length or a negative count is
 * not valid code: Decode and DecodeFromSubArray then return null, GetUncompressedSize -1.
 */
public static class RLE
{
	public static int[] Decode(int[] ao_Data, int ai_Start, int ai_Length)
	{
		return DecodeFromSubArray(ao_Data, 0, ao_Data.Length, ai_Start, ai_Length);
	}

	/// <summary>
	/// Decodes a span of the sub-array that starts at ai_SubStart and holds ai_SubLength values;
	/// ai_Start is counted from the start of the sub-array.
	/// </summary>
	public static int[] DecodeFromSubArray(int[] ao_Data, int ai_SubStart, int ai_SubLength, int ai_Start, int ai_Length)
	{
		if (ai_Length == -1)
		{
			ai_Length = ai_SubLength - ai_Start;
		}
		int begin = ai_SubStart + ai_Start;
		int size = GetUncompressedSize(ao_Data, begin, ai_Length);
		if (size < 0)
		{
			return null;
		}
		int[] result = new int[size];
		int outIndex = 0;
		for (int i = begin; i < begin + ai_Length; i += 2)
		{
			for (int j = 0; j < ao_Data[i]; j++)
			{
				result[outIndex++] = ao_Data[i + 1];
			}
		}
		return result;
	}

	public static int GetUncompressedSize(int[] ao_Data, int ai_Start, int ai_Length)
	{
		if (ai_Length == -1)
		{
			ai_Length = ao_Data.Length - ai_Start;
		}
		if (ai_Length % 2 != 0)
		{
			return -1;
		}
		int size = 0;
		for (int i = ai_Start; i < ai_Start + ai_Length; i += 2)
		{
			if (ao_Data[i] < 0)
			{
				return -1;
			}
			size += ao_Data[i];
		}
		return size;
	}
}
