// Stands in for the device's memory status calls, with the figures of /proc/meminfo.
using System;
using System.IO;

namespace vsnotepad
{
    public class MemoryStatus
    {
        public class MEMORYSTATUS
        {
            public uint dwTotalPhys;
            public uint dwAvailPhys;
        }

        public static void GlobalMemoryStatus(MEMORYSTATUS status)
        {
            status.dwTotalPhys = MemInfo("MemTotal:");
            status.dwAvailPhys = MemInfo("MemAvailable:");
        }

        /// <summary>Total and available bytes of memory; the load is the share in use, in percent.</summary>
        public static void GetSystemMemoryDivision(ref uint load, ref uint total, ref uint available)
        {
            total = MemInfo("MemTotal:");
            available = MemInfo("MemAvailable:");
            load = total == 0 ? 0 : (uint)(100 - (ulong)available * 100 / total);
        }

        // Bytes, capped at uint.MaxValue like the 32-bit call.
        static uint MemInfo(string key)
        {
            foreach (string line in File.ReadAllLines("/proc/meminfo"))
                if (line.StartsWith(key))
                    return (uint)Math.Min(uint.MaxValue, ulong.Parse(line.Substring(key.Length).Trim().Split(' ')[0]) * 1024);
            return 0;
        }
    }
}
