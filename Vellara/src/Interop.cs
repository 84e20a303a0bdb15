using System.Diagnostics;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;

namespace Vellara
{
    /// <summary>
    /// Set of interop methods using: 1) AutoCOM API (see Autodesk.AutoCAD.Interop.dll) and 2) .NET reflection API
    /// </summary>
    public static class Interop
    {
        /// <summary>
        /// Loads the specified menu in the current AutoCAD instance
        /// </summary>
        /// <remarks>
        /// Please, Don't use the AutoCAD.Interop.AcadApplications.Load since it triggers some
        /// ActiveX events and it makes the loading/unloading/reloading of the add-in failed.
        /// </remarks>
        public static void LoadPartialMenu(string path)
        {
            object acadApp = Application.AcadApplication;
            object menuGroups = acadApp.GetType().InvokeMember("MenuGroups", BindingFlags.GetProperty, null, acadApp, null);
            try
            {
                menuGroups.GetType().InvokeMember("Load", BindingFlags.InvokeMethod, null, menuGroups, new object[] { path, false });
            }
            catch (TargetInvocationException ex)
            {
                var comException = ex.InnerException as System.Runtime.InteropServices.COMException;
                if (comException != null && comException.ErrorCode == -2145320905)
                {
                    // Error: there is a conflict with with existing aliases and this file was not loaded.
                    // VellaRa ignores this error because it doesn't use aliases
                    // Examples of aliases: AcadAlias, AE95Alias.
                    Trace.WriteLine(ex);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Unloads the specified Menu.
        /// </summary>
        public static void UnloadMenu(string groupName)
        {
            try
            {
                object acadApp = Application.AcadApplication;
                object menuGroups = acadApp.GetType().InvokeMember("MenuGroups", BindingFlags.GetProperty, null, acadApp, null);
                object menuGroup = acadApp.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, menuGroups, new object[] { groupName });
                menuGroup.GetType().InvokeMember("Unload", BindingFlags.InvokeMethod, null, menuGroup, null);
            }
            catch (TargetInvocationException ex)
            {
                var comException = ex.InnerException as System.Runtime.InteropServices.COMException;
                if (comException == null)
                {
                    throw;
                }
                if (comException.ErrorCode == -2147352573)
                { // Error: the element(member) isn't found!
                    Trace.WriteLine(string.Format("Le groupe de menus {0} n'est pas chargé.", groupName));
                }
                else
                {
                    throw;
                }
            }
        }
    }
}
