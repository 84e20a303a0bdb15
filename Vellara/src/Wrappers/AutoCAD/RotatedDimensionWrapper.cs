/*
 * Exposes an AutoCAD rotated dimension through IRotatedDimensionWrapper, forwarding each property
 * to the RotatedDimension cast from the DBObject held by EntityWrapper. The get-only members
 * report values the entity supplies, such as the measurement and the dimension block. The settable
 * members change the entity in place. ID-typed members convert between ObjectIdWrapper and
 * ObjectId at this boundary.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    internal class RotatedDimensionWrapper : EntityWrapper, IRotatedDimensionWrapper
    {
        public RotatedDimension RotatedDimension => (RotatedDimension)DBObject;

        public double Rotation
        {
            get { return RotatedDimension.Rotation; }
            set { RotatedDimension.Rotation = value; }
        }

        public Vector3d Normal => RotatedDimension.Normal;

        public Point3d XLine1Point
        {
            get { return RotatedDimension.XLine1Point; }
            set { RotatedDimension.XLine1Point = value; }
        }

        public Point3d XLine2Point
        {
            get { return RotatedDimension.XLine2Point; }
            set { RotatedDimension.XLine2Point = value; }
        }

        public double Measurement => RotatedDimension.Measurement;

        public string DimensionStyleName => RotatedDimension.DimensionStyleName;

        public Point3d DimLinePoint
        {
            get { return RotatedDimension.DimLinePoint; }
            set { RotatedDimension.DimLinePoint = value; }
        }

        public string DimensionText
        {
            get { return RotatedDimension.DimensionText; }
            set { RotatedDimension.DimensionText = value; }
        }

        public string Dimpost
        {
            get { return RotatedDimension.Dimpost; }
            set { RotatedDimension.Dimpost = value; }
        }

        public IObjectIdWrapper DimensionStyle
        {
            get { return new ObjectIdWrapper(RotatedDimension.DimensionStyle); }
            // Unwraps through a cast to ObjectIdWrapper. Any other IObjectIdWrapper implementation
            // fails with InvalidCastException, and a null value fails with NullReferenceException
            // when Id is read.
            set { RotatedDimension.DimensionStyle = ((ObjectIdWrapper)value).Id; }
        }

        public Point3d DimBlockPosition => RotatedDimension.DimBlockPosition;

        public IObjectIdWrapper DimBlockId => new ObjectIdWrapper(RotatedDimension.DimBlockId);

        public RotatedDimensionWrapper(RotatedDimension rotatedDimension) : base(rotatedDimension)
        {
        }
    }
}
