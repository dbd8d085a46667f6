using System;
using System.Drawing;
using System.Windows.Forms;

namespace ARMFormsCtlLibrary.Forms
{
    /// <summary>
    /// Picks a range of whole days between the bounds given to SetMinMax. StartDate is the start
    /// of its day and EndDate the last second of its day, so every event on both days is inside.
    /// </summary>
    public class FormDateSelect : Form
    {
        public FormDateSelect()
        {
            InitializeComponent();
        }

        public void SetMinMax(DateTime min, DateTime max)
        {
            // MinDate is set first so MaxDate is never below it.
            dtpStart.MinDate = dtpEnd.MinDate = DateTimePicker.MinimumDateTime;
            dtpStart.MaxDate = dtpEnd.MaxDate = EndOfDay(max);
            dtpStart.MinDate = dtpEnd.MinDate = min.Date;
        }

        public DateTime StartDate
        {
            get { return dtpStart.Value.Date; }
            set { dtpStart.Value = value; }
        }

        public DateTime EndDate
        {
            get { return EndOfDay(dtpEnd.Value); }
            set { dtpEnd.Value = value; }
        }

        private static DateTime EndOfDay(DateTime date)
        {
            return date.Date.AddDays(1).AddSeconds(-1);
        }

        #region Windows Form Designer generated code

        private Label lblStart;
        private Label lblEnd;
        private DateTimePicker dtpStart;
        private DateTimePicker dtpEnd;
        private Button btnOK;
        private Button btnCancel;

        private void InitializeComponent()
        {
            this.lblStart = new Label();
            this.lblEnd = new Label();
            this.dtpStart = new DateTimePicker();
            this.dtpEnd = new DateTimePicker();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblStart
            // 
            this.lblStart.AutoSize = true;
            this.lblStart.Location = new Point(12, 15);
            this.lblStart.Name = "lblStart";
            this.lblStart.Text = "From";
            // 
            // dtpStart
            // 
            this.dtpStart.Format = DateTimePickerFormat.Short;
            this.dtpStart.Location = new Point(60, 12);
            this.dtpStart.Name = "dtpStart";
            this.dtpStart.Size = new Size(160, 22);
            this.dtpStart.TabIndex = 0;
            // 
            // lblEnd
            // 
            this.lblEnd.AutoSize = true;
            this.lblEnd.Location = new Point(12, 47);
            this.lblEnd.Name = "lblEnd";
            this.lblEnd.Text = "To";
            // 
            // dtpEnd
            // 
            this.dtpEnd.Format = DateTimePickerFormat.Short;
            this.dtpEnd.Location = new Point(60, 44);
            this.dtpEnd.Name = "dtpEnd";
            this.dtpEnd.Size = new Size(160, 22);
            this.dtpEnd.TabIndex = 1;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(40, 82);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(85, 28);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(135, 82);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(85, 28);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            // 
            // FormDateSelect
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.BackColor = Color.FromArgb(64, 64, 64);
            this.ClientSize = new Size(234, 122);
            this.Controls.Add(this.lblStart);
            this.Controls.Add(this.dtpStart);
            this.Controls.Add(this.lblEnd);
            this.Controls.Add(this.dtpEnd);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.ForeColor = Color.FromArgb(189, 189, 189);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormDateSelect";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Date Range";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
