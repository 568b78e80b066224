/*
 * Output ids of the I/O board. The light and coin outputs are bit masks whose bits 0 to 3 are the
 * four outputs, the same bits as the board's light and coin-output words, so several can be set or
 * cleared in one call. Motor and counter ids are the board's own numbers, passed on as bytes.
 */
using System;

public class KaboomOutput
{
    [Flags]
    public enum OutputPlayerLight
    {
        OUTPUT_P1 = 1 << 0,
        OUTPUT_P2 = 1 << 1,
        OUTPUT_P3 = 1 << 2,
        OUTPUT_P4 = 1 << 3,
    }

    [Flags]
    public enum OutputCoin
    {
        OUTPUT_C1 = 1 << 0,
        OUTPUT_C2 = 1 << 1,
        OUTPUT_C3 = 1 << 2,
        OUTPUT_C4 = 1 << 3,
    }

    public enum MotorPwmId : byte
    {
    }

    public enum OutputExtended
    {
    }
}
