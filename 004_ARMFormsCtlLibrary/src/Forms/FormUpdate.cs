/*
 * Runs the whole check from the Load event. ReadLatestVersion takes the text from a local file or
 * through WebClient and parses its first line as a Version, and the result is compared with
 * RunningVersion to choose the status text. Only a newer version keeps the form open and shows
 * Download, which copies the file or downloads it to a place picked in a save dialog. The reads
 * run on the UI thread, so the form waits for them before it appears.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;

namespace ARMFormsCtlLibrary.Forms
{
    /// <summary>
    /// Reads the latest version from VersionCheckLink (an http address or a file whose text
    /// starts with the version, e.g. "1.2.0"), compares it with the running program's version
    /// and, when newer, offers to save the file at FileDownloadLink. Opened for the check at
    /// start (FormUpdate(true)), it closes by itself unless there is a newer version.
    /// </summary>
    public class FormUpdate : Form
    {
        private Label lblStatus;
        private Button btnDownload;
        private Button btnClose;
        /// <summary>
        /// Set once by the constructor and read only in Load, to decide whether the form closes by
        /// itself.
        /// </summary>
        private bool initialCheck;

        public string VersionCheckLink { get; set; }
        public string FileDownloadLink { get; set; }

        public FormUpdate() : this(false)
        {
        }

        public FormUpdate(bool initialCheck)
        {
            this.initialCheck = initialCheck;
            InitializeComponent();
        }

        /// <summary>
        /// The version of the program that runs; the library's own when no program is known.
        /// </summary>
        private static Version RunningVersion
        {
            // GetEntryAssembly can return null under some hosts, and the library's own version is
            // then used.
            get { return (Assembly.GetEntryAssembly() ?? typeof(FormUpdate).Assembly).GetName().Version; }
        }

        /// <summary>
        /// Reads the first line of the link's text as a version; null when it cannot be read.
        /// </summary>
        private Version ReadLatestVersion()
        {
            if (string.IsNullOrEmpty(VersionCheckLink))
                return null;
            try
            {
                string text;
                // A path that exists on disk is read directly; any other text goes to WebClient as
                // an address.
                if (File.Exists(VersionCheckLink))
                    text = File.ReadAllText(VersionCheckLink);
                else
                    using (WebClient client = new WebClient())
                        text = client.DownloadString(VersionCheckLink);
                // Example: "\r\n 1.2.0\r\nnotes" trims to "1.2.0\r\nnotes", the first piece is
                // "1.2.0\r" and the final trim gives "1.2.0". Version needs at least two parts, so
                // a bare "1" throws and ends as null.
                string line = text.Trim().Split('\n')[0].Trim();
                return new Version(line);
            }
            catch
            {
                // Every failure (no file, a network error, text that is not a version) becomes
                // null and is shown as unreadable.
                return null;
            }
        }

        private void FormUpdate_Load(object sender, EventArgs e)
        {
            Version latest = ReadLatestVersion();
            Version running = RunningVersion;

            if (latest == null)
            {
                lblStatus.Text = "Unable to read the latest version.";
            }
            else if (latest > running)
            {
                lblStatus.Text = "Version " + latest + " is available (running " + running + ").";
                // Download is offered only when there is a link to fetch the file from.
                btnDownload.Visible = !string.IsNullOrEmpty(FileDownloadLink);
                // Returning here skips the automatic close, so a newer version stays on screen
                // even during the start check.
                return;
            }
            else
            {
                lblStatus.Text = "Version " + running + " is up to date.";
            }

            // Close is posted to the message queue, so it runs after Load has returned rather than
            // from inside it.
            if (initialCheck)
                BeginInvoke(new Action(Close));
        }

        private void btnDownload_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            // Path.GetFileName also splits on '/', so a link ending in "/setup.zip" suggests
            // "setup.zip".
            dlg.FileName = Path.GetFileName(FileDownloadLink);
            if (dlg.ShowDialog() != DialogResult.OK)
                return;

            try
            {
                // An existing file at the chosen place is overwritten.
                if (File.Exists(FileDownloadLink))
                    File.Copy(FileDownloadLink, dlg.FileName, true);
                else
                    using (WebClient client = new WebClient())
                        client.DownloadFile(FileDownloadLink, dlg.FileName);
                lblStatus.Text = "Saved " + dlg.FileName;
            }
            catch (Exception ex)
            {
                // On a failure the form stays open, with the reason shown in the status line.
                lblStatus.Text = "Download failed: " + ex.Message;
            }
        }

        private void InitializeComponent()
        {
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnDownload = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(12, 12);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(400, 60);
            this.lblStatus.TabIndex = 0;
            this.lblStatus.Text = "Checking for updates...";
            // 
            // btnDownload
            // 
            this.btnDownload.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnDownload.Location = new System.Drawing.Point(222, 84);
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.Size = new System.Drawing.Size(95, 32);
            this.btnDownload.TabIndex = 1;
            this.btnDownload.Text = "Download";
            this.btnDownload.Visible = false;
            this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClose.Location = new System.Drawing.Point(327, 84);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(85, 32);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Close";
            // 
            // FormUpdate
            // 
            this.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(424, 128);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnDownload);
            this.Controls.Add(this.btnClose);
            this.Font = new System.Drawing.Font("Poppins", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.Color.White;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormUpdate";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Check for Updates";
            this.Load += new System.EventHandler(this.FormUpdate_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
