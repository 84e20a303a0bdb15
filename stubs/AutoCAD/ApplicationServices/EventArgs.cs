// Stands in for the event argument classes and event handler delegates of AutoCAD's
// Autodesk.AutoCAD.ApplicationServices namespace (command and document-collection events), as the add-in uses them.
using System;
using System.Runtime.CompilerServices;

// The console host raises the commands' events and drains the SendStringToExecute queues through internal members.
[assembly: InternalsVisibleTo("AutoCADHost")]

namespace Autodesk.AutoCAD.ApplicationServices
{
    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public delegate void DocumentDestroyedEventHandler(object sender, DocumentDestroyedEventArgs e);

    /// <summary>Names the command that starts, ends, is cancelled or fails.</summary>
    public class CommandEventArgs : EventArgs
    {
        internal CommandEventArgs(string globalCommandName)
        {
            GlobalCommandName = globalCommandName;
        }

        /// <summary>The command's global (untranslated) name, in upper case.</summary>
        public string GlobalCommandName { get; }
    }

    public class DocumentCollectionEventArgs : EventArgs
    {
        internal DocumentCollectionEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }

    public class DocumentDestroyedEventArgs : EventArgs
    {
        internal DocumentDestroyedEventArgs(string fileName)
        {
            FileName = fileName;
        }

        /// <summary>The name of the drawing that was closed.</summary>
        public string FileName { get; }
    }

    internal static class EventRaiser
    {
        /// <summary>
        /// Calls each handler of <paramref name="handlers"/> in turn, as AutoCAD does: handlers may add or remove
        /// handlers while the event runs (the list is the one taken when the event starts), and an exception in one
        /// handler is reported on the error output without keeping the other handlers from running.
        /// </summary>
        internal static void Raise(Delegate handlers, object sender, EventArgs e)
        {
            if (handlers == null)
                return;
            foreach (var handler in handlers.GetInvocationList())
            {
                try
                {
                    handler.DynamicInvoke(sender, e);
                }
                catch (System.Reflection.TargetInvocationException ex)
                {
                    Console.Error.WriteLine("Exception in the handler {0}.{1} of {2}: {3}",
                        handler.Method.DeclaringType?.FullName, handler.Method.Name, e.GetType().Name, ex.InnerException);
                }
            }
        }
    }
}
