using System;
using System.Drawing;
using System.Windows.Forms;

namespace ARMFormsCtlLibrary.Forms
{
    /// <summary>
    /// Asks for a unit's new name, opened at the given screen position. OK stays off while the
    /// name is empty, so an empty name cannot be given.
    /// </summary>
    public class FormDeviceName : Form
    {
        private Label lblName;
        private TextBox textName;
        private Button btnOK;
        private Button btnCancel;
        private string currentName;

        public FormDeviceName(int x, int y)
        {
            InitializeComponent();
            this.Location = new Point(x, y);
        }

        /// <summary>
        /// The unit's name when the dialog opens; it starts the edit box.
        /// </summary>
        public string CurrentName
        {
            get { return currentName; }
            set
            {
                currentName = value;
                textName.Text = value;
            }
        }

        public string NewName
        {
            get { return textName.Text.Trim(); }
        }

        private void textName_TextChanged(object sender, EventArgs e)
        {
            btnOK.Enabled = NewName != "";
        }

        private void InitializeComponent()
        {
            this.lblName = new System.Windows.Forms.Label();
            this.textName = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Font = new System.Drawing.Font("Poppins", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblName.Location = new System.Drawing.Point(12, 12);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(100, 23);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "DEVICE NAME";
            // 
            // textName
            // 
            this.textName.BackColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.textName.ForeColor = System.Drawing.Color.White;
            this.textName.Location = new System.Drawing.Point(16, 40);
            this.textName.MaxLength = 60;
            this.textName.Name = "textName";
            this.textName.Size = new System.Drawing.Size(300, 26);
            this.textName.TabIndex = 1;
            this.textName.TextChanged += new System.EventHandler(this.textName_TextChanged);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Enabled = false;
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOK.Location = new System.Drawing.Point(136, 80);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(85, 32);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancel.Location = new System.Drawing.Point(231, 80);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(85, 32);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            // 
            // FormDeviceName
            // 
            this.AcceptButton = this.btnOK;
            this.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(332, 126);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.textName);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Font = new System.Drawing.Font("Poppins", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.Color.White;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormDeviceName";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Device Name";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
