// Part of the AutoCAD stand-in's console host: the script (or console) reader under the editor's ScriptInput.
// It notes when the user cancels (a cancel line, or the end of the input), so that the command ends with
// CommandCancelled rather than CommandEnded, as AutoCAD does when Esc is pressed.
using System.IO;
using Autodesk.AutoCAD.EditorInput;

namespace AutoCADHost
{
    internal sealed class WatchedReader : TextReader
    {
        private readonly TextReader reader;

        internal WatchedReader(TextReader reader)
        {
            this.reader = reader;
        }

        /// <summary>True once a cancel line or the end of the input has been read (reset by the command runner).</summary>
        internal bool Cancelled { get; set; }

        internal bool EndOfInput { get; private set; }

        public override string ReadLine()
        {
            var line = reader.ReadLine();
            if (line == null)
            {
                EndOfInput = true;
                Cancelled = true;
            }
            else if (ScriptInput.IsCancel(line))
            {
                Cancelled = true;
            }
            return line;
        }
    }
}
