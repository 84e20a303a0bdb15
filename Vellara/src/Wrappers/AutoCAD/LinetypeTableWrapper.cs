/*
 * Gives a linetype table its own wrapper type; all its behaviour comes from SymbolTableWrapper.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    internal class LinetypeTableWrapper : SymbolTableWrapper, ILinetypeTableWrapper
    {
        public LinetypeTableWrapper(SymbolTable symbolTable) : base(symbolTable)
        {
        }
    }
}
