/*
 * Modal dialog that edits a Project instance supplied by the caller. The Load handler copies the
 * project's values into the controls. When the dialog closes with OK, FormClosing checks that any
 * Excel template paths typed in exist, then copies the control values back into the same instance.
 * The caller persists the instance after the dialog returns.
 */
using Vellara.Properties;
using System;
using System.IO;
using System.Windows.Forms;

namespace Vellara.ProjectServices
{
    /// <summary>
    /// Shows a project's text fields, two Excel template paths and the rebar grid options in a
    /// fixed-size dialog centred on its parent. Both browse buttons go through one helper that
    /// fills the matching text box. Activated returns focus to the name box each time the window
    /// regains focus. When OK is chosen, the file checks run before any value reaches the shared
    /// Project, and a failed check leaves that instance exactly as it was loaded.
    /// </summary>
    public class ProjectForm : Form
    {
        /// <summary>
        /// Shared with the caller and changed in place. No copy is made, so edits are visible to
        /// the caller as soon as FormClosing writes them.
        /// </summary>
        protected readonly Project project;
        private System.ComponentModel.IContainer components;
        private Button btCancel;
        private Button btOk;
        private Label lbName;
        private TextBox tbName;
        private TextBox tbClient;
        private Label lbClient;
        private TextBox tbEngineering;
        private Label lbEngineering;
        private TextBox tbSteelType;
        private Label lbSteelType;
        private TextBox tbBuilder;
        private Label lbBuilder;
        private TextBox tbExcelTemplate;
        private Label lbExcelTemplate;
        private Button btBrowseExcelTpl;
        private Label lbRebarGridRecoverDefaultValue;
        private NumericUpDown udRebarGridCoveringDefaultValue;
        private Label lbRebarGridRecoverDefaultValuePercentage;
        private CheckBox cbGroupByType;
        private GroupBox gbRebarGrid;
        private Button btBrowseRebarGridExcelTpl;
        private TextBox tbRebarGridExcelTemplate;
        private Label lbRebarGridExcelTemplate;

        public ProjectForm(Project project) 
        {
            InitializeComponent();
            // Storing the project after InitializeComponent is early enough, because the Load
            // handler first reads it when the dialog is shown. A null project would throw there on
            // the first property access.
            this.project = project;
        }

        /// <summary>
        /// Pre-selects the current path and opens in its folder when the path has one. A cancelled
        /// dialog leaves the text unchanged.
        /// </summary>
        private void Browse(TextBox textBox)
        {
            // The file name starts as the current text, so the dialog opens with the existing
            // template already selected.
            using (var dlg = new OpenFileDialog { Filter = Resources.ExcelWorkbookFilter, FileName = textBox.Text })
            {
                if (!string.IsNullOrEmpty(textBox.Text))
                {
                    // A bare name such as "model.xlsx" has no directory part. It gives an empty
                    // string, so InitialDirectory keeps the dialog's own default.
                    string dlgInitialDir = Path.GetDirectoryName(textBox.Text);
                    if (!string.IsNullOrEmpty(dlgInitialDir))
                        dlg.InitialDirectory = dlgInitialDir;
                }
                if (dlg.ShowDialog() != DialogResult.OK) return;
                // A picked path is written as is; FormClosing still checks it like a typed one.
                textBox.Text = dlg.FileName;
            }
        }

        private void btBrowse_Click(object sender, EventArgs e)
        {
            // Both browse handlers differ only in the text box they pass, so the same filter and
            // folder logic applies to both templates.
            Browse(tbExcelTemplate);
        }

        private void btBrowseRebarGridExcelTpl_Click(object sender, EventArgs e)
        {
            Browse(tbRebarGridExcelTemplate);
        }

        /// <summary>
        /// Runs on every activation, so focus returns to the name box after a browse dialog closes.
        /// </summary>
        private void ProjectForm_Activated(object sender, EventArgs e)
        {
            tbName.Focus();
        }

