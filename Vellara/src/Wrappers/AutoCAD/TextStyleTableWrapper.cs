/*
 * Types the symbol-table wrapper for text styles; lookup, add and enumeration all come from
 * SymbolTableWrapper.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    internal class TextStyleTableWrapper : SymbolTableWrapper, ITextStyleTableWrapper
    {
        public TextStyleTableWrapper(TextStyleTable textStyleTable) : base(textStyleTable)
        {
        }
    }
}
