/*
 * Keeps the report settings only in its own controls: ReportID, UsePCTime and UseMetricUnits read
 * and write the text box and the two check boxes directly. A caller sets them before showing the
 * form and reads them back once FormEditComplete is raised. Generate, Cancel and a user close all
 * finish through SendFormEditComplete.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ARMFormsCtlLibrary.Forms
{
    /// <summary>
    /// Settings of one report (report ID, local time, metric units). The form is kept and only
    /// hidden: Generate and Cancel, and closing it, set GenerateReport and raise
    /// FormEditComplete, whose handler hides it.
    /// </summary>
    public class FormReportCfg : Form
    {
        /// <summary>
        /// The event carries no arguments, so a handler reads GenerateReport and the settings from
        /// the form itself.
        /// </summary>
        public delegate void UpdateFormEditComplete();

        public event UpdateFormEditComplete FormEditComplete;

        public FormReportCfg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Text put in the report's name and header; empty for none.
        /// </summary>
        public string ReportID
        {
            get { return txtReportID.Text; }
            // MaxLength 32 limits typing only; a longer value set here is kept whole.
            set { txtReportID.Text = value; }
        }

        public bool UsePCTime
        {
            get { return chkPCTime.Checked; }
            set { chkPCTime.Checked = value; }
        }

        public bool UseMetricUnits
        {
            get { return chkMetric.Checked; }
            set { chkMetric.Checked = value; }
        }

        /// <summary>
        /// True when the form was finished with Generate, false when cancelled or closed.
        /// </summary>
        public bool GenerateReport { get; private set; }

        private void SendFormEditComplete(bool generate)
        {
            // Set before the event is raised, so the handler sees this outcome and not the one
            // from the previous showing.
            GenerateReport = generate;
            FormEditComplete?.Invoke();
        }

        private void btnGenerate_Click(object sender, EventArgs e)
        {
            SendFormEditComplete(true);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            SendFormEditComplete(false);
        }

        private void FormReportCfg_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closed by the user, the form is kept for the next report and counts as cancelled.
            if (e.CloseReason != CloseReason.UserClosing)
                return;
            // Cancelling the close keeps the form and its values for the next report. With no
            // FormEditComplete handler attached, the window then simply stays open. Any other
            // close reason skips this and really closes the form.
            e.Cancel = true;
            SendFormEditComplete(false);
        }

        #region Windows Form Designer generated code

        private Label lblReportID;
        private TextBox txtReportID;
        private CheckBox chkPCTime;
        private CheckBox chkMetric;
        private Button btnGenerate;
        private Button btnCancel;

        private void InitializeComponent()
        {
            this.lblReportID = new Label();
            this.txtReportID = new TextBox();
            this.chkPCTime = new CheckBox();
            this.chkMetric = new CheckBox();
            this.btnGenerate = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblReportID
            // 
            this.lblReportID.AutoSize = true;
            this.lblReportID.Location = new Point(12, 15);
            this.lblReportID.Name = "lblReportID";
            this.lblReportID.Text = "Report ID";
            // 
            // txtReportID
            // 
            this.txtReportID.BackColor = Color.FromArgb(83, 83, 83);
            this.txtReportID.ForeColor = Color.FromArgb(189, 189, 189);
            this.txtReportID.Location = new Point(100, 12);
            this.txtReportID.MaxLength = 32;
            this.txtReportID.Name = "txtReportID";
            this.txtReportID.Size = new Size(220, 22);
            this.txtReportID.TabIndex = 0;
            // 
            // chkPCTime
            // 
            this.chkPCTime.AutoSize = true;
            this.chkPCTime.Location = new Point(12, 48);
            this.chkPCTime.Name = "chkPCTime";
            this.chkPCTime.TabIndex = 1;
            this.chkPCTime.Text = "Use PC (local) time";
            // 
            // chkMetric
            // 
            this.chkMetric.AutoSize = true;
            this.chkMetric.Location = new Point(12, 76);
            this.chkMetric.Name = "chkMetric";
            this.chkMetric.TabIndex = 2;
            this.chkMetric.Text = "Metric units";
            // 
            // btnGenerate
            // 
            this.btnGenerate.Location = new Point(134, 110);
            this.btnGenerate.Name = "btnGenerate";
            this.btnGenerate.Size = new Size(90, 28);
            this.btnGenerate.TabIndex = 3;
            this.btnGenerate.Text = "Generate";
            this.btnGenerate.Click += new EventHandler(this.btnGenerate_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new Point(230, 110);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(90, 28);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // FormReportCfg
            // 
            this.AcceptButton = this.btnGenerate;
            this.BackColor = Color.FromArgb(64, 64, 64);
            this.ClientSize = new Size(334, 150);
            this.Controls.Add(this.lblReportID);
            this.Controls.Add(this.txtReportID);
            this.Controls.Add(this.chkPCTime);
            this.Controls.Add(this.chkMetric);
            this.Controls.Add(this.btnGenerate);
            this.Controls.Add(this.btnCancel);
            this.ForeColor = Color.FromArgb(189, 189, 189);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormReportCfg";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Report Settings";
            this.TopMost = true;
            this.FormClosing += new FormClosingEventHandler(this.FormReportCfg_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
