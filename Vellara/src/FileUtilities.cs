/*
 * Decides whether two paths name the same file. It first compares the full paths without regard to
 * case, and if the text differs it compares the identities the OS reports for open handles to both
 * files. Both files must then exist, since they are opened with FileMode.Open.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Vellara
{
    /// <summary>
    ///   Provides some file handling methods.
    /// </summary>
    public static class FileUtilities
    {
        /// <summary>
        ///   Compares the specified two file paths for equality.
        /// </summary>
        public static bool IsSameFile(string path1, string path2)
        {
            // GetFullPath resolves relative segments against the current directory, so
            // "a\..\b.txt" and "b.txt" match in the text check.
            path1 = Path.GetFullPath(path1);
            path2 = Path.GetFullPath(path2);

            if (path1.Equals(path2, StringComparison.OrdinalIgnoreCase))
            {
                // It's shortcut for common case. We could use
                // GetFileInformationByHandle result but path comparing
                // is much faster.
                return true;
            }

            // Read access with FileShare.ReadWrite still opens files that another process holds
            // open. An invalid handle becomes the exception that matches the last Win32 error.
            using (SafeFileHandle handle1 = NativeMethods.CreateFile(path1,
                FileAccess.Read, FileShare.ReadWrite, IntPtr.Zero, FileMode.Open, 0, IntPtr.Zero))
            {
                if (handle1.IsInvalid)
                {
                    Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                }

                using (SafeFileHandle handle2 = NativeMethods.CreateFile(path2,
                    FileAccess.Read, FileShare.ReadWrite, IntPtr.Zero, FileMode.Open, 0, IntPtr.Zero))
                {
                    if (handle2.IsInvalid)
                    {
                        Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                    }

                    NativeMethods.BY_HANDLE_FILE_INFORMATION fi1;
                    if (!NativeMethods.GetFileInformationByHandle(handle1, out fi1))
                    {
                        throw new IOException(string.Format("GetFileInformationByHandle has failed on {0}", path1));
                    }

                    NativeMethods.BY_HANDLE_FILE_INFORMATION fi2;
                    if (!NativeMethods.GetFileInformationByHandle(handle2, out fi2))
                    {
                        throw new IOException(string.Format("GetFileInformationByHandle has failed on {0}", path2));
                    }

                    // The volume serial number plus both halves of the file index identify a file,
                    // so two different paths to one file, such as hard links, give true.
                    return (fi1.VolumeSerialNumber == fi2.VolumeSerialNumber)
                        && (fi1.FileIndexHigh == fi2.FileIndexHigh)
                        && (fi1.FileIndexLow == fi2.FileIndexLow);
                }
            }
        }
    }
}
