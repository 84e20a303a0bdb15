/*
 * Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.Database, written from the add-in's callers: an
 * in-memory drawing of objects with handles. new Database(true, …) holds what a new drawing holds (block table
 * with *Model_Space and *Paper_Space, layer 0, linetypes ByBlock/ByLayer/Continuous, text style and dimension
 * style Standard, regapp ACAD, the named objects dictionary with ACAD_MLEADERSTYLE and ACAD_TABLESTYLE);
 * new Database(false, …) is empty until ReadDwgFile. Files, cloning, purge and linetype files are in
 * DatabaseIO.cs and DeepClone.cs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed partial class Database : RXObject
    {
        internal readonly Dictionary<long, DBObject> Objects = new Dictionary<long, DBObject>();
        internal readonly List<Transaction> Transactions = new List<Transaction>();
        internal TransactionManager transactionManager;
        private long handseed = 1;
        private ObjectId modelSpaceId, paperSpaceId;

        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            new TransactionManager(this);
            Extmin = Pextmin = new Point3d(1e20, 1e20, 1e20);
            Extmax = Pextmax = new Point3d(-1e20, -1e20, -1e20);
            if (buildDefaultDrawing)
            {
                BuildDefaultDrawing();
            }
        }

        public TransactionManager TransactionManager => transactionManager;

        public ObjectId BlockTableId { get; private set; }
        public ObjectId LayerTableId { get; private set; }
        public ObjectId LinetypeTableId { get; private set; }
        public ObjectId TextStyleTableId { get; private set; }
        public ObjectId DimStyleTableId { get; private set; }
        public ObjectId RegAppTableId { get; private set; }
        internal ObjectId ViewTableId { get; private set; }
        public ObjectId NamedObjectsDictionaryId { get; private set; }

        public ObjectId MLeaderStyleDictionaryId => NamedObjectsEntry("ACAD_MLEADERSTYLE");

        public ObjectId TableStyleDictionaryId => NamedObjectsEntry("ACAD_TABLESTYLE");

        public ObjectId CurrentSpaceId => TileMode ? modelSpaceId : paperSpaceId;

        public bool TileMode { get; set; } = true;

        /// <summary>Current layer (CLAYER), text style (TEXTSTYLE), dimension style (DIMSTYLE), linetype (CELTYPE).</summary>
        internal ObjectId Clayer { get; set; }
        public ObjectId Textstyle { get; set; }
        internal ObjectId Dimstyle { get; set; }
        internal ObjectId Celtype { get; set; }

        public Point3d Extmin { get; private set; }
        public Point3d Extmax { get; private set; }
        public Point3d Pextmin { get; private set; }
        public Point3d Pextmax { get; private set; }

        public int ApproxNumObjects => Objects.Count;

        public string Filename { get; private set; } = "";

        public DatabaseSummaryInfo SummaryInfo { get; set; } = new DatabaseSummaryInfo();

        public event DatabaseIOEventHandler BeginSave;
        public event IdMappingEventHandler BeginDeepClone;

        // ---- ids and handles ----

        public bool TryGetObjectId(Handle objHandle, out ObjectId id)
        {
            id = Objects.TryGetValue(objHandle.Value, out DBObject obj) ? obj.ObjectId : ObjectId.Null;
            return !id.IsNull;
        }

        /// <summary>
        /// The createIfNotFound and identifier arguments are ignored here, so an unknown handle
        /// always throws eUnknownHandle. AutoCAD, when createIfNotFound is true, returns a new id
        /// for the handle instead.
        /// </summary>
        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            if (TryGetObjectId(objHandle, out ObjectId id))
            {
                return id;
            }
            throw new Runtime.Exception(ErrorStatus.UnknownHandle);
        }

        /// <summary>Makes the object resident without an owner.</summary>
        public ObjectId AddDBObject(DBObject obj)
        {
            AddObject(obj, null);
            return obj.ObjectId;
        }

        /// <summary>Gives the object a handle and an owner; it is new in the top transaction (else the last open-close one), if any.</summary>
        internal void AddObject(DBObject obj, DBObject owner)
        {
            if (obj == null) throw new ArgumentNullException(nameof(obj));
            if (obj.database != null)
            {
                throw new Runtime.Exception(ErrorStatus.AlreadyInDb);
            }
            obj.database = this;
            obj.handle = handseed++;
            obj.ownerId = owner?.ObjectId ?? ObjectId.Null;
            Objects.Add(obj.handle, obj);
            Transaction top = transactionManager.TopTransaction ?? Transactions.LastOrDefault(t => t.IsActive);
            if (top != null)
            {
                top.Adopt(obj);
            }
            else
            {
                obj.FreeWrite = true;
            }
        }

        /// <summary>Registers an object read from a file under its own handle.</summary>
        internal void AddObject(DBObject obj, long handle)
        {
            obj.database = this;
            obj.handle = handle;
            Objects.Add(handle, obj);
            handseed = Math.Max(handseed, handle + 1);
        }

        /// <summary>Drops an object (new in an aborted transaction): its id is no longer valid.</summary>
        internal void RemoveObject(DBObject obj)
        {
            if (obj.database == this)
            {
                Objects.Remove(obj.handle);
                obj.database = null;
                obj.Writers.Clear();
            }
        }

        internal void OnBeginDeepClone(IdMapping map) => BeginDeepClone?.Invoke(this, new IdMappingEventArgs(map));

        internal T Get<T>(ObjectId id) where T : DBObject => id.IsValid && id.Database == this ? id.Object as T : null;

        internal IEnumerable<DBObject> LiveObjects => Objects.Values.Where(o => !o.IsErased).ToList();

        internal bool IsRegApp(string name) => Get<RegAppTable>(RegAppTableId)?.Has(name) ?? false;

        private ObjectId NamedObjectsEntry(string key)
        {
            DBDictionary nod = Get<DBDictionary>(NamedObjectsDictionaryId);
            return nod != null && nod.Contains(key) ? nod.GetAt(key) : ObjectId.Null;
        }

        // ---- the default drawing ----

        private void BuildDefaultDrawing()
        {
            BlockTableId = NewRoot(new BlockTable());
            LayerTableId = NewRoot(new LayerTable());
            LinetypeTableId = NewRoot(new LinetypeTable());
            TextStyleTableId = NewRoot(new TextStyleTable());
            DimStyleTableId = NewRoot(new DimStyleTable());
            RegAppTableId = NewRoot(new RegAppTable());
            ViewTableId = NewRoot(new ViewTable());
            NamedObjectsDictionaryId = NewRoot(new DBDictionary());

            modelSpaceId = AddRecord(BlockTableId, new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            paperSpaceId = AddRecord(BlockTableId, new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
            AddRecord(LinetypeTableId, new LinetypeTableRecord { Name = "ByBlock" });
            Celtype = AddRecord(LinetypeTableId, new LinetypeTableRecord { Name = "ByLayer" });
            ObjectId continuous = AddRecord(LinetypeTableId, new LinetypeTableRecord { Name = SymbolUtilityServices.LinetypeContinuousName, AsciiDescription = "Solid line" });
            Clayer = AddRecord(LayerTableId, new LayerTableRecord { Name = "0", Color = Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, 7), LinetypeObjectId = continuous });
            Textstyle = AddRecord(TextStyleTableId, new TextStyleTableRecord { Name = "Standard", FileName = "txt", XScale = 1.0 });
            Dimstyle = AddRecord(DimStyleTableId, new DimStyleTableRecord { Name = "Standard" });
            AddRecord(RegAppTableId, new RegAppTableRecord { Name = "ACAD" });
            // A new AutoCAD drawing's named objects dictionary holds more entries, such as groups
            // and layouts, than the two this stub adds.
            var nod = (DBDictionary)NamedObjectsDictionaryId.Object;
            nod.SetAt("ACAD_MLEADERSTYLE", new DBDictionary());
            nod.SetAt("ACAD_TABLESTYLE", new DBDictionary());
            foreach (DBObject obj in Objects.Values)
            {
                obj.FreeWrite = false;
            }
        }

        private ObjectId NewRoot(DBObject obj)
        {
            AddObject(obj, null);
            return obj.ObjectId;
        }

        private ObjectId AddRecord(ObjectId tableId, SymbolTableRecord record) => ((SymbolTable)tableId.Object).Add(record);

        // ---- header fields, written before the objects in a file ----

        internal void HeaderOut(DwgFiler filer)
        {
            filer.WriteInt64(handseed);
            foreach (ObjectId id in new[] { BlockTableId, LayerTableId, LinetypeTableId, TextStyleTableId, DimStyleTableId, RegAppTableId, ViewTableId, NamedObjectsDictionaryId, modelSpaceId, paperSpaceId, Clayer, Textstyle, Dimstyle, Celtype })
            {
                filer.WriteHardPointerId(id);
            }
            filer.WriteBoolean(TileMode);
            filer.WritePoint3d(Extmin);
            filer.WritePoint3d(Extmax);
            filer.WritePoint3d(Pextmin);
            filer.WritePoint3d(Pextmax);
            filer.WriteString(SummaryInfo.Title);
            var custom = SummaryInfo.CustomProperties;
            filer.WriteInt32(custom.Count);
            foreach (var pair in custom)
            {
                filer.WriteString(pair.Key);
                filer.WriteString(pair.Value);
            }
        }

        internal void HeaderIn(DwgFiler filer)
        {
            filer.Rewind();
            handseed = Math.Max(handseed, filer.ReadInt64());
            BlockTableId = filer.ReadHardPointerId();
            LayerTableId = filer.ReadHardPointerId();
            LinetypeTableId = filer.ReadHardPointerId();
            TextStyleTableId = filer.ReadHardPointerId();
            DimStyleTableId = filer.ReadHardPointerId();
            RegAppTableId = filer.ReadHardPointerId();
            ViewTableId = filer.ReadHardPointerId();
            NamedObjectsDictionaryId = filer.ReadHardPointerId();
            modelSpaceId = filer.ReadHardPointerId();
            paperSpaceId = filer.ReadHardPointerId();
            Clayer = filer.ReadHardPointerId();
            Textstyle = filer.ReadHardPointerId();
            Dimstyle = filer.ReadHardPointerId();
            Celtype = filer.ReadHardPointerId();
            TileMode = filer.ReadBoolean();
            Extmin = filer.ReadPoint3d();
            Extmax = filer.ReadPoint3d();
            Pextmin = filer.ReadPoint3d();
            Pextmax = filer.ReadPoint3d();
            string title = filer.ReadString();
            var custom = new List<KeyValuePair<string, string>>();
            int count = filer.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                custom.Add(new KeyValuePair<string, string>(filer.ReadString(), filer.ReadString()));
            }
            SummaryInfo = new DatabaseSummaryInfo(title, custom);
        }

        /// <summary>Recomputes Extmin/Extmax (model space) and Pextmin/Pextmax (paper space) from the entities' extents.</summary>
        public void UpdateExt(bool doBestFit)
        {
            Extents3d? model = SpaceExtents(modelSpaceId), paper = SpaceExtents(paperSpaceId);
            if (model.HasValue)
            {
                Extmin = model.Value.MinPoint;
                Extmax = model.Value.MaxPoint;
            }
            if (paper.HasValue)
            {
                Pextmin = paper.Value.MinPoint;
                Pextmax = paper.Value.MaxPoint;
            }
        }

        private Extents3d? SpaceExtents(ObjectId spaceId)
        {
            BlockTableRecord space = Get<BlockTableRecord>(spaceId);
            Extents3d? result = null;
            foreach (ObjectId id in space?.EntityIds ?? new List<ObjectId>())
            {
                Extents3d? bounds = (id.Object as Entity)?.Bounds;
                if (id.IsValid && !id.IsErased && bounds.HasValue)
                {
                    result = Extents3d.Add(result, bounds.Value);
                }
            }
            return result;
        }

        /// <summary>Checks that each object's owner is in the database; nothing to fix in memory.</summary>
        public void Audit(bool fixErrors, bool echo)
        {
            foreach (DBObject obj in Objects.Values)
            {
                if (!obj.OwnerId.IsNull && !obj.OwnerId.IsValid && echo)
                {
                    Console.WriteLine(obj + ": owner not found");
                }
            }
        }
    }
}
