using Vellara.Exceptions;
using Vellara.Wrappers.AutoCAD;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Linq;

namespace Vellara.DistributionDimServices
{
    /// <summary>
    /// This class extended the polyline class to represent a distribution dimension mark 
    /// frame.
    /// </summary>
    class DistributionDimensionMarkFrame : Annotation
    {
        private DistributionDimensionMarkFrame(IPolylineWrapper polyline): base(polyline)
        {
            customObjectType = CustomObjectType.DistributionDimensionMarkFrame;
        }

        /// <summary>
        /// tests wether a DbObject is a distribution dimension mark frame
        /// </summary>
        /// <param name="dbObject">The DbObject to test</param>
        public static bool IsDistributionDimensionMarkFrame(IDBObjectWrapper dbObject)
        {
            if (dbObject == null)
                throw new ArgumentNullException(nameof(dbObject));

            return dbObject.IsCustomObject<IPolylineWrapper>(CustomObjectType.DistributionDimensionMarkFrame);
        }

        /// <summary>
        /// Creates a distribution dimension mark frame.
        /// </summary>
        /// <param name="dimension">The dimension for which to create the mark frame.</param>
        /// <param name="distributionDim">The distribution dimension for which to create the mark frame</param>
        public static IObjectIdWrapper Create(IRotatedDimensionWrapper dimension, DistributionDimension distributionDim)
        {
            if (dimension == null)
                throw new ArgumentNullException(nameof(dimension));

            if (distributionDim == null)
                throw new ArgumentNullException(nameof(distributionDim));

            var (extents, rotation) = GetFirstLineExtentsAndRotation(dimension);

            // calculate center. Geometry extents are so far calculated in 
            // UCS coordinates. Transform to WCS first.
            var center = extents.GetCenter();
            center = center.TransformBy(Matrix3d.Rotation(rotation, Vector3d.ZAxis, extents.GetCenter()) * 
                Matrix3d.Displacement(dimension.DimBlockPosition.GetAsVector()));

            if (dimension.Database == null)
                throw new NullMemberException(nameof(dimension.Database));

            IPolylineWrapper polyline = dimension.Database.NewPolyline(4);
            
            // The if structure below is a rough job
            var vertices = GetVertices(dimension, center);

            for (int i = 0; i < vertices.Length; i++)
            {
                int bulge;
                if (i % 2 != 0)
                    bulge = 0;
                else
                    bulge = 1;

                polyline.AddVertexAt(i, vertices[i], bulge, 0.0, 0.0);
            }

            var trans = Matrix3d.Rotation(rotation, Vector3d.ZAxis, center);
            polyline.TransformBy(trans);

            
            polyline.Closed = true;

            if (UserSettingsManager.Instance.Settings.DistributionDimensionsMarkFrameLayer == null)
                throw new Exceptions.NullMemberException(nameof(UserSettingsManager.Instance.Settings.DistributionDimensionsMarkFrameLayer));
            
            polyline.LayerId = dimension.Database.GetOrCreateLayer(UserSettingsManager.Instance.Settings.
                DistributionDimensionsMarkFrameLayer);

            var owner = (IBlockTableRecordWrapper)dimension.OwnerId.GetObject(OpenMode.ForWrite);
            if (owner == null)
                throw new NullVariableException(nameof(owner));

            owner.AppendEntity(polyline);

            if (dimension.Database == null)
                throw new NullMemberException(nameof(dimension.Database));

            if (dimension.Database.TransactionManager.TopTransaction == null)
                throw new NullMemberException(nameof(dimension.Database.TransactionManager.TopTransaction));

            dimension.Database.TransactionManager.TopTransaction.AddNewlyCreatedDBObject(polyline, true);

            DistributionDimensionMarkFrame distributionDimMarkFrame = new DistributionDimensionMarkFrame(polyline)
            {
                barId = distributionDim.BarId,
                mLeaderId = distributionDim.MLeaderId
            };
            distributionDimMarkFrame.SaveStateToDrawing();

            return polyline.Id;
        }

        public static Point2d[] GetVertices (IRotatedDimensionWrapper dimension, Point3d centerInWCS)
        {
            if (dimension == null)
                throw new ArgumentNullException(nameof(dimension));

            var vertices = new Point2d[4];

            var (extents, rotation) = GetFirstLineExtentsAndRotation(dimension);

            if (dimension.Database == null)
                throw new NullMemberException(nameof(dimension.Database));

            var trans = Matrix3d.Rotation(rotation, Vector3d.ZAxis, centerInWCS);
            using (var plane = new Plane(Point3d.Origin, Vector3d.ZAxis))
            {
                Point2d points2d = centerInWCS.Convert2d(plane);

                extents.TransformBy(trans.Inverse());
                double sizeX = extents.GetSizeX();
                double sizeY = extents.GetSizeY();

                double deltaX = Math.Max(0, sizeX * 0.1 - sizeY / 2);
                double deltaY = sizeY * 0.1;

                vertices[0] = points2d + new Vector2d(sizeX / 2 + deltaX, -sizeY / 2 - deltaY);
                vertices[1] = points2d + new Vector2d(sizeX / 2 + deltaX, sizeY / 2 + deltaY);
                vertices[2] = points2d + new Vector2d(-sizeX / 2 - deltaX, sizeY / 2 + deltaY);
                vertices[3] = points2d + new Vector2d(-sizeX / 2 - deltaX, -sizeY / 2 - deltaY);
            }

            return vertices;
        }

