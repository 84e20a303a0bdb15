// Stands in for AutoCAD's API (Autodesk.AutoCAD.DatabaseServices.BlockReference and AttributeCollection): an
// insert of a block definition (Position, Rotation about Normal, ScaleFactors → BlockTransform) owning its
// attribute references, which move with it; Explode gives transformed copies of the block's entities.
// Written from the add-in's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>The attribute references owned by a block reference.</summary>
    public class AttributeCollection : IEnumerable
    {
        private readonly BlockReference owner;
        internal List<ObjectId> Ids = new List<ObjectId>();

        internal AttributeCollection(BlockReference owner)
        {
            this.owner = owner;
        }

        public int Count => Live().Count;

        public ObjectId this[int index] => Live()[index];

        /// <summary>Makes the attribute a database object owned by the (resident, write-open) block reference.</summary>
        public ObjectId AppendAttribute(AttributeReference attributeReference)
        {
            if (attributeReference == null)
            {
                throw new ArgumentNullException(nameof(attributeReference));
            }
            owner.AssertWriteEnabled();
            if (owner.Database == null)
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable);
            }
            owner.Database.AddObject(attributeReference, owner);
            Ids.Add(attributeReference.ObjectId);
            return attributeReference.ObjectId;
        }

        private List<ObjectId> Live() => Ids.FindAll(id => !id.IsErased);

        public IEnumerator GetEnumerator() => Live().GetEnumerator();
    }

    public class BlockReference : Entity
    {
        private Point3d position;
        private double rotation;
        private Scale3d scaleFactors = new Scale3d(1);
        private Vector3d normal = Vector3d.ZAxis;
        private ObjectId blockTableRecord;
        private AttributeCollection attributes;

        internal BlockReference()
            : this(Point3d.Origin, ObjectId.Null)
        {
        }

        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            this.position = position;
            this.blockTableRecord = blockTableRecord;
            attributes = new AttributeCollection(this);
        }

        public Point3d Position
        {
            get => position;
            set { AssertWriteEnabled(); position = value; }
        }

        public double Rotation
        {
            get => rotation;
            set { AssertWriteEnabled(); rotation = value; }
        }

        public Scale3d ScaleFactors
        {
            get => scaleFactors;
            set { AssertWriteEnabled(); scaleFactors = value; }
        }

        public Vector3d Normal
        {
            get => normal;
            set { AssertWriteEnabled(); normal = value.GetNormal(); }
        }

        public ObjectId BlockTableRecord
        {
            get => blockTableRecord;
            set { AssertWriteEnabled(); blockTableRecord = value; }
        }

        public AttributeCollection AttributeCollection => attributes;

        internal override ObjectId ReferencedBlockId => blockTableRecord;

        /// <summary>Name of the referenced block definition.</summary>
        public string Name => (blockTableRecord.Object as BlockTableRecord)?.Name ?? "";

        /// <summary>Displacement to Position · the plane of Normal · rotation in that plane · scaling by ScaleFactors.X.</summary>
        public Matrix3d BlockTransform
        {
            // Only ScaleFactors.X enters the transform, so the Y and Z factors have no effect
            // here. AutoCAD's BlockTransform scales each axis by its own factor.
            get => Matrix3d.Displacement(position.GetAsVector())
                * Matrix3d.PlaneToWorld(normal)
                * Matrix3d.Rotation(rotation, Vector3d.ZAxis, Point3d.Origin)
                * CurveGeometry.Scaling(scaleFactors.X);
            set
            {
                AssertWriteEnabled();
                SetTransform(value);
            }
        }

        private void SetTransform(Matrix3d value)
        {
            // The scale comes from the length of the X axis alone and is never negative, so
            // unequal or mirrored scaling in the matrix is lost. AutoCAD keeps separate, possibly
            // negative, X, Y and Z factors.
            var cs = value.CoordinateSystem3d;
            position = cs.Origin;
            double scale = Math.Sqrt(cs.Xaxis.LengthSqrd);
            scaleFactors = new Scale3d(scale);
            normal = cs.Zaxis.GetNormal();
            var x = cs.Xaxis;
            rotation = CurveGeometry.Normalize(Math.Atan2(x.DotProduct(CurveGeometry.OcsYAxis(normal)), x.DotProduct(CurveGeometry.OcsXAxis(normal))));
        }

        /// <summary>The block's entities (not its attribute definitions), copied and carried by BlockTransform.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            if (entitySet == null)
            {
                throw new ArgumentNullException(nameof(entitySet));
            }
            var transform = BlockTransform;
            foreach (var entity in BlockEntities())
            {
                // Attribute definitions are left out here, whereas AutoCAD's Explode returns the
                // block's attribute definitions along with its other entities.
                if (entity is AttributeDefinition)
                {
                    continue;
                }
                var copy = (Entity)entity.Clone();
                copy.TransformBy(transform);
                entitySet.Add(copy);
            }
        }

        private IEnumerable<Entity> BlockEntities()
        {
            if (blockTableRecord.Object is BlockTableRecord btr)
            {
                foreach (ObjectId id in btr)
                {
                    if (id.Object is Entity entity)
                    {
                        yield return entity;
                    }
                }
            }
        }

        /// <summary>The block's entities moved by BlockTransform, with the visible attributes.</summary>
        public override Extents3d GeometricExtents => ComputeExtents() ?? throw new Runtime.Exception(Runtime.ErrorStatus.InvalidExtents);

        internal Extents3d? ComputeExtents()
        {
            Extents3d? result = null;
            var transform = BlockTransform;
            foreach (var entity in BlockEntities())
            {
                if (entity is AttributeDefinition)
                {
                    continue;
                }
                var extents = entity.Bounds;
                if (extents.HasValue)
                {
                    var moved = extents.Value;
                    moved.TransformBy(transform);
                    result = Extents3d.Add(result, moved);
                }
            }
            foreach (var id in attributes.Ids)
            {
                if (!id.IsErased && id.Object is AttributeReference attribute && !attribute.Invisible)
                {
                    var extents = attribute.Bounds;
                    if (extents.HasValue)
                    {
                        result = Extents3d.Add(result, extents.Value);
                    }
                }
            }
            return result;
        }

        /// <summary>Moves the insert and its attributes.</summary>
        public override void TransformBy(Matrix3d transform)
        {
            AssertWriteEnabled();
            SetTransform(transform * BlockTransform);
            foreach (var id in attributes.Ids)
            {
                if (id.Object is AttributeReference attribute)
                {
                    Owned.Change(attribute, () => attribute.TransformBy(transform));
                }
            }
        }

        protected internal override bool SubWorldDraw(GraphicsInterface.WorldDraw wd)
        {
            var parts = new DBObjectCollection();
            Explode(parts);
            foreach (DBObject part in parts)
            {
                wd.Geometry.Draw(part);
            }
            foreach (var id in attributes.Ids)
            {
                if (!id.IsErased && id.Object is AttributeReference attribute && !attribute.Invisible)
                {
                    wd.Geometry.Draw(attribute);
                }
            }
            return true;
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WritePoint3d(position);
            filer.WriteDouble(rotation);
            filer.WriteScale3d(scaleFactors);
            filer.WriteVector3d(normal);
            filer.WriteHardPointerId(blockTableRecord);
            filer.WriteInt32(attributes.Ids.Count);
            foreach (var id in attributes.Ids)
            {
                filer.WriteHardOwnershipId(id);
            }
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            position = filer.ReadPoint3d();
            rotation = filer.ReadDouble();
            scaleFactors = filer.ReadScale3d();
            normal = filer.ReadVector3d();
            blockTableRecord = filer.ReadHardPointerId();
            var ids = new List<ObjectId>();
            for (int i = filer.ReadInt32(); i > 0; i--)
            {
                var id = filer.ReadHardOwnershipId();
                if (!id.IsNull)
                {
                    ids.Add(id);
                }
            }
            attributes.Ids = ids;
        }
    }
}
