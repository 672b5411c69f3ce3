/*
 * Declares the Win32 call that reports the free space on a directory's drive. SetLastError keeps
 * its error code for Marshal.GetLastWin32Error after a false return.
 */
namespace SharedLibrary.Product.Services.NativeInterop
{
    using System.Runtime.InteropServices;

    internal static class NativeMethods
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetDiskFreeSpaceEx(string directoryName, out ulong freeBytesAvailable, out ulong totalNumberOfBytes, out ulong totalNumberOfFreeBytes);
    }
}
