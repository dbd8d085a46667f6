using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using ARMCommonUtils;

namespace ARMFormsCtlLibrary.Forms
{
    /// <summary>
    /// Lists the errors of a downloaded unit that need service: each error's time, module and
    /// text, and whether the unit can still perform a rescue.
    /// </summary>
    public class FormDeviceError : Form
    {
        private Label lblInfo;
        private ListView listErrors;
        private ColumnHeader colTime;
        private ColumnHeader colModule;
        private ColumnHeader colError;
        private ColumnHeader colService;
        private ColumnHeader colRescue;
        private Button btnClose;

        public FormDeviceError(List<DeviceError> errors, string rmcFile)
        {
            InitializeComponent();

            lblInfo.Text = "SERVICE REQUIRED:  " + Path.GetFileNameWithoutExtension(rmcFile);
            if (errors == null)
                return;

            foreach (DeviceError err in errors)
            {
                ListViewItem item = new ListViewItem(err.timestamp.ToString("yyyy-MM-dd HH:mm:ss"));
                item.SubItems.Add(err.moduleName);
                item.SubItems.Add(err.error);
                item.SubItems.Add(err.requiresService ? "Yes" : "No");
                item.SubItems.Add(err.unitCanPerformRescue ? "Yes" : "No");
                listErrors.Items.Add(item);
            }
        }

        private void InitializeComponent()
        {
            this.lblInfo = new System.Windows.Forms.Label();
            this.listErrors = new System.Windows.Forms.ListView();
            this.colTime = new System.Windows.Forms.ColumnHeader();
            this.colModule = new System.Windows.Forms.ColumnHeader();
            this.colError = new System.Windows.Forms.ColumnHeader();
            this.colService = new System.Windows.Forms.ColumnHeader();
            this.colRescue = new System.Windows.Forms.ColumnHeader();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Font = new System.Drawing.Font("Poppins", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInfo.ForeColor = System.Drawing.Color.Gold;
            this.lblInfo.Location = new System.Drawing.Point(12, 12);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(160, 23);
            this.lblInfo.TabIndex = 0;
            // 
            // colTime
            // 
            this.colTime.Text = "Time";
            this.colTime.Width = 150;
            // 
            // colModule
            // 
            this.colModule.Text = "Module";
            this.colModule.Width = 130;
            // 
            // colError
            // 
            this.colError.Text = "Error";
            this.colError.Width = 260;
            // 
            // colService
            // 
            this.colService.Text = "Service";
            this.colService.Width = 70;
            // 
            // colRescue
            // 
            this.colRescue.Text = "Rescue Possible";
            this.colRescue.Width = 120;
            // 
            // listErrors
            // 
            this.listErrors.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listErrors.BackColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.listErrors.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colTime,
            this.colModule,
            this.colError,
            this.colService,
            this.colRescue});
            this.listErrors.ForeColor = System.Drawing.Color.White;
            this.listErrors.FullRowSelect = true;
            this.listErrors.Location = new System.Drawing.Point(16, 44);
            this.listErrors.Name = "listErrors";
            this.listErrors.Size = new System.Drawing.Size(752, 250);
            this.listErrors.TabIndex = 1;
            this.listErrors.View = System.Windows.Forms.View.Details;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClose.Location = new System.Drawing.Point(683, 306);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(85, 32);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Close";
            // 
            // FormDeviceError
            // 
            this.AcceptButton = this.btnClose;
            this.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(784, 350);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.listErrors);
            this.Controls.Add(this.btnClose);
            this.Font = new System.Drawing.Font("Poppins", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.Color.White;
            this.MinimizeBox = false;
            this.Name = "FormDeviceError";
            this.ShowInTaskbar = false;
            this.Text = "Device Errors";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
