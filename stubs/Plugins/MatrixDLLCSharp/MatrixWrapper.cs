/*
 * Stand-in for the copy-protection dongle library (MatrixDLLCSharp.MatrixWrapper, the C# wrapper of
 * the native dongle API). This machine has no dongle, so the stand-in is a library with no device
 * plugged in: the API starts, the device count is always 0 and every serial read fails. No serial
 * number is ever returned, whatever user code or device is asked for.
 */
namespace MatrixDLLCSharp
{
	public static class MatrixWrapper
	{
		/// <summary>
		/// Negative result of a read when no dongle answers.
		/// </summary>
		private const int NO_DONGLE_FOUND = -1;

		/// <summary>
		/// 0 = the API is ready; it needs no device to start.
		/// </summary>
		public static int Init_MatrixAPI()
		{
			return 0;
		}

		public static int Release_MatrixAPI()
		{
			return 0;
		}

		/// <summary>
		/// Number of dongles of the given device type found: none.
		/// </summary>
		public static short Dongle_Count(short i_DeviceType)
		{
			return 0;
		}

		/// <summary>
		/// Serial number of a dongle; with no dongle present every read fails.
		/// </summary>
		public static int Dongle_ReadSerNr(int i_UserCode, short i_DongleCount, short i_DeviceType)
		{
			return NO_DONGLE_FOUND;
		}
	}
}
