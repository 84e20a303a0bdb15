/*
 * Draws unfilled bars as an outline instead of a wide polyline. Dragging, non-bar and filled
 * polylines get default drawing. For the rest it offsets the polyline by half its width to each
 * side, draws both offsets with zero width, and closes the ends with lines between their first and
 * last points. Any exception falls back to default drawing. The finally block disposes every
 * offset curve and both collections, which are created here and never added to a database.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Vellara.Wrappers.AutoCAD;
using System;

namespace Vellara.BarServices
{
    internal class NotFilledPolylineDrawOverrule : DrawableOverrule, IOverruleWrapper
    {
        public override bool WorldDraw(Drawable drawable, WorldDraw wd)
        {
			DBObjectCollection previousOffsetCurves = null;
			DBObjectCollection nextOffsetCurves = null;

			try
		    {
				if (wd.IsDragging)
				{
					return base.WorldDraw(drawable, wd);
				}

			    var poly = (Polyline)drawable;

				if (Bar.IsBar(new PolylineWrapper(poly), false) is false)
				{
					return base.WorldDraw(drawable, wd);
				}

				var bar = new Bar(new PolylineWrapper(poly));

				if (bar.Filled)
			    {
					return base.WorldDraw(drawable, wd);
				}

			    // A width of 2 gives offsets of +1 and -1, the two edges of the bar.
			    previousOffsetCurves = poly.GetOffsetCurves(poly.ConstantWidth / 2);

			    foreach (var offsetCurve in previousOffsetCurves)
			    {
				    if (offsetCurve is Polyline polyOffsetCurve)
				    {
					    // Zero width draws the offset edges as thin lines.
					    polyOffsetCurve.ConstantWidth = default(double);
				    }

				    wd.Geometry.Draw(offsetCurve);
				}

			    nextOffsetCurves = poly.GetOffsetCurves(-poly.ConstantWidth / 2);

			    foreach (var offsetCurve in nextOffsetCurves)
			    {
				    if (offsetCurve is Polyline polyOffsetCurve)
				    {
					    polyOffsetCurve.ConstantWidth = default(double);
				    }

				    wd.Geometry.Draw(offsetCurve);
				}

			    if (previousOffsetCurves.Count > 0 && nextOffsetCurves.Count > 0)
			    {
				    var firstPreviousOffset = previousOffsetCurves[0] as Polyline;
				    var firstNextOffset = nextOffsetCurves[0] as Polyline;

				    if (null != firstPreviousOffset && null != firstNextOffset)
				    {
					    // A true return from a geometry call ends drawing early with true.
					    if (wd.Geometry.WorldLine(firstPreviousOffset.GetPoint3dAt(0), firstNextOffset.GetPoint3dAt(0)))
					    {
						    return true;
					    }

						if (wd.Geometry.WorldLine(firstPreviousOffset.GetPoint3dAt(firstPreviousOffset.NumberOfVertices - 1), firstNextOffset.GetPoint3dAt(firstNextOffset.NumberOfVertices - 1)))
						{
						    return true;
					    }
				    }
			    }

				return true;
			}
		    catch (Exception)
		    {
				return base.WorldDraw(drawable, wd);
			}
            finally
		    {
			    if (previousOffsetCurves != null)
			    {
				    foreach (var curve in previousOffsetCurves)
				    {
					    ((DBObject) curve).Dispose();
				    }

					previousOffsetCurves.Dispose();
			    }

				if (nextOffsetCurves != null)
				{
					foreach (var curve in nextOffsetCurves)
					{
						((DBObject)curve).Dispose();
					}

					nextOffsetCurves.Dispose();
				}
			}
        }
    }
}
