/*
 * Declares one selection set entry, exposing only the selected object's identifier.
 */
namespace Vellara.Wrappers.AutoCAD
{
    public interface ISelectedObjectWrapper
    {
        IObjectIdWrapper ObjectId { get; }
    }
}
