using System;
using System.Runtime.InteropServices;

namespace Vellara.Win32Services
{
    /// <summary>
    /// Flags of MoveFileEx.
    /// </summary>
    [Flags]
    public enum MoveFileExFlags
    {
        MovefileReplaceExisting = 0x1,
        MovefileCopyAllowed = 0x2,
        MovefileDelayUntilReboot = 0x4,
        MovefileWriteThrough = 0x8
    }

    public static class Kernel32
    {
        /// <summary>
        /// Moves a file; with a null new name and MovefileDelayUntilReboot, the file is deleted at the next reboot.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool MoveFileEx(string existingFileName, string newFileName, MoveFileExFlags flags);
    }
}
