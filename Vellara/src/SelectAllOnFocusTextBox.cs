/*
 * Selects all text when the box gains focus. Keyboard entry selects at once, but a click would
 * reset the selection on release, so selection waits for the first MouseUp and is skipped if the
 * user dragged out a selection.
 */
using System.Windows.Forms;

namespace Vellara
{
    public class SelectAllOnFocusTextBox : TextBox
    {
        private bool focused;

        protected override void OnEnter(System.EventArgs e)
        {
            base.OnEnter(e);
            if (MouseButtons == MouseButtons.None)
            {
                SelectAll();
                focused = true;
            }
        }

        protected override void OnLeave(System.EventArgs e)
        {
            base.OnLeave(e);
            focused = false;
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            base.OnMouseUp(mevent);
            if (!focused)
            {
                if (SelectionLength == 0)
                {
                    SelectAll();
                }
                focused = true;
            }
        }
    }
}
