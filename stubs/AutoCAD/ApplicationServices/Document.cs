// Stands in for AutoCAD's Autodesk.AutoCAD.ApplicationServices.Document: an open drawing with its database,
// its editor, its lock, its user data and its command events; strings sent with SendStringToExecute wait in a
// queue that the console host runs after the current command.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public sealed class Document
    {
        private readonly DocumentCollection documents;
        private readonly Queue<QueuedString> queuedStrings = new Queue<QueuedString>();

        internal Document(DocumentCollection documents, Database database, string name, bool isNamedDrawing, bool isReadOnly)
        {
            this.documents = documents;
            Database = database;
            Name = name;
            IsNamedDrawing = isNamedDrawing;
            IsReadOnly = isReadOnly;
            Editor = new Editor(this);
        }

        public event CommandEventHandler CommandWillStart;
        public event CommandEventHandler CommandEnded;
        public event CommandEventHandler CommandCancelled;
        public event CommandEventHandler CommandFailed;

        /// <summary>Raised when the pick-first selection changes.</summary>
        public event EventHandler ImpliedSelectionChanged;

        public Database Database { get; }

        public Editor Editor { get; }

        /// <summary>The drawing's name: the full path of its file, or <c>DrawingN.dwg</c> until it is saved.</summary>
        public string Name { get; internal set; }

        /// <summary>True once the drawing has a file (opened or saved under a name).</summary>
        public bool IsNamedDrawing { get; internal set; }

        internal bool IsReadOnly { get; }

        public bool IsActive => documents.MdiActiveDocument == this;

        /// <summary>Data the add-ins keep with the drawing for as long as it stays open.</summary>
        public Hashtable UserData { get; } = new Hashtable();

        /// <summary>The transaction manager of the drawing's database (the same object).</summary>
        public Autodesk.AutoCAD.DatabaseServices.TransactionManager TransactionManager => Database.TransactionManager;

        /// <summary>Number of locks taken and not yet disposed.</summary>
        internal int LockCount { get; set; }

        public DocumentLock LockDocument()
        {
            return new DocumentLock(this);
        }

        /// <summary>
        /// Queues <paramref name="command"/> (a command name and the answers to its prompts, each ended by a new line
        /// or, after the command name, a space) to run once the current command has ended.
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            if (command == null)
                throw new ArgumentNullException(nameof(command));
            queuedStrings.Enqueue(new QueuedString(command, activate));
        }

        /// <summary>Closes the drawing without saving it.</summary>
        public void CloseAndDiscard()
        {
            documents.Close(this);
        }

        /// <summary>The COM document object: there is no COM automation in the stand-in.</summary>
        public object GetAcadDocument()
        {
            throw new NotSupportedException("The AutoCAD stand-in has no COM automation object.");
        }

        internal bool HasQueuedStrings => queuedStrings.Count > 0;

        internal QueuedString DequeueString()
        {
            return queuedStrings.Dequeue();
        }

        internal void RaiseCommandWillStart(string globalCommandName)
        {
            EventRaiser.Raise(CommandWillStart, this, new CommandEventArgs(globalCommandName));
        }

        internal void RaiseCommandEnded(string globalCommandName)
        {
            EventRaiser.Raise(CommandEnded, this, new CommandEventArgs(globalCommandName));
        }

        internal void RaiseCommandCancelled(string globalCommandName)
        {
            EventRaiser.Raise(CommandCancelled, this, new CommandEventArgs(globalCommandName));
        }

        internal void RaiseCommandFailed(string globalCommandName)
        {
            EventRaiser.Raise(CommandFailed, this, new CommandEventArgs(globalCommandName));
        }

        internal void RaiseImpliedSelectionChanged()
        {
            EventRaiser.Raise(ImpliedSelectionChanged, this, EventArgs.Empty);
        }

        /// <summary>A string sent with SendStringToExecute.</summary>
        internal sealed class QueuedString
        {
            internal QueuedString(string text, bool activate)
            {
                Text = text;
                Activate = activate;
            }

            internal string Text { get; }
            internal bool Activate { get; }
        }
    }
}
