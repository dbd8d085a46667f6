namespace ARMFormsCtlLibrary
{
    partial class CtlEventTable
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtlEventTable));
            this.objLV = new BrightIdeasSoftware.ObjectListView();
            this.olvReportSel = new BrightIdeasSoftware.OLVColumn();
            this.olvType = new BrightIdeasSoftware.OLVColumn();
            this.olvDay = new BrightIdeasSoftware.OLVColumn();
            this.olvTime = new BrightIdeasSoftware.OLVColumn();
            this.olvDuration = new BrightIdeasSoftware.OLVColumn();
            this.olvReported = new BrightIdeasSoftware.OLVColumn();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.tscomboSerNum = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiEventTypeAll = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiEventTypeRescue = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiEventTypeError = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiDateRange = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbtnGenReport = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripDropDownButton2 = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsmiOpenFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiOpenFile = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbtnResize = new System.Windows.Forms.ToolStripButton();
            this.tsbtnOpenFile = new System.Windows.Forms.ToolStripButton();
            this.tsbtnOpenFolder = new System.Windows.Forms.ToolStripButton();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.objLV)).BeginInit();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // objLV
            // 
            this.objLV.AllColumns.Add(this.olvReportSel);
            this.objLV.AllColumns.Add(this.olvType);
            this.objLV.AllColumns.Add(this.olvDay);
            this.objLV.AllColumns.Add(this.olvTime);
            this.objLV.AllColumns.Add(this.olvDuration);
            this.objLV.AllColumns.Add(this.olvReported);
            this.objLV.BackColor = System.Drawing.Color.FromArgb(66, 66, 66);
            this.objLV.CellEditUseWholeCell = false;
            this.objLV.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.olvReportSel,
            this.olvType,
            this.olvDay,
            this.olvTime,
            this.olvDuration,
            this.olvReported});
            this.objLV.Cursor = System.Windows.Forms.Cursors.Default;
            this.objLV.Dock = System.Windows.Forms.DockStyle.Fill;
            this.objLV.Font = new System.Drawing.Font("Poppins", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.objLV.ForeColor = System.Drawing.Color.FromArgb(189, 189, 189);
            this.objLV.FullRowSelect = true;
            this.objLV.HasCollapsibleGroups = false;
            this.objLV.HideSelection = false;
            this.objLV.Location = new System.Drawing.Point(0, 42);
            this.objLV.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.objLV.MultiSelect = false;
            this.objLV.Name = "objLV";
            this.objLV.RowHeight = 32;
            this.objLV.SelectAllOnControlA = false;
            this.objLV.ShowGroups = false;
            this.objLV.Size = new System.Drawing.Size(1199, 726);
            this.objLV.TabIndex = 1;
            this.objLV.UseCompatibleStateImageBehavior = false;
            this.objLV.View = System.Windows.Forms.View.Details;
            this.objLV.FormatRow += new System.EventHandler<BrightIdeasSoftware.FormatRowEventArgs>(this.objLV_FormatRow);
            this.objLV.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.objLV_ItemSelectionChanged);
            this.objLV.Click += new System.EventHandler(this.objLV_Click);
            this.objLV.DoubleClick += new System.EventHandler(this.objLV_DoubleClick);
            // 
            // olvReportSel
            // 
            this.olvReportSel.AspectName = "ReportSel";
            this.olvReportSel.CellEditUseWholeCell = true;
            this.olvReportSel.Text = "Report Select";
            this.olvReportSel.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.olvReportSel.Width = 94;
            // 
            // olvType
            // 
            this.olvType.AspectName = "Type";
            this.olvType.IsEditable = false;
            this.olvType.Sortable = false;
            this.olvType.Text = "Type";
            this.olvType.Width = 81;
            // 
            // olvDay
            // 
            this.olvDay.AspectName = "Day";
            this.olvDay.Text = "Day";
            this.olvDay.Width = 140;
            // 
            // olvTime
            // 
            this.olvTime.AspectName = "Time";
            this.olvTime.Sortable = false;
            this.olvTime.Text = "Event Time (UTC)";
            this.olvTime.Width = 141;
            // 
            // olvDuration
            // 
            this.olvDuration.AspectName = "Duration";
            this.olvDuration.Sortable = false;
            this.olvDuration.Text = "Duration (min)";
            this.olvDuration.Width = 143;
            // 
            // olvReported
            // 
            this.olvReported.AspectName = "ReportedText";
            this.olvReported.FillsFreeSpace = true;
            this.olvReported.IsEditable = false;
            this.olvReported.MinimumWidth = 66;
            this.olvReported.Text = "Reported";
            this.olvReported.Width = 66;
            // 
            // toolStrip
            // 
            this.toolStrip.BackColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tscomboSerNum,
            this.toolStripDropDownButton1,
            this.tsbtnGenReport,
            this.toolStripSeparator1,
            this.toolStripDropDownButton2,
            this.tsbtnResize,
            this.tsbtnOpenFile,
            this.tsbtnOpenFolder});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Margin = new System.Windows.Forms.Padding(10);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(1199, 42);
            this.toolStrip.TabIndex = 2;
            this.toolStrip.Text = "toolStrip1";
            // 
            // tscomboSerNum
            // 
            this.tscomboSerNum.BackColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.tscomboSerNum.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tscomboSerNum.Font = new System.Drawing.Font("Poppins", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tscomboSerNum.ForeColor = System.Drawing.Color.FromArgb(189, 189, 189);
            this.tscomboSerNum.Name = "tscomboSerNum";
            this.tscomboSerNum.Size = new System.Drawing.Size(199, 42);
            this.tscomboSerNum.ToolTipText = "Select serial number";
            this.tscomboSerNum.SelectedIndexChanged += new System.EventHandler(this.tscomboSerNum_SelectedIndexChanged);
            this.tscomboSerNum.Click += new System.EventHandler(this.tscomboSerNum_Click);
            this.tscomboSerNum.Paint += new System.Windows.Forms.PaintEventHandler(this.tscomboSerNum_Paint);
            // 
            // toolStripDropDownButton1
            // 
            this.toolStripDropDownButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator3,
            this.tsmiEventTypeAll,
            this.toolStripSeparator2,
            this.tsmiEventTypeRescue,
            this.tsmiEventTypeError,
            this.toolStripSeparator4,
            this.tsmiDateRange});
            this.toolStripDropDownButton1.Font = new System.Drawing.Font("Poppins", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripDropDownButton1.ForeColor = System.Drawing.Color.FromArgb(189, 189, 189);
            this.toolStripDropDownButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButton1.Image")));
            this.toolStripDropDownButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            this.toolStripDropDownButton1.Size = new System.Drawing.Size(132, 39);
            this.toolStripDropDownButton1.Text = "Search Filters";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(176, 6);
            // 
            // tsmiEventTypeAll
            // 
            this.tsmiEventTypeAll.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.tsmiEventTypeAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsmiEventTypeAll.ForeColor = System.Drawing.Color.White;
            this.tsmiEventTypeAll.Name = "tsmiEventTypeAll";
            this.tsmiEventTypeAll.Size = new System.Drawing.Size(179, 32);
            this.tsmiEventTypeAll.Text = "Show All";
            this.tsmiEventTypeAll.Click += new System.EventHandler(this.tsmiEventTypeAll_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(176, 6);
            // 
            // tsmiEventTypeRescue
            // 
            this.tsmiEventTypeRescue.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.tsmiEventTypeRescue.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsmiEventTypeRescue.ForeColor = System.Drawing.Color.White;
            this.tsmiEventTypeRescue.Name = "tsmiEventTypeRescue";
            this.tsmiEventTypeRescue.Size = new System.Drawing.Size(179, 32);
            this.tsmiEventTypeRescue.Text = "Rescue";
            this.tsmiEventTypeRescue.Click += new System.EventHandler(this.tsmiEventTypeRescue_Click);
            // 
            // tsmiEventTypeError
            // 
            this.tsmiEventTypeError.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.tsmiEventTypeError.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsmiEventTypeError.ForeColor = System.Drawing.Color.White;
            this.tsmiEventTypeError.Name = "tsmiEventTypeError";
            this.tsmiEventTypeError.Size = new System.Drawing.Size(179, 32);
            this.tsmiEventTypeError.Text = "Error";
            this.tsmiEventTypeError.CheckStateChanged += new System.EventHandler(this.tsmiEventTypeError_CheckStateChanged);
            this.tsmiEventTypeError.Click += new System.EventHandler(this.tsmiEventTypeError_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(176, 6);
            // 
            // tsmiDateRange
            // 
            this.tsmiDateRange.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.tsmiDateRange.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsmiDateRange.ForeColor = System.Drawing.Color.White;
            this.tsmiDateRange.Name = "tsmiDateRange";
            this.tsmiDateRange.Size = new System.Drawing.Size(179, 32);
            this.tsmiDateRange.Text = "Date Range";
            this.tsmiDateRange.Click += new System.EventHandler(this.tsmiDateRange_Click);
            // 
            // tsbtnGenReport
            // 
            this.tsbtnGenReport.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.tsbtnGenReport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtnGenReport.Image = global::ARMFormsCtlLibrary.Properties.Resources.create_PDF;
            this.tsbtnGenReport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnGenReport.Name = "tsbtnGenReport";
            this.tsbtnGenReport.Size = new System.Drawing.Size(36, 39);
            this.tsbtnGenReport.Text = "toolStripButton1";
            this.tsbtnGenReport.ToolTipText = "Generate Report";
            this.tsbtnGenReport.Click += new System.EventHandler(this.tsbtnGenReport_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 42);
            // 
            // toolStripDropDownButton2
            // 
            this.toolStripDropDownButton2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripDropDownButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripDropDownButton2.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiOpenFolder,
            this.tsmiOpenFile});
            this.toolStripDropDownButton2.Image = global::ARMFormsCtlLibrary.Properties.Resources.tools;
            this.toolStripDropDownButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButton2.Name = "toolStripDropDownButton2";
            this.toolStripDropDownButton2.ShowDropDownArrow = false;
            this.toolStripDropDownButton2.Size = new System.Drawing.Size(36, 39);
            this.toolStripDropDownButton2.Text = "toolStripDropDownButton2";
            this.toolStripDropDownButton2.ToolTipText = "File Tools";
            // 
            // tsmiOpenFolder
            // 
            this.tsmiOpenFolder.BackColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.tsmiOpenFolder.Font = new System.Drawing.Font("Poppins", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsmiOpenFolder.Image = global::ARMFormsCtlLibrary.Properties.Resources.open_folder;
            this.tsmiOpenFolder.Name = "tsmiOpenFolder";
            this.tsmiOpenFolder.Size = new System.Drawing.Size(286, 38);
            this.tsmiOpenFolder.Text = "Show File Location...";
            this.tsmiOpenFolder.Click += new System.EventHandler(this.tsmiOpenFolder_Click);
            // 
            // tsmiOpenFile
            // 
            this.tsmiOpenFile.BackColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.tsmiOpenFile.Font = new System.Drawing.Font("Poppins", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsmiOpenFile.Image = global::ARMFormsCtlLibrary.Properties.Resources.import;
            this.tsmiOpenFile.Name = "tsmiOpenFile";
            this.tsmiOpenFile.Size = new System.Drawing.Size(286, 38);
            this.tsmiOpenFile.Text = "Import File...";
            this.tsmiOpenFile.Click += new System.EventHandler(this.tsmiOpenFile_Click);
            // 
            // tsbtnResize
            // 
            this.tsbtnResize.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbtnResize.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtnResize.Image = global::ARMFormsCtlLibrary.Properties.Resources.maximize;
            this.tsbtnResize.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnResize.Name = "tsbtnResize";
            this.tsbtnResize.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.tsbtnResize.Size = new System.Drawing.Size(36, 39);
            this.tsbtnResize.Text = "toolStripButton1";
            this.tsbtnResize.ToolTipText = "Expand/Collapse Event Table";
            this.tsbtnResize.Visible = false;
            this.tsbtnResize.Click += new System.EventHandler(this.tsbtnResize_Click);
            // 
            // tsbtnOpenFile
            // 
            this.tsbtnOpenFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtnOpenFile.Image = global::ARMFormsCtlLibrary.Properties.Resources.openproject;
            this.tsbtnOpenFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnOpenFile.Name = "tsbtnOpenFile";
            this.tsbtnOpenFile.Size = new System.Drawing.Size(36, 39);
            this.tsbtnOpenFile.Text = "Open File";
            this.tsbtnOpenFile.Visible = false;
            this.tsbtnOpenFile.Click += new System.EventHandler(this.tsbtnOpenFile_Click);
            // 
            // tsbtnOpenFolder
            // 
            this.tsbtnOpenFolder.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtnOpenFolder.Image = global::ARMFormsCtlLibrary.Properties.Resources.folder;
            this.tsbtnOpenFolder.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnOpenFolder.Name = "tsbtnOpenFolder";
            this.tsbtnOpenFolder.Size = new System.Drawing.Size(36, 39);
            this.tsbtnOpenFolder.Text = "toolStripButton1";
            this.tsbtnOpenFolder.ToolTipText = "Open containing folder";
            this.tsbtnOpenFolder.Visible = false;
            this.tsbtnOpenFolder.Click += new System.EventHandler(this.tsbtnOpenFolder_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            // 
            // CtlEventTable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(66, 66, 66);
            this.Controls.Add(this.objLV);
            this.Controls.Add(this.toolStrip);
            this.Font = new System.Drawing.Font("Poppins", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.Name = "CtlEventTable";
            this.Size = new System.Drawing.Size(1199, 768);
            this.Load += new System.EventHandler(this.CtlEventTable_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.CtlEventTable_Paint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.CtlEventTable_MouseMove);
            ((System.ComponentModel.ISupportInitialize)(this.objLV)).EndInit();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private BrightIdeasSoftware.ObjectListView objLV;
        private BrightIdeasSoftware.OLVColumn olvDay;
        private BrightIdeasSoftware.OLVColumn olvReportSel;
        private BrightIdeasSoftware.OLVColumn olvType;
        private BrightIdeasSoftware.OLVColumn olvTime;
        private BrightIdeasSoftware.OLVColumn olvDuration;
        private BrightIdeasSoftware.OLVColumn olvReported;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripComboBox tscomboSerNum;
        private System.Windows.Forms.ToolStripButton tsbtnOpenFolder;
        private System.Windows.Forms.ToolStripButton tsbtnResize;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
        private System.Windows.Forms.ToolStripMenuItem tsmiDateRange;
        private System.Windows.Forms.ToolStripButton tsbtnGenReport;
        private System.Windows.Forms.ToolStripButton tsbtnOpenFile;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton2;
        private System.Windows.Forms.ToolStripMenuItem tsmiOpenFile;
        private System.Windows.Forms.ToolStripMenuItem tsmiOpenFolder;
        private System.Windows.Forms.ToolStripMenuItem tsmiEventTypeRescue;
        private System.Windows.Forms.ToolStripMenuItem tsmiEventTypeError;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem tsmiEventTypeAll;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
    }
}
