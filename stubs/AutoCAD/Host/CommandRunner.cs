// Part of the AutoCAD stand-in's console host: the command line. It reads a command name, runs the command
// (the add-in's [CommandMethod]s or the few built-in commands) between CommandWillStart and CommandEnded /
// CommandCancelled / CommandFailed, then runs the strings sent with SendStringToExecute; it raises Idle whenever
// it waits for a command with nothing queued.
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace AutoCADHost
{
    internal sealed class CommandRunner
    {
        private readonly AddIn addIn;
        private readonly WatchedReader input;
        private readonly BuiltInCommands builtInCommands;
        private readonly UndoRecorder undoRecorder = new UndoRecorder();

        internal CommandRunner(AddIn addIn, WatchedReader input)
        {
            this.addIn = addIn;
            this.input = input;
            builtInCommands = new BuiltInCommands(undoRecorder);
        }

        /// <summary>Runs commands until the end of the input or QUIT.</summary>
        internal void Run()
        {
            while (true)
            {
                if (!QueueSentStrings())
                {
                    Application.RaiseIdle();
                    // Lets the open windows (the palettes) paint and answer.
                    if (System.Windows.Forms.Application.OpenForms.Count > 0)
                        System.Windows.Forms.Application.DoEvents();
                    QueueSentStrings();
                }

                var line = ScriptInput.Current.ReadLine();
                if (line == null)
                    return;
                var name = line.Trim();
                if (name.Length == 0 || name.StartsWith(";"))
                    continue;
                if (string.Equals(name.TrimStart('_', '.'), "QUIT", StringComparison.OrdinalIgnoreCase))
                    return;
                Console.Out.Write("\nCommand: " + name);
                if (!ScriptInput.IsCancel(name))
                    Execute(name);
            }
        }

        /// <summary>
        /// Puts the strings that the drawings sent with SendStringToExecute in front of the input, the active
        /// drawing's first (a drawing whose string asks to be activated becomes the active one). False if none.
        /// </summary>
        private bool QueueSentStrings()
        {
            var document = Application.DocumentManager.MdiActiveDocument;
            if (document == null || !document.HasQueuedStrings)
            {
                document = null;
                foreach (Document other in Application.DocumentManager)
                {
                    if (other.HasQueuedStrings)
                    {
                        document = other;
                        break;
                    }
                }
                if (document == null)
                    return false;
            }

            var sent = document.DequeueString();
            if (sent.Activate || !document.IsActive)
                Application.DocumentManager.MdiActiveDocument = document;
            // After the command name a space ends the name, as Enter does.
            var text = sent.Text;
            var space = text.IndexOf(' ');
            var newLine = text.IndexOf('\n');
            if (space >= 0 && (newLine < 0 || space < newLine))
                text = text.Substring(0, space) + "\n" + text.Substring(space + 1);
            ScriptInput.Current.Push(text);
            return true;
        }

        private void Execute(string name)
        {
            var globalName = name.TrimStart('_', '.').ToUpperInvariant();
            var document = Application.DocumentManager.MdiActiveDocument;
            var builtIn = builtInCommands.Find(globalName);
            var command = builtIn == null ? addIn.FindCommand(globalName) : null;
            if (builtIn == null && command == null)
            {
                Console.Out.Write("\nUnknown command \"{0}\".", name);
                return;
            }
            if (document == null)
            {
                Console.Out.Write("\nNo drawing is open.");
                return;
            }

            input.Cancelled = false;
            if (globalName != "UNDO")
                undoRecorder.Mark(document);
            document.RaiseCommandWillStart(globalName);
            try
            {
                if (builtIn != null)
                {
                    builtIn(document);
                }
                else
                {
                    // AutoCAD locks the drawing for the command unless the command runs in the session context.
                    using ((command.Flags & CommandFlags.Session) == 0 ? document.LockDocument() : null)
                        addIn.Invoke(command, document);
                }
            }
            catch (System.Exception ex)
            {
                Console.Out.Write("\nCommand {0} failed: {1}", globalName, ex);
                document.RaiseCommandFailed(globalName);
                return;
            }

            if (input.Cancelled)
                document.RaiseCommandCancelled(globalName);
            else
                document.RaiseCommandEnded(globalName);
        }
    }
}
