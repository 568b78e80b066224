/*
 * Stand-in for the LED controller library (LedControllerLib): the protocol types. A pixel is three
 * colour bytes, and a strip entry names the strip, its LED count and its pixels, as LEDManager and
 * LEDAnimation fill them.
 */
namespace LedControllerLib
{
	public class LedProtocolTypes
	{
		/// <summary>
		/// A struct, because the frame buffers are arrays of it that the callers change field by field.
		/// </summary>
		public struct PixelTy
		{
			public byte un8Red;
			public byte un8Grn;
			public byte un8Blue;
		}

		public struct RgbStripInfoTy
		{
			public byte un8StripIdx;
			public short un16NbOfLed;
			public PixelTy[] un8Pixel;
		}
	}
}
