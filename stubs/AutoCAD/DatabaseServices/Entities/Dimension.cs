// Stands in for AutoCAD's API (Autodesk.AutoCAD.DatabaseServices.Dimension and RotatedDimension): a linear
// dimension measured along its Rotation, with its text (DimensionText, "<>" or "" = the measurement, Dimpost)
// and the anonymous block AutoCAD generates to show it (dimension and extension lines, one MText per text line;
// a "\X" puts the rest of the text under the dimension line). The block is made again when the dimension has
// changed and DimBlockId is read. Written from the add-in's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class Dimension : Entity
    {
        private string dimensionText = "";
        private string dimpost = "";
        private ObjectId dimensionStyle;
        private Vector3d normal = Vector3d.ZAxis;
        private ObjectId dimBlockId;
        // Handle of the dimension that made dimBlockId: a copy makes its own block.
        private long blockMaker;
        private bool blockIsCurrent;

        public string DimensionText
        {
            get => dimensionText;
            set { AssertWriteEnabled(); dimensionText = value ?? ""; Changed(); }
        }

        public string Dimpost
        {
            get => dimpost;
            set { AssertWriteEnabled(); dimpost = value ?? ""; Changed(); }
        }

        public ObjectId DimensionStyle
        {
            get => dimensionStyle;
            set { AssertWriteEnabled(); dimensionStyle = value; Changed(); }
        }

        public string DimensionStyleName => Style?.Name ?? "";

        public Vector3d Normal
        {
            get => normal;
            set { AssertWriteEnabled(); normal = value.GetNormal(); Changed(); }
        }

        public abstract double Measurement { get; }

        /// <summary>The generated block lies in the WCS.</summary>
        public Point3d DimBlockPosition => Point3d.Origin;

        /// <summary>The block showing the dimension, made (again) if the dimension changed since or the block is gone.</summary>
        public ObjectId DimBlockId
        {
            get
            {
                if ((!blockIsCurrent || !dimBlockId.IsValid || dimBlockId.IsErased) && Database != null)
                {
                    dimBlockId = Owned.WriteBlock(Database, blockMaker == handle ? dimBlockId : ObjectId.Null, "*D", BlockEntities());
                    blockMaker = handle;
                    blockIsCurrent = true;
                }
                return dimBlockId;
            }
        }

        protected void Changed() => blockIsCurrent = false;

        /// <summary>A dimension appended without a style takes the database's current one.</summary>
        internal override void OnAppended()
        {
            if (dimensionStyle.IsNull)
            {
                dimensionStyle = Database.Dimstyle;
            }
            blockIsCurrent = false;
        }

        private DimStyleTableRecord Style => dimensionStyle.Object as DimStyleTableRecord;

        /// <summary>Text height of the style (times its overall scale).</summary>
        protected double TextHeight
        {
            get
            {
                var style = Style;
                if (style == null)
                {
                    return 2.5;
                }
                return (style.Dimtxt > 0 ? style.Dimtxt : 2.5) * (style.Dimscale > 0 ? style.Dimscale : 1);
            }
        }

        /// <summary>The text shown: the measurement (times DIMLFAC, Dimpost applied) in place of "" or "&lt;&gt;".</summary>
        internal string DisplayedText
        {
            get
            {
                var style = Style;
                double value = Measurement * (style != null && style.Dimlfac != 0 ? style.Dimlfac : 1);
                int decimals = style != null ? Math.Max(0, Math.Min(8, style.Dimdec)) : 4;
                string measured = Math.Round(value, decimals).ToString(CultureInfo.InvariantCulture);
                if (dimpost.Contains("<>"))
                {
                    measured = dimpost.Replace("<>", measured);
                }
                if (dimensionText.Length == 0)
                {
                    return measured;
                }
                return dimensionText.Replace("<>", measured);
            }
        }

        /// <summary>The lines and texts of the dimension block.</summary>
        protected abstract List<Entity> BlockEntities();

        /// <summary>An MText of the dimension's text at <paramref name="location"/> (attachment middle center).</summary>
        protected MText NewText(string contents, Point3d location, double rotation)
        {
            var text = new MText();
            text.Contents = contents;
            text.Location = location;
            text.TextHeight = TextHeight;
            text.Rotation = rotation;
            text.Attachment = AttachmentPoint.MiddleCenter;
            text.SetNormal(normal);
            return text;
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteString(dimensionText);
            filer.WriteString(dimpost);
            filer.WriteHardPointerId(dimensionStyle);
            filer.WriteVector3d(normal);
            filer.WriteHardPointerId(dimBlockId);
            filer.WriteInt64(blockMaker);
        }

        /// <summary>A dimension read back (file, copy, rollback) makes its block again when asked for it.</summary>
        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            dimensionText = filer.ReadString();
            dimpost = filer.ReadString();
            dimensionStyle = filer.ReadHardPointerId();
            normal = filer.ReadVector3d();
            dimBlockId = filer.ReadHardPointerId();
            blockMaker = filer.ReadInt64();
            blockIsCurrent = false;
        }
    }

    public class RotatedDimension : Dimension
    {
        private Point3d xLine1Point;
        private Point3d xLine2Point;
        private Point3d dimLinePoint;
        private double rotation;

        public RotatedDimension()
        {
        }

        public Point3d XLine1Point
        {
            get => xLine1Point;
            set { AssertWriteEnabled(); xLine1Point = value; Changed(); }
        }

        public Point3d XLine2Point
        {
            get => xLine2Point;
            set { AssertWriteEnabled(); xLine2Point = value; Changed(); }
        }

        public Point3d DimLinePoint
        {
            get => dimLinePoint;
            set { AssertWriteEnabled(); dimLinePoint = value; Changed(); }
        }

        public double Rotation
        {
            get => rotation;
            set { AssertWriteEnabled(); rotation = value; Changed(); }
        }

        private Vector3d Direction => new Vector3d(Math.Cos(rotation), Math.Sin(rotation), 0);

        /// <summary>Distance between the extension line points along the dimension's direction.</summary>
        public override double Measurement => Math.Abs(xLine1Point.GetVectorTo(xLine2Point).DotProduct(Direction));

        /// <summary>Foot of an extension line point on the dimension line.</summary>
        private Point3d OnDimLine(Point3d p) => dimLinePoint + Direction * dimLinePoint.GetVectorTo(p).DotProduct(Direction);

        protected override List<Entity> BlockEntities()
        {
            var d1 = OnDimLine(xLine1Point);
            var d2 = OnDimLine(xLine2Point);
            var entities = new List<Entity> { new Line(d1, d2), new Line(xLine1Point, d1), new Line(xLine2Point, d2) };
            var up = new Vector3d(-Math.Sin(rotation), Math.Cos(rotation), 0);
            var middle = d1 + d1.GetVectorTo(d2) * 0.5;
            double h = TextHeight;
            string[] parts = DisplayedText.Split(new[] { "\\X" }, 2, StringSplitOptions.None);
            entities.Add(NewText(parts[0], middle + up * h, rotation));
            if (parts.Length == 2)
            {
                entities.Add(NewText(parts[1], middle + up * -h, rotation));
            }
            return entities;
        }

        public override Extents3d GeometricExtents => ComputeExtents() ?? throw new Runtime.Exception(Runtime.ErrorStatus.InvalidExtents);

        internal Extents3d? ComputeExtents()
        {
            Extents3d? result = null;
            foreach (var entity in BlockEntities())
            {
                var extents = entity.Bounds;
                if (extents.HasValue)
                {
                    result = Extents3d.Add(result, extents.Value);
                }
            }
            return result;
        }

        public override void TransformBy(Matrix3d transform)
        {
            AssertWriteEnabled();
            var x = Direction.TransformBy(transform);
            rotation = CurveGeometry.Normalize(Math.Atan2(x.Y, x.X));
            xLine1Point = xLine1Point.TransformBy(transform);
            xLine2Point = xLine2Point.TransformBy(transform);
            dimLinePoint = dimLinePoint.TransformBy(transform);
            Changed();
        }

        protected internal override bool SubWorldDraw(GraphicsInterface.WorldDraw wd)
        {
            foreach (var entity in BlockEntities())
            {
                wd.Geometry.Draw(entity);
            }
            return true;
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WritePoint3d(xLine1Point);
            filer.WritePoint3d(xLine2Point);
            filer.WritePoint3d(dimLinePoint);
            filer.WriteDouble(rotation);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            xLine1Point = filer.ReadPoint3d();
            xLine2Point = filer.ReadPoint3d();
            dimLinePoint = filer.ReadPoint3d();
            rotation = filer.ReadDouble();
        }
    }
}
