using System;
using Microsoft.Win32;

namespace Vellara.Win32Services
{
    /// <summary>
    /// Describes the operating system for the log.
    /// </summary>
    public static class EnvironmentUtilities
    {
        /// <summary>
        /// The commercial name of Windows (e.g. "Windows 10 Pro"), read from the registry; the platform
        /// name and version when the registry does not hold it.
        /// </summary>
        public static string OsCommercialName
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                {
                    if (key?.GetValue("ProductName") is string productName)
                    {
                        return productName;
                    }
                }
                return Environment.OSVersion.VersionString;
            }
        }

        public static bool Is64BitOperatingSystem => Environment.Is64BitOperatingSystem;
    }
}
