/*
 * Declares an internal multiline text contract: its rotation, and explosion into fragments
 * delivered one by one to a callback along with caller data.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    internal interface IMTextWrapper : IEntityWrapper, IDBObjectWrapper, IDisposable
    {
        double Rotation { get; set; }

        void ExplodeFragments(MTextFragmentCallback callback, object userData);
    }
}
