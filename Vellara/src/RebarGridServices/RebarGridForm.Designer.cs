namespace Vellara.RebarGridServices
{
    partial class RebarGridForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RebarGridForm));
            this.btCancel = new System.Windows.Forms.Button();
            this.btOk = new System.Windows.Forms.Button();
            this.gbForeground = new System.Windows.Forms.GroupBox();
            this.tbForegroundRevision = new System.Windows.Forms.TextBox();
            this.lbForegroundRevision = new System.Windows.Forms.Label();
            this.rbtTypeFront = new System.Windows.Forms.RadioButton();
            this.rbtTypeTop = new System.Windows.Forms.RadioButton();
            this.lbRecoverUpPercent = new System.Windows.Forms.Label();
            this.lbForegroundCovering = new System.Windows.Forms.Label();
            this.udForegroundCovering = new System.Windows.Forms.NumericUpDown();
            this.lbTypeUp = new System.Windows.Forms.Label();
            this.cbForegroundType = new System.Windows.Forms.ComboBox();
            this.gbBackground = new System.Windows.Forms.GroupBox();
            this.tbBackgroundRevision = new System.Windows.Forms.TextBox();
            this.lbBackgroundRevision = new System.Windows.Forms.Label();
            this.rbtTypeBehind = new System.Windows.Forms.RadioButton();
            this.rbtTypeBottom = new System.Windows.Forms.RadioButton();
            this.lbRecoverLowPercent = new System.Windows.Forms.Label();
            this.lbBackgroundCovering = new System.Windows.Forms.Label();
            this.udBackgroundCovering = new System.Windows.Forms.NumericUpDown();
            this.lbTypeLow = new System.Windows.Forms.Label();
            this.cbBackgroundType = new System.Windows.Forms.ComboBox();
            this.gbForeground.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udForegroundCovering)).BeginInit();
            this.gbBackground.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udBackgroundCovering)).BeginInit();
            this.SuspendLayout();
            // 
            // btCancel
            // 
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.ImageKey = Vellara.DrawingStrings.ScaleNotValid;
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // btOk
            // 
            resources.ApplyResources(this.btOk, "btOk");
            this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOk.ImageKey = Vellara.DrawingStrings.ScaleNotValid;
            this.btOk.Name = "btOk";
            this.btOk.UseVisualStyleBackColor = true;
            // 
            // gbForeground
            // 
            resources.ApplyResources(this.gbForeground, "gbForeground");
            this.gbForeground.Controls.Add(this.tbForegroundRevision);
            this.gbForeground.Controls.Add(this.lbForegroundRevision);
            this.gbForeground.Controls.Add(this.rbtTypeFront);
            this.gbForeground.Controls.Add(this.rbtTypeTop);
            this.gbForeground.Controls.Add(this.lbRecoverUpPercent);
            this.gbForeground.Controls.Add(this.lbForegroundCovering);
            this.gbForeground.Controls.Add(this.udForegroundCovering);
            this.gbForeground.Controls.Add(this.lbTypeUp);
            this.gbForeground.Controls.Add(this.cbForegroundType);
            this.gbForeground.Name = "gbForeground";
            this.gbForeground.TabStop = false;
            // 
            // tbForegroundRevision
            // 
            resources.ApplyResources(this.tbForegroundRevision, "tbForegroundRevision");
            this.tbForegroundRevision.Name = "tbForegroundRevision";
            // 
            // lbForegroundRevision
            // 
            resources.ApplyResources(this.lbForegroundRevision, "lbForegroundRevision");
            this.lbForegroundRevision.ImageKey = Vellara.DrawingStrings.ScaleNotValid;
            this.lbForegroundRevision.Name = "lbForegroundRevision";
            // 
            // rbtTypeFront
            // 
            resources.ApplyResources(this.rbtTypeFront, "rbtTypeFront");
            this.rbtTypeFront.Name = "rbtTypeFront";
            this.rbtTypeFront.UseVisualStyleBackColor = true;
            // 
            // rbtTypeTop
            // 
            resources.ApplyResources(this.rbtTypeTop, "rbtTypeTop");
            this.rbtTypeTop.Checked = true;
            this.rbtTypeTop.Name = "rbtTypeTop";
            this.rbtTypeTop.TabStop = true;
            this.rbtTypeTop.UseVisualStyleBackColor = true;
            // 
            // lbRecoverUpPercent
            // 
            resources.ApplyResources(this.lbRecoverUpPercent, "lbRecoverUpPercent");
            this.lbRecoverUpPercent.ImageKey = Vellara.DrawingStrings.ScaleNotValid;
            this.lbRecoverUpPercent.Name = "lbRecoverUpPercent";
            // 
            // lbForegroundCovering
            // 
            resources.ApplyResources(this.lbForegroundCovering, "lbForegroundCovering");
            this.lbForegroundCovering.ImageKey = Vellara.DrawingStrings.ScaleNotValid;
            this.lbForegroundCovering.Name = "lbForegroundCovering";
            // 
            // udForegroundCovering
            // 
            resources.ApplyResources(this.udForegroundCovering, "udForegroundCovering");
            this.udForegroundCovering.Name = "udForegroundCovering";
            // 
            // lbTypeUp
            // 
            resources.ApplyResources(this.lbTypeUp, "lbTypeUp");
            this.lbTypeUp.ImageKey = Vellara.DrawingStrings.ScaleNotValid;
            this.lbTypeUp.Name = "lbTypeUp";
            // 
            // cbForegroundType
            // 
            this.cbForegroundType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbForegroundType.FormattingEnabled = true;
            resources.ApplyResources(this.cbForegroundType, "cbForegroundType");
            this.cbForegroundType.Name = "cbForegroundType";
            this.cbForegroundType.SelectedIndexChanged += new System.EventHandler(this.cbForegroundType_SelectedIndexChanged);
            // 
            // gbBackground
            // 
            resources.ApplyResources(this.gbBackground, "gbBackground");
            this.gbBackground.Controls.Add(this.tbBackgroundRevision);
            this.gbBackground.Controls.Add(this.lbBackgroundRevision);
            this.gbBackground.Controls.Add(this.rbtTypeBehind);
            this.gbBackground.Controls.Add(this.rbtTypeBottom);
            this.gbBackground.Controls.Add(this.lbRecoverLowPercent);
            this.gbBackground.Controls.Add(this.lbBackgroundCovering);
            this.gbBackground.Controls.Add(this.udBackgroundCovering);
            this.gbBackground.Controls.Add(this.lbTypeLow);
            this.gbBackground.Controls.Add(this.cbBackgroundType);
            this.gbBackground.Name = "gbBackground";
            this.gbBackground.TabStop = false;
            // 
            // tbBackgroundRevision
            // 
            resources.ApplyResources(this.tbBackgroundRevision, "tbBackgroundRevision");
            this.tbBackgroundRevision.Name = "tbBackgroundRevision";
            // 
            // lbBackgroundRevision
            // 
            resources.ApplyResources(this.lbBackgroundRevision, "lbBackgroundRevision");
            this.lbBackgroundRevision.ImageKey = Vellara.DrawingStrings.ScaleNotValid;
            this.lbBackgroundRevision.Name = "lbBackgroundRevision";
            // 
            // rbtTypeBehind
            // 
            resources.ApplyResources(this.rbtTypeBehind, "rbtTypeBehind");
            this.rbtTypeBehind.Name = "rbtTypeBehind";
            this.rbtTypeBehind.UseVisualStyleBackColor = true;
            // 
            // rbtTypeBottom
            // 
            resources.ApplyResources(this.rbtTypeBottom, "rbtTypeBottom");
            this.rbtTypeBottom.Checked = true;
            this.rbtTypeBottom.Name = "rbtTypeBottom";
            this.rbtTypeBottom.TabStop = true;
            this.rbtTypeBottom.UseVisualStyleBackColor = true;
            // 
            // lbRecoverLowPercent
            // 
            resources.ApplyResources(this.lbRecoverLowPercent, "lbRecoverLowPercent");
            this.lbRecoverLowPercent.ImageKey = Vellara.DrawingStrings.ScaleNotValid;
            this.lbRecoverLowPercent.Name = "lbRecoverLowPercent";
            // 
            // lbBackgroundCovering
            // 
            resources.ApplyResources(this.lbBackgroundCovering, "lbBackgroundCovering");
            this.lbBackgroundCovering.ImageKey = Vellara.DrawingStrings.ScaleNotValid;
            this.lbBackgroundCovering.Name = "lbBackgroundCovering";
            // 
            // udBackgroundCovering
            // 
            resources.ApplyResources(this.udBackgroundCovering, "udBackgroundCovering");
            this.udBackgroundCovering.Name = "udBackgroundCovering";
            // 
            // lbTypeLow
            // 
            resources.ApplyResources(this.lbTypeLow, "lbTypeLow");
            this.lbTypeLow.ImageKey = Vellara.DrawingStrings.ScaleNotValid;
            this.lbTypeLow.Name = "lbTypeLow";
            // 
            // cbBackgroundType
            // 
            this.cbBackgroundType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBackgroundType.FormattingEnabled = true;
            resources.ApplyResources(this.cbBackgroundType, "cbBackgroundType");
            this.cbBackgroundType.Name = "cbBackgroundType";
            this.cbBackgroundType.SelectedIndexChanged += new System.EventHandler(this.cbBackgroundType_SelectedIndexChanged);
            // 
            // RebarGridForm
            // 
            this.AcceptButton = this.btOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOk);
            this.Controls.Add(this.gbForeground);
            this.Controls.Add(this.gbBackground);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RebarGridForm";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RebarGridForm_FormClosing);
            this.Load += new System.EventHandler(this.RebarGridForm_Load);
            this.gbForeground.ResumeLayout(false);
            this.gbForeground.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udForegroundCovering)).EndInit();
            this.gbBackground.ResumeLayout(false);
            this.gbBackground.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udBackgroundCovering)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btOk;
        private System.Windows.Forms.GroupBox gbForeground;
        private System.Windows.Forms.Label lbRecoverUpPercent;
        private System.Windows.Forms.Label lbForegroundCovering;
        private System.Windows.Forms.NumericUpDown udForegroundCovering;
        private System.Windows.Forms.Label lbTypeUp;
        public System.Windows.Forms.ComboBox cbForegroundType;
        private System.Windows.Forms.GroupBox gbBackground;
        private System.Windows.Forms.Label lbRecoverLowPercent;
        private System.Windows.Forms.Label lbBackgroundCovering;
        private System.Windows.Forms.NumericUpDown udBackgroundCovering;
        private System.Windows.Forms.Label lbTypeLow;
        private System.Windows.Forms.ComboBox cbBackgroundType;
        private System.Windows.Forms.RadioButton rbtTypeFront;
        private System.Windows.Forms.RadioButton rbtTypeTop;
        private System.Windows.Forms.RadioButton rbtTypeBehind;
        private System.Windows.Forms.RadioButton rbtTypeBottom;
        private System.Windows.Forms.TextBox tbForegroundRevision;
        private System.Windows.Forms.Label lbForegroundRevision;
        private System.Windows.Forms.TextBox tbBackgroundRevision;
        private System.Windows.Forms.Label lbBackgroundRevision;
    }
}
