namespace Vellara.DrawingPropertiesServices
{
	partial class DrawingPropertiesForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.btOk = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.tbTitle = new System.Windows.Forms.TextBox();
			this.lbTitle = new System.Windows.Forms.Label();
			this.lbCreationDate = new System.Windows.Forms.Label();
			this.dtpCreationDate = new System.Windows.Forms.DateTimePicker();
			this.lbRevision = new System.Windows.Forms.Label();
			this.tbRevision = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// btOk
			// 
			this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOk.Location = new System.Drawing.Point(174, 103);
			this.btOk.Name = "btOk";
			this.btOk.Size = new System.Drawing.Size(75, 23);
			this.btOk.TabIndex = 6;
			this.btOk.Text = "&OK";
			this.btOk.UseVisualStyleBackColor = true;
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(255, 103);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 23);
			this.btCancel.TabIndex = 7;
			this.btCancel.Text = "&Annuler";
			this.btCancel.UseVisualStyleBackColor = true;
			// 
			// tbTitle
			// 
			this.tbTitle.Location = new System.Drawing.Point(12, 27);
			this.tbTitle.Name = "tbTitle";
			this.tbTitle.Size = new System.Drawing.Size(318, 20);
			this.tbTitle.TabIndex = 1;
			// 
			// lbTitle
			// 
			this.lbTitle.AutoSize = true;
			this.lbTitle.Location = new System.Drawing.Point(9, 9);
			this.lbTitle.Name = "lbTitle";
			this.lbTitle.Size = new System.Drawing.Size(69, 13);
			this.lbTitle.TabIndex = 0;
			this.lbTitle.Text = "&Titre du plan:";
			// 
			// lbCreationDate
			// 
			this.lbCreationDate.AutoSize = true;
			this.lbCreationDate.Location = new System.Drawing.Point(9, 50);
			this.lbCreationDate.Name = "lbCreationDate";
			this.lbCreationDate.Size = new System.Drawing.Size(89, 13);
			this.lbCreationDate.TabIndex = 2;
			this.lbCreationDate.Text = "&Date de création:";
			// 
			// dtpCreationDate
			// 
			this.dtpCreationDate.Location = new System.Drawing.Point(12, 67);
			this.dtpCreationDate.Name = "dtpCreationDate";
			this.dtpCreationDate.Size = new System.Drawing.Size(200, 20);
			this.dtpCreationDate.TabIndex = 3;
			// 
			// lbRevision
			// 
			this.lbRevision.AutoSize = true;
			this.lbRevision.Location = new System.Drawing.Point(215, 50);
			this.lbRevision.Name = "lbRevision";
			this.lbRevision.Size = new System.Drawing.Size(51, 13);
			this.lbRevision.TabIndex = 4;
			this.lbRevision.Text = "&Révision:";
			// 
			// tbRevision
			// 
			this.tbRevision.Location = new System.Drawing.Point(218, 67);
			this.tbRevision.Name = "tbRevision";
			this.tbRevision.Size = new System.Drawing.Size(112, 20);
			this.tbRevision.TabIndex = 5;
			// 
			// DrawingPropertiesForm
			// 
			this.AcceptButton = this.btOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(342, 140);
			this.Controls.Add(this.tbRevision);
			this.Controls.Add(this.lbRevision);
			this.Controls.Add(this.dtpCreationDate);
			this.Controls.Add(this.lbCreationDate);
			this.Controls.Add(this.tbTitle);
			this.Controls.Add(this.lbTitle);
			this.Controls.Add(this.btOk);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DrawingPropertiesForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Vellara - Propriétés du dessin";
			this.Activated += new System.EventHandler(this.DrawingPropertiesForm_Activated);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DrawingPropertiesForm_FormClosing);
			this.Load += new System.EventHandler(this.DrawingPropertiesForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Button btOk;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.TextBox tbTitle;
		private System.Windows.Forms.Label lbTitle;
		private System.Windows.Forms.Label lbCreationDate;
		private System.Windows.Forms.DateTimePicker dtpCreationDate;
		private System.Windows.Forms.Label lbRevision;
		private System.Windows.Forms.TextBox tbRevision;
	}
}
