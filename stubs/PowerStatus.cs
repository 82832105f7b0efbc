// Stands in for the device's power status call. It reads the battery level from Linux's
// power-supply class: the first folder there whose "type" is Battery gives its "capacity". The
// class folder is /sys/class/power_supply unless VSNOTEPAD_POWER_SUPPLY names another.
using System;
using System.IO;

namespace vsnotepad
{
    public class PowerStatus
    {
        public class SYSTEM_POWER_STATUS_EX
        {
            public byte BatteryLifePercent = 255;
        }

        /// <summary>Returns 1 when a battery was read into status, else 0.</summary>
        public static int GetSystemPowerStatusEx(SYSTEM_POWER_STATUS_EX status, bool update)
        {
            string root = Environment.GetEnvironmentVariable("VSNOTEPAD_POWER_SUPPLY") ?? "/sys/class/power_supply";
            if (!Directory.Exists(root))
                return 0;
            foreach (string dir in Directory.GetDirectories(root))
            {
                string type = Path.Combine(dir, "type"), capacity = Path.Combine(dir, "capacity");
                byte percent;
                if (File.Exists(type) && File.ReadAllText(type).Trim() == "Battery" && File.Exists(capacity)
                    && byte.TryParse(File.ReadAllText(capacity).Trim(), out percent))
                {
                    status.BatteryLifePercent = percent;
                    return 1;
                }
            }
            return 0;
        }
    }
}
