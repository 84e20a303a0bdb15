using Vellara.Exceptions;
using Vellara.Wrappers.AutoCAD;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Linq;

namespace Vellara.DistributionDimServices
{
    /// <summary>
    /// This circle is used in distribution dimensions as a hook between dimension and containing 
    /// mleader.
    /// </summary>
    class DistributionDimensionCircle: Annotation
    {
        public DistributionDimensionCircle(ICircleWrapper circle) : base(circle)
        {
            customObjectType = CustomObjectType.DistributionDimensionCircle;
        }

        /// <summary>
        /// Calculates the intersection between an object and a dimension. It first extends the dimension
        /// dim line beyond its lines and then calculates the intersection.
        /// </summary>
        /// <param name="dimension">The dimension for which to calculate the intersection</param>
        /// <param name="entity">The entity which to intersect the dimension with.</param>
        public static (Point3d? intersection, bool inReverseOrder) CalculateIntersectionBetweenDimensionAndEntity(
            IRotatedDimensionWrapper dimension, IEntityWrapper entity)
        {
            if (dimension == null)
                throw new ArgumentNullException(nameof(dimension));

            if (entity == null)
                throw new ArgumentNullException(nameof(entity));

            // Calculate intersection between dimension and dim lines.
            Point3d? dim1Int = null;
            Point3d? dim2Int = null;

            Vector3d dirVec = Vector3d.XAxis.RotateBy(dimension.Rotation, dimension.Normal);

            using (var dimLine = new Line3d(dimension.DimLinePoint, dirVec))
            {
                var dimLineVec = dirVec.GetPerpendicularVector();

                using (var dimXLine1 = new Line3d(dimension.XLine1Point, dimLineVec))
                {
                    var intPts = dimXLine1.IntersectWith(dimLine);
                    if (intPts != null)
                        dim1Int = intPts[0];
                }

                using (var dimXLine2 = new Line3d(dimension.XLine2Point, dimLineVec))
                {
                    var intPts = dimXLine2.IntersectWith(dimLine);
                    if (intPts != null)
                        dim2Int = intPts[0];
                }
            }

            if (dim1Int != null && dim2Int != null)
            {
                // Handle hook in case of hooked bars pointing outwards.
                // get the original object out of the block reference.
                if (entity is IBlockReferenceWrapper blockReference)
                {
                    var entities = blockReference.Explode();
                    var curve = entities.OfType<ICurveWrapper>().FirstOrDefault();

                    // Remaining entities should be disposed
                    entities
                        .Where(e => e != curve)
                        .ToArray()
                        .ForEach(e => e?.Dispose());
                    if (curve == null)
                    {
                        return (null, false);
                    }
                    entity = curve;
                }

                if (dimension.Database == null)
                    throw new NullMemberException(nameof(dimension.Database));

                // Create dimension prolongation
                using (IEntityWrapper line = dimension.Database.NewLine(dim1Int.Value, dim2Int.Value))
                {
                    Point3dCollection intPts = new Point3dCollection();

                    // check whether entity and dim intersect. If that is the case we should
                    // make a hook pointing outwards.
                    bool inReverseOrder = false;
                    entity.IntersectWith(line, Intersect.OnBothOperands, intPts);
                    if (intPts.Count > 0)
                        inReverseOrder = true;

                    intPts.Clear();
                    entity.IntersectWith(line, Intersect.ExtendThis, intPts);
                    Point3d? intPt = null;
                    if (intPts.Count > 0)
                        intPt = intPts[0];

                    if (entity.Database == null)
                        entity.Dispose();

                    return (intPt, inReverseOrder);
                }
            }
            else
                return (null, false);
        }

        /// <summary>
        /// Creates a distribution dimension circle on the drawing.
        /// </summary>
        public static IObjectIdWrapper Create(Point3d center, DistributionDimension distributionDim)
        {
            if (distributionDim == null)
                throw new ArgumentNullException(nameof(distributionDim));

            var database = distributionDim.RotatedDimension.Database;

            if (DefaultsPaletteSet.PaletteControl.MainScale == Scale.Invalid)
            {
                throw new Exceptions.UserErrorException(Properties.Resources.TheMainScaleSpecifiedInThePaletteIsNotValid);
            }

            if (database == null)
                throw new NullVariableException(nameof(database));

            var circle = database.CreateCircle(center);

            DistributionDimensionCircle distributionDimCircle = new DistributionDimensionCircle(circle)
            {
                barId = distributionDim.BarId,
                mLeaderId = distributionDim.MLeaderId
            };
            distributionDimCircle.SaveStateToDrawing();

            return circle.Id;
        }

        /// <summary>
        /// tests wether a DbObject has a custom object, id for a distribution diim circle
        /// </summary>
        /// <param name="dbObject">DbObject to test</param>
        /// <returns>True if has it, false otherwise</returns>
        public static bool IsDistributionDimensionCircle(IDBObjectWrapper dbObject)
        {
            if (dbObject == null)
                throw new ArgumentNullException(nameof(dbObject));

            return dbObject.IsCustomObject<ICircleWrapper>(CustomObjectType.DistributionDimensionCircle);
        }
    }
}
