/*
 * Declares a world-draw context that exposes only its geometry drawing interface.
 */
namespace Vellara.Wrappers.AutoCAD
{
    public interface IWorldDrawWrapper
    {
        IGeometryWrapper Geometry { get; }
    }
}
