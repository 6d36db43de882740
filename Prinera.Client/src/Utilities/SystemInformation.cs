/*
 * Reads free physical memory through the Win32 GlobalMemoryStatusEx call and reports it in MiB.
 */
using System;
using System.Runtime.InteropServices;

namespace Prinera.Utilities.General
{
    public static class SystemInformation
    {
        /// <summary>
        /// A class, so it is passed by reference, and [In, Out] copies the filled fields back after
        /// the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class MemoryStatusEx
        {
            /// <summary>
            /// The call requires Length to hold the structure's size before it runs.
            /// </summary>
            public uint Length = (uint)Marshal.SizeOf(typeof(MemoryStatusEx));
            public uint MemoryLoad;
            public ulong TotalPhys;
            public ulong AvailPhys;
            public ulong TotalPageFile;
            public ulong AvailPageFile;
            public ulong TotalVirtual;
            public ulong AvailVirtual;
            public ulong AvailExtendedVirtual;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GlobalMemoryStatusEx([In, Out] MemoryStatusEx buffer);

        /// <summary>
        /// Free physical memory in MiB, or -1 when it cannot be read.
        /// </summary>
        public static long GetPhysicalAvailableMemoryInMiB()
        {
            try
            {
                var status = new MemoryStatusEx();
                // Bytes are divided by 1,048,576 and truncated, so 3,221,225,472 bytes give 3072;
                // a failed call gives -1.
                return GlobalMemoryStatusEx(status) ? (long)(status.AvailPhys / (1024 * 1024)) : -1;
            }
            catch (Exception)
            {
                // A failure to load or call the native function also gives -1.
                return -1;
            }
        }
    }
}
