/*
 * Declares a named, disposable symbol table record, the kind the symbol table's Add accepts.
 */
using System;

namespace Vellara.Wrappers.AutoCAD
{
    public interface ISymbolTableRecordWrapper : IDBObjectWrapper, IDisposable
    {
        string Name { get; set; }
    }
}
