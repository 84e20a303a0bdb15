using System;
using System.IO;
using System.Reflection;

namespace Vellara
{
    /// <summary>
    /// Extension for assemblies.
    /// </summary>
    public static class AssemblyExtensions
    {
        /// <summary>
        /// Retrieves the linker timestamp.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <returns>Date</returns>
        /// <remarks>Utile pour récupérer le temps de lastage lorsqu'on utilise des DLL chargées dans des modules.</remarks>
        public static DateTime RetrieveLinkerTimestamp(this Assembly assembly)
        {
            return RetrieveLinkerTimestamp(assembly.Location);
        }

        /// <summary>
        /// Retrieves the linker timestamp.
        /// </summary>
        /// <param name="filePath">The assembly path.</param>
        /// <returns>Date</returns>
        /// <remarks>Utile pour récupérer le temps de lastage lorsqu'on utilise des DLL chargées dans des modules.</remarks>
        public static DateTime RetrieveLinkerTimestamp(string filePath)
        {
            byte[] b = new byte[2048];
            FileStream s = null;

            try
            {
                s = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                s.Read(b, 0, 2048);
            }
            finally
            {
                if (s != null)
                {
                    s.Close();
                }
            }

            int i = BitConverter.ToInt32(b, 60);
            int secondsSince1970 = BitConverter.ToInt32(b, i + 8);
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0);
            dt = dt.AddSeconds(secondsSince1970);
            dt = dt.ToLocalTime();
            return dt;
        }
    }
}
