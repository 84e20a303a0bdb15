/*
 * Declares an Xrecord whose data is read and written as an array of typed values.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    public interface IXrecordWrapper : IDBObjectWrapper, IDisposable
    {
        TypedValue[] Data { get; set; }
    }
}
