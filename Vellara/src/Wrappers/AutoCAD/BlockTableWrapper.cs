/*
 * Types a symbol table as the block table; all of its behaviour comes from SymbolTableWrapper.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
	internal class BlockTableWrapper : SymbolTableWrapper, IBlockTableWrapper
	{
		public BlockTableWrapper(SymbolTable symbolTable) : base(symbolTable)
		{
		}
	}
}
