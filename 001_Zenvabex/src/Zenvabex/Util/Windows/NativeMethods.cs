using System;
using System.Runtime.InteropServices;

namespace Zenvabex.Util.Windows
{
    /// <summary>
    /// kernel32 calls to load a native driver library (e.g. PCANBasic.dll) from a chosen path.
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr LoadLibrary(string fileName);

        [DllImport("kernel32", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool FreeLibrary(IntPtr module);
    }
}
