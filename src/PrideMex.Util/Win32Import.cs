/*
 * Wraps kernel32's GlobalMemoryStatusEx, which fills a MEMORYSTATUSEX with the memory load and the
 * physical, page file and virtual memory figures.
 */
using System.Runtime.InteropServices;

namespace PrideMex.Util
{
    /// <summary>
    /// Windows API functions (kernel32).
    /// </summary>
    public static class Win32Import
    {
        /// <summary>
        /// Sequential layout keeps the field order the native structure has.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MEMORYSTATUSEX
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }

        public static bool GlobalMemoryStatus(out MEMORYSTATUSEX status)
        {
            // Windows requires dwLength to hold the structure size before the call: 2 uints and 7
            // ulongs give 4+4+56 = 64 bytes.
            status = new MEMORYSTATUSEX { dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX)) };
            // Returns false on failure. SetLastError lets Marshal.GetLastWin32Error report the
            // cause.
            return GlobalMemoryStatusEx(ref status);
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX status);
    }
}
