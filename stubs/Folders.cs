// Stands in for the device's free-space call: the figures of the mounted volume that holds the
// path, found as the longest mount point that the path starts with.
using System;
using System.IO;

namespace vsnotepad
{
    public class Folders
    {
        public static void GetDiskFreeSpaceEx(string path, ref ulong freeBytesAvailable, ref ulong totalNumberOfBytes, ref ulong totalNumberOfFreeBytes)
        {
            string full = Path.GetFullPath(path.Replace('\\', '/'));
            DriveInfo volume = null;
            int longest = -1;
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                string root = drive.RootDirectory.FullName.TrimEnd('/') + "/";
                if ((full + "/").StartsWith(root) && root.Length > longest)
                {
                    volume = drive;
                    longest = root.Length;
                }
            }
            freeBytesAvailable = (ulong)volume.AvailableFreeSpace;
            totalNumberOfBytes = (ulong)volume.TotalSize;
            totalNumberOfFreeBytes = (ulong)volume.TotalFreeSpace;
        }
    }
}
