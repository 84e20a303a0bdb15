/*
 * Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.Entity (the base of every entity), written from the
 * add-in's callers: layer, colour, linetype, linetype scale,
 * SetDatabaseDefaults, SetPropertiesFrom, Highlight, extents, TransformBy, IntersectWith, Explode.
 * Names (Layer, Linetype) are looked up in the entity's database, or the working database while the entity is
 * not in one; an entity appended to a block gets the database's current layer and linetype unless it has its own,
 * looked up again by name when it comes from another database.
 *
 * Hooks for the entity classes (all virtual; the base throws, as for an entity with no geometry):
 *   GeometricExtents (Bounds is null when it throws), TransformBy(Matrix3d), IntersectWith(...), Explode(...);
 *   ReferencedBlockId: the block a block reference points to (BlockTableRecord.GetBlockReferenceIds);
 *   OnAppended(): called once the entity is in a block (after the base has set the defaults).
 * Drawing is Drawable.WorldDraw (GraphicsInterface).
 */
using System;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class Entity : DBObject
    {
        private ObjectId layerId, linetypeId;
        private string layerName, linetypeName;
        private Color color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        private double linetypeScale = 1.0;

        protected Entity()
        {
        }

        public ObjectId BlockId => OwnerId;

        public string Layer
        {
            get => layerId.IsValid ? ((SymbolTableRecord)layerId.Object).Name : layerName ?? "";
            set
            {
                AssertWriteEnabled();
                SetLayer(value);
            }
        }

        public ObjectId LayerId
        {
            get => layerId;
            set
            {
                AssertWriteEnabled();
                layerId = value;
                layerName = null;
            }
        }

        public Color Color
        {
            get => color;
            set
            {
                AssertWriteEnabled();
                color = value ?? throw new ArgumentNullException(nameof(value));
            }
        }

        public int ColorIndex
        {
            get => color.ColorIndex;
            set
            {
                AssertWriteEnabled();
                color = value == 256 ? Color.FromColorIndex(ColorMethod.ByLayer, 256)
                    : value == 0 ? Color.FromColorIndex(ColorMethod.ByBlock, 0)
                    : Color.FromColorIndex(ColorMethod.ByAci, (short)value);
            }
        }

        public string Linetype
        {
            get => linetypeId.IsValid ? ((SymbolTableRecord)linetypeId.Object).Name : linetypeName ?? "";
            set
            {
                AssertWriteEnabled();
                SetLinetype(value);
            }
        }

        public double LinetypeScale
        {
            get => linetypeScale;
            set
            {
                AssertWriteEnabled();
                linetypeScale = value;
            }
        }

        public void SetDatabaseDefaults() => SetDatabaseDefaults(Database ?? HostApplicationServices.WorkingDatabase);

        private void SetDatabaseDefaults(Database database)
        {
            AssertWriteEnabled();
            color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
            linetypeScale = 1.0;
            if (database != null)
            {
                layerId = database.Clayer;
                linetypeId = database.Celtype;
                layerName = linetypeName = null;
            }
        }

        public void SetPropertiesFrom(Entity entity)
        {
            if (entity == null) throw new ArgumentNullException(nameof(entity));
            AssertWriteEnabled();
            color = entity.color;
            linetypeScale = entity.linetypeScale;
            if (entity.Database == Database || Database == null)
            {
                layerId = entity.layerId;
                linetypeId = entity.linetypeId;
                layerName = entity.layerName;
                linetypeName = entity.linetypeName;
            }
            else
            {
                SetLayer(entity.Layer);
                SetLinetype(entity.Linetype);
            }
        }

        /// <summary>Nothing is on a screen here: highlighting changes nothing.</summary>
        public void Highlight(FullSubentityPath subId, bool highlightAll)
        {
        }

        public virtual Extents3d GeometricExtents => throw new Runtime.Exception(ErrorStatus.InvalidExtents);

        /// <summary>The extents, or null for an entity without any (empty text…).</summary>
        public Extents3d? Bounds
        {
            get
            {
                try
                {
                    return GeometricExtents;
                }
                catch (Runtime.Exception)
                {
                    return null;
                }
            }
        }

        public virtual void TransformBy(Matrix3d transform) => throw new Runtime.Exception(ErrorStatus.NotApplicable);

        public virtual void IntersectWith(Entity entityPointer, Intersect intersectType, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker)
            => throw new Runtime.Exception(ErrorStatus.NotApplicable);

        public virtual void Explode(DBObjectCollection entitySet) => throw new Runtime.Exception(ErrorStatus.NotApplicable);

        /// <summary>For a block reference: the block it inserts.</summary>
        internal virtual ObjectId ReferencedBlockId => ObjectId.Null;

        /// <summary>Called by AppendEntity once the entity is owned by the block, after the defaults are set.</summary>
        internal virtual void OnAppended()
        {
        }

        /// <summary>Sets the defaults the entity lacks and turns names into ids of its database.</summary>
        internal void ApplyDefaults()
        {
            Database db = Database;
            if (layerName != null || (layerId.IsValid && layerId.Database != db))
            {
                ObjectId found = FindRecord(db, db.LayerTableId, layerName ?? Layer);
                layerId = found.IsNull ? db.Clayer : found;
                layerName = null;
            }
            else if (!layerId.IsValid)
            {
                layerId = db.Clayer;
            }
            if (linetypeName != null || (linetypeId.IsValid && linetypeId.Database != db))
            {
                ObjectId found = FindRecord(db, db.LinetypeTableId, linetypeName ?? Linetype);
                linetypeId = found.IsNull ? db.Celtype : found;
                linetypeName = null;
            }
            else if (!linetypeId.IsValid)
            {
                linetypeId = db.Celtype;
            }
        }

        private void SetLayer(string name) => layerName = SetName(db => db.LayerTableId, name, ref layerId, "Layer ");

        private void SetLinetype(string name) => linetypeName = SetName(db => db.LinetypeTableId, name, ref linetypeId, "Linetype ");

        /// <summary>Finds the record in the entity's (or the working) database; with no database, keeps the name for later.</summary>
        private string SetName(Func<Database, ObjectId> table, string name, ref ObjectId id, string what)
        {
            Database db = Database ?? HostApplicationServices.WorkingDatabase;
            if (db == null)
            {
                id = ObjectId.Null;
                return name;
            }
            ObjectId found = FindRecord(db, table(db), name);
            id = found.IsNull ? throw new Runtime.Exception(ErrorStatus.KeyNotFound, what + name) : found;
            return null;
        }

        private static ObjectId FindRecord(Database db, ObjectId tableId, string name) =>
            (db.Get<SymbolTable>(tableId)?.Lookup(name))?.ObjectId ?? ObjectId.Null;

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteHardPointerId(layerId);
            filer.WriteString(layerName);
            filer.WriteHardPointerId(linetypeId);
            filer.WriteString(linetypeName);
            filer.WriteColor(color);
            filer.WriteDouble(linetypeScale);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            layerId = filer.ReadHardPointerId();
            layerName = filer.ReadString();
            linetypeId = filer.ReadHardPointerId();
            linetypeName = filer.ReadString();
            color = filer.ReadColor();
            linetypeScale = filer.ReadDouble();
        }
    }
}
