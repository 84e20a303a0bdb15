// The AutoCAD stand-in's console host: it plays AutoCAD's part for an add-in. It opens a drawing, loads the
// add-in, calls its IExtensionApplication.Initialize(), then runs the commands that a script file (or the
// console) names, one line each; the lines that follow a command answer its prompts. Terminate() is called at the
// end of the input or on QUIT.
using System;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace AutoCADHost
{
    internal static class Program
    {
        private const string Usage =
            "Usage: AutoCADHost.exe ADD-IN.dll [SCRIPT|-] [DRAWING]\n" +
            "  ADD-IN.dll  the add-in assembly to load\n" +
            "  SCRIPT      the file of command lines (- or none: the console)\n" +
            "  DRAWING     a drawing file in the stand-in's format to open (none: a new drawing)";

        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 3)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            var scriptPath = args.Length > 1 ? args[1] : "-";
            using (var script = scriptPath == "-" ? Console.In : File.OpenText(scriptPath))
            {
                var input = new WatchedReader(script);
                ScriptInput.Current = new ScriptInput(input);

                if (args.Length > 2)
                    Application.DocumentManager.Open(args[2], false);
                else
                    Application.DocumentManager.Add(null);

                var addIn = new AddIn(args[0]);
                Console.Out.Write("{0}: {1} command(s).", Path.GetFileName(args[0]), addIn.CommandCount);
                addIn.Initialize();
                try
                {
                    new CommandRunner(addIn, input).Run();
                }
                finally
                {
                    addIn.Terminate();
                    Console.Out.WriteLine();
                }
            }
            return 0;
        }
    }
}
