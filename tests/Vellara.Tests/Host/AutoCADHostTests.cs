using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Vellara.Tests.Host
{
	public class AutoCADHostTests
	{
		/// <summary>
		/// Inside the host's application domain: takes the console output and closes with Cancel each modal dialog the
		/// run shows (a WinForms timer that ticks inside the modal loop), noting its title.
		/// </summary>
		public class DialogCloser : MarshalByRefObject
		{
			private readonly StringWriter output = new StringWriter();

			public string Output => output.ToString();

			public void Start()
			{
				Console.SetOut(output);
				var timer = new Timer { Interval = 200 };
				timer.Tick += (sender, e) =>
				{
					foreach (Form form in Application.OpenForms)
					{
						if (form.Modal)
						{
							output.Write("\n[dialog closed: " + form.Text + "]");
							form.DialogResult = DialogResult.Cancel;
							return;
						}
					}
				};
				timer.Start();
			}
		}

		/// <summary>
		/// Starts the add-in in the AutoCAD stand-in's console host as the README does (same program, arguments and folder)
		/// and runs the README's example script, in an application domain of its own.
		/// </summary>
		[Fact]
		public void RunsTheScriptsCommandsOnANewDrawing()
		{
			var root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(AutoCADHostTests).Assembly.Location), "..", "..", ".."));
			var host = Path.Combine(root, "stubs", "AutoCAD", "Host", "bin", "Debug", "AutoCADHost.exe");
			var script = Path.GetTempFileName();
			var directory = Environment.CurrentDirectory;
			var domain = AppDomain.CreateDomain("AutoCADHost", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(host) });
			try
			{
				File.WriteAllText(script, "FERRUNITS\nMillimeters\nFERRUNITS\nCentimeters\nFERRDBREV\nLIST\nFERRDRAWBAR\n");
				Environment.CurrentDirectory = Path.Combine(root, "001_Vellara", "bin", "Debug");
				var closer = (DialogCloser)domain.CreateInstanceFromAndUnwrap(typeof(DialogCloser).Assembly.Location, typeof(DialogCloser).FullName);
				closer.Start();

				var exitCode = domain.ExecuteAssembly(host, new[] { "Vellara.dll", script });

				Assert.Equal(0, exitCode);
				var output = closer.Output;
				Assert.Contains("Vellara.dll: 36 command(s).", output);
				Assert.Contains("Chargement Vellara", output);
				// The second FERRUNITS offers the units the first one set as its default.
				Assert.Contains("<Millimètres>: Centimeters", output);
				Assert.Contains("FERRDBREV = 3", output);
				Assert.Contains("Command: LIST\n0 entities.", output.Replace("\r", ""));
				// Behind the licence check: the stand-in refuses, the registration dialog comes, the command stops.
				var gated = output.Substring(output.IndexOf("Command: FERRDRAWBAR", StringComparison.Ordinal));
				Assert.Contains("[dialog closed: ", gated);
				Assert.DoesNotContain("point", gated);
			}
			finally
			{
				Environment.CurrentDirectory = directory;
				AppDomain.Unload(domain);
				File.Delete(script);
			}
		}
	}
}
