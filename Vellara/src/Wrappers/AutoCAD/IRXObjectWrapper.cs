/*
 * Declares an object that looks up the runtime class descriptor for a .NET type.
 */
using System;

namespace Vellara.Wrappers.AutoCAD
{
    public interface IRXObjectWrapper
    {
        IRXClassWrapper GetClass(Type type);
    }
}
