/*
 * Declares a registered-application table that adds a raw record, beside the inherited
 * wrapper-based Add.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    public interface IRegAppTableWrapper : ISymbolTableWrapper
    {
        IObjectIdWrapper Add(RegAppTableRecord regAppTableRecord);
    }
}
