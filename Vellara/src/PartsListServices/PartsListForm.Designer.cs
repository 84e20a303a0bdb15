using System.ComponentModel;
using System.Windows.Forms;

namespace Vellara.PartsListServices
{
	// PartsListForm.Designer is ready for localization
	partial class PartsListForm : global::System.Windows.Forms.Form
	{
		#region Fields

		private IContainer components;

		private DataGridViewTextBoxColumn dgcDiameter;

		private DataGridViewTextBoxColumn dgcMark;

		private DataGridViewTextBoxColumn dgcQty;

		private DataGridView dataGridView;

		private BindingSource bindingSource;

		#endregion Fields

		#region Methods

		/// <summary>Disposez des ressources utilisées.</summary>
		/// <param name="disposing">true si les ressources managées doivent être supprimées; sinon, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsListForm));
			this.dataGridView = new DataGridView();
			this.dgcMark = new DataGridViewTextBoxColumn();
			this.dgcDiameter = new DataGridViewTextBoxColumn();
			this.dgcQty = new DataGridViewTextBoxColumn();
			this.bindingSource = new BindingSource(this.components);
			((ISupportInitialize)(this.dataGridView)).BeginInit();
			((ISupportInitialize)(this.bindingSource)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridView
			// 
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AutoGenerateColumns = false;
			this.dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			this.dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView.Columns.AddRange(new DataGridViewColumn[] {
            this.dgcMark,
            this.dgcDiameter,
            this.dgcQty});
			this.dataGridView.DataSource = this.bindingSource;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.RowHeadersVisible = false;
			// 
			// dgcMark
			// 
			this.dgcMark.DataPropertyName = "Mark";
			resources.ApplyResources(this.dgcMark, "dgcMark");
			this.dgcMark.Name = "dgcMark";
			// 
			// dgcDiameter
			// 
			this.dgcDiameter.DataPropertyName = "Diameter";
			resources.ApplyResources(this.dgcDiameter, "dgcDiameter");
			this.dgcDiameter.Name = "dgcDiameter";
			// 
			// dgcQty
			// 
			this.dgcQty.DataPropertyName = "Qty";
			resources.ApplyResources(this.dgcQty, "dgcQty");
			this.dgcQty.Name = "dgcQty";
			// 
			// PartsListForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.dataGridView);
			this.Name = "PartsListForm";
			this.Load += new System.EventHandler(this.PartsListForm_Load);
			((ISupportInitialize)(this.dataGridView)).EndInit();
			((ISupportInitialize)(this.bindingSource)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion Methods
	}
}
