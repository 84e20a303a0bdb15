/*
 * Stand-in for AutoCAD's deep-clone machinery (Autodesk.AutoCAD.DatabaseServices: IdMapping, IdPair,
 * DeepCloneType, DuplicateRecordCloning, IdMappingEventArgs/Handler, ObjectOverrule, Database.Insert,
 * WblockCloneObjects, DeepCloneObjects, Purge), written from the add-in's callers (CopyOverrule, Symbol,
 * MarkBlock, Balloon, Blocks, MigrationManager) and for the host's COPY command.
 *
 * A clone operation raises Database.BeginDeepClone on the destination, clones each primary object with
 * DBObject.DeepClone (or, when ObjectOverrules apply to it, with ObjectOverrule.DeepClone, whose base does the
 * object's own clone), the objects they own with them, then translates the ids in every clone: ids of cloned
 * objects become the clones' ids; within one database other ids stay; into another database a symbol table
 * record (layer, linetype, text style, block…) or a dictionary entry (multileader style…) is looked up by name in
 * the destination and cloned there when missing, other ids become null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DeepCloneType
    {
        Copy = 0,
        Explode = 1,
        Block = 2,
        XrefBind = 3,
        SymbolTableMerge = 4,
        Insert = 6,
        Wblock = 7,
        Objects = 8,
        XrefInsert = 9,
        InsertCopy = 10,
        WblockObjects = 11,
    }

    public enum DuplicateRecordCloning
    {
        NotApplicable = 0,
        Ignore = 1,
        Replace = 2,
        XrefMangleName = 3,
        MangleName = 4,
    }

    public struct IdPair
    {
        public IdPair(ObjectId key, ObjectId value, bool isCloned, bool isPrimary, bool isOwnerXlated)
        {
            Key = key;
            Value = value;
            IsCloned = isCloned;
            IsPrimary = isPrimary;
            IsOwnerXlated = isOwnerXlated;
        }

        public ObjectId Key { get; }
        public ObjectId Value { get; }
        public bool IsCloned { get; }
        public bool IsPrimary { get; }
        public bool IsOwnerXlated { get; }
    }

    public class IdMapping : DisposableWrapper, IEnumerable
    {
        private readonly Dictionary<ObjectId, IdPair> pairs = new Dictionary<ObjectId, IdPair>();
        private readonly List<ObjectId> order = new List<ObjectId>();

        /// <summary>The clones made in this operation (their ids still to translate, their owned lists not to extend).</summary>
        internal readonly HashSet<DBObject> Clones = new HashSet<DBObject>();
        internal readonly HashSet<DBObject> Translated = new HashSet<DBObject>();

        public DeepCloneType DeepCloneContext { get; internal set; } = DeepCloneType.Objects;

        internal DuplicateRecordCloning DuplicateRecordCloning { get; set; } = DuplicateRecordCloning.Ignore;

        internal Database OriginalDatabase { get; set; }

        internal Database DestinationDatabase { get; set; }

        public void Add(IdPair idPair)
        {
            if (!pairs.ContainsKey(idPair.Key))
            {
                order.Add(idPair.Key);
            }
            pairs[idPair.Key] = idPair;
        }

        internal bool Contains(ObjectId key) => pairs.ContainsKey(key);

        public IEnumerator GetEnumerator() => order.Select(k => pairs[k]).ToList().GetEnumerator();

        internal bool TryGetClone(ObjectId key, out DBObject clone)
        {
            clone = !key.IsNull && pairs.TryGetValue(key, out IdPair pair) && pair.IsCloned ? pair.Value.Object : null;
            return clone != null;
        }

        internal bool IsClone(DBObject obj) => Clones.Contains(obj);

        internal bool TryMap(ObjectId key, out ObjectId value)
        {
            value = !key.IsNull && pairs.TryGetValue(key, out IdPair pair) ? pair.Value : ObjectId.Null;
            return !value.IsNull;
        }
    }

    public delegate void IdMappingEventHandler(object sender, IdMappingEventArgs e);

    public class IdMappingEventArgs : EventArgs
    {
        public IdMappingEventArgs(IdMapping idMapping)
        {
            IdMapping = idMapping;
        }

        public IdMapping IdMapping { get; }
    }

    public abstract class ObjectOverrule : Overrule
    {
        /// <summary>The default: the next overrule that applies to the object, else the object's own DeepClone.</summary>
        public virtual DBObject DeepClone(DBObject dbObject, DBObject ownerObject, IdMapping idMap, bool isPrimary)
        {
            if (dbObject == null) throw new ArgumentNullException(nameof(dbObject));
            List<ObjectOverrule> overrules = GetOverrules<ObjectOverrule>(dbObject);
            int index = overrules.IndexOf(this);
            return index >= 0 && index + 1 < overrules.Count
                ? overrules[index + 1].DeepClone(dbObject, ownerObject, idMap, isPrimary)
                : dbObject.DeepClone(ownerObject, idMap, isPrimary);
        }
    }

    internal static class DeepCloneMachinery
    {
        /// <summary>Clones one object through the overrules that apply to it.</summary>
        internal static DBObject CloneObject(DBObject source, DBObject owner, IdMapping map, bool isPrimary)
        {
            if (map.TryGetClone(source.ObjectId, out DBObject existing))
            {
                return existing;
            }
            List<ObjectOverrule> overrules = Overrule.GetOverrules<ObjectOverrule>(source);
            return overrules.Count > 0 ? overrules[0].DeepClone(source, owner, map, isPrimary) : source.DeepClone(owner, map, isPrimary);
        }

        /// <summary>Puts a clone into a container that is not itself a clone of this operation.</summary>
        internal static void AttachToOwner(DBObject owner, DBObject clone, DBObject source)
        {
            switch (owner)
            {
                case BlockTableRecord block when clone is Entity entity:
                    block.Attach(entity);
                    break;
                case SymbolTable table when clone is SymbolTableRecord record:
                    table.Attach(record);
                    break;
                case DBDictionary dictionary:
                    dictionary.Attach((source.OwnerId.Object as DBDictionary)?.KeyOf(source.ObjectId) ?? ("*" + clone.Handle), clone);
                    break;
            }
        }

        /// <summary>Clones the primary objects into owner, then translates the ids of every clone.</summary>
        internal static void Run(IEnumerable<ObjectId> ids, DBObject owner, IdMapping map, bool deferTranslation)
        {
            map.DestinationDatabase.OnBeginDeepClone(map);
            foreach (ObjectId id in ids.ToList())
            {
                if (id.IsValid && !id.IsErased)
                {
                    CloneObject(id.Object, owner, map, true);
                }
            }
            if (!deferTranslation)
            {
                Translate(map);
            }
        }

        internal static void Translate(IdMapping map)
        {
            Database destination = map.DestinationDatabase;
            List<DBObject> pending;
            while ((pending = map.Clones.Where(c => !map.Translated.Contains(c)).ToList()).Count > 0)
            {
                foreach (DBObject clone in pending)
                {
                    map.Translated.Add(clone);
                    DwgFiler filer = clone.FileOut(DwgFilerType.DeepCloneFiler);
                    foreach (var entry in filer.Ids().ToList())
                    {
                        ObjectId id = entry.Value;
                        if (id.IsValid && id.Database != destination && !map.Contains(id))
                        {
                            CloneForeignReference(id.Object, map);
                        }
                    }
                    filer.MapIds((id, kind) =>
                    {
                        if (map.TryMap(id, out ObjectId mapped))
                        {
                            return mapped;
                        }
                        bool owned = kind == DwgFiler.HardOwnership || kind == DwgFiler.SoftOwnership;
                        return owned || id.Database != destination ? ObjectId.Null : id;
                    });
                    clone.FileIn(filer);
                }
            }
        }

        /// <summary>A record or dictionary entry of another database that a clone refers to: the destination's own, or a clone.</summary>
        private static void CloneForeignReference(DBObject source, IdMapping map)
        {
            Database destination = map.DestinationDatabase;
            if (source.IsErased)
            {
                return;
            }
            if (source is SymbolTableRecord record)
            {
                var table = (SymbolTable)record.TableIdIn(destination).Object;
                SymbolTableRecord existing = table.Lookup(record.Name);
                if (existing != null && map.DuplicateRecordCloning != DuplicateRecordCloning.Replace)
                {
                    map.Add(new IdPair(record.ObjectId, existing.ObjectId, false, false, true));
                    return;
                }
                CloneObject(record, table, map, false);
                return;
            }
            if (source.OwnerId.Object is DBDictionary sourceDictionary)
            {
                DBDictionary dictionary = EquivalentDictionary(sourceDictionary, destination);
                string key = sourceDictionary.KeyOf(source.ObjectId);
                if (dictionary == null || key == null)
                {
                    return;
                }
                if (dictionary.Contains(key))
                {
                    map.Add(new IdPair(source.ObjectId, dictionary.GetAt(key), false, false, true));
                    return;
                }
                CloneObject(source, dictionary, map, false);
            }
        }

        /// <summary>The dictionary at the same path of keys from the named objects dictionary, made when missing.</summary>
        private static DBDictionary EquivalentDictionary(DBDictionary source, Database destination)
        {
            var path = new List<string>();
            DBObject current = source;
            while (current.ObjectId != current.Database.NamedObjectsDictionaryId)
            {
                if (!(current.OwnerId.Object is DBDictionary parent))
                {
                    return null;
                }
                path.Insert(0, parent.KeyOf(current.ObjectId));
                current = parent;
            }
            var dictionary = (DBDictionary)destination.NamedObjectsDictionaryId.Object;
            foreach (string key in path)
            {
                if (!dictionary.Contains(key))
                {
                    var child = new DBDictionary();
                    destination.AddObject(child, dictionary);
                    dictionary.Attach(key, child);
                }
                dictionary = (DBDictionary)dictionary.GetAt(key).Object;
            }
            return dictionary;
        }
    }

    public sealed partial class Database
    {
        /// <summary>
        /// Defines (or redefines) the block blockName from the entities of the source's model space, with the
        /// records and styles they use (those of the same name here are kept); returns the block's id.
        /// </summary>
        public ObjectId Insert(string blockName, Database dataBase, bool preserveSourceDatabase)
        {
            if (dataBase == null) throw new ArgumentNullException(nameof(dataBase));
            var blockTable = (BlockTable)BlockTableId.Object;
            var block = blockTable.Lookup(blockName) as BlockTableRecord;
            if (block != null)
            {
                block.EraseContents();
            }
            else
            {
                block = new BlockTableRecord { Name = blockName };
                AddObject(block, blockTable);
                blockTable.Attach(block);
            }
            var map = new IdMapping { DeepCloneContext = DeepCloneType.Insert, OriginalDatabase = dataBase, DestinationDatabase = this };
            var source = (BlockTableRecord)SymbolUtilityServices.GetBlockModelSpaceId(dataBase).Object;
            DeepCloneMachinery.Run(source.Cast<ObjectId>(), block, map, false);
            return block.ObjectId;
        }

        /// <summary>Clones objects of this database into owner (in another database).</summary>
        public void WblockCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping, DuplicateRecordCloning cloning, bool deferTranslation)
        {
            if (identifiers == null) throw new ArgumentNullException(nameof(identifiers));
            if (mapping == null) throw new ArgumentNullException(nameof(mapping));
            DBObject owner = id.IsValid ? id.Object : throw new Runtime.Exception(ErrorStatus.NullObjectId);
            mapping.DeepCloneContext = DeepCloneType.WblockObjects;
            mapping.DuplicateRecordCloning = cloning;
            mapping.OriginalDatabase = this;
            mapping.DestinationDatabase = owner.Database;
            DeepCloneMachinery.Run(identifiers, owner, mapping, deferTranslation);
        }

        /// <summary>Clones objects within this database (the host's COPY command: the context is Copy).</summary>
        public void DeepCloneObjects(ObjectIdCollection objectIds, ObjectId owner, IdMapping idMap, bool deferXlation)
        {
            if (objectIds == null) throw new ArgumentNullException(nameof(objectIds));
            if (idMap == null) throw new ArgumentNullException(nameof(idMap));
            DBObject ownerObject = owner.IsValid ? owner.Object : throw new Runtime.Exception(ErrorStatus.NullObjectId);
            idMap.DeepCloneContext = DeepCloneType.Copy;
            idMap.OriginalDatabase = this;
            idMap.DestinationDatabase = this;
            DeepCloneMachinery.Run(objectIds, ownerObject, idMap, deferXlation);
        }

        /// <summary>Removes from ids those still referenced by an object of the drawing (or needed by every drawing).</summary>
        public void Purge(ObjectIdCollection ids)
        {
            if (ids == null) throw new ArgumentNullException(nameof(ids));
            var referenced = new HashSet<ObjectId>
            {
                modelSpaceId, paperSpaceId, Clayer, Textstyle, Dimstyle, Celtype,
                SymbolUtilityServices.GetLayerZeroId(this), SymbolUtilityServices.GetLinetypeByBlockId(this),
                SymbolUtilityServices.GetLinetypeByLayerId(this), SymbolUtilityServices.GetLinetypeContinuousId(this),
            };
            var regApps = (RegAppTable)RegAppTableId.Object;
            foreach (DBObject obj in LiveObjects)
            {
                foreach (var entry in obj.FileOut(DwgFilerType.PurgeFiler).Ids())
                {
                    if (entry.Key == DwgFiler.HardPointer || entry.Key == DwgFiler.SoftPointer)
                    {
                        referenced.Add(entry.Value);
                    }
                }
                foreach (string app in obj.XDataApplications)
                {
                    SymbolTableRecord regApp = regApps.Lookup(app);
                    if (regApp != null)
                    {
                        referenced.Add(regApp.ObjectId);
                    }
                }
            }
            foreach (ObjectId id in ids.ToArray())
            {
                if (referenced.Contains(id))
                {
                    ids.Remove(id);
                }
            }
        }
    }
}
