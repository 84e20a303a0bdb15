/*
 * Looks up the AutoCAD runtime class for a .NET type and returns it wrapped in a new
 * RxClassWrapper.
 */
using Autodesk.AutoCAD.Runtime;

namespace Vellara.Wrappers.AutoCAD
{
    public class RXObjectWrapper : IRXObjectWrapper
    {
        public IRXClassWrapper GetClass(System.Type type)
        {
            return new RxClassWrapper(RXObject.GetClass(type));
        }
    }
}
