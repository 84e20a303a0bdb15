/*
 * Declares a prompt result carrying a point beside the common status and string.
 */
using Autodesk.AutoCAD.Geometry;

namespace Vellara.Wrappers.AutoCAD
{
    public interface IPromptPointResultWrapper : IPromptResultWrapper
    {
        Point3d Value { get; }
    }
}
