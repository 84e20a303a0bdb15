/*
 * Adjusts WinForms dialogs: one helper switches labels, check boxes and buttons across a control
 * tree to GDI text rendering, the other repaints windows without running other queued input.
 */
using System.Windows.Forms;

namespace Vellara
{
    public static class WinFormUtils
    {
        public static void SwitchToGdiForTextRendering(Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                var label = control as Label;
                if (label != null)
                {
                    label.UseCompatibleTextRendering = false;
                    continue;
                }
                var checkBox = control as CheckBox;
                if (checkBox != null)
                {
                    checkBox.UseCompatibleTextRendering = false;
                    continue;
                }
                var button = control as Button;
                if (button != null)
                {
                    button.UseCompatibleTextRendering = false;
                    continue;
                }

                // Only controls of other types are searched for children, so children of a label,
                // check box or button are never visited.
                SwitchToGdiForTextRendering(control.Controls);
            }
        }

        private class PaintMessageFilter : IMessageFilter
        {
            public static readonly IMessageFilter Instance = new PaintMessageFilter();

            #region IMessageFilter Members

            public bool PreFilterMessage(ref Message m)
            {
                return (m.Msg != 0xF); // Let only WM_PAINT through
            }

            #endregion
        }

        /// <summary>
        /// Processes all of the WM_PAINT messages when not using DoEvents
        /// </summary>
        public static void DoPaintEvents()
        {
            // The filter is active only around DoEvents, so messages other than WM_PAINT are
            // filtered out of this pump alone and normal processing resumes afterwards.
            Application.AddMessageFilter(PaintMessageFilter.Instance);
            Application.DoEvents();
            Application.RemoveMessageFilter(PaintMessageFilter.Instance);
        }
    }
}
