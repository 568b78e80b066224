/*
 * Stand-in for the LED controller library (LedControllerLib): one RGB LED strip controller on a
 * serial port. The controller answers on the first port it is opened on, and it keeps a copy of the
 * pixels last sent for each strip and counts the sends, which a host or a test reads through
 * LastInstance, GetStripPixels and FrameCount.
 */
using System;
using System.Collections.Generic;

namespace LedControllerLib
{
	public class LedController
	{
		/// <summary>
		/// The controller opened last, so a host or a test can reach the one LEDManager holds.
		/// </summary>
		public static LedController LastInstance { get; private set; }

		private readonly object m_Lock = new object();
		private Dictionary<int, LedProtocolTypes.PixelTy[]> m_StripPixels = new Dictionary<int, LedProtocolTypes.PixelTy[]>();
		private int m_FrameCount;
		private bool m_Open;

		public string PortName { get; private set; }
		public int ChannelCount { get; private set; }

		/// <summary>
		/// Opens the port; the controller is found on whichever port is tried first.
		/// </summary>
		public LedController(string i_PortName, int i_ChannelCount)
		{
			PortName = i_PortName;
			ChannelCount = i_ChannelCount;
			m_Open = true;
			LastInstance = this;
		}

		public bool IsOpen
		{
			get { lock (m_Lock) { return m_Open; } }
		}

		/// <summary>
		/// Number of SendPassThruMultiChannel calls received, one per frame sent by the caller.
		/// </summary>
		public int FrameCount
		{
			get { lock (m_Lock) { return m_FrameCount; } }
		}

		/// <summary>
		/// Sends every listed strip in one transfer. The pixels are copied, as a serial send would,
		/// so later changes to the caller's buffers do not reach what the controller shows.
		/// </summary>
		public void SendPassThruMultiChannel(LedProtocolTypes.RgbStripInfoTy[] i_StripInfoList)
		{
			lock (m_Lock)
			{
				for (int i = 0; i < i_StripInfoList.Length; ++i)
				{
					LedProtocolTypes.PixelTy[] lo_Pixels = new LedProtocolTypes.PixelTy[i_StripInfoList[i].un16NbOfLed];
					Array.Copy(i_StripInfoList[i].un8Pixel, lo_Pixels, lo_Pixels.Length);
					m_StripPixels[i_StripInfoList[i].un8StripIdx] = lo_Pixels;
				}
				++m_FrameCount;
			}
		}

		/// <summary>
		/// A copy of the pixels last sent to a strip, or null if nothing was sent to it yet.
		/// </summary>
		public LedProtocolTypes.PixelTy[] GetStripPixels(int i_StripIdx)
		{
			lock (m_Lock)
			{
				LedProtocolTypes.PixelTy[] lo_Pixels;
				return m_StripPixels.TryGetValue(i_StripIdx, out lo_Pixels) ? (LedProtocolTypes.PixelTy[])lo_Pixels.Clone() : null;
			}
		}

		public void Close()
		{
			lock (m_Lock)
			{
				m_Open = false;
			}
		}
	}
}
