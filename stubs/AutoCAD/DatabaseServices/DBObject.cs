/*
 * Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.DBObject, DBObjectCollection and ObjectErasedEventArgs,
 * written from the add-in's callers. Each database object is one managed instance, returned by every GetObject,
 * so handlers added to Modified/Erased in one transaction fire for changes made through later openings.
 *
 * Open state: an object outside any database is always writable; a database object is writable while a live
 * transaction has it open for write (GetObject ForWrite, UpgradeOpen), while it is new in a live transaction, or
 * when it was added to the database outside any transaction. Every change goes through AssertWriteEnabled()
 * (derived classes call it first in each setter/modifier): it throws eNotOpenForWrite otherwise, keeps a copy of
 * the object for the rollback of the transaction and marks the object modified (Modified fires when the
 * outermost transaction commits). Save/read, clone and rollback use the DwgOutFields/DwgInFields hooks (DwgFiler.cs).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public delegate void ObjectErasedEventHandler(object sender, ObjectErasedEventArgs e);

    public class ObjectErasedEventArgs : EventArgs
    {
        public ObjectErasedEventArgs(DBObject dbObject, bool erased)
        {
            DBObject = dbObject;
            Erased = erased;
        }

        public DBObject DBObject { get; }

        public bool Erased { get; }
    }

    public abstract class DBObject : Drawable, IDisposable
    {
        /// <summary>Non-zero while fields are filed in (read, clone, rollback): no open check, no change noted.</summary>
        [ThreadStatic]
        internal static int Filing;

        internal Database database;
        internal long handle;
        internal ObjectId ownerId;
        private bool erased;
        private List<TypedValue[]> xdata = new List<TypedValue[]>();

        /// <summary>Live transactions that have the object open for write (the last one opened it last).</summary>
        internal readonly List<Transaction> Writers = new List<Transaction>();

        /// <summary>Added to its database outside any transaction: writable without opening.</summary>
        internal bool FreeWrite;

        protected DBObject()
        {
        }

        public ObjectId ObjectId => database == null ? ObjectId.Null : new ObjectId(this);

        public ObjectId Id => ObjectId;

        public Handle Handle => new Handle(handle);

        public ObjectId OwnerId => ownerId;

        public Database Database => database;

        public bool IsPersistent => database != null;

        public bool IsErased => erased;

        public bool IsWriteEnabled => database == null || FreeWrite || Filing > 0 || Writers.Any(t => t.IsActive);

        /// <summary>Set by the host while it undoes a command.</summary>
        public bool IsUndoing { get; internal set; }

        public event EventHandler Modified;

        public event ObjectErasedEventHandler Erased;

        public void UpgradeOpen()
        {
            if (database == null || Writers.Any(t => t.IsActive))
            {
                return;
            }
            Transaction transaction = database.Transactions.LastOrDefault(t => t.IsActive && t.Opened.Contains(this))
                ?? database.TransactionManager.TopTransaction;
            if (transaction == null)
            {
                if (!FreeWrite)
                {
                    throw new Runtime.Exception(ErrorStatus.NoActiveTransactions);
                }
                return;
            }
            transaction.OpenForWrite(this);
        }

        public void DowngradeOpen()
        {
            Writers.RemoveAll(t => t.IsActive);
        }

        /// <summary>Throws eNotOpenForWrite unless the object may change; notes the change in its transaction.</summary>
        protected internal void AssertWriteEnabled()
        {
            if (Filing > 0 || database == null)
            {
                return;
            }
            if (!IsWriteEnabled)
            {
                throw new Runtime.Exception(ErrorStatus.NotOpenForWrite);
            }
            NoteChange();
        }

        /// <summary>Keeps the object's state for rollback and marks it modified, without the open check.</summary>
        internal void NoteChange()
        {
            if (Filing > 0 || database == null)
            {
                return;
            }
            Transaction last = Writers.LastOrDefault(t => t.IsActive);
            Transaction transaction = last is OpenCloseTransaction ? last : database.TransactionManager.TopTransaction ?? last;
            transaction?.NoteChange(this);
        }

        public void Erase() => Erase(true);

        public void Erase(bool erasing)
        {
            AssertWriteEnabled();
            if (erased == erasing)
            {
                return;
            }
            erased = erasing;
            var args = new ObjectErasedEventArgs(this, erasing);
            Erased?.Invoke(this, args);
        }

        /// <summary>Sets the flag without notification (rollback, redefinition of a block).</summary>
        internal void SetErased(bool value) => erased = value;

        internal void OnModified()
        {
            Modified?.Invoke(this, EventArgs.Empty);
        }

        // ---- xdata ----

        /// <summary>
        /// Get: all applications' xdata, or null. Set: each application named by a 1001 header in the buffer has its
        /// xdata replaced; a header alone removes that application's xdata; other applications keep theirs.
        /// </summary>
        public ResultBuffer XData
        {
            get => xdata.Count == 0 ? null : new ResultBuffer(xdata.SelectMany(g => g).ToArray());
            set
            {
                AssertWriteEnabled();
                TypedValue[] values = value?.AsArray() ?? new TypedValue[0];
                int i = 0;
                while (i < values.Length)
                {
                    if (values[i].TypeCode != (short)DxfCode.ExtendedDataRegAppName)
                    {
                        throw new Runtime.Exception(ErrorStatus.InvalidInput, "eBadDxfSequence");
                    }
                    int end = i + 1;
                    while (end < values.Length && values[end].TypeCode != (short)DxfCode.ExtendedDataRegAppName)
                    {
                        end++;
                    }
                    string app = Convert.ToString(values[i].Value);
                    if (database != null && !database.IsRegApp(app))
                    {
                        throw new Runtime.Exception(ErrorStatus.RegappIdNotFound);
                    }
                    int index = xdata.FindIndex(g => string.Equals((string)g[0].Value, app, StringComparison.OrdinalIgnoreCase));
                    if (index >= 0)
                    {
                        xdata.RemoveAt(index);
                    }
                    if (end - i > 1)
                    {
                        TypedValue[] group = values.Skip(i).Take(end - i).Select(v => v.Normalized()).ToArray();
                        if (index >= 0)
                        {
                            xdata.Insert(index, group);
                        }
                        else
                        {
                            xdata.Add(group);
                        }
                    }
                    i = end;
                }
            }
        }

        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            TypedValue[] group = xdata.FirstOrDefault(g => string.Equals((string)g[0].Value, applicationName, StringComparison.OrdinalIgnoreCase));
            return group == null ? null : new ResultBuffer(group);
        }

        internal bool HasXDataFor(string applicationName) => GetXDataForApplication(applicationName) != null;

        internal IEnumerable<string> XDataApplications => xdata.Select(g => (string)g[0].Value);

        // ---- filing ----

        /// <summary>Writes the object's fields; derived classes call base first, then write their own.</summary>
        public virtual void DwgOutFields(DwgFiler filer)
        {
            filer.WriteInt32(xdata.Count);
            foreach (TypedValue[] group in xdata)
            {
                filer.WriteTypedValues(group);
            }
        }

        /// <summary>Reads what DwgOutFields wrote, in the same order, assigning fields directly.</summary>
        public virtual void DwgInFields(DwgFiler filer)
        {
            var groups = new List<TypedValue[]>();
            int count = filer.ReadInt32();
            for (int g = 0; g < count; g++)
            {
                groups.Add(filer.ReadTypedValues());
            }
            xdata = groups;
        }

        internal DwgFiler FileOut(DwgFilerType type)
        {
            var filer = new DwgFiler(type);
            DwgOutFields(filer);
            return filer;
        }

        internal void FileIn(DwgFiler filer)
        {
            filer.Rewind();
            Filing++;
            try
            {
                DwgInFields(filer);
            }
            finally
            {
                Filing--;
            }
        }

        /// <summary>An empty instance of the same class (every class has a parameterless constructor, of any access).</summary>
        internal DBObject CreateEmpty() => (DBObject)Activator.CreateInstance(GetType(), true);

        /// <summary>A copy outside any database, with the same fields and xdata; it owns nothing.</summary>
        public virtual object Clone()
        {
            DBObject clone = CreateEmpty();
            DwgFiler filer = FileOut(DwgFilerType.CopyFiler);
            filer.MapIds((id, kind) => kind == DwgFiler.HardOwnership || kind == DwgFiler.SoftOwnership ? ObjectId.Null : id);
            clone.FileIn(filer);
            return clone;
        }

        /// <summary>
        /// Copies the object into ownerObject's database, owned by ownerObject, and records the pair in idMap; the objects
        /// it owns are cloned with it. Ids in the clone are translated when the whole clone operation ends.
        /// </summary>
        public virtual DBObject DeepClone(DBObject ownerObject, IdMapping idMap, bool isPrimary)
        {
            if (idMap == null) throw new ArgumentNullException(nameof(idMap));
            if (idMap.TryGetClone(ObjectId, out DBObject existing))
            {
                return existing;
            }
            Database destination = ownerObject?.Database ?? idMap.DestinationDatabase ?? database;
            DwgFiler filer = FileOut(DwgFilerType.DeepCloneFiler);
            DBObject clone = CreateEmpty();
            clone.FileIn(filer);
            destination.AddObject(clone, ownerObject);
            if (ownerObject != null && !idMap.IsClone(ownerObject))
            {
                DeepCloneMachinery.AttachToOwner(ownerObject, clone, this);
            }
            idMap.Add(new IdPair(ObjectId, clone.ObjectId, true, isPrimary, true));
            idMap.Clones.Add(clone);
            foreach (var entry in filer.Ids())
            {
                if ((entry.Key == DwgFiler.HardOwnership || entry.Key == DwgFiler.SoftOwnership) && entry.Value.IsValid && !entry.Value.IsErased)
                {
                    DeepCloneMachinery.CloneObject(entry.Value.Object, clone, idMap, false);
                }
            }
            return clone;
        }

        public RXClass GetRXClass() => RXObject.GetClass(GetType());

        /// <summary>Ends the use of this managed instance; the object itself stays in its database.</summary>
        public void Dispose()
        {
        }

        public override string ToString() => GetType().Name + " (" + Handle + ")";
    }
}
