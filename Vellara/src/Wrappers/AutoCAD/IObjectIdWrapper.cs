/*
 * Declares an object identifier that reports null, erased and validity states and opens the object
 * it names in a given mode, even an erased one when asked. It also exposes the owning database,
 * handle and runtime class.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    public interface IObjectIdWrapper
    {
        bool IsNull { get; }
        bool IsErased { get; }
        bool IsValid { get; }
        bool IsEffectivelyErased { get; }

        IDBObjectWrapper GetObject(OpenMode mode, bool openErased = false);
        IDatabaseWrapper Database { get; }
        Handle Handle { get; }
        IRXClassWrapper ObjectClass { get; }
    }
}
