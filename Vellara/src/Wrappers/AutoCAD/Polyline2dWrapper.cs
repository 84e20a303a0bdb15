/*
 * Gives a 2D polyline its own curve wrapper type; all its behaviour comes from CurveWrapper.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    internal class Polyline2DWrapper : CurveWrapper, IPolyline2dWrapper
    {
        public Polyline2DWrapper(Polyline2d polyline2d) : base(polyline2d)
        {
        }
    }
}
