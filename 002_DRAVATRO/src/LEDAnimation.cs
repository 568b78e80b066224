/*
 * Loads a compressed LED animation from a JSON text asset, expands it into a flat array of palette
 * colors, and serves per-frame data to callers. LoadAnimation fills the channel layout, the
 * run-length coded delays and frames, the palette and the optional summary colors, then calls
 * UncompressAnimation. Frames are stored back to back, each m_SingleFrameSize pixels long, and
 * within a frame the used channels follow one another in m_UsedChannelArray order. GetLEDColor and
 * CopyFrame walk that same order to find where a channel starts. Frame timings come from the
 * expanded delay array, one entry per frame.
 */
using LedControllerLib;
using DRAVATRO.MiniJSON;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LEDAnimation
{
	/// <summary>
	/// Deep-copies every array except the compressed delay and frame data, which are set to null,
	/// and the palette, which is left null, so a copy can be read but not expanded again.
	/// </summary>
	protected LEDAnimation(LEDAnimation ao_Other)
	{
		this.m_Name = ao_Other.m_Name;
		this.m_LEDControllerDescription = new int[ao_Other.m_LEDControllerDescription.Length];
		for (int i = 0; i < this.m_LEDControllerDescription.Length; i++)
		{
			this.m_LEDControllerDescription[i] = ao_Other.m_LEDControllerDescription[i];
		}
		this.m_UsedChannelArray = new int[ao_Other.m_UsedChannelArray.Length];
		for (int j = 0; j < this.m_UsedChannelArray.Length; j++)
		{
			this.m_UsedChannelArray[j] = ao_Other.m_UsedChannelArray[j];
		}
		this.m_RLEFDelayData = null;
		this.m_RLEFrameData = null;
		this.m_AverageColorList = new Color[ao_Other.m_AverageColorList.Length];
		for (int k = 0; k < this.m_AverageColorList.Length; k++)
		{
			this.m_AverageColorList[k] = ao_Other.m_AverageColorList[k];
		}
		this.m_WeightedColorList = new Color[ao_Other.m_WeightedColorList.Length];
		for (int l = 0; l < this.m_WeightedColorList.Length; l++)
		{
			this.m_WeightedColorList[l] = ao_Other.m_WeightedColorList[l];
		}
		this.m_MostUsedColor = ao_Other.m_MostUsedColor;
		this.m_UncompressedDelays = new int[ao_Other.m_UncompressedDelays.Length];
		for (int m = 0; m < this.m_UncompressedDelays.Length; m++)
		{
			this.m_UncompressedDelays[m] = ao_Other.m_UncompressedDelays[m];
		}
		this.m_UncompressedFrameData = new LedProtocolTypes.PixelTy[ao_Other.m_UncompressedFrameData.Length];
		for (int n = 0; n < this.m_UncompressedFrameData.Length; n++)
		{
			this.m_UncompressedFrameData[n] = ao_Other.m_UncompressedFrameData[n];
		}
		this.m_FrameCount = ao_Other.m_FrameCount;
		this.m_SingleFrameSize = ao_Other.m_SingleFrameSize;
	}

	/// <summary>
	/// Starts with no frames and a black most-used color; LoadAnimation fills in the rest.
	/// </summary>
	protected LEDAnimation()
	{
		this.m_FrameCount = 0;
		this.m_SingleFrameSize = 0;
		this.m_MostUsedColor = Color.black;
	}

	public string GetName()
	{
		return this.m_Name;
	}

	public int GetFrameCount()
	{
		return this.m_FrameCount;
	}

	public int[] GetUsedChannelIDs()
	{
		return this.m_UsedChannelArray;
	}

	/// <summary>
	/// The base class always reports false.
	/// </summary>
	public virtual bool IsDirty()
	{
		return false;
	}

	public Color GetAverageColor(int ai_FrameIndex)
	{
		// Only the upper bound is checked; when the data had no average colors the list holds one
		// black entry, so every index above 0 returns black.
		if (ai_FrameIndex < this.m_AverageColorList.Length)
		{
			return this.m_AverageColorList[ai_FrameIndex];
		}
		return Color.black;
	}

	public Color GetWeightedColor(int ai_FrameIndex)
	{
		if (ai_FrameIndex < this.m_WeightedColorList.Length)
		{
			return this.m_WeightedColorList[ai_FrameIndex];
		}
		return Color.black;
	}

	/// <summary>
	/// Returns black when the frame, channel or LED is out of range, or when the channel is not one
	/// of the used channels.
	/// </summary>
	public virtual Color GetLEDColor(int ai_FrameIndex, int ai_ChannelID, int ai_LEDIndex)
	{
		if (ai_FrameIndex >= this.m_FrameCount || ai_ChannelID >= this.m_LEDControllerDescription.Length || ai_LEDIndex >= this.m_LEDControllerDescription[ai_ChannelID])
		{
			return Color.black;
		}
		// The frame's start is moved past each used channel stored before the requested one; with
		// LED counts [10,20,30], used channels [2,0] and frame size 40, LED 5 of channel 0 in
		// frame 1 is at 40 + 30 + 5 = 75.
		int num = ai_FrameIndex * this.m_SingleFrameSize;
		int[] usedChannelArray = this.m_UsedChannelArray;
		for (int i = 0; i < usedChannelArray.Length; i++)
		{
			int num2 = usedChannelArray[i];
			if (num2 == ai_ChannelID)
			{
				LedProtocolTypes.PixelTy pixelTy = this.m_UncompressedFrameData[num + ai_LEDIndex];
				Color result = Color.black;
				// Bytes are scaled to 0..1, and alpha stays at 1 from Color.black.
				result.r = (float)pixelTy.un8Red / 255f;
				result.g = (float)pixelTy.un8Grn / 255f;
				result.b = (float)pixelTy.un8Blue / 255f;
				return result;
			}
			num += this.m_LEDControllerDescription[num2];
		}
		return Color.black;
	}

	public Color GetMostUsedColor()
	{
		return this.m_MostUsedColor;
	}

	/// <summary>
	/// The default of -1 gives the length of the whole animation.
	/// </summary>
	public float GetDurationInSeconds(int ai_BeforeFrameIndex = -1)
	{
		return (float)this.GetDurationInMilliSeconds(ai_BeforeFrameIndex) / 1000f;
	}

	public int GetDurationInMilliSeconds(int ai_BeforeFrameIndex = -1)
	{
		int num = 0;
		// The total is the sum of the delays of all frames before the given index; with delays
		// [100,50,200] and index 2 it is 150 ms.
		if (ai_BeforeFrameIndex == -1)
		{
			ai_BeforeFrameIndex = this.m_FrameCount;
		}
		for (int i = 0; i < ai_BeforeFrameIndex; i++)
		{
			num += this.m_UncompressedDelays[i];
		}
		return num;
	}

	public float GetFrameDuration(int ai_FrameIndex)
	{
		return (float)this.GetFrameDelay(ai_FrameIndex) / 1000f;
	}

	public int GetFrameDelay(int ai_FrameIndex)
	{
		// Any index outside the frame range gives a delay of 0.
		if (ai_FrameIndex >= 0 && ai_FrameIndex < this.m_FrameCount)
		{
			return this.m_UncompressedDelays[ai_FrameIndex];
		}
		return 0;
	}

	/// <summary>
	/// The expanded delay count sets how many frames are decoded. Each frame in the compressed data
	/// is a block whose first value is the block length n, followed by n coded palette indices, so
	/// the read position moves forward by n + 1. Every decoded index is looked up in the palette
	/// and appended to the flat output. Returns false if either decoding step returns null.
	/// </summary>
	private bool UncompressAnimation()
	{
		this.m_UncompressedDelays = RLE.Decode(this.m_RLEFDelayData, 0, -1);
		if (this.m_UncompressedDelays == null)
		{
			return false;
		}
		int num = 0;
		int[] usedChannelArray = this.m_UsedChannelArray;
		for (int i = 0; i < usedChannelArray.Length; i++)
		{
			int num2 = usedChannelArray[i];
			// The output size is the sum of the LED counts of the used channels multiplied by the
			// frame count.
			num += this.m_LEDControllerDescription[num2] * this.m_UncompressedDelays.Length;
		}
		this.m_UncompressedFrameData = new LedProtocolTypes.PixelTy[num];
		int num3 = 0;
		int num4 = 0;
		for (int j = 0; j < this.m_UncompressedDelays.Length; j++)
		{
			int num5 = this.m_RLEFrameData[num3];
			int[] array = RLE.DecodeFromSubArray(this.m_RLEFrameData, num3 + 1, num5, 0, -1);
			if (array == null)
			{
				return false;
			}
			num3 += num5 + 1;
			int[] array2 = array;
			for (int k = 0; k < array2.Length; k++)
			{
				int num6 = array2[k];
				this.m_UncompressedFrameData[num4++] = this.m_Palette[num6];
			}
		}
		return true;
	}

	/// <summary>
	/// The mask is a list of (start, length) pairs measured across all used channels laid end to
	/// end. num2 holds where the current channel starts in that space, and each pair is clipped to
	/// the channel and copied into the buffer slot at its write index. Returns false only for a
	/// frame out of range or a null mask; channels with no buffer are skipped.
	/// </summary>
	public virtual bool CopyFrame(int ai_FrameIndex, List<LEDManager.LEDBuffer> ao_LEDBuffers, int[] ao_Mask)
	{
		if (ai_FrameIndex >= this.m_FrameCount)
		{
			return false;
		}
		if (ao_Mask == null)
		{
			return false;
		}
		int num = ai_FrameIndex * this.m_SingleFrameSize;
		int num2 = 0;
		int[] usedChannelArray = this.m_UsedChannelArray;
		for (int i = 0; i < usedChannelArray.Length; i++)
		{
			int num3 = usedChannelArray[i];
			int num4 = this.m_LEDControllerDescription[num3];
			int num5 = this.m_LEDControllerDescription[num3];
			if (num3 < ao_LEDBuffers.Count && ao_LEDBuffers[num3] != null)
			{
				int writeIndex = ao_LEDBuffers[num3].m_WriteIndex;
				if (num4 > ao_LEDBuffers[num3].m_BufferedData[writeIndex].Length)
				{
					num4 = ao_LEDBuffers[num3].m_BufferedData[writeIndex].Length;
				}
				LEDManager.LEDBuffer lEDBuffer = ao_LEDBuffers[num3];
				// The copy length is capped by the size of the buffer's first slot.
				if (num5 > lEDBuffer.m_BufferedData[0].Length)
				{
					num5 = lEDBuffer.m_BufferedData[0].Length;
				}
				for (int j = 0; j < ao_Mask.Length; j += 2)
				{
					int num6 = ao_Mask[j];
					int num7 = ao_Mask[j + 1];
					// Checks whether the mask range overlaps the current channel. With channel
					// lengths 10 and 20, the mask (8,5) copies 2 pixels at offset 8 into the first
					// channel and 3 pixels at offset 0 into the second.
					if (num6 + num7 > num2 && num6 < num2 + num5)
					{
						int num8 = num6;
						int num9 = num7;
						// Cuts off the part of the range that begins before this channel.
						if (num8 < num2)
						{
							num8 = num2;
							num9 = num7 - (num2 - num6);
						}
						// Cuts off the part that runs past this channel's end.
						if (num8 + num9 > num2 + num5)
						{
							num9 = num2 + num5 - num8;
						}
						int num10 = num8 - num2;
						Array.Copy(this.m_UncompressedFrameData, num + num10, lEDBuffer.m_BufferedData[writeIndex], num10, num9);
					}
				}
			}
			// Goes back to the channel's full LED count so the offsets move by the animation's
			// layout, even when the buffer was shorter or missing.
			num5 = this.m_LEDControllerDescription[num3];
			num += num5;
			num2 += num5;
		}
		return true;
	}

	/// <summary>
	/// Reads a TextAsset through Resources, and the animation's name is taken from the file name at
	/// that path. Any exception, such as a missing asset or a missing JSON key, is logged with its
	/// stack trace and gives null, and a failed expansion also gives null.
	/// </summary>
	public static LEDAnimation LoadAnimation(string ao_Location)
	{
		try
		{
			Dictionary<string, object> dictionary = Json.Deserialize((Resources.Load(ao_Location, typeof(TextAsset)) as TextAsset).text) as Dictionary<string, object>;
			LEDAnimation lEDAnimation = new LEDAnimation();
			lEDAnimation.m_Name = Path.GetFileNameWithoutExtension(ao_Location);
			List<object> list = dictionary["controller"] as List<object>;
			lEDAnimation.m_LEDControllerDescription = new int[list.Count];
			for (int i = 0; i < list.Count; i++)
			{
				lEDAnimation.m_LEDControllerDescription[i] = list[i].ResultToInt();
			}
			list = (dictionary["used_channels"] as List<object>);
			lEDAnimation.m_UsedChannelArray = new int[list.Count];
			for (int j = 0; j < list.Count; j++)
			{
				lEDAnimation.m_UsedChannelArray[j] = list[j].ResultToInt();
				// The frame size is the sum of the LED counts of the used channels.
				lEDAnimation.m_SingleFrameSize += lEDAnimation.m_LEDControllerDescription[lEDAnimation.m_UsedChannelArray[j]];
			}
			Dictionary<string, object> dictionary2 = dictionary["frames"] as Dictionary<string, object>;
			list = (dictionary2["delays"] as List<object>);
			lEDAnimation.m_RLEFDelayData = new int[list.Count];
			for (int k = 0; k < list.Count; k++)
			{
				lEDAnimation.m_RLEFDelayData[k] = list[k].ResultToInt();
			}
			list = (dictionary2["data"] as List<object>);
			lEDAnimation.m_RLEFrameData = new int[list.Count];
			for (int l = 0; l < list.Count; l++)
			{
				lEDAnimation.m_RLEFrameData[l] = list[l].ResultToInt();
			}
			list = (dictionary["palette"] as List<object>);
			// The palette is read as a flat list of RGB triples.
			lEDAnimation.m_Palette = new LedProtocolTypes.PixelTy[list.Count / 3];
			int num = 0;
			int num2 = 0;
			while (num2 < list.Count)
			{
				lEDAnimation.m_Palette[num].un8Red = (byte)list[num2].ResultToInt();
				lEDAnimation.m_Palette[num].un8Grn = (byte)list[num2 + 1].ResultToInt();
				lEDAnimation.m_Palette[num].un8Blue = (byte)list[num2 + 2].ResultToInt();
				num2 += 3;
				num++;
			}
			// The frame count comes from the compressed delays before they are expanded.
			lEDAnimation.m_FrameCount = RLE.GetUncompressedSize(lEDAnimation.m_RLEFDelayData, 0, -1);
			if (dictionary.ContainsKey("muc"))
			{
				// The stored value is an index into the palette, so the palette must already be
				// loaded.
				int num3 = dictionary["muc"].ResultToInt();
				lEDAnimation.m_MostUsedColor.r = (float)lEDAnimation.m_Palette[num3].un8Red / 255f;
				lEDAnimation.m_MostUsedColor.g = (float)lEDAnimation.m_Palette[num3].un8Grn / 255f;
				lEDAnimation.m_MostUsedColor.b = (float)lEDAnimation.m_Palette[num3].un8Blue / 255f;
			}
			if (dictionary2.ContainsKey("avg_colors"))
			{
				list = (dictionary2["avg_colors"] as List<object>);
				// Colors are read as RGB triples with alpha forced to 1, and GetAverageColor looks
				// them up by frame index.
				int num4 = list.Count / 3;
				lEDAnimation.m_AverageColorList = new Color[num4];
				int num5 = 0;
				for (int m = 0; m < num4; m++)
				{
					lEDAnimation.m_AverageColorList[m].a = 1f;
					lEDAnimation.m_AverageColorList[m].r = (float)list[num5++].ResultToInt() / 255f;
					lEDAnimation.m_AverageColorList[m].g = (float)list[num5++].ResultToInt() / 255f;
					lEDAnimation.m_AverageColorList[m].b = (float)list[num5++].ResultToInt() / 255f;
				}
			}
			else
			{
				// A single black entry is used when the data has no list, so the getters never
				// index into null.
				lEDAnimation.m_AverageColorList = new Color[]
				{
					Color.black
				};
			}
			if (dictionary2.ContainsKey("weigthed_colors"))
			{
				list = (dictionary2["weigthed_colors"] as List<object>);
				int num6 = list.Count / 3;
				lEDAnimation.m_WeightedColorList = new Color[num6];
				int num7 = 0;
				for (int n = 0; n < num6; n++)
				{
					lEDAnimation.m_WeightedColorList[n].a = 1f;
					lEDAnimation.m_WeightedColorList[n].r = (float)list[num7++].ResultToInt() / 255f;
					lEDAnimation.m_WeightedColorList[n].g = (float)list[num7++].ResultToInt() / 255f;
					lEDAnimation.m_WeightedColorList[n].b = (float)list[num7++].ResultToInt() / 255f;
				}
			}
			else
			{
				lEDAnimation.m_WeightedColorList = new Color[]
				{
					Color.black
				};
			}
			// Expansion comes last because it needs the channel layout, the compressed data and
			// the palette to be filled.
			if (!lEDAnimation.UncompressAnimation())
			{
				Debug.LogError("Failed to uncompress LED animation '" + lEDAnimation.m_Name + "'");
				return null;
			}
			return lEDAnimation;
		}
		catch (Exception ex)
		{
			Debug.LogError("Failed to load LED animation '" + ao_Location + "': " + ex.Message);
			Debug.LogError(ex.StackTrace);
		}
		return null;
	}

	protected string m_Name;

	/// <summary>
	/// LED count for each channel ID, indexed by that ID.
	/// </summary>
	protected int[] m_LEDControllerDescription;

	/// <summary>
	/// Channel IDs in the order their pixels are stored within a frame.
	/// </summary>
	protected int[] m_UsedChannelArray;

	protected int[] m_RLEFDelayData;

	protected int[] m_RLEFrameData;

	protected Color[] m_AverageColorList;

	protected Color[] m_WeightedColorList;

	protected Color m_MostUsedColor;

	protected LedProtocolTypes.PixelTy[] m_Palette;

	protected int[] m_UncompressedDelays;

	/// <summary>
	/// All expanded frames stored back to back.
	/// </summary>
	protected LedProtocolTypes.PixelTy[] m_UncompressedFrameData;

	protected int m_FrameCount;

	/// <summary>
	/// Number of pixels in one frame across all used channels.
	/// </summary>
	protected int m_SingleFrameSize;
}
