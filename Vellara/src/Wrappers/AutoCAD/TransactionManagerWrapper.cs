/*
 * Wraps a database transaction manager. It starts plain and open-close transactions and returns
 * them wrapped, reports the active transactions, and registers new objects. TopTransaction yields
 * null, not an empty wrapper, when no transaction is active.
 */
using System;
using System.Collections.Generic;

using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    internal class TransactionManagerWrapper : ITransactionManagerWrapper
    {
        public TransactionManager TransactionManager { get; }

        public ITransactionWrapper TopTransaction => TransactionManager.TopTransaction == null ? null : new TransactionWrapper(TransactionManager.TopTransaction);

        public int NumberOfActiveTransactions => TransactionManager.NumberOfActiveTransactions;

        public TransactionManagerWrapper(TransactionManager transactionManager)
        {
            TransactionManager = transactionManager ?? throw new ArgumentNullException(nameof(transactionManager));
        }

        /// <summary>
        /// This is an iterator, so nothing is fetched until enumeration starts. The
        /// DBObjectCollection is disposed when the loop completes or the enumerator is disposed, so
        /// callers should finish or dispose the enumeration.
        /// </summary>
        public IEnumerable<IDBObjectWrapper> GetAllObjects()
        {
            using (DBObjectCollection collection = TransactionManager.GetAllObjects())
            {
                foreach (DBObject c in collection)
                {
                    yield return new DBObjectWrapper(c);
                }
            }
        }

        public void QueueForGraphicsFlush()
        {
            TransactionManager.QueueForGraphicsFlush();
        }

        public void AddNewlyCreatedDBObject(IDBObjectWrapper dbObject)
        {
            // The argument must be a DBObjectWrapper; the fixed true registers the object with the
            // transaction as newly created.
            TransactionManager.AddNewlyCreatedDBObject(((DBObjectWrapper)dbObject).DBObject, true);
        }

        public ITransactionWrapper StartTransaction()
        {
            return new TransactionWrapper(TransactionManager.StartTransaction());
        }

        public IOpenCloseTransactionWrapper StartOpenCloseTransaction()
        {
            return new OpenCloseTransactionWrapper(TransactionManager.StartOpenCloseTransaction());
        }
    }
}
