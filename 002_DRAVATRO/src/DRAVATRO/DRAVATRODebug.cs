/*
 * Debug readings of the machine for the cheats window. GetHardwareFreeMemory gives the physical
 * memory the system still has available, in bytes (capped to int), as the kernel reports it in
 * /proc/meminfo (MemAvailable, in kB).
 */
using System;
using System.IO;

namespace DRAVATRO
{
    public static class DRAVATRODebug
    {
        public static int GetHardwareFreeMemory()
        {
            foreach (string line in File.ReadAllLines("/proc/meminfo"))
            {
                if (line.StartsWith("MemAvailable:"))
                {
                    long kiloBytes = long.Parse(line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1]);
                    return (int)Math.Min(int.MaxValue, kiloBytes * 1024);
                }
            }
            return 0;
        }
    }
}