        /// <summary>
        /// Calculates the center position of a dimension.
        /// </summary>
        public static Point3d CalculateCenterPositionFromDimension(IRotatedDimensionWrapper dimension, 
            IOpenCloseTransactionWrapper openCloseTransaction = null)
        {
            if (dimension == null)
                throw new ArgumentNullException(nameof(dimension));

            ITransactionWrapper transaction = openCloseTransaction;
            if (transaction == null)
            {
                if (dimension.Database == null)
                    throw new NullMemberException(nameof(dimension.Database));

                if (dimension.Database.TransactionManager.TopTransaction == null)
                    throw new NullMemberException(nameof(dimension.Database.TransactionManager.TopTransaction));

                transaction = dimension.Database.TransactionManager.TopTransaction;
            }

            var (extents, rotation) = GetFirstLineExtentsAndRotation(dimension, transaction);

            // calculate center. Geometry extents are so far calculated in 
            // UCS coordinates. Transform to WCS first.
            var center = extents.GetCenter();
            center = center.TransformBy(Matrix3d.Rotation(rotation, Vector3d.ZAxis, center) * 
                Matrix3d.Displacement(dimension.DimBlockPosition.GetAsVector()));

            return center;
        }

        /// <summary>
        /// Gets the extends and the rotation of the first line of the dimension content.
        /// </summary>
        private static (Extents3d extents, double rotation) GetFirstLineExtentsAndRotation(
            IRotatedDimensionWrapper dimension, ITransactionWrapper openCloseTransaction = null)
        {
            var transaction = openCloseTransaction;
            if (transaction == null)
            {
                if (dimension.Database == null)
                    throw new NullMemberException(nameof(dimension.Database));

                if (dimension.Database.TransactionManager.TopTransaction == null)
                    throw new NullMemberException(nameof(dimension.Database.TransactionManager.TopTransaction));

                transaction = dimension.Database.TransactionManager.TopTransaction;
            }

            // make sure, we have the right text object.
            var bt = (IBlockTableRecordWrapper)transaction.GetObject(dimension.DimBlockId, OpenMode.ForRead);

            var idsInDimBlock = bt.ItemsNotNull().Where(oi => oi.ObjectClass.DxfName == "MTEXT");
            
            // if an object is found of type mText, that means we don't have
            // a multiline (Normal Dimension), but a single line text.
            // Note: that first object is not neccessarily the mtext object.
            // There might be more than an mText.
            var mTextId = idsInDimBlock.FirstOrDefault();
            if (mTextId == null)
                throw new NullVariableException(nameof(mTextId));

            var mText = (IMTextWrapper)transaction.GetObject(mTextId, OpenMode.ForRead);

            if (idsInDimBlock.Count() == 2)
            {
                // in this case we have an object with line breaks, meaning we don't
                // need the fragments.
                return (mText.GeometricExtents, mText.Rotation);
            }
            else
            {
                // Calculate the expected center of the text in case
                // we do have line breaks. We only work with the first
                // fragment in that case and expand the geometric extents
                // to 2 lines
                var callbackData = new CallbackUserData();

                MTextFragmentCallback fragmentCallBack =
                    new MTextFragmentCallback(Callback);
                mText.ExplodeFragments(fragmentCallBack, callbackData);

                Extents3d extents = new Extents3d(callbackData.Location,
                    callbackData.Location + new Vector3d(callbackData.Extents.X, callbackData.Extents.Y, 0));

                var rotation = mText.Rotation;
                extents.TransformBy(Matrix3d.Rotation(rotation, Vector3d.ZAxis, extents.MinPoint));

                return (extents, rotation);
            }

            MTextFragmentCallbackStatus Callback(MTextFragment fragment, object userData)
            {
                if (userData == null)
                    throw new ArgumentNullException(nameof(userData));

                CallbackUserData curData = (CallbackUserData)userData;
                if (curData.IsFirstFragment)
                {
                    // Make sure we only save the first fragment
                    curData.Extents = fragment.Extents;
                    curData.Location = fragment.Location;
                    curData.IsFirstFragment = false;
                }

                return MTextFragmentCallbackStatus.Continue;
            }
        }

        /// <summary>
        /// Helper class for data passed to the MTextFragmentCallback's userData argument
        /// </summary>
        private class CallbackUserData
        {
            public Point2d Extents { get; set; }
            public Point3d Location { get; set; }
            public bool IsFirstFragment { get; set; } = true;
        }
    }
}
