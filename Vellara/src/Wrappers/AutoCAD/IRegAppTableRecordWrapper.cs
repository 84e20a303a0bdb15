/*
 * Declares a disposable registered-application record that exposes its underlying symbol table
 * record.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    public interface IRegAppTableRecordWrapper : IDBObjectWrapper, IDisposable
    {
        SymbolTableRecord RegAppTableRecord { get; }
    }
}
