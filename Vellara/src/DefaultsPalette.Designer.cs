namespace Vellara
{
    partial class DefaultsPalette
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.chFill = new System.Windows.Forms.CheckBox();
            this.cbDiameters = new System.Windows.Forms.ComboBox();
            this.lbDiameter = new System.Windows.Forms.Label();
            this.lbCoating = new System.Windows.Forms.Label();
            this.cbCoatings = new System.Windows.Forms.ComboBox();
            this.lbRadius = new System.Windows.Forms.Label();
            this.lbRadius2 = new System.Windows.Forms.Label();
            this.lbItemQty = new System.Windows.Forms.Label();
            this.lbBarQty = new System.Windows.Forms.Label();
            this.cbMainScale = new System.Windows.Forms.ComboBox();
            this.lbMainScale = new System.Windows.Forms.Label();
            this.lbDistributionStep = new System.Windows.Forms.Label();
            this.nudDistributionStep = new System.Windows.Forms.NumericUpDown();
            this.cbRemarks = new System.Windows.Forms.ComboBox();
            this.lbRemark = new System.Windows.Forms.Label();
            this.lbBarsGroup = new System.Windows.Forms.Label();
            this.gbDim = new System.Windows.Forms.GroupBox();
            this.nudDimCoating2 = new System.Windows.Forms.NumericUpDown();
            this.nudDimCoating1 = new System.Windows.Forms.NumericUpDown();
            this.nudDimDistributionStep = new System.Windows.Forms.NumericUpDown();
            this.lbDimStep = new System.Windows.Forms.Label();
            this.lbDimCoating2 = new System.Windows.Forms.Label();
            this.lbDimCoating1 = new System.Windows.Forms.Label();
            this.lbSectionScale = new System.Windows.Forms.Label();
            this.tbGroup = new SelectAllOnFocusTextBox();
            this.tbFoldRadiusFactor = new SelectAllOnFocusTextBox();
            this.tbBarCount = new SelectAllOnFocusTextBox();
            this.tbItemCount = new SelectAllOnFocusTextBox();
            this.cbSectionScale = new System.Windows.Forms.ComboBox();
            this.pnScroll = new System.Windows.Forms.Panel();
            this.lbDrawingCfg = new System.Windows.Forms.Label();
            this.lbDimDistText = new System.Windows.Forms.Label();
            this.nudEndExt = new System.Windows.Forms.NumericUpDown();
            this.nudStartExt = new System.Windows.Forms.NumericUpDown();
            this.lbEndExt = new System.Windows.Forms.Label();
            this.cbEndExt = new System.Windows.Forms.ComboBox();
            this.lbStartExt = new System.Windows.Forms.Label();
            this.cbStartExt = new System.Windows.Forms.ComboBox();
            this.cbMarkType = new System.Windows.Forms.ComboBox();
            this.lbMarkType = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.nudDistributionStep)).BeginInit();
            this.gbDim.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDimCoating2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudDimCoating1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudDimDistributionStep)).BeginInit();
            this.pnScroll.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudEndExt)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudStartExt)).BeginInit();
            this.SuspendLayout();
            // 
            // chFill
            // 
            this.chFill.AutoSize = true;
            this.chFill.Checked = true;
            this.chFill.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chFill.Location = new System.Drawing.Point(3, 55);
            this.chFill.Name = "chFill";
            this.chFill.Size = new System.Drawing.Size(58, 17);
            this.chFill.TabIndex = 4;
            this.chFill.Text = "&Rempli";
            this.chFill.UseVisualStyleBackColor = true;
            this.chFill.Click += new System.EventHandler(this.chFill_Click);
            // 
            // cbDiameters
            // 
            this.cbDiameters.FormattingEnabled = true;
            this.cbDiameters.Location = new System.Drawing.Point(4, 23);
            this.cbDiameters.Name = "cbDiameters";
            this.cbDiameters.Size = new System.Drawing.Size(84, 21);
            this.cbDiameters.TabIndex = 1;
            this.cbDiameters.SelectionChangeCommitted += new System.EventHandler(this.cbDiameters_SelectionChangeCommitted);
            this.cbDiameters.Enter += new System.EventHandler(this.cbDiameters_Enter);
            this.cbDiameters.Validating += new System.ComponentModel.CancelEventHandler(this.cbDiameters_Validating);
            this.cbDiameters.Validated += new System.EventHandler(this.cbDiameters_Validated);
            // 
            // lbDiameter
            // 
            this.lbDiameter.AutoSize = true;
            this.lbDiameter.Location = new System.Drawing.Point(1, 7);
            this.lbDiameter.Name = "lbDiameter";
            this.lbDiameter.Size = new System.Drawing.Size(69, 13);
            this.lbDiameter.TabIndex = 0;
            this.lbDiameter.Text = "&Dia. fer (mm):";
            // 
            // lbCoating
            // 
            this.lbCoating.AutoSize = true;
            this.lbCoating.Location = new System.Drawing.Point(88, 7);
            this.lbCoating.Name = "lbCoating";
            this.lbCoating.Size = new System.Drawing.Size(79, 13);
            this.lbCoating.TabIndex = 2;
            this.lbCoating.Text = "&Enrobage (cm):";
            // 
            // cbCoatings
            // 
            this.cbCoatings.FormattingEnabled = true;
            this.cbCoatings.Location = new System.Drawing.Point(91, 23);
            this.cbCoatings.Name = "cbCoatings";
            this.cbCoatings.Size = new System.Drawing.Size(84, 21);
            this.cbCoatings.TabIndex = 3;
            this.cbCoatings.Enter += new System.EventHandler(this.cbCoatings_Enter);
            this.cbCoatings.Validating += new System.ComponentModel.CancelEventHandler(this.cbCoatings_Validating);
            // 
            // lbRadius
            // 
            this.lbRadius.AutoSize = true;
            this.lbRadius.Location = new System.Drawing.Point(78, 55);
            this.lbRadius.Name = "lbRadius";
            this.lbRadius.Size = new System.Drawing.Size(69, 13);
            this.lbRadius.TabIndex = 5;
            this.lbRadius.Text = "R&ayon du pli:";
            // 
            // lbRadius2
            // 
            this.lbRadius2.AutoSize = true;
            this.lbRadius2.Location = new System.Drawing.Point(119, 75);
            this.lbRadius2.Name = "lbRadius2";
            this.lbRadius2.Size = new System.Drawing.Size(55, 13);
            this.lbRadius2.TabIndex = 7;
            this.lbRadius2.Text = "x diamètre";
            // 
            // lbItemQty
            // 
            this.lbItemQty.AutoSize = true;
            this.lbItemQty.Location = new System.Drawing.Point(1, 244);
            this.lbItemQty.Name = "lbItemQty";
            this.lbItemQty.Size = new System.Drawing.Size(60, 13);
            this.lbItemQty.TabIndex = 18;
            this.lbItemQty.Text = "Nbre d\'élts:";
            // 
            // lbBarQty
            // 
            this.lbBarQty.AutoSize = true;
            this.lbBarQty.Location = new System.Drawing.Point(89, 244);
            this.lbBarQty.Name = "lbBarQty";
            this.lbBarQty.Size = new System.Drawing.Size(80, 13);
            this.lbBarQty.TabIndex = 20;
            this.lbBarQty.Text = "Nbre de barres:";
            // 
            // cbMainScale
            // 
            this.cbMainScale.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.cbMainScale.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.RecentlyUsedList;
            this.cbMainScale.FormattingEnabled = true;
            this.cbMainScale.Items.AddRange(new object[] {
            "1/100",
            "1/50",
            "1/25",
            "1/20",
            "1/10",
            "1"});
            this.cbMainScale.Location = new System.Drawing.Point(4, 301);
            this.cbMainScale.Name = "cbMainScale";
            this.cbMainScale.Size = new System.Drawing.Size(84, 21);
            this.cbMainScale.TabIndex = 23;
            this.cbMainScale.Text = "1/50";
            this.cbMainScale.SelectionChangeCommitted += new System.EventHandler(this.cbScale_SelectionChangeCommitted);
            this.cbMainScale.Enter += new System.EventHandler(this.cbMainScale_Enter);
            this.cbMainScale.Validating += new System.ComponentModel.CancelEventHandler(this.cbScale_Validating);
            // 
            // lbMainScale
            // 
            this.lbMainScale.AutoSize = true;
            this.lbMainScale.Location = new System.Drawing.Point(1, 285);
            this.lbMainScale.Name = "lbMainScale";
            this.lbMainScale.Size = new System.Drawing.Size(74, 13);
            this.lbMainScale.TabIndex = 22;
            this.lbMainScale.Text = "E&chelle princ.:";
            // 
            // lbDistributionStep
            // 
            this.lbDistributionStep.AutoSize = true;
            this.lbDistributionStep.Location = new System.Drawing.Point(1, 326);
            this.lbDistributionStep.Name = "lbDistributionStep";
            this.lbDistributionStep.Size = new System.Drawing.Size(76, 13);
            this.lbDistributionStep.TabIndex = 26;
            this.lbDistributionStep.Text = "&Pas de répart.:";
            // 
            // nudDistributionStep
            // 
            this.nudDistributionStep.DecimalPlaces = 1;
            this.nudDistributionStep.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.nudDistributionStep.Location = new System.Drawing.Point(4, 343);
            this.nudDistributionStep.Name = "nudDistributionStep";
            this.nudDistributionStep.Size = new System.Drawing.Size(84, 20);
            this.nudDistributionStep.TabIndex = 27;
            // 
            // cbRemarks
            // 
            this.cbRemarks.FormattingEnabled = true;
            this.cbRemarks.Location = new System.Drawing.Point(4, 389);
            this.cbRemarks.Name = "cbRemarks";
            this.cbRemarks.Size = new System.Drawing.Size(172, 21);
            this.cbRemarks.TabIndex = 29;
            // 
            // lbRemark
            // 
            this.lbRemark.AutoSize = true;
            this.lbRemark.Location = new System.Drawing.Point(1, 373);
            this.lbRemark.Name = "lbRemark";
            this.lbRemark.Size = new System.Drawing.Size(59, 13);
            this.lbRemark.TabIndex = 28;
            this.lbRemark.Text = "Remar&que:";
            // 
            // lbBarsGroup
            // 
            this.lbBarsGroup.AutoSize = true;
            this.lbBarsGroup.Location = new System.Drawing.Point(0, 203);
            this.lbBarsGroup.Name = "lbBarsGroup";
            this.lbBarsGroup.Size = new System.Drawing.Size(92, 13);
            this.lbBarsGroup.TabIndex = 16;
            this.lbBarsGroup.Text = "&Groupe de barres:";
            // 
            // gbDim
            // 
            this.gbDim.Controls.Add(this.nudDimCoating2);
            this.gbDim.Controls.Add(this.nudDimCoating1);
            this.gbDim.Controls.Add(this.nudDimDistributionStep);
            this.gbDim.Controls.Add(this.lbDimStep);
            this.gbDim.Controls.Add(this.lbDimCoating2);
            this.gbDim.Controls.Add(this.lbDimCoating1);
            this.gbDim.Location = new System.Drawing.Point(4, 417);
            this.gbDim.Name = "gbDim";
            this.gbDim.Size = new System.Drawing.Size(171, 68);
            this.gbDim.TabIndex = 30;
            this.gbDim.TabStop = false;
            this.gbDim.Text = "&Cotes de répartition (cm)";
            // 
            // nudDimCoating2
            // 
            this.nudDimCoating2.DecimalPlaces = 1;
            this.nudDimCoating2.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.nudDimCoating2.Location = new System.Drawing.Point(63, 37);
            this.nudDimCoating2.Name = "nudDimCoating2";
            this.nudDimCoating2.Size = new System.Drawing.Size(47, 20);
            this.nudDimCoating2.TabIndex = 3;
            this.nudDimCoating2.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // nudDimCoating1
            // 
            this.nudDimCoating1.DecimalPlaces = 1;
            this.nudDimCoating1.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.nudDimCoating1.Location = new System.Drawing.Point(116, 37);
            this.nudDimCoating1.Name = "nudDimCoating1";
            this.nudDimCoating1.Size = new System.Drawing.Size(47, 20);
            this.nudDimCoating1.TabIndex = 5;
            this.nudDimCoating1.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // nudDimDistributionStep
            // 
            this.nudDimDistributionStep.DecimalPlaces = 1;
            this.nudDimDistributionStep.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.nudDimDistributionStep.Location = new System.Drawing.Point(10, 37);
            this.nudDimDistributionStep.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.nudDimDistributionStep.Name = "nudDimDistributionStep";
            this.nudDimDistributionStep.Size = new System.Drawing.Size(47, 20);
            this.nudDimDistributionStep.TabIndex = 1;
            this.nudDimDistributionStep.Value = new decimal(new int[] {
            15,
            0,
            0,
            0});
            // 
            // lbDimStep
            // 
            this.lbDimStep.AutoSize = true;
            this.lbDimStep.Location = new System.Drawing.Point(7, 20);
            this.lbDimStep.Name = "lbDimStep";
            this.lbDimStep.Size = new System.Drawing.Size(28, 13);
            this.lbDimStep.TabIndex = 0;
            this.lbDimStep.Text = "&Pas:";
            // 
            // lbDimCoating2
            // 
            this.lbDimCoating2.AutoSize = true;
            this.lbDimCoating2.Location = new System.Drawing.Point(113, 21);
            this.lbDimCoating2.Name = "lbDimCoating2";
            this.lbDimCoating2.Size = new System.Drawing.Size(38, 13);
            this.lbDimCoating2.TabIndex = 4;
            this.lbDimCoating2.Text = "&Enr. 2:";
            // 
            // lbDimCoating1
            // 
            this.lbDimCoating1.AutoSize = true;
            this.lbDimCoating1.Location = new System.Drawing.Point(60, 21);
            this.lbDimCoating1.Name = "lbDimCoating1";
            this.lbDimCoating1.Size = new System.Drawing.Size(38, 13);
            this.lbDimCoating1.TabIndex = 2;
            this.lbDimCoating1.Text = "&Enr. 1:";
            // 
            // lbSectionScale
            // 
            this.lbSectionScale.AutoSize = true;
            this.lbSectionScale.Location = new System.Drawing.Point(89, 285);
            this.lbSectionScale.Name = "lbSectionScale";
            this.lbSectionScale.Size = new System.Drawing.Size(78, 13);
            this.lbSectionScale.TabIndex = 24;
            this.lbSectionScale.Text = "Echelle &coupe:";
            // 
            // tbGroup
            // 
            this.tbGroup.Location = new System.Drawing.Point(4, 221);
            this.tbGroup.Name = "tbGroup";
            this.tbGroup.Size = new System.Drawing.Size(172, 20);
            this.tbGroup.TabIndex = 15;
            // 
            // tbFoldRadiusFactor
            // 
            this.tbFoldRadiusFactor.Location = new System.Drawing.Point(81, 71);
            this.tbFoldRadiusFactor.Name = "tbFoldRadiusFactor";
            this.tbFoldRadiusFactor.Size = new System.Drawing.Size(30, 20);
            this.tbFoldRadiusFactor.TabIndex = 6;
            this.tbFoldRadiusFactor.Text = "4.5";
            this.tbFoldRadiusFactor.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tbFoldRadiusFactor.Validating += new System.ComponentModel.CancelEventHandler(this.tbFoldRadiusFactor_Validating);
            // 
            // tbBarCount
            // 
            this.tbBarCount.Location = new System.Drawing.Point(92, 260);
            this.tbBarCount.Name = "tbBarCount";
            this.tbBarCount.Size = new System.Drawing.Size(84, 20);
            this.tbBarCount.TabIndex = 19;
            this.tbBarCount.Text = "1";
            this.tbBarCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tbBarCount.Validating += new System.ComponentModel.CancelEventHandler(this.tbBarCount_Validating);
            this.tbBarCount.Validated += new System.EventHandler(this.tbBarCount_Validated);
            // 
            // tbItemCount
            // 
            this.tbItemCount.Location = new System.Drawing.Point(4, 260);
            this.tbItemCount.Name = "tbItemCount";
            this.tbItemCount.Size = new System.Drawing.Size(84, 20);
            this.tbItemCount.TabIndex = 17;
            this.tbItemCount.Text = "1";
            this.tbItemCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tbItemCount.Validating += new System.ComponentModel.CancelEventHandler(this.tbItemCount_Validating);
            this.tbItemCount.Validated += new System.EventHandler(this.tbItemCount_Validated);
            // 
            // cbSectionScale
            // 
            this.cbSectionScale.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.cbSectionScale.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.RecentlyUsedList;
            this.cbSectionScale.FormattingEnabled = true;
            this.cbSectionScale.Items.AddRange(new object[] {
            "1/100",
            "1/50",
            "1/25",
            "1/20",
            "1/10",
            "1"});
            this.cbSectionScale.Location = new System.Drawing.Point(92, 301);
            this.cbSectionScale.Name = "cbSectionScale";
            this.cbSectionScale.Size = new System.Drawing.Size(84, 21);
            this.cbSectionScale.TabIndex = 25;
            this.cbSectionScale.Text = "1/25";
            this.cbSectionScale.Enter += new System.EventHandler(this.cbSectionScale_Enter);
            this.cbSectionScale.Validating += new System.ComponentModel.CancelEventHandler(this.cbSectionScale_Validating);
            // 
            // pnScroll
            // 
            this.pnScroll.AutoScroll = true;
            this.pnScroll.Controls.Add(this.lbDrawingCfg);
            this.pnScroll.Controls.Add(this.lbDimDistText);
            this.pnScroll.Controls.Add(this.nudEndExt);
            this.pnScroll.Controls.Add(this.nudStartExt);
            this.pnScroll.Controls.Add(this.lbEndExt);
            this.pnScroll.Controls.Add(this.cbEndExt);
            this.pnScroll.Controls.Add(this.lbStartExt);
            this.pnScroll.Controls.Add(this.cbStartExt);
            this.pnScroll.Controls.Add(this.cbSectionScale);
            this.pnScroll.Controls.Add(this.cbMarkType);
            this.pnScroll.Controls.Add(this.gbDim);
            this.pnScroll.Controls.Add(this.lbBarsGroup);
            this.pnScroll.Controls.Add(this.cbRemarks);
            this.pnScroll.Controls.Add(this.lbRemark);
            this.pnScroll.Controls.Add(this.nudDistributionStep);
            this.pnScroll.Controls.Add(this.lbDistributionStep);
            this.pnScroll.Controls.Add(this.tbFoldRadiusFactor);
            this.pnScroll.Controls.Add(this.cbMainScale);
            this.pnScroll.Controls.Add(this.lbMainScale);
            this.pnScroll.Controls.Add(this.tbBarCount);
            this.pnScroll.Controls.Add(this.tbGroup);
            this.pnScroll.Controls.Add(this.lbBarQty);
            this.pnScroll.Controls.Add(this.tbItemCount);
            this.pnScroll.Controls.Add(this.lbItemQty);
            this.pnScroll.Controls.Add(this.lbRadius2);
            this.pnScroll.Controls.Add(this.lbRadius);
            this.pnScroll.Controls.Add(this.cbDiameters);
            this.pnScroll.Controls.Add(this.cbCoatings);
            this.pnScroll.Controls.Add(this.lbCoating);
            this.pnScroll.Controls.Add(this.lbDiameter);
            this.pnScroll.Controls.Add(this.chFill);
            this.pnScroll.Controls.Add(this.lbSectionScale);
            this.pnScroll.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnScroll.Location = new System.Drawing.Point(0, 0);
            this.pnScroll.Name = "pnScroll";
            this.pnScroll.Size = new System.Drawing.Size(184, 607);
            this.pnScroll.TabIndex = 0;
            // 
            // lbDrawingCfg
            // 
            this.lbDrawingCfg.AutoSize = true;
            this.lbDrawingCfg.Location = new System.Drawing.Point(4, 492);
            this.lbDrawingCfg.Name = "lbDrawingCfg";
            this.lbDrawingCfg.Size = new System.Drawing.Size(110, 13);
            this.lbDrawingCfg.TabIndex = 32;
            this.lbDrawingCfg.Text = "Drawing configuration";
            // 
            // lbDimDistText
            // 
            this.lbDimDistText.AutoSize = true;
            this.lbDimDistText.Location = new System.Drawing.Point(4, 102);
            this.lbDimDistText.Name = "lbDimDistText";
            this.lbDimDistText.Size = new System.Drawing.Size(35, 13);
            this.lbDimDistText.TabIndex = 31;
            this.lbDimDistText.Text = "label1";
            // 
            // nudEndExt
            // 
            this.nudEndExt.Enabled = false;
            this.nudEndExt.Location = new System.Drawing.Point(94, 177);
            this.nudEndExt.Name = "nudEndExt";
            this.nudEndExt.Size = new System.Drawing.Size(84, 20);
            this.nudEndExt.TabIndex = 15;
            this.nudEndExt.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // nudStartExt
            // 
            this.nudStartExt.Enabled = false;
            this.nudStartExt.Location = new System.Drawing.Point(4, 177);
            this.nudStartExt.Name = "nudStartExt";
            this.nudStartExt.Size = new System.Drawing.Size(84, 20);
            this.nudStartExt.TabIndex = 14;
            this.nudStartExt.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // lbEndExt
            // 
            this.lbEndExt.AutoSize = true;
            this.lbEndExt.Location = new System.Drawing.Point(90, 125);
            this.lbEndExt.Name = "lbEndExt";
            this.lbEndExt.Size = new System.Drawing.Size(21, 13);
            this.lbEndExt.TabIndex = 12;
            this.lbEndExt.Text = "&Fin";
            // 
            // cbEndExt
            // 
            this.cbEndExt.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbEndExt.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbEndExt.FormattingEnabled = true;
            this.cbEndExt.ItemHeight = 24;
            this.cbEndExt.Location = new System.Drawing.Point(93, 141);
            this.cbEndExt.Name = "cbEndExt";
            this.cbEndExt.Size = new System.Drawing.Size(84, 30);
            this.cbEndExt.TabIndex = 13;
            this.cbEndExt.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cbExt_DrawItem);
            this.cbEndExt.SelectedIndexChanged += new System.EventHandler(this.cbEndExt_SelectedIndexChanged);
            // 
            // lbStartExt
            // 
            this.lbStartExt.AutoSize = true;
            this.lbStartExt.Location = new System.Drawing.Point(1, 125);
            this.lbStartExt.Name = "lbStartExt";
            this.lbStartExt.Size = new System.Drawing.Size(39, 13);
            this.lbStartExt.TabIndex = 10;
            this.lbStartExt.Text = "&Départ";
            // 
            // cbStartExt
            // 
            this.cbStartExt.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbStartExt.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbStartExt.FormattingEnabled = true;
            this.cbStartExt.ItemHeight = 24;
            this.cbStartExt.Location = new System.Drawing.Point(3, 141);
            this.cbStartExt.Name = "cbStartExt";
            this.cbStartExt.Size = new System.Drawing.Size(84, 30);
            this.cbStartExt.TabIndex = 11;
            this.cbStartExt.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cbExt_DrawItem);
            this.cbStartExt.SelectionChangeCommitted += new System.EventHandler(this.cbStartExt_SelectionChangeCommitted);
            // 
            // cbMarkType
            // 
            this.cbMarkType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbMarkType.FormattingEnabled = true;
            this.cbMarkType.Location = new System.Drawing.Point(4, 98);
            this.cbMarkType.Name = "cbMarkType";
            this.cbMarkType.Size = new System.Drawing.Size(172, 21);
            this.cbMarkType.TabIndex = 9;
            this.cbMarkType.SelectionChangeCommitted += new System.EventHandler(this.cbMarkType_SelectionChangeCommitted);
            this.cbMarkType.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.cbMarkType_Format);
            // 
            // lbMarkType
            // 
            this.lbMarkType.AutoSize = true;
            this.lbMarkType.Location = new System.Drawing.Point(1, 94);
            this.lbMarkType.Name = "lbMarkType";
            this.lbMarkType.Size = new System.Drawing.Size(82, 13);
            this.lbMarkType.TabIndex = 8;
            this.lbMarkType.Text = "&Type de repère:";
            // 
            // DefaultsPalette
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.pnScroll);
            this.Name = "DefaultsPalette";
            this.Size = new System.Drawing.Size(184, 607);
            this.Load += new System.EventHandler(this.DefaultsPaletteControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.nudDistributionStep)).EndInit();
            this.gbDim.ResumeLayout(false);
            this.gbDim.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDimCoating2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudDimCoating1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudDimDistributionStep)).EndInit();
            this.pnScroll.ResumeLayout(false);
            this.pnScroll.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudEndExt)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudStartExt)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ComboBox cbDiameters;
        private System.Windows.Forms.Label lbDiameter;
        private System.Windows.Forms.Label lbCoating;
        private System.Windows.Forms.ComboBox cbCoatings;
        private System.Windows.Forms.Label lbRadius;
        private System.Windows.Forms.Label lbRadius2;
        private System.Windows.Forms.CheckBox chFill;
        private System.Windows.Forms.Label lbItemQty;
        private SelectAllOnFocusTextBox tbItemCount;
        private SelectAllOnFocusTextBox tbBarCount;
        private System.Windows.Forms.Label lbBarQty;
        private System.Windows.Forms.ComboBox cbMainScale;
        private System.Windows.Forms.Label lbMainScale;
        private SelectAllOnFocusTextBox tbFoldRadiusFactor;
        private System.Windows.Forms.Label lbDistributionStep;
        private System.Windows.Forms.NumericUpDown nudDistributionStep;
        private System.Windows.Forms.ComboBox cbRemarks;
        private System.Windows.Forms.Label lbRemark;
        private SelectAllOnFocusTextBox tbGroup;
        private System.Windows.Forms.Label lbBarsGroup;
        private System.Windows.Forms.GroupBox gbDim;
        private System.Windows.Forms.NumericUpDown nudDimCoating2;
        private System.Windows.Forms.NumericUpDown nudDimCoating1;
        private System.Windows.Forms.NumericUpDown nudDimDistributionStep;
        private System.Windows.Forms.Label lbDimStep;
        private System.Windows.Forms.Label lbDimCoating2;
        private System.Windows.Forms.Label lbDimCoating1;
        private System.Windows.Forms.ComboBox cbSectionScale;
        private System.Windows.Forms.Label lbSectionScale;
        private System.Windows.Forms.NumericUpDown nudEndExt;
        private System.Windows.Forms.NumericUpDown nudStartExt;
        private System.Windows.Forms.Label lbEndExt;
        private System.Windows.Forms.ComboBox cbEndExt;
        private System.Windows.Forms.Label lbStartExt;
        private System.Windows.Forms.ComboBox cbStartExt;
        private System.Windows.Forms.ComboBox cbMarkType;
        private System.Windows.Forms.Label lbMarkType;
        private System.Windows.Forms.Label lbDimDistText;
        private System.Windows.Forms.Label lbDrawingCfg;
    }
}
