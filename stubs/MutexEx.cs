// Stands in for the device's named mutex: a single-instance lock that other processes see. Mono's
// named Mutex is seen only inside one process, so the name becomes a file in the temp folder held
// with flock(2) while the process runs; the system drops the lock when the process ends.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace vsnotepad
{
    public class MutexEx
    {
        [DllImport("libc", SetLastError = true)]
        static extern int open(string path, int flags, int mode);
        [DllImport("libc", SetLastError = true)]
        static extern int flock(int fd, int operation);

        const int O_RDWR = 2, O_CREAT = 64, LOCK_EX = 2, LOCK_NB = 4;
        readonly int fd;

        public MutexEx(bool initiallyOwned, string name, ref bool createdNew)
        {
            fd = open(Path.Combine(Path.GetTempPath(), name + ".lock"), O_RDWR | O_CREAT, 438);
            createdNew = fd >= 0 && flock(fd, LOCK_EX | LOCK_NB) == 0;
        }
    }
}
