/*
 * Read-only arc radius and total angle over the curve wrapper.
 */
using System;

namespace Vellara.Wrappers.AutoCAD
{
    public interface IArcWrapper : ICurveWrapper, IEntityWrapper, IDBObjectWrapper, IDisposable
    {
        double Radius { get; }
        double TotalAngle { get; }
    }
}
