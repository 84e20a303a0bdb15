/*
 * Geometry and style helpers for multileaders. Content extents join the content geometry with the
 * extents of visible, non-empty block attributes, which are read through the given open-close
 * transaction or else the database's top transaction. ChangeStyle swaps the style and keeps the
 * first leader line's endpoints by removing that leader and rebuilding it.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Vellara.Exceptions;
using Vellara.Wrappers.AutoCAD;

namespace Vellara
{
    static class MLeaderExtensions
    {
        public static Extents3d GetMLeaderBlockContentExtents(this IMLeaderWrapper ml, IOpenCloseTransactionWrapper openCloseTransaction = null)
        {
            if (ml == null)
            {
                throw new ArgumentNullException("ml");
            }

            var extents = ml.GetContentGeomExtents();

            // When no attribute contributes, the helper returns default extents with both corners
            // at the origin, so that case is skipped rather than stretching the box to the origin.
            var extentsAttributes = GetMLeaderAttributesExtents(ml, openCloseTransaction);
            if (extentsAttributes.MinPoint != Point3d.Origin || extentsAttributes.MaxPoint != Point3d.Origin)
            {
                extents.AddExtents(extentsAttributes);
            }

            return extents;
        }

        private static Extents3d GetMLeaderAttributesExtents(this IMLeaderWrapper ml, IOpenCloseTransactionWrapper openCloseTransaction = null)
        {
            if (ml == null)
            {
                throw new ArgumentNullException("ml");
            }
            if (ml.Database == null)
            {
                throw new NullMemberException("Database");
            }

            // An explicit open-close transaction takes priority; without one, a top transaction
            // must be active.
            var trOrOct = openCloseTransaction ?? ml.Database.TransactionManager.TopTransaction;
            if (trOrOct == null)
            {
                throw new NullVariableException("trOrOct");
            }

            var extents = new Extents3d();

            var blockTableRecordId = ml.BlockContentId;
            // The first attribute found replaces the default extents instead of being added to
            // them, because adding it to the origin-based default would pull the box toward the
            // origin.
            var firstAttributeId = true;

            // Walks the entity ids of the block definition used as content and considers only
            // visible attribute definitions.
            foreach (var id in (IBlockTableRecordWrapper)trOrOct.GetObject(blockTableRecordId, OpenMode.ForRead, false))
            {
                var attdef = trOrOct.GetObject(id, OpenMode.ForRead, false) as IAttributeDefinitionWrapper;
                if (attdef == null || attdef.Invisible)
                {
                    continue;
                }

                // The attribute built for this definition is disposed after use. Attributes with
                // empty text or no bounds add nothing.
                using (var attribute = ml.GetBlockAttribute(id))
                {
                    if (string.IsNullOrEmpty(attribute.TextString) || !attribute.Bounds.HasValue)
                    {
                        continue;
                    }

                    try
                    {
                        if (firstAttributeId)
                        {
                            extents = attribute.GeometricExtents;
                            firstAttributeId = false;
                        }
                        else
                        {
                            extents.AddExtents(attribute.GeometricExtents);
                        }
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception x)
                    {
                        // Attributes that report an uninitialized object are skipped; any other
                        // AutoCAD error is rethrown.
                        if (x.ErrorStatus != Autodesk.AutoCAD.Runtime.ErrorStatus.UninitializedObject)
                        {
                            throw;
                        }
                        continue;
                    }
                }
            }

            return extents;
        }

        public static void ChangeStyle(this IMLeaderWrapper mLeader, IMLeaderStyleWrapper mLeaderStyle)
        {
            if (mLeader == null)
            {
                throw new ArgumentNullException("mLeader");
            }
            if (mLeaderStyle == null)
            {
                throw new ArgumentNullException("mLeaderStyle");
            }

            var firstVertex = new Point3d();
            var lastVertex = new Point3d();
            var wasLeaderDrawn = false;

            if (mLeader.LeaderLineCount > 0)
            {
                firstVertex = mLeader.GetFirstVertex(0);
                lastVertex = mLeader.GetLastVertex(0);

                mLeader.RemoveLeader(0);

                wasLeaderDrawn = true;
            }

            mLeader.MLeaderStyle = mLeaderStyle.Id;

            if (wasLeaderDrawn)
            {
                // Dogleg is the style's length times its scale, negated when
                // MLeaderUtility.IsOnTheRight is false. For example, length 2 and scale 50 give
                // 100, or -100, which puts the block 100 units right or left of the last vertex
                // along X.
                var dogleg = mLeaderStyle.DoglegLength*mLeaderStyle.Scale;
                if (!MLeaderUtility.IsOnTheRight(firstVertex, lastVertex))
                {
                    dogleg *= -1;
                }

                mLeader.BlockPosition = lastVertex.Add(Vector3d.XAxis*dogleg);
                mLeader.DoglegLength = dogleg;

                var leaderLineIndex = mLeader.AddLeaderLine(mLeader.AddLeader());
                mLeader.AddFirstVertex(leaderLineIndex, firstVertex);
                mLeader.AddLastVertex(leaderLineIndex, lastVertex);
            }
        }
    }
}
