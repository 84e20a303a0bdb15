// Stands in for AutoCAD's API (Autodesk.AutoCAD.DatabaseServices.Leader): a leader line through WCS vertices with
// its dimension style. Written from the add-in's callers.
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Leader : Curve
    {
        private List<Point3d> vertices = new List<Point3d>();
        private ObjectId dimensionStyle;

        public Leader()
        {
        }

        public int NumVertices => vertices.Count;

        public ObjectId DimensionStyle
        {
            get => dimensionStyle;
            set { AssertWriteEnabled(); dimensionStyle = value; }
        }

        /// <summary>A leader appended without a dimension style takes the database's current one.</summary>
        internal override void OnAppended()
        {
            if (dimensionStyle.IsNull)
            {
                dimensionStyle = Database.Dimstyle;
            }
        }

        public bool AppendVertex(Point3d pointToAdd)
        {
            AssertWriteEnabled();
            vertices.Add(pointToAdd);
            return true;
        }

        public void SetVertexAt(int index, Point3d pointValue)
        {
            AssertWriteEnabled();
            if (index < 0 || index >= vertices.Count)
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput);
            }
            vertices[index] = pointValue;
        }

        public Point3d VertexAt(int index) => vertices[index];

        public override Point3d StartPoint
        {
            get => vertices.Count > 0 ? vertices[0] : Point3d.Origin;
            set => SetVertexAt(0, value);
        }

        public override Point3d EndPoint
        {
            get => vertices.Count > 0 ? vertices[vertices.Count - 1] : Point3d.Origin;
            set => SetVertexAt(vertices.Count - 1, value);
        }

        internal override List<CurvePiece> GetPieces()
        {
            var pieces = new List<CurvePiece>();
            for (int i = 0; i + 1 < vertices.Count; i++)
            {
                pieces.Add(CurvePiece.Line(vertices[i].X, vertices[i].Y, vertices[i + 1].X, vertices[i + 1].Y));
            }
            return pieces;
        }

        public override Extents3d GeometricExtents => ComputeExtents() ?? throw new Runtime.Exception(Runtime.ErrorStatus.InvalidExtents);

        internal Extents3d? ComputeExtents()
        {
            if (vertices.Count == 0)
            {
                return null;
            }
            var extents = new Extents3d(vertices[0], vertices[0]);
            foreach (var v in vertices)
            {
                extents.AddPoint(v);
            }
            return extents;
        }

        public override void TransformBy(Matrix3d transform)
        {
            AssertWriteEnabled();
            for (int i = 0; i < vertices.Count; i++)
            {
                vertices[i] = vertices[i].TransformBy(transform);
            }
        }

        /// <summary>
        /// Only the straight segments between vertices are drawn here; AutoCAD's Leader also draws
        /// the arrowhead that its dimension style and HasArrowHead call for.
        /// </summary>
        protected internal override bool SubWorldDraw(GraphicsInterface.WorldDraw wd)
        {
            for (int i = 0; i + 1 < vertices.Count; i++)
            {
                wd.Geometry.WorldLine(vertices[i], vertices[i + 1]);
            }
            return true;
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteHardPointerId(dimensionStyle);
            filer.WriteInt32(vertices.Count);
            foreach (var v in vertices)
            {
                filer.WritePoint3d(v);
            }
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            dimensionStyle = filer.ReadHardPointerId();
            var points = new List<Point3d>();
            for (int i = filer.ReadInt32(); i > 0; i--)
            {
                points.Add(filer.ReadPoint3d());
            }
            vertices = points;
        }
    }
}
