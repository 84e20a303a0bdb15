/*
 * Base wrapper for named symbol-table records. Name reads and renames the record cast from
 * DBObject, and SymbolTableWrapper.Add unwraps records through the SymbolTableRecord property.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    public class SymbolTableRecordWrapper : DBObjectWrapper, ISymbolTableRecordWrapper
    {
        public SymbolTableRecord SymbolTableRecord => (SymbolTableRecord)DBObject;

        public string Name
        {
            get { return SymbolTableRecord.Name; }
            set { SymbolTableRecord.Name = value; }
        }

        public SymbolTableRecordWrapper(SymbolTableRecord symbolTableRecord) : base(symbolTableRecord)
        {
        }
    }
}
