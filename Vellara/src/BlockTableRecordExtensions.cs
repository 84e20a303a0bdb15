/*
 * Adds entities to a space, a block table record, inside the database's top transaction. Insert
 * places a bare block reference. InsertBlockRef places a uniformly scaled reference and then fills
 * its attributes through AddAttributes. CreateDonut draws a filled disc as a closed wide polyline.
 * Each method appends the new entity to the space and then registers it with the top transaction,
 * so a transaction must be active when any of them is called.
 */
using Autodesk.AutoCAD.Geometry;
using Vellara.Exceptions;
using Vellara.Wrappers.AutoCAD;
using System;
using System.Collections.Generic;

namespace Vellara
{
    internal static class BlockTableRecordExtensions
    {
        public static IBlockReferenceWrapper Insert(this IBlockTableRecordWrapper space,
            IBlockTableRecordWrapper blockTableRecord, Point3d position)
        {
            if (space == null)
                throw new ArgumentNullException("space");
            if (blockTableRecord == null)
                throw new ArgumentNullException("blockTableRecord");
            IBlockReferenceWrapper block = space.Database.NewBlockReference(position, blockTableRecord.Id);
            space.AppendEntity(block);
            if (space.Database == null)
                throw new NullMemberException("Database");
            if (space.Database.TransactionManager.TopTransaction == null)
                throw new NullMemberException("TopTransaction");
            // The reference keeps unit scale and gets no attribute references.
            space.Database.TransactionManager.TopTransaction.AddNewlyCreatedDBObject(block, true);
            return block;
        }

        /// <summary>
        /// Inserts a reference of the block, at that scale, with the attributes of its definition, valued from
        /// the dictionary by tag.
        /// </summary>
        public static IBlockReferenceWrapper InsertBlockRef(this IBlockTableRecordWrapper space,
            IObjectIdWrapper blockId, Point3d position, double scale, Dictionary<string, string> attributes)
        {
            if (space == null)
                throw new ArgumentNullException("space");
            if (blockId == null)
                throw new ArgumentNullException("blockId");
            if (space.Database == null)
                throw new NullMemberException("Database");
            if (space.Database.TransactionManager.TopTransaction == null)
                throw new NullMemberException("TopTransaction");
            IBlockReferenceWrapper block = space.Database.NewBlockReference(position, blockId);
            // One factor for all three axes, e.g. 2 gives (2, 2, 2).
            block.ScaleFactors = new Scale3d(scale);
            space.AppendEntity(block);
            space.Database.TransactionManager.TopTransaction.AddNewlyCreatedDBObject(block, true);
            // Attributes are added only after the reference is in the space and the transaction,
            // since AddAttributes appends and registers attribute objects on it.
            block.AddAttributes(attributes);
            return block;
        }

        public static IPolylineWrapper CreateDonut(this IBlockTableRecordWrapper space, Point3d position)
        {
            if (space == null)
                throw new ArgumentNullException("space");
            if (space.Database == null)
                throw new NullMemberException("Database");
            // The value held in bulge is passed as start and end width, while the bulge argument
            // is 1, a half circle per segment.
            IPolylineWrapper donut = space.Database.NewPolyline(4);
            double bulge = 0.5;
            // The two vertices lie 0.25 either side of position on X, so the two half circles form
            // a closed circle of radius 0.25; a width of 0.5 spans 0.25 on each side of that path,
            // giving a solid disc from radius 0 to 0.5. Only X and Y of position are used.
            donut.AddVertexAt(0, new Point2d(position.X + 0.25, position.Y), 1, bulge, bulge);
            donut.AddVertexAt(1, new Point2d(position.X - 0.25, position.Y), 1, bulge, bulge);
            donut.Closed = true;
            space.AppendEntity(donut);
            IDatabaseWrapper db = space.Database;
            if (db == null)
                throw new NullMemberException("db");
            if (db.TransactionManager.TopTransaction == null)
                throw new NullMemberException("TopTransaction");
            db.TransactionManager.TopTransaction.AddNewlyCreatedDBObject(donut, true);
            return donut;
        }
    }
}
