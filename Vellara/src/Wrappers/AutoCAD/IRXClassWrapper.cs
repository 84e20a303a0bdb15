/*
 * Declares a runtime class descriptor that exposes the class's DXF name.
 */
using Autodesk.AutoCAD.Runtime;

namespace Vellara.Wrappers.AutoCAD
{
    public interface IRXClassWrapper
    {
        string DxfName { get; }
    }
}
