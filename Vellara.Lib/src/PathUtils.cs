/*
 * Path helpers. They insert a culture name before a file's extension, shorten a path for display
 * with the Windows shell function PathCompactPathEx, and reserve a new, unique, empty file in the
 * user's temp folder.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Vellara
{
	public static class PathUtils
	{
		[DllImport("shlwapi.dll")]
		// Compacting path as done by WinExplorer
		// http://msdn.microsoft.com/en-us/library/bb773578%28VS.85%29.aspx
		static extern bool PathCompactPathEx(
		[Out] StringBuilder pszOut,
		string szPath,
		int cchMax,
		int dwFlags);

		public static string InjectCulture(this string path, string cultureInfoName)
		{
			if (string.IsNullOrEmpty(path)) throw new ArgumentException("Argument is null or empty", nameof(path));

			var fileName = Path.GetFileNameWithoutExtension(path);
			var extension = Path.GetExtension(path);

			// "C:\a\list.xls" with "fr-BE" becomes "C:\a\list_fr-BE.xls"; a bare file name stays
			// without a folder.
			return Path.Combine(Path.GetDirectoryName(path) ?? "", fileName + "_" + cultureInfoName + extension);
		}

		public static string Compact(this string path, int length)
		{
			// The buffer and cchMax include room for the terminating null, so the result holds at
			// most length characters.
			var sb = new StringBuilder(length + 1);
			PathCompactPathEx(sb, path, length + 1, 0);
			return sb.ToString();
		}

		/// <summary>
		/// Get a temp filename
		/// </summary>
		/// <param name="extension">Extension without the dot</param>
		public static string GetTempFileName(string extension, string prefix = null)
		{
			string filename;
			var attempts = 0;
			bool ok = false;
			do
			{
				filename = Path.GetRandomFileName();
				// ChangeExtension adds the dot itself, and the prefix is placed before the random
				// name, not before the folder.
				filename = Path.ChangeExtension(filename, extension);
				if (!string.IsNullOrEmpty(prefix)) filename = prefix + filename;
				filename = Path.Combine(Path.GetTempPath(), filename);

				try
				{
					// CreateNew fails if the file exists, so creating it claims the name and no
					// two callers get the same path; the empty file stays on disk for the caller.
					using (new FileStream(filename, FileMode.CreateNew))
					{
					}
					ok = true;
				}
				catch (IOException ex)
				{
					// Any IOException, not only a name clash, counts as a failed attempt; the
					// tenth failure is wrapped and rethrown.
					if (++attempts == 10)
						throw new IOException("No unique temporary file name is available.", ex);
				}
			} while (!ok);
			return filename;
		}
	}
}
