/*
 * Stand-in for AutoCAD's ObjectIdCollection and DBObjectCollection (Autodesk.AutoCAD.DatabaseServices), written
 * from the add-in's callers: lists enumerated as ObjectId / DBObject (foreach with var gives the typed item),
 * usable in using statements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>The list behind both collections.</summary>
    public abstract class ListCollection<T> : DisposableWrapper, IList, IEnumerable<T>
    {
        /// <summary>
        /// The items sit in a managed list, where AutoCAD's own collections wrap native memory.
        /// </summary>
        private readonly List<T> items = new List<T>();

        public int Count => items.Count;

        public T this[int index]
        {
            get => items[index];
            set => items[index] = value;
        }

        public int Add(T value)
        {
            items.Add(value);
            return items.Count - 1;
        }

        public bool Contains(T value) => items.Contains(value);

        public int IndexOf(T value) => items.IndexOf(value);

        public void Remove(T value) => items.Remove(value);

        public void RemoveAt(int index) => items.RemoveAt(index);

        public void Clear() => items.Clear();

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();

        internal T[] ToArray() => items.ToArray();

        object IList.this[int index] { get => items[index]; set => items[index] = (T)value; }
        bool IList.IsReadOnly => false;
        bool IList.IsFixedSize => false;
        int IList.Add(object value) => Add((T)value);
        bool IList.Contains(object value) => value is T item && Contains(item);
        int IList.IndexOf(object value) => value is T item ? IndexOf(item) : -1;
        void IList.Insert(int index, object value) => items.Insert(index, (T)value);
        void IList.Remove(object value) => Remove((T)value);
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => this;
        void ICollection.CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
    }

    public class ObjectIdCollection : ListCollection<ObjectId>
    {
        public ObjectIdCollection()
        {
        }

        public ObjectIdCollection(ObjectId[] values)
        {
            foreach (ObjectId id in values ?? throw new ArgumentNullException(nameof(values)))
            {
                Add(id);
            }
        }
    }

    /// <summary>Objects outside the database (exploded entities, offset curves).</summary>
    public class DBObjectCollection : ListCollection<DBObject>
    {
    }
}
