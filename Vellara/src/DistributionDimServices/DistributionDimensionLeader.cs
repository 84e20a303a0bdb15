using Vellara.Exceptions;
using Vellara.Wrappers.AutoCAD;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;

namespace Vellara.DistributionDimServices
{
    /// <summary>
    /// This leader links a distribution dimension to the entity it is attached to when the
    /// dimension line does not cross that entity: it goes from the nearest point of the entity
    /// to the intersection of the extended dimension line, where the circle is.
    /// </summary>
    class DistributionDimensionLeader : Annotation
    {
        private DistributionDimensionLeader(ILeaderWrapper leader) : base(leader)
        {
            customObjectType = CustomObjectType.DistributionDimensionLeader;
        }

        /// <summary>
        /// tests wether a DbObject is a distribution dimension leader
        /// </summary>
        /// <param name="dbObject">The DbObject to test</param>
        public static bool IsDistributionDimensionLeader(IDBObjectWrapper dbObject)
        {
            if (dbObject == null)
                throw new ArgumentNullException(nameof(dbObject));

            return dbObject.IsCustomObject<ILeaderWrapper>(CustomObjectType.DistributionDimensionLeader);
        }

        /// <summary>
        /// Creates a distribution dimension leader, in the space of the dimension and with its style.
        /// </summary>
        /// <param name="intersection">Intersection of the extended dimension line with the entity.</param>
        /// <param name="entity">The entity the dimension is attached to.</param>
        /// <param name="distributionDim">The distribution dimension.</param>
        public static IObjectIdWrapper Create(Point3d intersection, IEntityWrapper entity, DistributionDimension distributionDim)
        {
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));

            if (distributionDim == null)
                throw new ArgumentNullException(nameof(distributionDim));

            var dimension = distributionDim.RotatedDimension;
            var database = dimension.Database;
            if (database == null)
                throw new NullMemberException(nameof(dimension.Database));

            if (database.TransactionManager.TopTransaction == null)
                throw new NullMemberException(nameof(database.TransactionManager.TopTransaction));

            var leader = database.NewLeader();
            leader.SetDatabaseDefaults();
            // Same vertex order as DistributionDimension.UpdateLeaderVertices.
            leader.AppendVertex(entity.GetNearestPoint(intersection));
            leader.AppendVertex(intersection);
            leader.DimensionStyle = dimension.DimensionStyle;
            leader.LayerId = database.GetOrCreateLayer(UserSettingsManager.Instance.Settings.DistributionDimLayer);

            var owner = (IBlockTableRecordWrapper)dimension.OwnerId.GetObject(OpenMode.ForWrite);
            if (owner == null)
                throw new NullVariableException(nameof(owner));

            owner.AppendEntity(leader);
            database.TransactionManager.TopTransaction.AddNewlyCreatedDBObject(leader, true);

            DistributionDimensionLeader distributionDimLeader = new DistributionDimensionLeader(leader)
            {
                barId = distributionDim.BarId,
                mLeaderId = distributionDim.MLeaderId
            };
            distributionDimLeader.SaveStateToDrawing();

            return leader.Id;
        }
    }
}
