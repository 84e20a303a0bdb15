/*
 * Declares the data of an erase event: the affected object and whether it was erased.
 */
namespace Vellara.Wrappers.AutoCAD
{
    public interface IObjectErasedEventArgsWrapper
    {
        bool Erased { get; }
        IDBObjectWrapper DBObject { get; }
    }
}
