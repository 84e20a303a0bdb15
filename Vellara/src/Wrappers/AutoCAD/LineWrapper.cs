/*
 * Wraps a Line as a curve and keeps the native Line given at construction for direct access.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    internal class LineWrapper : CurveWrapper, ILineWrapper
    {
        public Line Line { get; }

        public LineWrapper(Line line) : base(line)
        {
            Line = line;
        }
    }
}
