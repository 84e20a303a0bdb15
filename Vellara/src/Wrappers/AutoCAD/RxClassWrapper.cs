/*
 * Wraps a non-null AutoCAD runtime class and exposes only its DXF name, read from the class on
 * each access.
 */
using System;

using Autodesk.AutoCAD.Runtime;

namespace Vellara.Wrappers.AutoCAD
{
    internal class RxClassWrapper : IRXClassWrapper
    {
        public RXClass RxClass { get; }

        public string DxfName => RxClass.DxfName;

        public RxClassWrapper(RXClass rxClass)
        {
            RxClass = rxClass ?? throw new ArgumentNullException(nameof(rxClass));
        }
    }
}