        private void ProjectForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel, Esc and the close box all skip both validation and the write-back, leaving
            // the project untouched.
            if (DialogResult == DialogResult.Cancel) return;
            // An empty path is allowed. A path to a missing file keeps the dialog open so the user
            // can correct it.
            if (!string.IsNullOrEmpty(tbExcelTemplate.Text) && !File.Exists(tbExcelTemplate.Text))
            {
                // Returning right after the first failure means only one message shows per
                // attempt. If the parts template exists but the rebar grid template does not, the
                // second check reports it instead.
                Extension.Messages.Error(string.Format(Resources.ExcelTemplateNotExists, tbExcelTemplate.Text));
                e.Cancel = true;
                return;
            }
            if (!string.IsNullOrEmpty(tbRebarGridExcelTemplate.Text) && !File.Exists(tbRebarGridExcelTemplate.Text))
            {
                Extension.Messages.Error(string.Format(Resources.ExcelTemplateNotExists, tbRebarGridExcelTemplate.Text));
                e.Cancel = true;
                return;
            }
            // RebarGridBlocksDirectory is not shown on this form, so its loaded value is kept.
            project.Builder = tbBuilder.Text;
            // The assignments run only after both checks pass, so a rejected close writes nothing.
            // Text boxes return an empty string rather than null, so a null value that was loaded
            // comes back as "".
            project.Client = tbClient.Text;
            project.Engineering = tbEngineering.Text;
            project.GroupRebarGridByType = cbGroupByType.Checked;
            project.Name = tbName.Text;
            project.SteelType = tbSteelType.Text;
            project.PartsListExcelTemplate = tbExcelTemplate.Text;
            project.RebarGridListExcelTemplate = tbRebarGridExcelTemplate.Text;
            // The decimal from the up-down control is converted to double, so 12 is stored as
            // 12.0.
            project.RebarGridCoveringDefaultValue = (double)udRebarGridCoveringDefaultValue.Value;
        }

        private void ProjectForm_Load(object sender, EventArgs e)
        {
            // Appends the evaluation notice to the caption while the evaluation period lasts.
            if (Vellara.CopyLock.IsEvaluationPeriod)
            {
                Text = Text + " - " + Vellara.DrawingStrings.EvaluationPeriod;
            }            
            // Null project strings show as empty boxes.
            tbName.Text = project.Name;
            tbClient.Text = project.Client;
            tbEngineering.Text = project.Engineering;
            tbBuilder.Text = project.Builder;
            tbSteelType.Text = project.SteelType;
            tbExcelTemplate.Text = project.PartsListExcelTemplate;
            tbRebarGridExcelTemplate.Text = project.RebarGridListExcelTemplate;
            // The up-down control keeps its default range of 0 to 100, so the stored covering
            // value must lie within that range.
            udRebarGridCoveringDefaultValue.Value = (decimal)project.RebarGridCoveringDefaultValue;
            // The check box mirrors the loaded flag, which is false unless a store set it.
            cbGroupByType.Checked = project.GroupRebarGridByType;
        }

