using System.Diagnostics;
using System.IO;
using Xunit;

namespace Vellara.Tests.Host
{
	public class AutoCADHostTests
	{
		/// <summary>
		/// Starts the AutoCAD stand-in's console host as the README does, on the add-in as built and a one-line script.
		/// </summary>
		[Fact]
		public void RunsTheScriptsCommandsOnANewDrawing()
		{
			var root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(AutoCADHostTests).Assembly.Location), "..", "..", ".."));
			var script = Path.GetTempFileName();
			try
			{
				File.WriteAllText(script, "LIST\n");
				var startInfo = new ProcessStartInfo("mono",
					"\"" + Path.Combine(root, "stubs", "AutoCAD", "Host", "bin", "Debug", "AutoCADHost.exe") + "\" \"" +
					Path.Combine(root, "001_Vellara", "bin", "Debug", "Vellara.dll") + "\" \"" + script + "\"")
				{
					UseShellExecute = false,
					RedirectStandardOutput = true,
					WorkingDirectory = Path.Combine(root, "001_Vellara", "bin", "Debug"),
				};
				startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
				using (var host = Process.Start(startInfo))
				{
					var output = host.StandardOutput.ReadToEndAsync();
					if (!host.WaitForExit(120000))
					{
						host.Kill();
						Assert.True(false, "The host did not end: " + output.Result);
					}
					Assert.Equal(0, host.ExitCode);
					Assert.Contains("Vellara.dll: ", output.Result);
					Assert.Contains("Command: LIST", output.Result);
					Assert.Contains("0 entities.", output.Result);
				}
			}
			finally
			{
				File.Delete(script);
			}
		}
	}
}
