/*
 * Declares an enumerable symbol table of object identifiers, looked up by name, checked with Has
 * and grown by adding a record.
 */
using System;
using System.Collections.Generic;

namespace Vellara.Wrappers.AutoCAD
{
    public interface ISymbolTableWrapper : IEnumerable<IObjectIdWrapper>, IDBObjectWrapper, IDisposable
    {
        IObjectIdWrapper this[string key] { get; }
        bool Has(string key);
        IObjectIdWrapper Add(ISymbolTableRecordWrapper record);
    }
}
