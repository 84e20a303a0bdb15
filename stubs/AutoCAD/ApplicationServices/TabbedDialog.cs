// Stands in for AutoCAD's tabbed-dialog extension types of Autodesk.AutoCAD.ApplicationServices
// (TabbedDialogEventArgs, TabbedDialogEventHandler, TabbedDialogExtension, TabbedDialogAction): the way an add-in
// adds its own tab to the options dialog.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public delegate void TabbedDialogAction();

    public delegate void TabbedDialogEventHandler(object sender, TabbedDialogEventArgs e);

    public class TabbedDialogEventArgs : EventArgs
    {
        internal TabbedDialogEventArgs()
        {
        }

        internal List<KeyValuePair<string, TabbedDialogExtension>> Tabs { get; } = new List<KeyValuePair<string, TabbedDialogExtension>>();

        /// <summary>Adds the tab <paramref name="name"/> showing <paramref name="tabDialog"/>'s control.</summary>
        public void AddTab(string name, TabbedDialogExtension tabDialog)
        {
            if (tabDialog == null)
                throw new ArgumentNullException(nameof(tabDialog));
            Tabs.Add(new KeyValuePair<string, TabbedDialogExtension>(name, tabDialog));
        }
    }

    /// <summary>A tab of the options dialog: its control and what to do on OK, Cancel, Help and Apply.</summary>
    public class TabbedDialogExtension
    {
        public TabbedDialogExtension(Control control, TabbedDialogAction onOK, TabbedDialogAction onCancel,
                                     TabbedDialogAction onHelp, TabbedDialogAction onApply)
        {
            Control = control ?? throw new ArgumentNullException(nameof(control));
            OnOK = onOK;
            OnCancel = onCancel;
            OnHelp = onHelp;
            OnApply = onApply;
        }

        internal Control Control { get; }
        internal TabbedDialogAction OnOK { get; }
        internal TabbedDialogAction OnCancel { get; }
        internal TabbedDialogAction OnHelp { get; }
        internal TabbedDialogAction OnApply { get; }

        /// <summary>Marks the tab holding <paramref name="control"/> as changed (or not): the dialog's Apply button follows.</summary>
        public static void SetDirty(Control control, bool isDirty)
        {
            if (control?.FindForm() is OptionsDialog dialog)
                dialog.SetDirty(isDirty);
        }
    }
}
