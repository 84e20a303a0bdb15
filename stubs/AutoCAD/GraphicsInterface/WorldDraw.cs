// Stand-in for AutoCAD's Autodesk.AutoCAD.GraphicsInterface world drawing context (WorldDraw, Geometry,
// WorldGeometry, SubEntityTraits, ArcType), written from the add-in's callers (jigs, NotFilledPolylineDrawOverrule,
// GeometryWrapper) and from what the stand-in's entities need to draw themselves. The geometry primitives return true
// when the drawing is to be abandoned, false to go on.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.GraphicsInterface
{
	public abstract class WorldDraw
	{
		public abstract WorldGeometry Geometry { get; }

		public abstract SubEntityTraits SubEntityTraits { get; }

		/// <summary>True while a jig or a grip drag draws the object.</summary>
		public abstract bool IsDragging { get; }
	}

	public abstract class Geometry
	{
		/// <summary>Draws another drawable in this context.</summary>
		public abstract bool Draw(Drawable value);

		public abstract bool WorldLine(Point3d startPoint, Point3d endPoint);

		public abstract bool Circle(Point3d center, double radius, Vector3d normal);

		/// <summary>An arc from the start vector, turning counter-clockwise about the normal by the sweep angle.</summary>
		public abstract bool CircularArc(Point3d center, double radius, Vector3d normal, Vector3d startVector, double sweepAngle, ArcType arcType);

		public abstract bool Text(Point3d position, Vector3d normal, Vector3d direction, double height, double width, double oblique, string message);
	}

	public abstract class WorldGeometry : Geometry
	{
	}

	public class SubEntityTraits
	{
		protected internal SubEntityTraits()
		{
		}

		/// <summary>The colour index the next primitives are drawn in.</summary>
		public short Color { get; set; } = 256;
	}

	public enum ArcType
	{
		/// <summary>The arc alone, not closed.</summary>
		Open = 0
	}
}
