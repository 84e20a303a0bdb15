/*
 * Sets up a trace log file in the temp folder, attaches a listener to it, writes a header about
 * the user, machine, OS, AutoCAD and add-in, and schedules the file for deletion at the next
 * reboot.
 */
using System;
using System.Diagnostics;
using System.IO;
using Vellara.Win32Services;

namespace Vellara
{
    public static class Log
    {
        public static TraceListener Setup(AddInProperties addInProperties)
        {
            // The new GUID after the add-in name keeps each call's file distinct.
            var tracePath = Path.Combine(Path.GetTempPath(), addInProperties.Name + Guid.NewGuid() + ".log");

            TextWriterTraceListener traceListener = null;
            // If the file or listener cannot be created, the error goes to the existing listeners
            // and null is returned, but the header is still written.
            try
            {
                traceListener = new TextWriterTraceListener(File.Create(tracePath));
                Trace.Listeners.Add(traceListener);
                Trace.AutoFlush = true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }

            Trace.WriteLine(string.Format("{0} - {1} - {2} - {3} {4} bits", DateTime.Now, Environment.UserName, Environment.MachineName, EnvironmentUtilities.OsCommercialName, EnvironmentUtilities.Is64BitOperatingSystem ? "64" : "32"));
            Trace.WriteLine(AutoCADUtility.ProductName + " - " + Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("_VERNUM"));

            Trace.WriteLine(string.Format("{0} {1}", addInProperties.Name, addInProperties.Version));
            Trace.WriteLine(string.Format(" from {0}", addInProperties.FullPath));
            Trace.WriteLine("----");

            // We make the file temporary (it means that it will be deleted at the reboot). 
            Kernel32.MoveFileEx(tracePath, null, MoveFileExFlags.MovefileDelayUntilReboot);

            return traceListener;
        }
    }
}
