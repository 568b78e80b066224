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
		int channelStart = ai_FrameIndex * this.m_SingleFrameSize;
		int[] usedChannelArray = this.m_UsedChannelArray;
		for (int i = 0; i < usedChannelArray.Length; i++)
		{
			int usedChannelID = usedChannelArray[i];
			if (usedChannelID == ai_ChannelID)
			{
				LedProtocolTypes.PixelTy pixel = this.m_UncompressedFrameData[channelStart + ai_LEDIndex];
				Color result = Color.black;
				// Bytes are scaled to 0..1, and alpha stays at 1 from Color.black.
				result.r = (float)pixel.un8Red / 255f;
				result.g = (float)pixel.un8Grn / 255f;
				result.b = (float)pixel.un8Blue / 255f;
				return result;
			}
			channelStart += this.m_LEDControllerDescription[usedChannelID];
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
		int duration = 0;
		// The total is the sum of the delays of all frames before the given index; with delays
		// [100,50,200] and index 2 it is 150 ms.
		if (ai_BeforeFrameIndex == -1)
		{
			ai_BeforeFrameIndex = this.m_FrameCount;
		}
		for (int i = 0; i < ai_BeforeFrameIndex; i++)
		{
			duration += this.m_UncompressedDelays[i];
		}
		return duration;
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
		int totalSize = 0;
		int[] usedChannelArray = this.m_UsedChannelArray;
		for (int i = 0; i < usedChannelArray.Length; i++)
		{
			int usedChannelID = usedChannelArray[i];
			// The output size is the sum of the LED counts of the used channels multiplied by the
			// frame count.
			totalSize += this.m_LEDControllerDescription[usedChannelID] * this.m_UncompressedDelays.Length;
		}
		this.m_UncompressedFrameData = new LedProtocolTypes.PixelTy[totalSize];
		int readIndex = 0;
		int writeIndex = 0;
		for (int j = 0; j < this.m_UncompressedDelays.Length; j++)
		{
			int blockLength = this.m_RLEFrameData[readIndex];
			int[] paletteIndices = RLE.DecodeFromSubArray(this.m_RLEFrameData, readIndex + 1, blockLength, 0, -1);
			if (paletteIndices == null)
			{
				return false;
			}
			readIndex += blockLength + 1;
			for (int k = 0; k < paletteIndices.Length; k++)
			{
				int paletteIndex = paletteIndices[k];
				this.m_UncompressedFrameData[writeIndex++] = this.m_Palette[paletteIndex];
			}
		}
		return true;
	}

	/// <summary>
	/// The mask is a list of (start, length) pairs measured across all used channels laid end to
	/// end. channelOffset holds where the current channel starts in that space, and each pair is
	/// clipped to the channel and copied into the buffer slot at its write index. Returns false
	/// only for a frame out of range or a null mask; channels with no buffer are skipped.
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
		int frameDataOffset = ai_FrameIndex * this.m_SingleFrameSize;
		int channelOffset = 0;
		int[] usedChannelArray = this.m_UsedChannelArray;
		for (int i = 0; i < usedChannelArray.Length; i++)
		{
			int channelID = usedChannelArray[i];
			int writeLength = this.m_LEDControllerDescription[channelID];
			int channelLength = this.m_LEDControllerDescription[channelID];
			if (channelID < ao_LEDBuffers.Count && ao_LEDBuffers[channelID] != null)
			{
				int writeIndex = ao_LEDBuffers[channelID].m_WriteIndex;
				if (writeLength > ao_LEDBuffers[channelID].m_BufferedData[writeIndex].Length)
				{
					writeLength = ao_LEDBuffers[channelID].m_BufferedData[writeIndex].Length;
				}
				LEDManager.LEDBuffer ledBuffer = ao_LEDBuffers[channelID];
				// The copy length is capped by the size of the buffer's first slot.
				if (channelLength > ledBuffer.m_BufferedData[0].Length)
				{
					channelLength = ledBuffer.m_BufferedData[0].Length;
				}
				for (int j = 0; j < ao_Mask.Length; j += 2)
				{
					int maskStart = ao_Mask[j];
					int maskLength = ao_Mask[j + 1];
					// Checks whether the mask range overlaps the current channel. With channel
					// lengths 10 and 20, the mask (8,5) copies 2 pixels at offset 8 into the first
					// channel and 3 pixels at offset 0 into the second.
					if (maskStart + maskLength > channelOffset && maskStart < channelOffset + channelLength)
					{
						int copyStart = maskStart;
						int copyLength = maskLength;
						// Cuts off the part of the range that begins before this channel.
						if (copyStart < channelOffset)
						{
							copyStart = channelOffset;
							copyLength = maskLength - (channelOffset - maskStart);
						}
						// Cuts off the part that runs past this channel's end.
						if (copyStart + copyLength > channelOffset + channelLength)
						{
							copyLength = channelOffset + channelLength - copyStart;
						}
						int copyOffset = copyStart - channelOffset;
						Array.Copy(this.m_UncompressedFrameData, frameDataOffset + copyOffset, ledBuffer.m_BufferedData[writeIndex], copyOffset, copyLength);
					}
				}
			}
			// Goes back to the channel's full LED count so the offsets move by the animation's
			// layout, even when the buffer was shorter or missing.
			channelLength = this.m_LEDControllerDescription[channelID];
			frameDataOffset += channelLength;
			channelOffset += channelLength;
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
			Dictionary<string, object> root = Json.Deserialize((Resources.Load(ao_Location, typeof(TextAsset)) as TextAsset).text) as Dictionary<string, object>;
			LEDAnimation animation = new LEDAnimation();
			animation.m_Name = Path.GetFileNameWithoutExtension(ao_Location);
			List<object> list = root["controller"] as List<object>;
			animation.m_LEDControllerDescription = new int[list.Count];
			for (int i = 0; i < list.Count; i++)
			{
				animation.m_LEDControllerDescription[i] = list[i].ResultToInt();
			}
			list = (root["used_channels"] as List<object>);
			animation.m_UsedChannelArray = new int[list.Count];
			for (int j = 0; j < list.Count; j++)
			{
				animation.m_UsedChannelArray[j] = list[j].ResultToInt();
				// The frame size is the sum of the LED counts of the used channels.
				animation.m_SingleFrameSize += animation.m_LEDControllerDescription[animation.m_UsedChannelArray[j]];
			}
			Dictionary<string, object> frames = root["frames"] as Dictionary<string, object>;
			list = (frames["delays"] as List<object>);
			animation.m_RLEFDelayData = new int[list.Count];
			for (int k = 0; k < list.Count; k++)
			{
				animation.m_RLEFDelayData[k] = list[k].ResultToInt();
			}
			list = (frames["data"] as List<object>);
			animation.m_RLEFrameData = new int[list.Count];
			for (int l = 0; l < list.Count; l++)
			{
				animation.m_RLEFrameData[l] = list[l].ResultToInt();
			}
			list = (root["palette"] as List<object>);
			// The palette is read as a flat list of RGB triples.
			animation.m_Palette = new LedProtocolTypes.PixelTy[list.Count / 3];
			int paletteIndex = 0;
			int valueIndex = 0;
			while (valueIndex < list.Count)
			{
				animation.m_Palette[paletteIndex].un8Red = (byte)list[valueIndex].ResultToInt();
				animation.m_Palette[paletteIndex].un8Grn = (byte)list[valueIndex + 1].ResultToInt();
				animation.m_Palette[paletteIndex].un8Blue = (byte)list[valueIndex + 2].ResultToInt();
				valueIndex += 3;
				paletteIndex++;
			}
			// The frame count comes from the compressed delays before they are expanded.
			animation.m_FrameCount = RLE.GetUncompressedSize(animation.m_RLEFDelayData, 0, -1);
			if (root.ContainsKey("muc"))
			{
				// The stored value is an index into the palette, so the palette must already be
				// loaded.
				int mostUsedIndex = root["muc"].ResultToInt();
				animation.m_MostUsedColor.r = (float)animation.m_Palette[mostUsedIndex].un8Red / 255f;
				animation.m_MostUsedColor.g = (float)animation.m_Palette[mostUsedIndex].un8Grn / 255f;
				animation.m_MostUsedColor.b = (float)animation.m_Palette[mostUsedIndex].un8Blue / 255f;
			}
			if (frames.ContainsKey("avg_colors"))
			{
				list = (frames["avg_colors"] as List<object>);
				// Colors are read as RGB triples with alpha forced to 1, and GetAverageColor looks
				// them up by frame index.
				int averageCount = list.Count / 3;
				animation.m_AverageColorList = new Color[averageCount];
				int averageValueIndex = 0;
				for (int m = 0; m < averageCount; m++)
				{
					animation.m_AverageColorList[m].a = 1f;
					animation.m_AverageColorList[m].r = (float)list[averageValueIndex++].ResultToInt() / 255f;
					animation.m_AverageColorList[m].g = (float)list[averageValueIndex++].ResultToInt() / 255f;
					animation.m_AverageColorList[m].b = (float)list[averageValueIndex++].ResultToInt() / 255f;
				}
			}
			else
			{
				// A single black entry is used when the data has no list, so the getters never
				// index into null.
				animation.m_AverageColorList = new Color[]
				{
					Color.black
				};
			}
			if (frames.ContainsKey("weigthed_colors"))
			{
				list = (frames["weigthed_colors"] as List<object>);
				int weightedCount = list.Count / 3;
				animation.m_WeightedColorList = new Color[weightedCount];
				int weightedValueIndex = 0;
				for (int n = 0; n < weightedCount; n++)
				{
					animation.m_WeightedColorList[n].a = 1f;
					animation.m_WeightedColorList[n].r = (float)list[weightedValueIndex++].ResultToInt() / 255f;
					animation.m_WeightedColorList[n].g = (float)list[weightedValueIndex++].ResultToInt() / 255f;
					animation.m_WeightedColorList[n].b = (float)list[weightedValueIndex++].ResultToInt() / 255f;
				}
			}
			else
			{
				animation.m_WeightedColorList = new Color[]
				{
					Color.black
				};
			}
			// Expansion comes last because it needs the channel layout, the compressed data and
			// the palette to be filled.
			if (!animation.UncompressAnimation())
			{
				Debug.LogError("Failed to uncompress LED animation '" + animation.m_Name + "'");
				return null;
			}
			return animation;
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
