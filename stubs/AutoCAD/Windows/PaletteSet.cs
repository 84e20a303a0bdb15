// Stands in for AutoCAD's Autodesk.AutoCAD.Windows.PaletteSet and Palette: a tool window (a WinForms form) that
// holds the add-in's palette controls, one tab each.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.Windows
{
    public class PaletteSet
    {
        private readonly PaletteForm form;
        private readonly TabControl tabControl = new TabControl { Dock = DockStyle.Fill };

        /// <param name="name">The title of the palette set.</param>
        /// <param name="cmd">The command that shows the palette set.</param>
        /// <param name="toolID">The palette set's identity from one session to the next.</param>
        public PaletteSet(string name, string cmd, Guid toolID)
        {
            form = new PaletteForm(this) { Text = name, FormBorderStyle = FormBorderStyle.SizableToolWindow, ShowInTaskbar = false };
            form.Controls.Add(tabControl);
        }

        /// <summary>When false, showing the palette set leaves the focus where it is.</summary>
        public bool KeepFocus { get; set; }

        public Size MinimumSize
        {
            get => form.MinimumSize;
            set => form.MinimumSize = value;
        }

        /// <summary>Shows or hides the palette set; closing its window only hides it.</summary>
        public bool Visible
        {
            get => form.Visible;
            set => form.Visible = value;
        }

        /// <summary>Adds the palette <paramref name="name"/> showing <paramref name="control"/>.</summary>
        public Palette Add(string name, Control control)
        {
            if (control == null)
                throw new ArgumentNullException(nameof(control));
            var page = new TabPage(name);
            control.Dock = DockStyle.Fill;
            page.Controls.Add(control);
            tabControl.TabPages.Add(page);
            return new Palette(name);
        }

        private sealed class PaletteForm : Form
        {
            private readonly PaletteSet paletteSet;

            internal PaletteForm(PaletteSet paletteSet)
            {
                this.paletteSet = paletteSet;
            }

            protected override bool ShowWithoutActivation => !paletteSet.KeepFocus;

            protected override void OnFormClosing(FormClosingEventArgs e)
            {
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    Hide();
                }
                base.OnFormClosing(e);
            }
        }
    }

    /// <summary>A palette of a palette set.</summary>
    public class Palette
    {
        internal Palette(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
