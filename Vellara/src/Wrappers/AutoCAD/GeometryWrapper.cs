/*
 * Wraps the graphics geometry object so drawing code can issue world lines or draw another
 * drawable. Both methods return AutoCAD's result flag unchanged.
 */
using System;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;

namespace Vellara.Wrappers.AutoCAD
{
	internal class GeometryWrapper : IGeometryWrapper
	{
		public Geometry Geometry { get; }

		public GeometryWrapper(Geometry geometry)
		{
			Geometry = geometry ?? throw new ArgumentNullException(nameof(geometry));
		}

		public bool Draw(IDrawableWrapper drawable)
		{
			if (drawable == null)
			{
				throw new ArgumentNullException(nameof(drawable));
			}

			// drawable must be a DrawableWrapper, or the cast throws.
			return Geometry.Draw(((DrawableWrapper)drawable).Drawable);
		}

		public bool WorldLine(Point3d startPoint, Point3d endPoint)
		{
			return Geometry.WorldLine(startPoint, endPoint);
		}
	}
}
