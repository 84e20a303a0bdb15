namespace Vellara.MarkBlockServices
{
   partial class MarkBlockForm
   {
      private System.ComponentModel.IContainer components = null;

      protected override void Dispose(bool disposing)
      {
         if (disposing && (this.components != null))
         {
            this.components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Windows Form Designer generated code

      private void InitializeComponent()
      {
         this.lbBarsGroup = new System.Windows.Forms.Label();
         this.tbBarsGroup = new System.Windows.Forms.TextBox();
         this.lbNumber = new System.Windows.Forms.Label();
         this.tbNumber = new System.Windows.Forms.TextBox();
         this.lbElementsNb = new System.Windows.Forms.Label();
         this.lbBarsNb = new System.Windows.Forms.Label();
         this.lbx = new System.Windows.Forms.Label();
         this.lbDiameter = new System.Windows.Forms.Label();
         this.cbDiameter = new System.Windows.Forms.ComboBox();
         this.nudBarItemCount = new System.Windows.Forms.NumericUpDown();
         this.nudBarCount = new System.Windows.Forms.NumericUpDown();
         this.nudHorizontalDistribution = new System.Windows.Forms.NumericUpDown();
         this.lbNoDistribution = new System.Windows.Forms.Label();
         this.tbRevision = new System.Windows.Forms.TextBox();
         this.lbRevision = new System.Windows.Forms.Label();
         this.cbScale = new System.Windows.Forms.ComboBox();
         this.lbScale = new System.Windows.Forms.Label();
         this.cbRemarks = new System.Windows.Forms.ComboBox();
         this.lbRemark = new System.Windows.Forms.Label();
         this.btOk = new System.Windows.Forms.Button();
         this.btCancel = new System.Windows.Forms.Button();
         this.cbIncRev = new System.Windows.Forms.CheckBox();
         ((System.ComponentModel.ISupportInitialize) (this.nudBarItemCount)).BeginInit();
         ((System.ComponentModel.ISupportInitialize) (this.nudBarCount)).BeginInit();
         ((System.ComponentModel.ISupportInitialize) (this.nudHorizontalDistribution)).BeginInit();
         this.SuspendLayout();
         // 
         // lbBarsGroup
         // 
         this.lbBarsGroup.AutoSize = true;
         this.lbBarsGroup.Location = new System.Drawing.Point(12, 9);
         this.lbBarsGroup.Name = "lbBarsGroup";
         this.lbBarsGroup.Size = new System.Drawing.Size(92, 13);
         this.lbBarsGroup.TabIndex = 0;
         this.lbBarsGroup.Text = "&Groupe de barres:";
         // 
         // tbBarsGroup
         // 
         this.tbBarsGroup.Location = new System.Drawing.Point(15, 25);
         this.tbBarsGroup.Name = "tbBarsGroup";
         this.tbBarsGroup.Size = new System.Drawing.Size(436, 20);
         this.tbBarsGroup.TabIndex = 1;
         // 
         // lbNumber
         // 
         this.lbNumber.AutoSize = true;
         this.lbNumber.Location = new System.Drawing.Point(12, 48);
         this.lbNumber.Name = "lbNumber";
         this.lbNumber.Size = new System.Drawing.Size(47, 13);
         this.lbNumber.TabIndex = 2;
         this.lbNumber.Text = "&Numéro:";
         // 
         // tbNumber
         // 
         this.tbNumber.Location = new System.Drawing.Point(15, 64);
         this.tbNumber.Name = "tbNumber";
         this.tbNumber.Size = new System.Drawing.Size(100, 20);
         this.tbNumber.TabIndex = 3;
         // 
         // lbElementsNb
         // 
         this.lbElementsNb.AutoSize = true;
         this.lbElementsNb.Location = new System.Drawing.Point(118, 47);
         this.lbElementsNb.Name = "lbElementsNb";
         this.lbElementsNb.Size = new System.Drawing.Size(102, 13);
         this.lbElementsNb.TabIndex = 4;
         this.lbElementsNb.Text = "Nbre d'éléments (&Y):";
         // 
         // lbBarsNb
         // 
         this.lbBarsNb.AutoSize = true;
         this.lbBarsNb.Location = new System.Drawing.Point(239, 48);
         this.lbBarsNb.Name = "lbBarsNb";
         this.lbBarsNb.Size = new System.Drawing.Size(96, 13);
         this.lbBarsNb.TabIndex = 7;
         this.lbBarsNb.Text = "Nbre de barres (&Z):";
         // 
         // lbx
         // 
         this.lbx.AutoSize = true;
         this.lbx.Location = new System.Drawing.Point(224, 67);
         this.lbx.Name = "lbx";
         this.lbx.Size = new System.Drawing.Size(12, 13);
         this.lbx.TabIndex = 6;
         this.lbx.Text = "x";
         // 
         // lbDiameter
         // 
         this.lbDiameter.AutoSize = true;
         this.lbDiameter.Location = new System.Drawing.Point(345, 49);
         this.lbDiameter.Name = "lbDiameter";
         this.lbDiameter.Size = new System.Drawing.Size(52, 13);
         this.lbDiameter.TabIndex = 9;
         this.lbDiameter.Text = "&Diamètre:";
         // 
         // cbDiameter
         // 
         this.cbDiameter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cbDiameter.FormattingEnabled = true;
         this.cbDiameter.Location = new System.Drawing.Point(348, 65);
         this.cbDiameter.Name = "cbDiameter";
         this.cbDiameter.Size = new System.Drawing.Size(100, 21);
         this.cbDiameter.TabIndex = 10;
         // 
         // nudBarItemCount
         // 
         this.nudBarItemCount.Location = new System.Drawing.Point(121, 64);
         this.nudBarItemCount.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
         this.nudBarItemCount.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
         this.nudBarItemCount.Name = "nudBarItemCount";
         this.nudBarItemCount.Size = new System.Drawing.Size(100, 20);
         this.nudBarItemCount.TabIndex = 5;
         this.nudBarItemCount.Value = new decimal(new int[] { 1, 0, 0, 0 });
         // 
         // nudBarCount
         // 
         this.nudBarCount.Location = new System.Drawing.Point(242, 65);
         this.nudBarCount.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
         this.nudBarCount.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
         this.nudBarCount.Name = "nudBarCount";
         this.nudBarCount.Size = new System.Drawing.Size(100, 20);
         this.nudBarCount.TabIndex = 8;
         this.nudBarCount.Value = new decimal(new int[] { 1, 0, 0, 0 });
         // 
         // nudHorizontalDistribution
         // 
         this.nudHorizontalDistribution.Increment = new decimal(new int[] { 5, 0, 0, 0 });
         this.nudHorizontalDistribution.Location = new System.Drawing.Point(15, 104);
         this.nudHorizontalDistribution.Name = "nudHorizontalDistribution";
         this.nudHorizontalDistribution.Size = new System.Drawing.Size(100, 20);
         this.nudHorizontalDistribution.TabIndex = 12;
         // 
         // lbNoDistribution
         // 
         this.lbNoDistribution.AutoSize = true;
         this.lbNoDistribution.Location = new System.Drawing.Point(12, 87);
         this.lbNoDistribution.Name = "lbNoDistribution";
         this.lbNoDistribution.Size = new System.Drawing.Size(92, 13);
         this.lbNoDistribution.TabIndex = 11;
         this.lbNoDistribution.Text = "&Pas de répartition:";
         // 
         // tbRevision
         // 
         this.tbRevision.Location = new System.Drawing.Point(121, 104);
         this.tbRevision.Name = "tbRevision";
         this.tbRevision.Size = new System.Drawing.Size(100, 20);
         this.tbRevision.TabIndex = 14;
         // 
         // lbRevision
         // 
         this.lbRevision.AutoSize = true;
         this.lbRevision.Location = new System.Drawing.Point(118, 88);
         this.lbRevision.Name = "lbRevision";
         this.lbRevision.Size = new System.Drawing.Size(51, 13);
         this.lbRevision.TabIndex = 13;
         this.lbRevision.Text = "&Révision:";
         // 
         // cbScale
         // 
         this.cbScale.FormattingEnabled = true;
         this.cbScale.Items.AddRange(new object[] {
            "1/10",
            "1/20",
            "1/25",
            "1/50",
            "1/100",
            "1/200"});
         this.cbScale.Location = new System.Drawing.Point(242, 104);
         this.cbScale.Name = "cbScale";
         this.cbScale.Size = new System.Drawing.Size(100, 21);
         this.cbScale.TabIndex = 16;
         // 
         // lbScale
         // 
         this.lbScale.AutoSize = true;
         this.lbScale.Location = new System.Drawing.Point(239, 88);
         this.lbScale.Name = "lbScale";
         this.lbScale.Size = new System.Drawing.Size(45, 13);
         this.lbScale.TabIndex = 15;
         this.lbScale.Text = "&Echelle:";
         // 
         // cbRemarks
         // 
         this.cbRemarks.FormattingEnabled = true;
         this.cbRemarks.Location = new System.Drawing.Point(15, 163);
         this.cbRemarks.Name = "cbRemarks";
         this.cbRemarks.Size = new System.Drawing.Size(436, 21);
         this.cbRemarks.TabIndex = 19;
         // 
         // lbRemark
         // 
         this.lbRemark.AutoSize = true;
         this.lbRemark.Location = new System.Drawing.Point(12, 147);
         this.lbRemark.Name = "lbRemark";
         this.lbRemark.Size = new System.Drawing.Size(59, 13);
         this.lbRemark.TabIndex = 18;
         this.lbRemark.Text = "Remar&que:";
         // 
         // btOk
         // 
         this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
         this.btOk.Location = new System.Drawing.Point(295, 190);
         this.btOk.Name = "btOk";
         this.btOk.Size = new System.Drawing.Size(75, 23);
         this.btOk.TabIndex = 20;
         this.btOk.Text = "&OK";
         this.btOk.UseVisualStyleBackColor = true;
         // 
         // btCancel
         // 
         this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.btCancel.Location = new System.Drawing.Point(376, 190);
         this.btCancel.Name = "btCancel";
         this.btCancel.Size = new System.Drawing.Size(75, 23);
         this.btCancel.TabIndex = 21;
         this.btCancel.Text = "&Annuler";
         this.btCancel.UseVisualStyleBackColor = true;
         // 
         // cbIncRev
         // 
         this.cbIncRev.AutoSize = true;
         this.cbIncRev.Checked = true;
         this.cbIncRev.CheckState = System.Windows.Forms.CheckState.Checked;
         this.cbIncRev.Location = new System.Drawing.Point(121, 131);
         this.cbIncRev.Name = "cbIncRev";
         this.cbIncRev.Size = new System.Drawing.Size(109, 17);
         this.cbIncRev.TabIndex = 17;
         this.cbIncRev.Text = "&Monter la révision";
         this.cbIncRev.UseVisualStyleBackColor = true;
         this.cbIncRev.CheckedChanged += new System.EventHandler(this.cbIncRev_CheckedChanged);
         // 
         // MarkBlockForm
         // 
         this.AcceptButton = this.btOk;
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.CancelButton = this.btCancel;
         this.ClientSize = new System.Drawing.Size(466, 224);
         this.Controls.Add(this.cbIncRev);
         this.Controls.Add(this.btCancel);
         this.Controls.Add(this.btOk);
         this.Controls.Add(this.cbRemarks);
         this.Controls.Add(this.cbScale);
         this.Controls.Add(this.tbRevision);
         this.Controls.Add(this.nudHorizontalDistribution);
         this.Controls.Add(this.nudBarCount);
         this.Controls.Add(this.nudBarItemCount);
         this.Controls.Add(this.cbDiameter);
         this.Controls.Add(this.lbx);
         this.Controls.Add(this.tbNumber);
         this.Controls.Add(this.tbBarsGroup);
         this.Controls.Add(this.lbBarsGroup);
         this.Controls.Add(this.lbNumber);
         this.Controls.Add(this.lbElementsNb);
         this.Controls.Add(this.lbBarsNb);
         this.Controls.Add(this.lbDiameter);
         this.Controls.Add(this.lbScale);
         this.Controls.Add(this.lbRevision);
         this.Controls.Add(this.lbNoDistribution);
         this.Controls.Add(this.lbRemark);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "MarkBlockForm";
         this.ShowInTaskbar = false;
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
         this.Text = "Modification d'un bloc repère";
         this.Activated += new System.EventHandler(this.MarkForm_Activated);
         this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MarkForm_FormClosing);
         this.Load += new System.EventHandler(this.MarkForm_Load);
         ((System.ComponentModel.ISupportInitialize) (this.nudBarItemCount)).EndInit();
         ((System.ComponentModel.ISupportInitialize) (this.nudBarCount)).EndInit();
         ((System.ComponentModel.ISupportInitialize) (this.nudHorizontalDistribution)).EndInit();
         this.ResumeLayout(false);
         this.PerformLayout();
      }

      #endregion

      private System.Windows.Forms.Label lbBarsGroup;
      private System.Windows.Forms.TextBox tbBarsGroup;
      private System.Windows.Forms.Label lbNumber;
      private System.Windows.Forms.TextBox tbNumber;
      private System.Windows.Forms.Label lbElementsNb;
      private System.Windows.Forms.Label lbBarsNb;
      private System.Windows.Forms.Label lbx;
      private System.Windows.Forms.Label lbDiameter;
      private System.Windows.Forms.ComboBox cbDiameter;
      private System.Windows.Forms.NumericUpDown nudBarItemCount;
      private System.Windows.Forms.NumericUpDown nudBarCount;
      private System.Windows.Forms.NumericUpDown nudHorizontalDistribution;
      private System.Windows.Forms.Label lbNoDistribution;
      private System.Windows.Forms.TextBox tbRevision;
      private System.Windows.Forms.Label lbRevision;
      private System.Windows.Forms.ComboBox cbScale;
      private System.Windows.Forms.Label lbScale;
      private System.Windows.Forms.ComboBox cbRemarks;
      private System.Windows.Forms.Label lbRemark;
      private System.Windows.Forms.Button btOk;
      private System.Windows.Forms.Button btCancel;
      private System.Windows.Forms.CheckBox cbIncRev;
   }
}
