/*
 * Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.TransactionManager, Transaction and
 * OpenCloseTransaction, written from the add-in's callers. Transactions nest; TopTransaction is the innermost
 * regular one (open-close transactions are not on that stack). A transaction keeps, for each object it changes,
 * the object's fields as they were before (taken at the first open for write and at the first change): Abort, or
 * Dispose without Commit, puts them back and drops the objects created in it. Committing an inner transaction
 * hands all this to the outer one; committing the outermost (or an open-close transaction) closes the objects and
 * raises Modified / Database.ObjectModified for each object changed in it.
 *
 * The transaction state lives in the Database, so every TransactionManager of a database sees the same
 * transactions; constructing a TransactionManager (or a subclass, e.g. the document's) makes it the one that
 * Database.TransactionManager returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class TransactionManager : RXObject
    {
        protected internal TransactionManager(Database database)
        {
            Database = database ?? throw new ArgumentNullException(nameof(database));
            database.transactionManager = this;
        }

        internal Database Database { get; }

        public virtual Transaction TopTransaction => Database.Transactions.LastOrDefault(t => !(t is OpenCloseTransaction) && t.IsActive);

        public virtual int NumberOfActiveTransactions => Database.Transactions.Count(t => !(t is OpenCloseTransaction) && t.IsActive);

        public virtual Transaction StartTransaction()
        {
            var transaction = new Transaction(Database);
            Database.Transactions.Add(transaction);
            return transaction;
        }

        public virtual OpenCloseTransaction StartOpenCloseTransaction()
        {
            var transaction = new OpenCloseTransaction(Database);
            Database.Transactions.Add(transaction);
            return transaction;
        }

        public virtual void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            Transaction top = TopTransaction ?? throw new Runtime.Exception(ErrorStatus.NoActiveTransactions);
            top.AddNewlyCreatedDBObject(obj, add);
        }

        /// <summary>The objects opened in the top transaction.</summary>
        public virtual DBObjectCollection GetAllObjects()
        {
            var collection = new DBObjectCollection();
            foreach (DBObject obj in TopTransaction?.Opened ?? new List<DBObject>())
            {
                collection.Add(obj);
            }
            return collection;
        }

        /// <summary>The stand-in draws on demand only: nothing to flush.</summary>
        public virtual void QueueForGraphicsFlush()
        {
        }
    }

    public class Transaction : RXObject
    {
        internal readonly List<DBObject> Opened = new List<DBObject>();
        internal readonly List<DBObject> Created = new List<DBObject>();
        internal readonly List<DBObject> Changed = new List<DBObject>();
        private readonly Dictionary<DBObject, Snapshot> snapshots = new Dictionary<DBObject, Snapshot>();

        internal Transaction(Database database)
        {
            Database = database;
        }

        internal Database Database { get; }

        internal bool IsActive { get; private set; } = true;

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false);

        public virtual DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            if (!IsActive)
            {
                throw new Runtime.Exception(ErrorStatus.InvalidOpenState, "The transaction has ended.");
            }
            if (id.IsNull)
            {
                throw new Runtime.Exception(ErrorStatus.NullObjectId);
            }
            if (!id.IsValid)
            {
                throw new Runtime.Exception(ErrorStatus.WasErased, "The object is no longer in its database.");
            }
            DBObject obj = id.Object;
            if (obj.IsErased && !openErased)
            {
                throw new Runtime.Exception(ErrorStatus.WasErased);
            }
            if (!Opened.Contains(obj))
            {
                Opened.Add(obj);
            }
            if (mode == OpenMode.ForWrite)
            {
                OpenForWrite(obj);
            }
            return obj;
        }

        internal void OpenForWrite(DBObject obj)
        {
            if (!Opened.Contains(obj))
            {
                Opened.Add(obj);
            }
            if (!obj.Writers.Contains(this))
            {
                obj.Writers.Add(this);
            }
            Keep(obj);
        }

        public virtual void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (obj == null) throw new ArgumentNullException(nameof(obj));
            if (!add)
            {
                Created.Remove(obj);
                obj.Writers.Remove(this);
                return;
            }
            if (obj.database == null)
            {
                throw new Runtime.Exception(ErrorStatus.InvalidInput, "The object is not in a database.");
            }
            Adopt(obj);
        }

        /// <summary>An object added to the database while this transaction is the top one: new in it, open for write.</summary>
        internal void Adopt(DBObject obj)
        {
            if (Database.Transactions.Any(t => t.IsActive && t != this && t.Created.Contains(obj)))
            {
                return;
            }
            if (!Created.Contains(obj))
            {
                Created.Add(obj);
            }
            if (!Opened.Contains(obj))
            {
                Opened.Add(obj);
            }
            if (!obj.Writers.Contains(this))
            {
                obj.Writers.Add(this);
            }
        }

        internal void NoteChange(DBObject obj)
        {
            Keep(obj);
            if (!Changed.Contains(obj))
            {
                Changed.Add(obj);
            }
        }

        private void Keep(DBObject obj)
        {
            if (!snapshots.ContainsKey(obj) && !Created.Contains(obj))
            {
                snapshots.Add(obj, new Snapshot(obj));
            }
        }

        public virtual void Commit()
        {
            if (!IsActive)
            {
                throw new Runtime.Exception(ErrorStatus.InvalidOpenState, "The transaction has ended.");
            }
            End();
            Transaction outer = this is OpenCloseTransaction ? null : Database.TransactionManager.TopTransaction;
            if (outer != null)
            {
                foreach (var pair in snapshots)
                {
                    if (!outer.snapshots.ContainsKey(pair.Key) && !outer.Created.Contains(pair.Key))
                    {
                        outer.snapshots.Add(pair.Key, pair.Value);
                    }
                }
                foreach (DBObject obj in Created.Where(o => !outer.Created.Contains(o)))
                {
                    outer.Created.Add(obj);
                }
                foreach (DBObject obj in Changed.Where(o => !outer.Changed.Contains(o)))
                {
                    outer.Changed.Add(obj);
                }
                foreach (DBObject obj in Opened)
                {
                    if (!outer.Opened.Contains(obj))
                    {
                        outer.Opened.Add(obj);
                    }
                    int index = obj.Writers.IndexOf(this);
                    if (index >= 0)
                    {
                        obj.Writers[index] = outer;
                    }
                }
                return;
            }
            foreach (DBObject obj in Opened)
            {
                obj.Writers.RemoveAll(t => t == this);
            }
            foreach (DBObject obj in Changed.Where(o => !Created.Contains(o) && o.database != null).ToList())
            {
                obj.OnModified();
            }
        }

        public virtual void Abort()
        {
            if (!IsActive)
            {
                return;
            }
            End();
            foreach (DBObject obj in Opened)
            {
                obj.Writers.RemoveAll(t => t == this);
            }
            for (int i = Created.Count - 1; i >= 0; i--)
            {
                Database.RemoveObject(Created[i]);
            }
            foreach (var pair in snapshots)
            {
                pair.Value.Restore(pair.Key);
            }
        }

        private void End()
        {
            IsActive = false;
            Database.Transactions.Remove(this);
        }

        protected override void DeleteUnmanagedObject()
        {
            Abort();
        }

        /// <summary>An object's fields, erase flag and owner as they were.</summary>
        private sealed class Snapshot
        {
            private readonly DwgFiler fields;
            private readonly bool erased;
            private readonly ObjectId owner;

            public Snapshot(DBObject obj)
            {
                fields = obj.FileOut(DwgFilerType.UndoFiler);
                erased = obj.IsErased;
                owner = obj.ownerId;
            }

            public void Restore(DBObject obj)
            {
                obj.FileIn(fields);
                obj.SetErased(erased);
                obj.ownerId = owner;
            }
        }
    }

    public class OpenCloseTransaction : Transaction
    {
        internal OpenCloseTransaction(Database database)
            : base(database)
        {
        }
    }
}
