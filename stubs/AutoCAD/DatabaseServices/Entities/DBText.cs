// Stands in for AutoCAD's API (Autodesk.AutoCAD.DatabaseServices.DBText): single-line text with its justification
// (Justify, HorizontalMode/VerticalMode, AlignmentPoint → Position by AdjustAlignment) and a simple width model
// for its extents (each character is WidthOf × Height × WidthFactor wide). Written from the add-in's callers.
using System;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class DBText : Entity
    {
        /// <summary>Width of one character as a share of the text height (the stand-in's font model).</summary>
        internal const double WidthOf = 0.8;

        private string textString = "";
        private double height = 2.5;
        private Point3d position;
        private Point3d alignmentPoint;
        private TextHorizontalMode horizontalMode = TextHorizontalMode.TextLeft;
        private TextVerticalMode verticalMode = TextVerticalMode.TextBase;
        private double widthFactor = 1;
        private double rotation;
        private ObjectId textStyleId;
        private Vector3d normal = Vector3d.ZAxis;

        public DBText()
        {
        }

        public string TextString
        {
            get => textString;
            set { AssertWriteEnabled(); textString = value ?? ""; Align(); }
        }

        public double Height
        {
            get => height;
            set { AssertWriteEnabled(); height = value; Align(); }
        }

        public Point3d Position
        {
            get => position;
            set { AssertWriteEnabled(); position = value; }
        }

        public Point3d AlignmentPoint
        {
            get => alignmentPoint;
            set { AssertWriteEnabled(); alignmentPoint = value; Align(); }
        }

        public TextHorizontalMode HorizontalMode
        {
            get => horizontalMode;
            set { AssertWriteEnabled(); horizontalMode = value; }
        }

        public TextVerticalMode VerticalMode
        {
            get => verticalMode;
            set { AssertWriteEnabled(); verticalMode = value; }
        }

        public double WidthFactor
        {
            get => widthFactor;
            set { AssertWriteEnabled(); widthFactor = value; Align(); }
        }

        public double Rotation
        {
            get => rotation;
            set { AssertWriteEnabled(); rotation = value; Align(); }
        }

        public ObjectId TextStyleId
        {
            get => textStyleId;
            set { AssertWriteEnabled(); textStyleId = value; }
        }

        /// <summary>A text appended without a style takes the database's current one.</summary>
        internal override void OnAppended()
        {
            if (textStyleId.IsNull)
            {
                textStyleId = Database.Textstyle;
            }
        }

        /// <summary>The attachment matching the horizontal and vertical modes.</summary>
        public AttachmentPoint Justify
        {
            get
            {
                int column = horizontalMode == TextHorizontalMode.TextCenter || horizontalMode == TextHorizontalMode.TextMid ? 1
                    : horizontalMode == TextHorizontalMode.TextRight ? 2 : 0;
                switch (horizontalMode == TextHorizontalMode.TextMid ? TextVerticalMode.TextVerticalMid : verticalMode)
                {
                    case TextVerticalMode.TextTop: return (AttachmentPoint)(1 + column);
                    case TextVerticalMode.TextVerticalMid: return (AttachmentPoint)(4 + column);
                    case TextVerticalMode.TextBottom: return (AttachmentPoint)(7 + column);
                    default: return (AttachmentPoint)(10 + column);
                }
            }
            set
            {
                AssertWriteEnabled();
                int code = (int)value;
                int column = (code - 1) % 3;
                horizontalMode = column == 0 ? TextHorizontalMode.TextLeft : column == 1 ? TextHorizontalMode.TextCenter : TextHorizontalMode.TextRight;
                verticalMode = code <= 3 ? TextVerticalMode.TextTop : code <= 6 ? TextVerticalMode.TextVerticalMid
                    : code <= 9 ? TextVerticalMode.TextBottom : TextVerticalMode.TextBase;
            }
        }

        /// <summary>Computes Position from AlignmentPoint for any justification but left/base.</summary>
        public void AdjustAlignment(Database alternateDatabaseToUse)
        {
            // The database argument is ignored; AutoCAD uses it to find the text style of a text
            // that is not yet in a database, while here Position comes only from the width model
            // below.
            Align();
        }

        private bool IsLeftBase => horizontalMode == TextHorizontalMode.TextLeft && verticalMode == TextVerticalMode.TextBase;

        /// <summary>
        /// AutoCAD measures text with the glyphs of its style's font; this stub gives every
        /// character WidthOf × height × width factor, so "AB" at height 2.5 and factor 1 is 2 × 2.5
        /// × 0.8 = 4 wide, and alignment and extents follow from that.
        /// </summary>
        internal double TextWidth => textString.Length * height * widthFactor * WidthOf;

        private void Align()
        {
            if (IsLeftBase)
            {
                return;
            }
            // Aligned and fit text fall into the centred case here (half the width), whereas
            // AutoCAD spreads such text between Position and AlignmentPoint. Example: "AB", height
            // 2.5, TextRight with TextBase gives dx = 4 and dy = 0, so Position lies 4 units back
            // from AlignmentPoint along the rotation.
            double dx = horizontalMode == TextHorizontalMode.TextLeft ? 0
                : horizontalMode == TextHorizontalMode.TextRight ? TextWidth : TextWidth / 2;
            double dy = horizontalMode == TextHorizontalMode.TextMid || verticalMode == TextVerticalMode.TextVerticalMid ? height / 2
                : verticalMode == TextVerticalMode.TextTop ? height : 0;
            position = alignmentPoint + Along(-dx, -dy);
        }

        private Vector3d Along(double x, double y) =>
            new Vector3d(x * Math.Cos(rotation) - y * Math.Sin(rotation), x * Math.Sin(rotation) + y * Math.Cos(rotation), 0);

        /// <summary>The text box from Position; null for an empty text.</summary>
        public override Extents3d GeometricExtents => ComputeExtents() ?? throw new Runtime.Exception(Runtime.ErrorStatus.InvalidExtents);

        internal Extents3d? ComputeExtents()
        {
            if (textString.Length == 0)
            {
                return null;
            }
            var extents = new Extents3d(position, position);
            extents.AddPoint(position + Along(TextWidth, 0));
            extents.AddPoint(position + Along(0, height));
            extents.AddPoint(position + Along(TextWidth, height));
            return extents;
        }

        /// <summary>Moves the text points; turns and scales the text with the matrix.</summary>
        public override void TransformBy(Matrix3d transform)
        {
            AssertWriteEnabled();
            var x = Along(1, 0).TransformBy(transform);
            double scale = CurveGeometry.ScaleOf(transform, out _);
            position = position.TransformBy(transform);
            alignmentPoint = alignmentPoint.TransformBy(transform);
            rotation = CurveGeometry.Normalize(Math.Atan2(x.Y, x.X));
            height *= scale;
            normal = normal.TransformBy(transform).GetNormal();
        }

        protected internal override bool SubWorldDraw(GraphicsInterface.WorldDraw wd)
        {
            wd.Geometry.Text(position, normal, Along(1, 0), height, widthFactor, 0, textString);
            return true;
        }

        /// <summary>Copies the text properties of another text (attributes from their definitions).</summary>
        internal void CopyTextFrom(DBText source, Matrix3d transform)
        {
            textString = source.textString;
            height = source.height;
            position = source.position;
            alignmentPoint = source.alignmentPoint;
            horizontalMode = source.horizontalMode;
            verticalMode = source.verticalMode;
            widthFactor = source.widthFactor;
            rotation = source.rotation;
            textStyleId = source.textStyleId;
            normal = source.normal;
            TransformBy(transform);
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteString(textString);
            filer.WriteDouble(height);
            filer.WritePoint3d(position);
            filer.WritePoint3d(alignmentPoint);
            filer.WriteInt32((int)horizontalMode);
            filer.WriteInt32((int)verticalMode);
            filer.WriteDouble(widthFactor);
            filer.WriteDouble(rotation);
            filer.WriteHardPointerId(textStyleId);
            filer.WriteVector3d(normal);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            textString = filer.ReadString();
            height = filer.ReadDouble();
            position = filer.ReadPoint3d();
            alignmentPoint = filer.ReadPoint3d();
            horizontalMode = (TextHorizontalMode)filer.ReadInt32();
            verticalMode = (TextVerticalMode)filer.ReadInt32();
            widthFactor = filer.ReadDouble();
            rotation = filer.ReadDouble();
            textStyleId = filer.ReadHardPointerId();
            normal = filer.ReadVector3d();
        }
    }
}
