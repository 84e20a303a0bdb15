/*
 * Predicates on object ids, plus block insertion into a space. The two wrapper validity checks are
 * exact negations of each other: an id counts as usable only when it is valid and neither erased
 * nor effectively erased.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Vellara.Exceptions;
using Vellara.Wrappers.AutoCAD;

namespace Vellara
{
    internal static class ObjectIdExtensions
    {
        public static bool IsValidAndNotErased(this ObjectId id)
        {
            return id.IsValid && !id.IsErased && !id.IsEffectivelyErased;
        }

        public static bool IsValidAndNotErased(this IObjectIdWrapper id)
        {
            // The wrapper overload rejects null; the ObjectId overload takes a struct and needs no
            // check.
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }

            return id.IsValid && !id.IsErased && !id.IsEffectivelyErased;
        }

        public static bool IsInvalidOrErased(this IObjectIdWrapper id)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }

            return !id.IsValid || id.IsErased || id.IsEffectivelyErased;
        }

        /// <summary>
        /// Inserts a reference of the block in this space (model or paper space, or a block), at that scale,
        /// with the attributes of its definition.
        /// </summary>
        /// <returns>The id of the block reference.</returns>
        public static IObjectIdWrapper InsertBlock(this IObjectIdWrapper spaceId, IObjectIdWrapper blockId, Point3d position, double scale)
        {
            if (spaceId == null)
            {
                throw new ArgumentNullException("spaceId");
            }

            if (spaceId.Database == null)
            {
                throw new NullMemberException("spaceId.Database");
            }

            // Insertion works only inside an active top transaction; unlike the multileader
            // helpers, it takes no open-close transaction.
            ITransactionWrapper tr = spaceId.Database.TransactionManager.TopTransaction;
            if (tr == null)
            {
                throw new NullMemberException("TopTransaction");
            }

            // The space is opened for write so the new reference can be added, and the reference's
            // id is returned.
            IBlockTableRecordWrapper space = (IBlockTableRecordWrapper)tr.GetObject(spaceId, OpenMode.ForWrite);
            return space.InsertBlockRef(blockId, position, scale, null).Id;
        }
    }
}