        protected override void Dispose(bool disposing)
        {
            // components is only disposed when it exists; base.Dispose then disposes the child
            // controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. Because btOk and btCancel carry DialogResult values and are set as
        /// AcceptButton and CancelButton, Enter and Esc close the dialog through FormClosing.
        /// </summary>
        private void InitializeComponent()
        {
            this.btCancel = new Button();
            this.btOk = new Button();
            this.lbName = new Label();
            this.tbName = new TextBox();
            this.tbClient = new TextBox();
            this.lbClient = new Label();
            this.tbEngineering = new TextBox();
            this.lbEngineering = new Label();
            this.tbSteelType = new TextBox();
            this.lbSteelType = new Label();
            this.tbBuilder = new TextBox();
            this.lbBuilder = new Label();
            this.tbExcelTemplate = new TextBox();
            this.lbExcelTemplate = new Label();
            this.btBrowseExcelTpl = new Button();
            this.lbRebarGridRecoverDefaultValue = new Label();
            this.udRebarGridCoveringDefaultValue = new NumericUpDown();
            this.lbRebarGridRecoverDefaultValuePercentage = new Label();
            this.cbGroupByType = new CheckBox();
            this.gbRebarGrid = new GroupBox();
            this.btBrowseRebarGridExcelTpl = new Button();
            this.tbRebarGridExcelTemplate = new TextBox();
            this.lbRebarGridExcelTemplate = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.udRebarGridCoveringDefaultValue)).BeginInit();
            this.gbRebarGrid.SuspendLayout();
            this.SuspendLayout();
            // 
            // btCancel
            // 
            this.btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btCancel.DialogResult = DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(340, 439);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 18;
            this.btCancel.Text = "&Annuler";
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // btOk
            // 
            this.btOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btOk.DialogResult = DialogResult.OK;
            this.btOk.Location = new System.Drawing.Point(259, 439);
            this.btOk.Name = "btOk";
            this.btOk.Size = new System.Drawing.Size(75, 23);
            this.btOk.TabIndex = 17;
            this.btOk.Text = "&OK";
            this.btOk.UseVisualStyleBackColor = true;
            // 
            // lbName
            // 
            this.lbName.AutoSize = true;
            this.lbName.Location = new System.Drawing.Point(12, 9);
            this.lbName.Name = "lbName";
            this.lbName.Size = new System.Drawing.Size(76, 13);
            this.lbName.TabIndex = 0;
            this.lbName.Text = "&Nom du projet:";
            // 
            // tbName
            // 
            this.tbName.Location = new System.Drawing.Point(15, 27);
            this.tbName.Name = "tbName";
            this.tbName.Size = new System.Drawing.Size(399, 20);
            this.tbName.TabIndex = 1;
            // 
            // tbClient
            // 
            this.tbClient.Location = new System.Drawing.Point(15, 76);
            this.tbClient.Name = "tbClient";
            this.tbClient.Size = new System.Drawing.Size(399, 20);
            this.tbClient.TabIndex = 3;
            // 
            // lbClient
            // 
            this.lbClient.AutoSize = true;
            this.lbClient.Location = new System.Drawing.Point(12, 57);
            this.lbClient.Name = "lbClient";
            this.lbClient.Size = new System.Drawing.Size(91, 13);
            this.lbClient.TabIndex = 2;
            this.lbClient.Text = "&Maître d'ouvrage:";
            // 
            // tbEngineering
            // 
            this.tbEngineering.Location = new System.Drawing.Point(15, 125);
            this.tbEngineering.Name = "tbEngineering";
            this.tbEngineering.Size = new System.Drawing.Size(399, 20);
            this.tbEngineering.TabIndex = 5;
            // 
            // lbEngineering
            // 
            this.lbEngineering.AutoSize = true;
            this.lbEngineering.Location = new System.Drawing.Point(12, 106);
            this.lbEngineering.Name = "lbEngineering";
            this.lbEngineering.Size = new System.Drawing.Size(87, 13);
            this.lbEngineering.TabIndex = 4;
            this.lbEngineering.Text = "&Bureau d'études:";
            // 
            // tbSteelType
            // 
            this.tbSteelType.Location = new System.Drawing.Point(15, 223);
            this.tbSteelType.Name = "tbSteelType";
            this.tbSteelType.Size = new System.Drawing.Size(399, 20);
            this.tbSteelType.TabIndex = 9;
            // 
            // lbSteelType
            // 
            this.lbSteelType.AutoSize = true;
            this.lbSteelType.Location = new System.Drawing.Point(12, 204);
            this.lbSteelType.Name = "lbSteelType";
            this.lbSteelType.Size = new System.Drawing.Size(68, 13);
            this.lbSteelType.TabIndex = 8;
            this.lbSteelType.Text = "&Type d'acier:";
            // 
            // tbBuilder
            // 
            this.tbBuilder.Location = new System.Drawing.Point(15, 174);
            this.tbBuilder.Name = "tbBuilder";
            this.tbBuilder.Size = new System.Drawing.Size(399, 20);
            this.tbBuilder.TabIndex = 7;
            // 
            // lbBuilder
            // 
            this.lbBuilder.AutoSize = true;
            this.lbBuilder.Location = new System.Drawing.Point(12, 155);
            this.lbBuilder.Name = "lbBuilder";
            this.lbBuilder.Size = new System.Drawing.Size(71, 13);
            this.lbBuilder.TabIndex = 6;
            this.lbBuilder.Text = "&Entrepreneur:";
            // 
            // tbExcelTemplate
            // 
            this.tbExcelTemplate.Location = new System.Drawing.Point(15, 272);
            this.tbExcelTemplate.Name = "tbExcelTemplate";
            this.tbExcelTemplate.Size = new System.Drawing.Size(318, 20);
            this.tbExcelTemplate.TabIndex = 11;
            // 
            // lbExcelTemplate
            // 
            this.lbExcelTemplate.AutoSize = true;
            this.lbExcelTemplate.Location = new System.Drawing.Point(12, 254);
            this.lbExcelTemplate.Name = "lbExcelTemplate";
            this.lbExcelTemplate.Size = new System.Drawing.Size(203, 13);
            this.lbExcelTemplate.TabIndex = 10;
            this.lbExcelTemplate.Text = "&Modèle Excel génération des bordereaux:";
            // 
            // btBrowseExcelTpl
            // 
            this.btBrowseExcelTpl.Location = new System.Drawing.Point(339, 271);
            this.btBrowseExcelTpl.Name = "btBrowseExcelTpl";
            this.btBrowseExcelTpl.Size = new System.Drawing.Size(75, 23);
            this.btBrowseExcelTpl.TabIndex = 12;
            this.btBrowseExcelTpl.Text = "&Parcourir...";
            this.btBrowseExcelTpl.UseVisualStyleBackColor = true;
            this.btBrowseExcelTpl.Click += new EventHandler(this.btBrowse_Click);
            // 
            // lbRebarGridRecoverDefaultValue
            // 
            this.lbRebarGridRecoverDefaultValue.AutoSize = true;
            this.lbRebarGridRecoverDefaultValue.ImageKey = Vellara.DrawingStrings.ScaleNotValid;
            this.lbRebarGridRecoverDefaultValue.ImeMode = ImeMode.NoControl;
            this.lbRebarGridRecoverDefaultValue.Location = new System.Drawing.Point(14, 28);
            this.lbRebarGridRecoverDefaultValue.Name = "lbRebarGridRecoverDefaultValue";
            this.lbRebarGridRecoverDefaultValue.Size = new System.Drawing.Size(131, 13);
            this.lbRebarGridRecoverDefaultValue.TabIndex = 0;
            this.lbRebarGridRecoverDefaultValue.Text = "&Recouvrement par défaut:";
            // 
            // udRebarGridCoveringDefaultValue
            // 
            this.udRebarGridCoveringDefaultValue.Location = new System.Drawing.Point(315, 28);
            this.udRebarGridCoveringDefaultValue.Name = "udRebarGridCoveringDefaultValue";
            this.udRebarGridCoveringDefaultValue.Size = new System.Drawing.Size(51, 20);
            this.udRebarGridCoveringDefaultValue.TabIndex = 1;
            this.udRebarGridCoveringDefaultValue.TextAlign = HorizontalAlignment.Right;
            // 
            // lbRebarGridRecoverDefaultValuePercentage
            // 
            this.lbRebarGridRecoverDefaultValuePercentage.AutoSize = true;
            this.lbRebarGridRecoverDefaultValuePercentage.ImageKey = Vellara.DrawingStrings.ScaleNotValid;
            this.lbRebarGridRecoverDefaultValuePercentage.ImeMode = ImeMode.NoControl;
            this.lbRebarGridRecoverDefaultValuePercentage.Location = new System.Drawing.Point(372, 30);
            this.lbRebarGridRecoverDefaultValuePercentage.Name = "lbRebarGridRecoverDefaultValuePercentage";
            this.lbRebarGridRecoverDefaultValuePercentage.Size = new System.Drawing.Size(15, 13);
            this.lbRebarGridRecoverDefaultValuePercentage.TabIndex = 2;
            this.lbRebarGridRecoverDefaultValuePercentage.Text = "%";
            // 
            // cbGroupByType
            // 
            this.cbGroupByType.AutoSize = true;
            this.cbGroupByType.Location = new System.Drawing.Point(17, 57);
            this.cbGroupByType.Name = "cbGroupByType";
            this.cbGroupByType.Size = new System.Drawing.Size(161, 17);
            this.cbGroupByType.TabIndex = 3;
            this.cbGroupByType.Text = "&Regrouper les treillis par type";
            this.cbGroupByType.UseVisualStyleBackColor = true;
            // 
            // gbRebarGrid
            // 
            this.gbRebarGrid.Controls.Add(this.cbGroupByType);
            this.gbRebarGrid.Controls.Add(this.lbRebarGridRecoverDefaultValuePercentage);
            this.gbRebarGrid.Controls.Add(this.lbRebarGridRecoverDefaultValue);
            this.gbRebarGrid.Controls.Add(this.udRebarGridCoveringDefaultValue);
            this.gbRebarGrid.Location = new System.Drawing.Point(12, 345);
            this.gbRebarGrid.Name = "gbRebarGrid";
            this.gbRebarGrid.Size = new System.Drawing.Size(399, 88);
            this.gbRebarGrid.TabIndex = 16;
            this.gbRebarGrid.TabStop = false;
            this.gbRebarGrid.Text = "Treillis";
            // 
            // btBrowseRebarGridExcelTpl
            // 
            this.btBrowseRebarGridExcelTpl.Location = new System.Drawing.Point(339, 316);
            this.btBrowseRebarGridExcelTpl.Name = "btBrowseRebarGridExcelTpl";
            this.btBrowseRebarGridExcelTpl.Size = new System.Drawing.Size(75, 23);
            this.btBrowseRebarGridExcelTpl.TabIndex = 15;
            this.btBrowseRebarGridExcelTpl.Text = "&Parcourir...";
            this.btBrowseRebarGridExcelTpl.UseVisualStyleBackColor = true;
            this.btBrowseRebarGridExcelTpl.Click += new EventHandler(this.btBrowseRebarGridExcelTpl_Click);
            // 
            // tbRebarGridExcelTemplate
            // 
            this.tbRebarGridExcelTemplate.Location = new System.Drawing.Point(15, 317);
            this.tbRebarGridExcelTemplate.Name = "tbRebarGridExcelTemplate";
            this.tbRebarGridExcelTemplate.Size = new System.Drawing.Size(318, 20);
            this.tbRebarGridExcelTemplate.TabIndex = 14;
            // 
            // lbRebarGridExcelTemplate
            // 
            this.lbRebarGridExcelTemplate.AutoSize = true;
            this.lbRebarGridExcelTemplate.Location = new System.Drawing.Point(12, 299);
            this.lbRebarGridExcelTemplate.Name = "lbRebarGridExcelTemplate";
            this.lbRebarGridExcelTemplate.Size = new System.Drawing.Size(231, 13);
            this.lbRebarGridExcelTemplate.TabIndex = 13;
            this.lbRebarGridExcelTemplate.Text = "&Modèle Excel génération des bordereaux treillis:";
            // 
            // ProjectForm
            // 
            this.AcceptButton = this.btOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(427, 474);
            this.Controls.Add(this.btBrowseRebarGridExcelTpl);
            this.Controls.Add(this.tbRebarGridExcelTemplate);
            this.Controls.Add(this.lbRebarGridExcelTemplate);
            this.Controls.Add(this.gbRebarGrid);
            this.Controls.Add(this.btBrowseExcelTpl);
            this.Controls.Add(this.tbExcelTemplate);
            this.Controls.Add(this.lbExcelTemplate);
            this.Controls.Add(this.tbBuilder);
            this.Controls.Add(this.lbBuilder);
            this.Controls.Add(this.tbSteelType);
            this.Controls.Add(this.lbSteelType);
            this.Controls.Add(this.tbEngineering);
            this.Controls.Add(this.lbEngineering);
            this.Controls.Add(this.tbClient);
            this.Controls.Add(this.lbClient);
            this.Controls.Add(this.tbName);
            this.Controls.Add(this.lbName);
            this.Controls.Add(this.btOk);
            this.Controls.Add(this.btCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProjectForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Vellara - Informations sur le projet";
            this.Activated += new EventHandler(this.ProjectForm_Activated);
            this.FormClosing += new FormClosingEventHandler(this.ProjectForm_FormClosing);
            this.Load += new EventHandler(this.ProjectForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.udRebarGridCoveringDefaultValue)).EndInit();
            this.gbRebarGrid.ResumeLayout(false);
            this.gbRebarGrid.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
