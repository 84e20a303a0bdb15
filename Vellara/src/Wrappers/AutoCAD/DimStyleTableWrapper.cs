/*
 * Exposes an AutoCAD DimStyleTable through the symbol table wrapper and adds no members of its
 * own.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Vellara.Exceptions;

namespace Vellara.Wrappers.AutoCAD
{
 internal class DimStyleTableWrapper : SymbolTableWrapper, IDimStyleTableWrapper
 {
  public DimStyleTableWrapper(DimStyleTable dimStyleTable) : base(dimStyleTable)
  {
  }
 }
}
