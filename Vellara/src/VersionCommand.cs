using Autodesk.AutoCAD.ApplicationServices.Core;

namespace Vellara
{
    using System;

    /// <summary>
    /// Displays the current version of the AutoCAD VellaRa application.
    /// </summary>
    internal class VersionCommand : ICommand
    {
        /// <summary>
        /// Executes this instance.
        /// </summary>
        public void Execute()
        {
#if DEBUG
            var configuration = "";
#else
            const string configuration = "";
#endif

            // Display version
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(string.Format("\n{0,-13} {1}{2} ({3})", Extension.AddInProperties.Name, Extension.AddInProperties.Version, configuration, System.Reflection.Assembly.GetExecutingAssembly().RetrieveLinkerTimestamp()));
        }
    }
}
