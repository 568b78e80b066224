/*
 * Stand-in for the LED controller library (LedControllerLib): one RGB LED strip controller on a
 * serial port. The controller answers on the first port it is opened on, and it keeps a copy of the
 * pixels last sent for each strip, which a host or a test reads through LastInstance and
 * GetStripPixels.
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

		/// <summary>
		/// Opens the port; the controller is found on whichever port is tried first.
		/// </summary>
		public LedController(string i_PortName, int i_ChannelCount)
		{
			LastInstance = this;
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
		}
	}
}
