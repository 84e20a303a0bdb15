/*
 * Wraps a registered-application table record, held by DBObjectWrapper and read back through a
 * cast in RegAppTableRecord.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    internal class RegAppTableRecordWrapper : DBObjectWrapper, IRegAppTableRecordWrapper
    {
        public SymbolTableRecord RegAppTableRecord => (RegAppTableRecord)DBObject;

        public RegAppTableRecordWrapper(RegAppTableRecord regAppTableRecord) : base(regAppTableRecord)
        {
        }
    }
}
