/*
 * Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.BlockTableRecord and DrawOrderTable, written from the
 * add-in's callers: a block (or model/paper space) holding entities. AppendEntity (block open for write) makes the
 * entity resident and owned by the block, with the database defaults for what it does not set; enumeration yields
 * the ids of the entities that are not erased; GetBlockReferenceIds finds the entities whose
 * Entity.ReferencedBlockId is this block (block references; not multileaders using it as content).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";

        private List<ObjectId> entities = new List<ObjectId>();
        private bool explodable = true;
        private ObjectId drawOrderTableId;

        public bool Explodable
        {
            get => explodable;
            set
            {
                AssertWriteEnabled();
                explodable = value;
            }
        }

        internal bool IsLayout => Name.StartsWith(ModelSpace, StringComparison.OrdinalIgnoreCase) || Name.StartsWith(PaperSpace, StringComparison.OrdinalIgnoreCase);

        /// <summary>The block's draw order table, made on first use.</summary>
        public ObjectId DrawOrderTableId
        {
            get
            {
                if (!drawOrderTableId.IsValid && Database != null)
                {
                    var table = new DrawOrderTable();
                    Database.AddObject(table, this);
                    table.FreeWrite = false;
                    drawOrderTableId = table.ObjectId;
                }
                return drawOrderTableId;
            }
        }

        internal List<ObjectId> EntityIds => entities;

        public ObjectId AppendEntity(Entity entity)
        {
            if (entity == null) throw new ArgumentNullException(nameof(entity));
            if (Database == null)
            {
                throw new Runtime.Exception(ErrorStatus.InvalidInput, "The block is not in a database.");
            }
            AssertWriteEnabled();
            Database.AddObject(entity, this);
            entities.Add(entity.ObjectId);
            entity.ApplyDefaults();
            entity.OnAppended();
            return entity.ObjectId;
        }

        /// <summary>Adds an entity that is already in this database (a clone); no open check.</summary>
        internal void Attach(Entity entity)
        {
            NoteChange();
            entities.Add(entity.ObjectId);
        }

        /// <summary>Erases the block's entities without notification (redefinition by Database.Insert).</summary>
        internal void EraseContents()
        {
            NoteChange();
            foreach (ObjectId id in entities.Where(id => id.IsValid))
            {
                id.Object.NoteChange();
                id.Object.SetErased(true);
            }
            entities = new List<ObjectId>();
        }

        public IEnumerator GetEnumerator() => entities.Where(id => id.IsValid && !id.IsErased).ToList().GetEnumerator();

        public ObjectIdCollection GetBlockReferenceIds(bool directOnly, bool forceValidity)
        {
            var result = new ObjectIdCollection();
            var blocks = new List<ObjectId> { ObjectId };
            for (int i = 0; i < blocks.Count; i++)
            {
                foreach (Entity entity in Database.LiveObjects.OfType<Entity>().Where(e => e.ReferencedBlockId == blocks[i]))
                {
                    if (!result.Contains(entity.ObjectId))
                    {
                        result.Add(entity.ObjectId);
                    }
                    if (!directOnly && entity.OwnerId.Object is BlockTableRecord owner && !owner.IsLayout && !blocks.Contains(owner.ObjectId))
                    {
                        blocks.Add(owner.ObjectId);
                    }
                }
            }
            return result;
        }

        internal override ObjectId TableIdIn(Database db) => db.BlockTableId;

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteBoolean(explodable);
            filer.WriteHardOwnershipId(drawOrderTableId);
            filer.WriteHardOwnershipIds(entities);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            explodable = filer.ReadBoolean();
            drawOrderTableId = filer.ReadHardOwnershipId();
            entities = filer.ReadHardOwnershipIds();
        }
    }

    /// <summary>The drawing order of a block's entities (first drawn first); entities not listed come after, in block order.</summary>
    public sealed class DrawOrderTable : DBObject
    {
        private List<ObjectId> order = new List<ObjectId>();

        public void MoveToBottom(ObjectIdCollection objectIds)
        {
            if (objectIds == null) throw new ArgumentNullException(nameof(objectIds));
            AssertWriteEnabled();
            List<ObjectId> full = GetFullDrawOrder().Cast<ObjectId>().ToList();
            List<ObjectId> moved = objectIds.Cast<ObjectId>().Where(full.Contains).ToList();
            order = moved.Concat(full.Where(id => !moved.Contains(id))).ToList();
        }

        internal ObjectIdCollection GetFullDrawOrder()
        {
            var block = OwnerId.Object as BlockTableRecord;
            List<ObjectId> contents = block?.Cast<ObjectId>().ToList() ?? new List<ObjectId>();
            return new ObjectIdCollection(order.Where(contents.Contains).Concat(contents.Where(id => !order.Contains(id))).ToArray());
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteInt32(order.Count);
            foreach (ObjectId id in order)
            {
                filer.WriteSoftPointerId(id);
            }
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            int count = filer.ReadInt32();
            var ids = new List<ObjectId>();
            for (int i = 0; i < count; i++)
            {
                ids.Add(filer.ReadSoftPointerId());
            }
            order = ids.Where(id => !id.IsNull).ToList();
        }
    }
}
