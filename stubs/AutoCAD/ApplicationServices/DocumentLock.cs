// Stands in for AutoCAD's Autodesk.AutoCAD.ApplicationServices.DocumentLock: a lock on a drawing, taken with
// Document.LockDocument() and released by Dispose(); locks nest.
using System;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public sealed class DocumentLock : IDisposable
    {
        private Document document;

        internal DocumentLock(Document document)
        {
            this.document = document;
            document.LockCount++;
        }

        public void Dispose()
        {
            if (document == null)
                return;
            document.LockCount--;
            document = null;
        }
    }
}
