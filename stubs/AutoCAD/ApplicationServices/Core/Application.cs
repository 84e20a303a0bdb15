// Stands in for AutoCAD's Autodesk.AutoCAD.ApplicationServices.Core.Application: the session's drawings, its
// system variables, its Idle event, its main window and its alert box.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        /// <summary>
        /// The session's system variables, boxed with AutoCAD's types (short for integers). CVPORT is worked out from
        /// the active drawing.
        /// </summary>
        private static readonly Dictionary<string, object> systemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "ACADVER", "24.1s (stand-in)" },
            { "_VERNUM", "S.0.0 (stand-in)" },
            { "DIMBLK", "" },
            { "DRAGP1", (short)10 },
            { "MEASUREMENT", (short)1 },
        };

        /// <summary>Raised when the command line waits for a command and nothing is queued.</summary>
        public static event EventHandler Idle;

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        /// <summary>The application's main window: the console host has none, so its handle is zero.</summary>
        public static Window MainWindow { get; } = new Window(IntPtr.Zero);

        public static object GetSystemVariable(string name)
        {
            if (string.Equals(name, "CVPORT", StringComparison.OrdinalIgnoreCase))
            {
                // 2 is the model-space viewport, 1 the paper-space layout.
                var document = DocumentManager.MdiActiveDocument;
                return (short)(document == null || document.Database.TileMode ? 2 : 1);
            }
            if (name == null || !systemVariables.TryGetValue(name, out var value))
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "Unknown system variable: " + name);
            return value;
        }

        public static void SetSystemVariable(string name, object value)
        {
            if (name == null || !systemVariables.TryGetValue(name, out var current))
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "Unknown or read-only system variable: " + name);
            if (value == null || value.GetType() != current.GetType())
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "The system variable " + name + " takes a " + current.GetType().Name + ".");
            if (string.Equals(name, "DIMBLK", StringComparison.OrdinalIgnoreCase))
                ArrowBlocks.SetDimblk(DocumentManager.MdiActiveDocument?.Database, (string)value);
            systemVariables[name] = value;
        }

        /// <summary>Shows <paramref name="message"/> in a modal message box.</summary>
        public static void ShowAlertDialog(string message)
        {
            System.Windows.Forms.MessageBox.Show(message, "AutoCAD");
        }

        internal static void RaiseIdle()
        {
            EventRaiser.Raise(Idle, null, EventArgs.Empty);
        }
    }
}
