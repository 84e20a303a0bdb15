/*
 * Modal dialog that shows the title, creation date and revision of a MyDrawingProperties object.
 * When it closes with any result other than Cancel, it copies the edited values back into that
 * same object for the caller to save.
 */
using System;
using System.Windows.Forms;

namespace Vellara.DrawingPropertiesServices
{
	public partial class DrawingPropertiesForm : Form
	{
		private readonly MyDrawingProperties properties;

		public DrawingPropertiesForm(MyDrawingProperties properties)
		{
			InitializeComponent();
			this.properties = properties;
		}

		private void DrawingPropertiesForm_Activated(object sender, EventArgs e)
		{
			tbTitle.Focus();
		}

		private void DrawingPropertiesForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Cancel, whether from the button, Escape or the window's close box, leaves the
			// properties untouched.
			if (DialogResult == DialogResult.Cancel)
			{
				return;
			}
			properties.Title = tbTitle.Text;
			properties.CreationDate = dtpCreationDate.Value;
			properties.Revision = tbRevision.Text;
		}

		private void DrawingPropertiesForm_Load(object sender, EventArgs e)
		{
			if (CopyLock.IsEvaluationPeriod)
			{
				Text += " - " + DrawingStrings.EvaluationPeriod;
			}

			tbTitle.Text = properties.Title;
			dtpCreationDate.Value = properties.CreationDate;
			tbRevision.Text = properties.Revision;
		}
	}
}
