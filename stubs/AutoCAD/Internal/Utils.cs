// Stands in for AutoCAD's Autodesk.AutoCAD.Internal.Utils (the member the add-in calls).
namespace Autodesk.AutoCAD.Internal
{
    public static class Utils
    {
        /// <summary>
        /// Gives the keyboard focus to the drawing's view. The console host has no drawing view: its input (the
        /// script or the console) keeps the focus, so there is nothing to move.
        /// </summary>
        public static void SetFocusToDwgView()
        {
        }
    }
}
