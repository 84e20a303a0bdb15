/*
 * Shows the parts list of the whole drawing in a grid. On Load it builds a PartsList with no
 * selection set and binds it, and the grid's designer columns read each row's Mark, Diameter and
 * Qty.
 */
using System;
using System.Windows.Forms;

namespace Vellara.PartsListServices
{
	/// <summary>
	/// Displays the parts list.
	/// </summary>
	// PartsListForm is ready for localisation
	public partial class PartsListForm : Form
	{
		#region Constructors

		/// <summary>
		/// Constructs a form with no selection.
		/// </summary>
		public PartsListForm()
		{
			this.InitializeComponent();
		}
		#endregion Constructors

		#region Event handling

		// Called when the form is loading
		private void PartsListForm_Load(object sender, EventArgs e)
		{
			// Construct the parts list
			// Attach parts list to bindingSource
			PartsList list = new PartsList();
			bindingSource.DataSource = list;
		}

		#endregion Event handling
	}
}
