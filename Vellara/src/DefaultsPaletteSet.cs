/*
 * Keeps one lazily created palette set holding the defaults palette control, and lets commands
 * hide, re-show or toggle it. Hide and Show work as a pair through the hidden flag.
 * ToggleVisibility brings the control into line with the active drawing each time the palette
 * becomes visible.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using Vellara.Properties;
using System;
using System.Drawing;

namespace Vellara
{
    internal static class DefaultsPaletteSet
    {
        private static DefaultsPalette defaultsPaletteControl;

        private static PaletteSet paletteSet;

        private static bool hidden;

        /// <summary>
        /// Created on first access and shared by the palette set and by the document event
        /// handlers.
        /// </summary>
        public static DefaultsPalette PaletteControl => defaultsPaletteControl ?? (defaultsPaletteControl = new DefaultsPalette());

        public static PaletteSet PaletteSet
        {
            get
            {
                if (paletteSet != null) { return paletteSet; }

                // The fixed GUID gives the palette set the same identity in every session.
                paletteSet = new PaletteSet(Extension.AddInProperties.Name, "FERRDEFAULTSPAL", new Guid("E8A5F2A0-4B60-4031-A6DD-6E0F96CFF9DF"))
                {
                    KeepFocus = false,
                    MinimumSize = new Size(204, 324)
                };

                paletteSet.Add(DrawingStrings.CreatingBars, PaletteControl);
                return paletteSet;
            }
        }

        /// <summary>
        /// Records that the palette was hidden by code, so Show knows to bring it back.
        /// </summary>
        public static void Hide()
        {
            if (!PaletteSet.Visible) { return; }
            PaletteSet.Visible = false;
            hidden = true;
        }

        public static void Show()
        {
            // Show only undoes an earlier Hide, so a palette the user closed stays closed.
            if (!hidden) { return; }
            PaletteSet.Visible = true;
            hidden = false;
        }

        public static void ToggleVisibility()
        {
            PaletteSet.Visible = !PaletteSet.Visible;

            if (!PaletteSet.Visible)
            {
                return;
            }

            // Updating happens only when the palette has just become visible. With no active
            // document, the palette opens without being synchronized.
            PaletteControl.UnselectTextInComboBoxes();

            Document document = Application.DocumentManager.MdiActiveDocument;
            if (null == document)
            {
                return;
            }

            using (document.LockDocument())
            using (Transaction trans = document.TransactionManager.StartTransaction())
            {
                PaletteControl.UpdateToMatchDocument(document);
                trans.Commit();
            }
        }
    }
}
