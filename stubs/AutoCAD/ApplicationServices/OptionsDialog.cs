// Stands in for AutoCAD's options dialog (OPTIONS command): here it holds only the tabs that add-ins add through
// Application.DisplayingOptionDialog, with OK, Cancel, Apply and Help buttons calling each tab's actions.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.ApplicationServices
{
    internal sealed class OptionsDialog : Form
    {
        private readonly List<TabbedDialogExtension> extensions;
        private readonly Button applyButton;

        internal OptionsDialog(IEnumerable<KeyValuePair<string, TabbedDialogExtension>> tabs)
        {
            Text = "Options";
            Width = 640;
            Height = 520;
            var tabControl = new TabControl { Dock = DockStyle.Fill };
            foreach (var tab in tabs)
            {
                var page = new TabPage(tab.Key);
                tab.Value.Control.Dock = DockStyle.Fill;
                page.Controls.Add(tab.Value.Control);
                tabControl.TabPages.Add(page);
            }
            extensions = tabs.Select(tab => tab.Value).ToList();

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            var helpButton = new Button { Text = "Aide" };
            applyButton = new Button { Text = "Appliquer", Enabled = false };
            var cancelButton = new Button { Text = "Annuler", DialogResult = DialogResult.Cancel };
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.AddRange(new Control[] { helpButton, applyButton, cancelButton, okButton });
            helpButton.Click += (sender, e) => Call(extension => extension.OnHelp);
            applyButton.Click += (sender, e) =>
            {
                Call(extension => extension.OnApply);
                applyButton.Enabled = false;
            };
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Controls.Add(tabControl);
            Controls.Add(buttons);
        }

        internal void SetDirty(bool isDirty)
        {
            applyButton.Enabled = isDirty;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Call(extension => DialogResult == DialogResult.OK ? extension.OnOK : extension.OnCancel);
            // The tabs' controls belong to the add-ins, which show them again next time: they are not disposed with the dialog.
            foreach (var extension in extensions)
                extension.Control.Parent?.Controls.Remove(extension.Control);
            base.OnFormClosed(e);
        }

        private void Call(System.Func<TabbedDialogExtension, TabbedDialogAction> action)
        {
            foreach (var extension in extensions)
                action(extension)?.Invoke();
        }
    }
}
