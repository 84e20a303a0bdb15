/*
 * Declares a transaction manager: the top transaction, the active count, all objects, queued
 * graphics flushes, registration of new objects, and starting regular or open-close transactions.
 */
using System.Collections.Generic;

namespace Vellara.Wrappers.AutoCAD
{
    public interface ITransactionManagerWrapper
    {
        ITransactionWrapper TopTransaction { get; }
        int NumberOfActiveTransactions { get; }
        IEnumerable<IDBObjectWrapper> GetAllObjects();
        void QueueForGraphicsFlush();
        void AddNewlyCreatedDBObject(IDBObjectWrapper dbObject);
        ITransactionWrapper StartTransaction();
        IOpenCloseTransactionWrapper StartOpenCloseTransaction();
    }
}
