// Stands in for AutoCAD's API (Autodesk.AutoCAD.DatabaseServices.MText and its fragments): multiline text laid
// out with the stand-in's font model (see DBText.WidthOf; lines 5/3 of the height apart), its extents and one
// fragment per line for ExplodeFragments. Written from the add-in's callers.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum MTextFragmentCallbackStatus
    {
        Terminate = 0,
        Continue = 1
    }

    public delegate MTextFragmentCallbackStatus MTextFragmentCallback(MTextFragment fragment, object userData);

    /// <summary>A piece of laid-out text: one line of the stand-in's MText.</summary>
    public class MTextFragment
    {
        /// <summary>Lower left corner of the fragment (WCS).</summary>
        public Point3d Location { get; internal set; }

        /// <summary>Width and height of the fragment.</summary>
        public Point2d Extents { get; internal set; }

        public string Text { get; internal set; }
    }

    public class MText : Entity
    {
        private const double LineSpacing = 5.0 / 3.0;

        private string contents = "";
        private Point3d location;
        private double textHeight = 2.5;
        /// <summary>
        /// This value is stored, scaled and filed but never read by the layout, so lines break only
        /// at \P and newlines; AutoCAD's MText wraps its lines at a nonzero Width.
        /// </summary>
        private double width;
        private double rotation;
        private AttachmentPoint attachment = AttachmentPoint.TopLeft;
        private ObjectId textStyleId;
        private Vector3d normal = Vector3d.ZAxis;

        public MText()
        {
        }

        public string Contents
        {
            get => contents;
            set { AssertWriteEnabled(); contents = value ?? ""; }
        }

        public Point3d Location
        {
            get => location;
            set { AssertWriteEnabled(); location = value; }
        }

        public double TextHeight
        {
            get => textHeight;
            set { AssertWriteEnabled(); textHeight = value; }
        }

        public double Rotation
        {
            get => rotation;
            set { AssertWriteEnabled(); rotation = value; }
        }

        public AttachmentPoint Attachment
        {
            get => attachment;
            set { AssertWriteEnabled(); attachment = value; }
        }

        /// <summary>
        /// This method is internal here; AutoCAD's MText exposes Normal as a public property.
        /// </summary>
        internal void SetNormal(Vector3d value) => normal = value.GetNormal();

        /// <summary>A text appended without a style takes the database's current one.</summary>
        internal override void OnAppended()
        {
            if (textStyleId.IsNull)
            {
                textStyleId = Database.Textstyle;
            }
        }

        /// <summary>Calls back once per line, from the first, while the callback says Continue.</summary>
        public void ExplodeFragments(MTextFragmentCallback fragmentCallback, object userData)
        {
            var lines = Lines();
            Layout(lines, out double left, out double top, out double boxWidth);
            for (int k = 0; k < lines.Count; k++)
            {
                double lineWidth = LineWidth(lines[k]);
                var fragment = new MTextFragment
                {
                    Text = lines[k],
                    Extents = new Point2d(lineWidth, textHeight),
                    Location = location + Along(left + (boxWidth - lineWidth) * Column / 2.0, top - textHeight - k * LineSpacing * textHeight)
                };
                if (fragmentCallback(fragment, userData) != MTextFragmentCallbackStatus.Continue)
                {
                    return;
                }
            }
        }

        private int Column => ((int)attachment - 1) % 3;

        private int Row => ((int)attachment - 1) / 3 % 3;

        internal List<string> Lines()
        {
            // Inline format codes and braces are removed here rather than applied, so height,
            // font, color and other changes inside Contents have no effect; AutoCAD's MText
            // applies them.
            string text = Regex.Replace(contents, @"\\[ACFHQTWfhqtw][^;]*;", "");
            text = text.Replace("{", "").Replace("}", "").Replace("\\X", "\\P");
            text = Regex.Replace(text, "%%[cC]", "\u00D8").Replace("%%d", "\u00B0").Replace("%%p", "\u00B1");
            return new List<string>(text.Split(new[] { "\\P", "\n" }, StringSplitOptions.None));
        }

        private double LineWidth(string line) => line.Length * textHeight * DBText.WidthOf;

        /// <summary>Box of the text relative to Location (in the text's direction): left edge, top edge, width.</summary>
        private void Layout(List<string> lines, out double left, out double top, out double boxWidth)
        {
            boxWidth = 0;
            foreach (var line in lines)
            {
                boxWidth = Math.Max(boxWidth, LineWidth(line));
            }
            double boxHeight = textHeight + (lines.Count - 1) * LineSpacing * textHeight;
            left = -boxWidth * Column / 2.0;
            top = boxHeight * Row / 2.0;
        }

        private Vector3d Along(double x, double y) =>
            new Vector3d(x * Math.Cos(rotation) - y * Math.Sin(rotation), x * Math.Sin(rotation) + y * Math.Cos(rotation), 0);

        public override Extents3d GeometricExtents => ComputeExtents() ?? throw new Runtime.Exception(Runtime.ErrorStatus.InvalidExtents);

        internal Extents3d? ComputeExtents()
        {
            var lines = Lines();
            if (contents.Length == 0)
            {
                return null;
            }
            Layout(lines, out double left, out double top, out double boxWidth);
            double bottom = top - textHeight - (lines.Count - 1) * LineSpacing * textHeight;
            var extents = new Extents3d(location + Along(left, top), location + Along(left, top));
            extents.AddPoint(location + Along(left + boxWidth, top));
            extents.AddPoint(location + Along(left, bottom));
            extents.AddPoint(location + Along(left + boxWidth, bottom));
            return extents;
        }

        /// <summary>Draws each line of text at its fragment's place.</summary>
        protected internal override bool SubWorldDraw(GraphicsInterface.WorldDraw wd)
        {
            ExplodeFragments((fragment, data) =>
            {
                wd.Geometry.Text(fragment.Location, normal, Along(1, 0), textHeight, 1, 0, fragment.Text);
                return MTextFragmentCallbackStatus.Continue;
            }, null);
            return true;
        }

        public override void TransformBy(Matrix3d transform)
        {
            AssertWriteEnabled();
            var x = Along(1, 0).TransformBy(transform);
            double scale = CurveGeometry.ScaleOf(transform, out _);
            location = location.TransformBy(transform);
            rotation = CurveGeometry.Normalize(Math.Atan2(x.Y, x.X));
            textHeight *= scale;
            width *= scale;
            normal = normal.TransformBy(transform).GetNormal();
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteString(contents);
            filer.WritePoint3d(location);
            filer.WriteDouble(textHeight);
            filer.WriteDouble(width);
            filer.WriteDouble(rotation);
            filer.WriteInt32((int)attachment);
            filer.WriteHardPointerId(textStyleId);
            filer.WriteVector3d(normal);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            contents = filer.ReadString();
            location = filer.ReadPoint3d();
            textHeight = filer.ReadDouble();
            width = filer.ReadDouble();
            rotation = filer.ReadDouble();
            attachment = (AttachmentPoint)filer.ReadInt32();
            textStyleId = filer.ReadHardPointerId();
            normal = filer.ReadVector3d();
        }
    }
}
