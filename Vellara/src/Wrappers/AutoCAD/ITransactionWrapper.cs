/*
 * Declares a disposable transaction that commits or aborts, opens objects by identifier and
 * registers new objects, as wrappers with an add flag or as raw objects.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    public interface ITransactionWrapper : IDisposable
    {
        void Commit();
        void AddNewlyCreatedDBObject(IDBObjectWrapper dbObject, bool add = true);
        void AddNewlyCreatedDBObject(DBObject dbObject);
        IDBObjectWrapper GetObject(IObjectIdWrapper id, OpenMode mode, bool openErased = false);
        void Abort();
    }
}
