/*
 * Wraps the registered-application symbol table. Add passes a raw RegAppTableRecord to the table
 * cast from DBObject and returns the new record's ID wrapped.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    internal class RegAppTableWrapper : SymbolTableWrapper, IRegAppTableWrapper
    {
        public RegAppTable RegAppTableRecord => (RegAppTable)DBObject;

        public RegAppTableWrapper(RegAppTable regAppTable) : base(regAppTable)
        {
        }

        public IObjectIdWrapper Add(RegAppTableRecord regAppTableRecord)
        {
            return new ObjectIdWrapper(RegAppTableRecord.Add(regAppTableRecord));
        }
    }
}
