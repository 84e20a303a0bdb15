/*
 * Declares an entity-pick result: the picked object's identifier and the point where it was
 * picked.
 */
using Autodesk.AutoCAD.Geometry;

namespace Vellara.Wrappers.AutoCAD
{
    public interface IPromptEntityResultWrapper : IPromptResultWrapper
    {
        IObjectIdWrapper ObjectId { get; }
        Point3d PickedPoint { get; }
    }
}
