/*
 * LED animation made at run time by LEDManager.CreateStreamAnimation rather than loaded from a
 * JSON asset: either a copy of a loaded animation under a new name, or blank (black) frames over a
 * list of channels. Its frames are held expanded, as in LEDAnimation, and a stream always reports
 * itself dirty, so LEDManager recopies its current frame into the channel buffers every Update.
 */
using LedControllerLib;
using UnityEngine;

public class LEDStreamAnimation : LEDAnimation
{
	/// <summary>
	/// Copies the frames, delays, colors and channel layout of ao_Source.
	/// </summary>
	public LEDStreamAnimation(string ao_Name, LEDAnimation ao_Source) : base(ao_Source)
	{
		this.m_Name = ao_Name;
	}

	/// <summary>
	/// ao_ChannelDescription holds the LED count of every controller channel and ao_ChannelIDs the
	/// channels the stream uses, in frame order. Frames start black with a delay of 0, so a playing
	/// stream moves on one frame per Update.
	/// </summary>
	public LEDStreamAnimation(string ao_Name, int ai_FrameCount, int[] ao_ChannelDescription, int[] ao_ChannelIDs) : base()
	{
		this.m_Name = ao_Name;
		this.m_LEDControllerDescription = (int[])ao_ChannelDescription.Clone();
		this.m_UsedChannelArray = (int[])ao_ChannelIDs.Clone();
		for (int i = 0; i < this.m_UsedChannelArray.Length; i++)
		{
			this.m_SingleFrameSize += this.m_LEDControllerDescription[this.m_UsedChannelArray[i]];
		}
		this.m_FrameCount = ai_FrameCount;
		this.m_UncompressedDelays = new int[ai_FrameCount];
		this.m_UncompressedFrameData = new LedProtocolTypes.PixelTy[ai_FrameCount * this.m_SingleFrameSize];
		this.m_AverageColorList = new Color[] { Color.black };
		this.m_WeightedColorList = new Color[] { Color.black };
	}

	public override bool IsDirty()
	{
		return true;
	}
}
