/*
 * Values of the operator setting LedOption, stored as an int in the operator menu save:
 * 0 = LED machine (the classic layout, which LEDManager tests as 0), 1 = LED ribbon, 2 = cabinet.
 */
namespace DRAVATRO
{
    public enum LedOption
    {
        LedOption_Classic = 0,
    }
}
