/*
 * Stand-in for the AutoCAD user at the command line: the line source that the stand-in Editor's prompts
 * (and the console host's command loop) read. Not an AutoCAD type.
 *
 * API (used by the console host and by tests):
 *   ScriptInput.Current          the source every Editor reads (settable; a new empty source by default).
 *   new ScriptInput(TextReader)  a source that reads the reader's lines once its queue is empty (the host passes a
 *                                script file or Console.In); new ScriptInput() has no reader.
 *   Enqueue(text)                queues each line of text after the lines already queued (lines end at "\n";
 *                                a final "\n" ends the last line, it does not add an empty one).
 *   Push(text)                   puts the lines of text in front of the queued lines (SendStringToExecute: they
 *                                are read next).
 *   ReadLine()                   the next queued line, else the reader's next line, else null (end of input).
 *   PickBox                      how far (drawing units) a point may lie from an entity to pick it (default 1).
 *
 * Answers the prompts understand (one line each):
 *   point     x,y[,z]            in the current UCS (jig points are returned in the WCS, as AutoCAD does)
 *   number    12.5  / integer 3  (invariant culture: '.' is the decimal point)
 *   angle     90                 degrees (or a point, taken from the prompt's base point)
 *   distance  15                 (or a point, measured from the prompt's base point)
 *   keyword   its local name, its global name with '_' in front (_Y), its capital letters or a unique start
 *   string    the whole line
 *   entity    handle:2A[@x,y]    by handle (hex), optionally with the picked point; or x,y = the nearest entity
 *                                of the current space within PickBox (nearest among the allowed classes)
 *   selection one pick per line (as for an entity, or ALL), ended by an empty line
 *   (empty)                      Enter: None, or the default value / default keyword where the options have one
 *   *Cancel* (or ^C)             Esc: Cancel. The end of the input is Cancel too.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Autodesk.AutoCAD.EditorInput
{
	public class ScriptInput
	{
		private readonly LinkedList<string> queue = new LinkedList<string>();

		public static ScriptInput Current { get; set; } = new ScriptInput();

		public static double PickBox { get; set; } = 1.0;

		public ScriptInput() : this(null)
		{
		}

		public ScriptInput(TextReader reader)
		{
			Reader = reader;
		}

		public TextReader Reader { get; set; }

		public void Enqueue(string text)
		{
			foreach (string line in SplitLines(text))
			{
				queue.AddLast(line);
			}
		}

		public void Push(string text)
		{
			List<string> lines = SplitLines(text);
			for (int i = lines.Count - 1; i >= 0; i--)
			{
				queue.AddFirst(lines[i]);
			}
		}

		public string ReadLine()
		{
			if (queue.Count > 0)
			{
				string line = queue.First.Value;
				queue.RemoveFirst();
				return line;
			}

			return Reader?.ReadLine()?.TrimEnd('\r');
		}

		public static bool IsCancel(string line)
		{
			string text = line.Trim();
			return text.Equals("*Cancel*", StringComparison.OrdinalIgnoreCase) || text == "^C";
		}

		private static List<string> SplitLines(string text)
		{
			List<string> lines = new List<string>((text ?? string.Empty).Replace("\r\n", "\n").Split('\n'));
			if (lines.Count > 1 && lines[lines.Count - 1].Length == 0)
			{
				lines.RemoveAt(lines.Count - 1);
			}

			return lines;
		}
	}
}
