// Stands in for AutoCAD's Autodesk.AutoCAD.ApplicationServices.DocumentCollection: the open drawings, the active
// one and the document events (created, became current, to be destroyed, destroyed).
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public sealed class DocumentCollection : IEnumerable
    {
        private readonly List<Document> documents = new List<Document>();
        private Document mdiActiveDocument;
        private int newDrawingCount;

        internal DocumentCollection()
        {
        }

        public event DocumentCollectionEventHandler DocumentCreated;
        public event DocumentCollectionEventHandler DocumentBecameCurrent;
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;
        public event DocumentDestroyedEventHandler DocumentDestroyed;

        public int Count => documents.Count;

        /// <summary>
        /// The active drawing (null when none is open). Making another drawing active makes its database the working
        /// database and raises <see cref="DocumentBecameCurrent"/>.
        /// </summary>
        public Document MdiActiveDocument
        {
            get => mdiActiveDocument;
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(value));
                if (!documents.Contains(value))
                    throw new ArgumentException("The drawing " + value.Name + " is not open.", nameof(value));
                if (value == mdiActiveDocument)
                    return;
                mdiActiveDocument = value;
                HostApplicationServices.WorkingDatabase = value.Database;
                EventRaiser.Raise(DocumentBecameCurrent, this, new DocumentCollectionEventArgs(value));
            }
        }

        /// <summary>The open drawing whose database is <paramref name="database"/>, or null (side databases).</summary>
        public Document GetDocument(Database database)
        {
            return documents.Find(document => document.Database == database);
        }

        public IEnumerator GetEnumerator()
        {
            return documents.ToArray().GetEnumerator();
        }

        internal string NextNewDrawingName()
        {
            return "Drawing" + ++newDrawingCount + ".dwg";
        }

        /// <summary>Opens a drawing on <paramref name="database"/>: DocumentCreated, then it becomes the active one.</summary>
        internal Document Add(Database database, string name, bool isNamedDrawing, bool isReadOnly)
        {
            var document = new Document(this, database, name, isNamedDrawing, isReadOnly);
            documents.Add(document);
            EventRaiser.Raise(DocumentCreated, this, new DocumentCollectionEventArgs(document));
            MdiActiveDocument = document;
            return document;
        }

        internal void Close(Document document)
        {
            if (!documents.Contains(document))
                return;
            EventRaiser.Raise(DocumentToBeDestroyed, this, new DocumentCollectionEventArgs(document));
            documents.Remove(document);
            if (mdiActiveDocument == document)
            {
                mdiActiveDocument = null;
                HostApplicationServices.WorkingDatabase = null;
                if (documents.Count > 0)
                    MdiActiveDocument = documents[documents.Count - 1];
            }
            document.Database.Dispose();
            EventRaiser.Raise(DocumentDestroyed, this, new DocumentDestroyedEventArgs(document.Name));
        }
    }
}
