/*
 * Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.ObjectId, Handle and OpenMode,
 * written from the add-in's callers (ObjectIdCollection is in Collections.cs). An ObjectId designates the one managed instance of a database object;
 * ids are equal when they designate the same object. Handle.ToString() is upper-case hexadecimal without
 * prefix (AutoCADUtility reads it back with Convert.ToInt64(s, 16)).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead = 0,
        ForWrite = 1,
    }

    public struct Handle : IEquatable<Handle>
    {
        public Handle(long value)
        {
            Value = value;
        }

        public long Value { get; }

        public bool Equals(Handle other) => Value == other.Value;

        public override bool Equals(object obj) => obj is Handle other && Equals(other);

        public override int GetHashCode() => Value.GetHashCode();

        public static bool operator ==(Handle a, Handle b) => a.Value == b.Value;

        public static bool operator !=(Handle a, Handle b) => a.Value != b.Value;

        public override string ToString() => Value.ToString("X");
    }

    public struct ObjectId : IEquatable<ObjectId>
    {
        internal ObjectId(DBObject obj)
        {
            Object = obj;
        }

        public static ObjectId Null => default(ObjectId);

        /// <summary>The designated object (null for ObjectId.Null).</summary>
        internal DBObject Object { get; }

        public bool IsNull => Object == null;

        public Database Database => Object?.database;

        public Handle Handle => Object == null ? new Handle(0) : new Handle(Object.handle);

        /// <summary>Not null and still held by its database (objects dropped by an aborted transaction are not).</summary>
        public bool IsValid => Object != null && Object.database != null && !Object.database.IsDisposed;

        public bool IsResident => IsValid;

        /// <summary>Erased, or dropped from its database by an aborted transaction.</summary>
        public bool IsErased => Object != null && (Object.IsErased || Object.database == null);

        public bool IsEffectivelyErased
        {
            get
            {
                for (DBObject obj = Object; obj != null; obj = obj.ownerId.Object)
                {
                    if (obj.IsErased)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public RXClass ObjectClass => Object == null ? null : RXObject.GetClass(Object.GetType());

        /// <summary>Opens the object in its database's top transaction.</summary>
        public DBObject GetObject(OpenMode mode) => GetObject(mode, false);

        public DBObject GetObject(OpenMode mode, bool openErased)
        {
            if (Object == null)
            {
                throw new Runtime.Exception(ErrorStatus.NullObjectId);
            }
            Transaction top = Database?.TransactionManager.TopTransaction;
            if (top == null)
            {
                throw new Runtime.Exception(ErrorStatus.NoActiveTransactions);
            }
            return top.GetObject(this, mode, openErased);
        }

        public bool Equals(ObjectId other) => ReferenceEquals(Object, other.Object);

        public override bool Equals(object obj) => obj is ObjectId other && Equals(other);

        public override int GetHashCode() => Object == null ? 0 : System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(Object);

        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);

        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);

        public override string ToString() => "(" + Handle + ")";
    }
}
