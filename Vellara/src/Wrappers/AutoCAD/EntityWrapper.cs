/*
 * Wraps any AutoCAD Entity so that its layer, colour, extents and geometry operations are reached
 * through wrapper types. Object ids and other entities are converted to and from their wrappers at
 * each call. The entity is the DBObject held by the base wrapper, cast on each access, and the
 * hatch, MText and MLeader wrappers build on this class.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Vellara.Wrappers.AutoCAD
{
    public class EntityWrapper : DBObjectWrapper, IEntityWrapper
    {
        /// <summary>
        /// Cast on every read. The constructor accepts only an Entity, so the held object is one.
        /// </summary>
        public Entity Entity => (Entity) DBObject;

        public IObjectIdWrapper LayerId
        {
            // Each read creates a new wrapper. The setter accepts only an ObjectIdWrapper and
            // stores its raw id.
            get => new ObjectIdWrapper(Entity.LayerId);
            set => Entity.LayerId = ((ObjectIdWrapper) value).Id;
        }

        public string Layer
        {
            get => Entity.Layer;
            set => Entity.Layer = value;
        }

        public Extents3d GeometricExtents
        {
            get => Entity.GeometricExtents;
        }

        public int ColorIndex
        {
            get => Entity.ColorIndex;
            set => Entity.ColorIndex = value;
        }

        /// <summary>
        /// Nullable, so callers must handle an entity that reports no bounds.
        /// </summary>
        public Extents3d? Bounds
        {
            get => Entity.Bounds;
        }

        public Color Color
        {
            get => Entity.Color;
            set => Entity.Color = value;
        }

        public void TransformBy(Matrix3d transform)
        {
            Entity.TransformBy(transform);
        }

        public void SetDatabaseDefaults()
        {
            Entity.SetDatabaseDefaults();
        }

        public void SetPropertiesFrom(IEntityWrapper otherEntity)
        {
            Entity.SetPropertiesFrom(((EntityWrapper) otherEntity).Entity);
        }

        public void Highlight(FullSubentityPath fullSubEntityPath, bool highlightAll)
        {
            Entity.Highlight(fullSubEntityPath, highlightAll);
        }

        public void IntersectWith(IEntityWrapper otherEntity, Intersect intersectType, Point3dCollection intersections)
        {
            // The two IntPtr.Zero arguments are the graphics-system markers and are left unset.
            // Any points found are appended to the caller's intersections collection.
            Entity.IntersectWith(((EntityWrapper) otherEntity).Entity, intersectType, intersections, IntPtr.Zero, IntPtr.Zero);
        }

        public IEnumerable<IDBObjectWrapper> Explode()
        {
            var entities = new DBObjectCollection();

            // Explode fills the collection with new objects and leaves this entity unchanged. The
            // new objects are not in any database until the caller adds them.
            Entity.Explode(entities);

            var wrappers = new List<IDBObjectWrapper>();
            foreach (DBObject entity in entities)
            {
                // Each piece is wrapped in collection order, so the returned list has the same
                // count and order as the native result.
                wrappers.Add(entity.CreateWrapper());
            }
            return wrappers;
        }

        public EntityWrapper(Entity entity) : base(entity)
        {
        }
    }
}
