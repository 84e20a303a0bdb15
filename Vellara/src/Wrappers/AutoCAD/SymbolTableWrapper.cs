/*
 * Wraps a symbol table: it looks up record IDs by name, adds wrapped records, and enumerates the
 * entries as wrapped object IDs. The table is held both by the DBObjectWrapper base and in
 * SymbolTable.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    internal class SymbolTableWrapper : DBObjectWrapper, ISymbolTableWrapper
    {
        public SymbolTable SymbolTable { get; }

        public IObjectIdWrapper this[string key] => new ObjectIdWrapper(SymbolTable[key]);

        public SymbolTableWrapper(SymbolTable symbolTable) : base(symbolTable)
        {
            SymbolTable = symbolTable;
        }

        public bool Has(string key) => SymbolTable.Has(key);

        /// <summary>
        /// Accepts only SymbolTableRecordWrapper instances or subclasses such as
        /// TextStyleTableRecordWrapper; other implementations fail the cast. The new record's
        /// ObjectId is returned wrapped.
        /// </summary>
        public IObjectIdWrapper Add(ISymbolTableRecordWrapper record) => new ObjectIdWrapper(SymbolTable.Add(((SymbolTableRecordWrapper)record).SymbolTableRecord));

        public IEnumerator<IObjectIdWrapper> GetEnumerator()
        {
            return SymbolTable.Cast<ObjectId>().Select(oi => new ObjectIdWrapper(oi)).Cast<IObjectIdWrapper>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
