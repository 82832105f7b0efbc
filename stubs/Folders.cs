// Stands in for the device's free-space call: the figures of the volume that holds the path, from
// statvfs(3) (on 64-bit Linux, a struct of eleven 8-byte fields and six ints).
using System.Runtime.InteropServices;

namespace vsnotepad
{
    public class Folders
    {
        [DllImport("libc", SetLastError = true)]
        static extern int statvfs(string path, ulong[] buf);

        public static void GetDiskFreeSpaceEx(string path, ref ulong freeBytesAvailable, ref ulong totalNumberOfBytes, ref ulong totalNumberOfFreeBytes)
        {
            ulong[] vfs = new ulong[14];
            if (statvfs(path.Replace('\\', '/'), vfs) != 0)
                return;
            freeBytesAvailable = vfs[4] * vfs[1];
            totalNumberOfBytes = vfs[2] * vfs[1];
            totalNumberOfFreeBytes = vfs[3] * vfs[1];
        }
    }
}
