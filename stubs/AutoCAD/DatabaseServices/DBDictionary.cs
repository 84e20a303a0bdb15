/*
 * Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.DBDictionary and Xrecord, written
 * from the add-in's callers (the named objects dictionary "FERR" → add-in name → one Xrecord per setting, the
 * multileader style dictionary). Keys are case-insensitive; GetAt throws eKeyNotFound for a missing key; SetAt
 * (dictionary open for write) makes the object resident if it is not, owned by the dictionary, and replaces an
 * entry of the same key (the object it held is erased). Xrecord data is normalised like xdata (TypedValue.cs).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class DBDictionary : DBObject
    {
        private List<KeyValuePair<string, ObjectId>> entries = new List<KeyValuePair<string, ObjectId>>();

        private IEnumerable<KeyValuePair<string, ObjectId>> Live => entries.Where(e => e.Value.IsValid && !e.Value.IsErased);

        public bool Contains(string searchKey) => IndexOf(searchKey) >= 0;

        public ObjectId GetAt(string entryName)
        {
            int index = IndexOf(entryName);
            return index >= 0 ? entries[index].Value : throw new Runtime.Exception(ErrorStatus.KeyNotFound, entryName);
        }

        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            if (newValue == null) throw new ArgumentNullException(nameof(newValue));
            AssertWriteEnabled();
            if (newValue.Database == null)
            {
                Database.AddObject(newValue, this);
            }
            else
            {
                newValue.NoteChange();
                newValue.ownerId = ObjectId;
            }
            Put(searchKey, newValue);
            return newValue.ObjectId;
        }

        /// <summary>Adds an object that is already in this database (a clone) under the key; no open check.</summary>
        internal void Attach(string key, DBObject value)
        {
            NoteChange();
            Put(key, value);
        }

        private void Put(string key, DBObject value)
        {
            int index = entries.FindIndex(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase));
            if (index >= 0)
            {
                DBObject old = entries[index].Value.Object;
                if (old != null && old != value && old.Database != null && !old.IsErased)
                {
                    old.NoteChange();
                    old.SetErased(true);
                }
                entries[index] = new KeyValuePair<string, ObjectId>(key, value.ObjectId);
            }
            else
            {
                entries.Add(new KeyValuePair<string, ObjectId>(key, value.ObjectId));
            }
        }

        /// <summary>The key of an entry, or null.</summary>
        internal string KeyOf(ObjectId id) => Live.Where(e => e.Value == id).Select(e => e.Key).FirstOrDefault();

        private int IndexOf(string key) => entries.FindIndex(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase) && e.Value.IsValid && !e.Value.IsErased);

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteInt32(entries.Count);
            foreach (var entry in entries)
            {
                filer.WriteString(entry.Key);
                filer.WriteHardOwnershipId(entry.Value);
            }
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            int count = filer.ReadInt32();
            var list = new List<KeyValuePair<string, ObjectId>>();
            for (int i = 0; i < count; i++)
            {
                string key = filer.ReadString();
                ObjectId id = filer.ReadHardOwnershipId();
                if (!id.IsNull)
                {
                    list.Add(new KeyValuePair<string, ObjectId>(key, id));
                }
            }
            entries = list;
        }
    }

    public class Xrecord : DBObject
    {
        private TypedValue[] data = new TypedValue[0];

        public ResultBuffer Data
        {
            get => new ResultBuffer(data);
            set
            {
                AssertWriteEnabled();
                data = (value?.AsArray() ?? new TypedValue[0]).Select(v => v.Normalized()).ToArray();
            }
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteTypedValues(data);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            data = filer.ReadTypedValues();
        }
    }
}
