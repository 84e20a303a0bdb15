// Stands in for AutoCAD's Autodesk.AutoCAD.Windows.Window: a window of the application known by its handle.
using System;

namespace Autodesk.AutoCAD.Windows
{
    public class Window
    {
        internal Window(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }
    }
}
