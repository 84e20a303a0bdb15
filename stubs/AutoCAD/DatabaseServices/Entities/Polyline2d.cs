// Stands in for AutoCAD's API (Autodesk.AutoCAD.DatabaseServices.Polyline2d): the add-in only tests for the type
// and wraps it; no member is used. Written from the add-in's callers.
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Polyline2d : Curve
    {
        internal override List<CurvePiece> GetPieces() => new List<CurvePiece>();
    }
}
