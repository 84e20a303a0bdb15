/*
 * A value-type wrapper around an ObjectId that exposes the id's state, class and database through
 * wrapper types and opens the object it names. Equality, hashing and both operators defer to the
 * wrapped ObjectId, so two wrappers of the same id are equal. ToString formats the id for display.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    internal struct ObjectIdWrapper : IObjectIdWrapper
    {
        /// <summary>
        /// One shared wrapper of ObjectId.Null. It is boxed again on each read of Null, because
        /// that property returns the interface.
        /// </summary>
        private static readonly ObjectIdWrapper null_ = new ObjectIdWrapper(ObjectId.Null);

        public static IObjectIdWrapper Null
        {
            get { return null_; }
        }

        public ObjectId Id { get; }

        /// <summary>
        /// Null when the id belongs to no database; otherwise a new wrapper is created on each
        /// read.
        /// </summary>
        public IDatabaseWrapper Database => Id.Database != null ? new DatabaseWrapper(Id.Database) : null;
        public Handle Handle => Id.Handle;

        public bool IsEffectivelyErased => Id.IsEffectivelyErased;
        public bool IsErased => Id.IsErased;
        public bool IsNull => Id.IsNull;
        public bool IsResident => Id.IsResident;
        public bool IsValid => Id.IsValid;

        public IRXClassWrapper ObjectClass => new RxClassWrapper(Id.ObjectClass);

        public ObjectIdWrapper(ObjectId id)
        {
            Id = id;
        }

        private bool Equals(ObjectIdWrapper other)
        {
            return Id.Equals(other.Id);
        }

        /// <summary>
        /// Only a boxed ObjectIdWrapper can compare equal. Other IObjectIdWrapper implementations
        /// and null give false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj is ObjectIdWrapper)
            {
                var other = (ObjectIdWrapper) obj;

                return Equals(other);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public IDBObjectWrapper GetObject(OpenMode mode, bool openErased = false)
        {
            // ObjectId.GetObject opens through the database's top transaction. openErased allows
            // an erased object to be opened, and the result is wrapped to suit its type.
            return Id.GetObject(mode, openErased).CreateWrapper();
        }

        /// <summary>
        /// Used only when both operands are typed as the struct. Values held as IObjectIdWrapper
        /// compare by reference with ==, so call Equals on those.
        /// </summary>
        public static bool operator ==(ObjectIdWrapper left, ObjectIdWrapper right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ObjectIdWrapper left, ObjectIdWrapper right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            // A null id has no object class to report, so only its handle is printed. Otherwise
            // the class's DXF name follows, as in "handle, LINE".
            if (IsNull)
            {
                return $"{Handle}";
            }

            return $"{Handle}, {ObjectClass.DxfName}";
        }
    }
}
