/*
 * A WinForms user control that lists report files in an ObjectListView under a toolbar, and passes
 * toolbar actions to the hosting form through single-subscriber events. On load, and again through
 * UpdateWorkingDir or NewReportCreated, it initializes the ReportManager and takes its report
 * paths into reportDirs. The serial-number dropdown is then filled or extended, and its
 * SelectedIndexChanged handler builds the table from every path or only from those whose text
 * contains the chosen serial. Each path becomes a PublishedReportItem whose date fields come from
 * RptMgr.DecipherReportFilename and whose row color alternates for each run of equal serial
 * numbers. A double-click or the open button raises the document-selected event with the full
 * path, and the expand button shrinks the control to its toolbar and later restores the saved
 * size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BrightIdeasSoftware;
using ArmReporting;

namespace ARMFormsCtlLibrary
{
    /// <summary>
    /// reportDirs holds every known report path and currPublishedReports holds the rows shown; the
    /// dropdown selection decides which subset of reportDirs becomes rows.
    /// </summary>
    public class CtlReportTable : UserControl
    {
        #region UPDATE DELEGATES / EVENTS
        /// <summary>
        /// There is one delegate per outgoing notification; each one is held in a public field and
        /// exposed through an event whose add accessor keeps one handler.
        /// </summary>
        public delegate void UpdateFormAbout();
        public delegate void UpdateDocumentSelected(string filename);
        public delegate void UpdateTableExpanded(bool expanded);
        public delegate void UpdateResizeClicked();
        public delegate void UpdateZoomInClicked();
        public delegate void UpdateZoomOutClicked();
        public delegate void UpdatePrintClicked();

        public UpdateFormAbout updateFrmAbout;
        public event UpdateFormAbout OnUpdateFormAbout
        {
            //============================================================
            // EVENT:  OnUpdateFormAbout
            // DESCRIPTION:  This event instructs the calling form to
            //      bring up the form "AboutBox"
            //============================================================
            add
            {
                // While a handler is attached, later subscriptions are dropped without notice; a
                // new subscriber takes effect only after the current one is removed and the field
                // returns to null.
                if (updateFrmAbout == null)
                {
                    this.updateFrmAbout += value;
                }

            }
            remove
            {
                this.updateFrmAbout -= value;
            }
        }
        /// <summary>
        /// The null check skips the call when the host never subscribed; every Send method below
        /// follows the same pattern.
        /// </summary>
        private void SendUpdateFormAbout()
        {
            if (updateFrmAbout != null)
                updateFrmAbout();
        }

        /// <summary>
        /// Raised only from objLVReport_DoubleClick, which the open-file button also calls, and it
        /// carries the selected item's full ReportName, not the short name.
        /// </summary>
        public UpdateDocumentSelected updateDocSelected;
        public event UpdateDocumentSelected OnUpdateDocumentSelected
        {
            //============================================================
            // EVENT:  OnUpdateDocumentSelected
            // DESCRIPTION:  This event returns the string "filename".  If a
            // calling form subscribes to this event, the event is fired
            // when a user double-clicks a report in the table.
            //============================================================
            add
            {
                if (updateDocSelected == null)
                {
                    this.updateDocSelected += value;
                }
            }
            remove
            {
                this.updateDocSelected -= value;
            }
        }

        private void SendUpdateDocSelected(string filename)
        {
            if (updateDocSelected != null)
                updateDocSelected(filename);
        }

        /// <summary>
        /// Raised at the end of tsbtnExpand_Click with the button's new checked state, after the
        /// control has already been resized.
        /// </summary>
        public UpdateTableExpanded updateTableExpanded;
        /// <summary>
        /// This event and the ones below keep the same single-handler rule as OnUpdateFormAbout.
        /// </summary>
        public event UpdateTableExpanded OnUpdateTableExpanded
        {
            add
            {
                if (updateTableExpanded == null)
                {
                    updateTableExpanded += value;
                }
            }
            remove
            {
                updateTableExpanded -= value;
            }
        }
        private void SendUpdateTableExpanded(bool expanded)
        {
            if (updateTableExpanded != null)
            {
                updateTableExpanded(expanded);
            }
        }

        public UpdateResizeClicked updateResizeClicked;
        public event UpdateResizeClicked OnUpdateResizeClicked
        {
            add
            {
                if (updateResizeClicked == null)
                {
                    updateResizeClicked += value;
                }
            }
            remove
            {
                updateResizeClicked -= value;
            }
        }
        private void SendUpdateResizeClicked()
        {
            if (updateResizeClicked != null)
            {
                updateResizeClicked();
            }
        }

        /// <summary>
        /// The zoom and print buttons are created hidden in InitializeComponent, so these events
        /// fire only once those buttons are made visible.
        /// </summary>
        public UpdateZoomInClicked updateZoomInClicked;
        public event UpdateZoomInClicked OnUpdateZoomInClicked
        {
            add
            {
                if (updateZoomInClicked == null)
                {
                    updateZoomInClicked += value;
                }
            }
            remove
            {
                updateZoomInClicked -= value;
            }
        }
        private void SendUpdateZoomInClicked()
        {
            if (updateZoomInClicked != null)
            {
                updateZoomInClicked();
            }
        }

        public UpdateZoomOutClicked updateZoomOutClicked;
        public event UpdateZoomOutClicked OnUpdateZoomOutClicked
        {
            add
            {
                if (updateZoomOutClicked == null)
                {
                    updateZoomOutClicked += value;
                }
            }
            remove
            {
                updateZoomOutClicked -= value;
            }
        }
        private void SendUpdateZoomOutClicked()
        {
            if (updateZoomOutClicked != null)
            {
                updateZoomOutClicked();
            }
        }

        public UpdatePrintClicked updatePrintClicked;
        public event UpdatePrintClicked OnUpdatePrintClicked
        {
            add
            {
                if (updatePrintClicked == null)
                {
                    updatePrintClicked += value;
                }
            }
            remove
            {
                updatePrintClicked -= value;
            }
        }
        private void SendUpdatePrintClicked()
        {
            if (updatePrintClicked != null)
            {
                updatePrintClicked();
            }
        }
        #endregion UPDATE DELEGATES / EVENTS


        #region PROPERTIES

        /// <summary>
        /// InitializeComponent runs first so the toolbar and list view exist before any property
        /// setter touches them; reportSNs stays null until ReportedSerNums is assigned, and
        /// currSerNumIndex of -1 means no filter has been applied yet.
        /// </summary>
        public CtlReportTable()
        {
            InitializeComponent();
            //------------------------------------------------------------
            // Default values that can be changed via other properties
            //------------------------------------------------------------
            RptMgr = new ReportManager();

            reportDirs = new List<string>();

            currPublishedReports = new List<PublishedReportItem>();
            currSerNumIndex = -1;
        }

        /// <summary>
        /// Every reload path calls Initialize on this with the values of ReportXlateFile and
        /// HistoricWorkingDirs at that moment, so changes to those two properties take effect only
        /// at the next reload.
        /// </summary>
        public ReportManager RptMgr
        {
            get;
            set;
        }

        /// <summary>
        /// The setter stores the list reference it receives, so reportDirs is the same object that
        /// RptMgr.CurrentReports returned, and a path removed by the trash button also leaves that
        /// list.
        /// </summary>
        public List<string> ReportDirectories        
        {      
             
            get { return reportDirs; }
            set
            {
                reportDirs = value;
                InitializeDirectories();
            }
        }

        /// <summary>
        /// Assigning a list rebuilds the dropdown, which reloads the table; a null or empty list
        /// leaves both the dropdown and the table as they were.
        /// </summary>
        public List<string> ReportedSerNums
        {
            get { return reportSNs; }
            set
            {
                reportSNs = value;
                InitializeSerNums();
            }
        }


        public bool ShowToolbar
        {
            get => toolStrip.Visible;
            set => toolStrip.Visible = value;
        }

        /// <summary>
        /// Setting this changes only the checked state; the resizing and button enabling in
        /// tsbtnExpand_Click run only on a real click.
        /// </summary>
        public bool Expanded
        {
            get => tsbtnExpand.Checked;
            set => tsbtnExpand.Checked = value;
        }

        public string ReportXlateFile { get; set; }

        public List<string> HistoricWorkingDirs { get; set; }

        public string WorkingDirectory { get; set; }

        #endregion PROPERTIES



        #region PRIVATE VARIABLES

        private List<string> reportDirs;
        private List<PublishedReportItem> currPublishedReports;
        private List<string> reportSNs;
        private int currSerNumIndex;

        /// <summary>
        /// The size is saved on collapse and restored on expand; both stay 0 until the first
        /// collapse.
        /// </summary>
        private int fullHeight;
        private int fullWidth;

        /// <summary>
        /// Applied to every row in objLVReport_FormatRow, so cells use this font instead of the
        /// list view's own font.
        /// </summary>
        private Font cellFont = new Font("Microsoft Sans Serif", 14);

        /// <summary>
        /// A reused buffer for filtered paths; UpdateTable copies its entries into new items, so
        /// clearing it at the next filter leaves the shown rows intact.
        /// </summary>
        private List<string> tempReports = new List<string>();

        #endregion PRIVATE VARIABLES


        #region PRIVATE METHODS

        /// <summary>
        /// Index 0 is always "ALL" and the serials follow in list order; selecting index 0 leads
        /// tscomboSerNums_SelectedIndexChanged to fill the table with every report.
        /// </summary>
        private void InitializeSerNums()
        {
            if (reportSNs == null || reportSNs.Count == 0)
                return;

            currSerNumIndex = -1;

            tscomboSerNums.Items.Clear();

            tscomboSerNums.Items.Add("ALL");
            tscomboSerNums.Items.AddRange(reportSNs.ToArray());

            tscomboSerNums.SelectedIndex = 0;
        }

        private void InitializeDirectories()
        {
            if (reportDirs == null)
                return;

            if (reportDirs.Count == 0)
                return;
        }

        /// <summary>
        /// Adds one row for the given path to currPublishedReports without clearing that list
        /// first, so earlier rows stay and the new row is appended; no BackColor is chosen for it
        /// here.
        /// </summary>
        private void UpdateTable(string folder)
        {
            objLVReport.Items.Clear();

            RptMgr.EnumerateReportFiles(folder);
                        
            PublishedReportItem pubItem = new PublishedReportItem();
            string file = folder;
            pubItem.ReportName = file;
               
            RptMgr.DecipherReportFilename(file, out DateTime date, out DateTime genDate);
            pubItem.Time = date.ToString("HH:mm:ss");
            pubItem.Day = date.ToString("yyyy-MM-dd");
            pubItem.GenDate = genDate.ToString("yyyy-MM-dd");
            pubItem.ShortReportName = Path.GetFileName(file);
            pubItem.SN = ExtractSerialNumberFromPath(file);
            currPublishedReports.Add(pubItem);

            objLVReport.SetObjects(currPublishedReports);
        }

        private void UpdateTable(List<string> files)
        {
            // Rows alternate between two grays for each run of serial numbers: for serials A, A,
            // B, A the first A differs from the empty lastSN and switches to color2, the second A
            // keeps it, B switches to color1, and the last A switches back to color2. Grouping
            // follows the order of files, so rows share a color only when their serials are
            // adjacent; a first file with an empty serial keeps color1.
            string lastSN = "";
            Color lastColor = Color.FromArgb(52, 52, 52);
            Color color1 = Color.FromArgb(52, 52, 52);
            Color color2 = Color.FromArgb(74, 74, 74);
            objLVReport.Items.Clear();
            // Clearing first makes the table show exactly the given files.
            currPublishedReports.Clear();
            foreach (string f in files)
            {
                PublishedReportItem pubItem = new PublishedReportItem();
                pubItem.ReportName = f;
                RptMgr.DecipherReportFilename(f, out DateTime date, out DateTime gendate);
                pubItem.Time = date.ToString("HH:mm:ss");
                pubItem.Day = date.ToString("yyyy-MM-dd");
                pubItem.GenDate = gendate.ToString("yyyy-MM-dd");
                pubItem.ShortReportName = Path.GetFileName(f);
                pubItem.SN = ExtractSerialNumberFromPath(f);
                if (pubItem.SN != lastSN)
                {
                    if (lastColor == color1)
                        lastColor = color2;
                    else
                        lastColor = color1;
                    lastSN = pubItem.SN;
                }

                pubItem.BackColor = lastColor;
                currPublishedReports.Add(pubItem);   
            }

            objLVReport.SetObjects(currPublishedReports);
            // Repainting makes FormatRow apply the new per-row colors.
            objLVReport.Invalidate();
        }

        /// <summary>
        /// Returns "" if the path has no directory separator (a backslash on Windows), if its
        /// directory does not exist, or if it contains neither "500" nor "502". Otherwise it returns
        /// the text from the match up to the next separator or the end. For example,
        /// "C:\r\500123_a\x.pdf" gives "500123_a".
        /// </summary>
        private string ExtractSerialNumberFromPath(string path)
        {
            if (path.IndexOf(Path.DirectorySeparatorChar) < 0)
                return "";

            if (!Directory.Exists(Path.GetDirectoryName(path)))
                return "";

            // "500" is searched across the whole path before "502", so for an existing folder
            // C:\r\502_x holding 500.pdf the result is "500.pdf", taken from the file name, not
            // "502_x".
            int index = path.IndexOf("500");
            if (index == -1)
                index = path.IndexOf("502");

            if (index == -1)
                return "";

            string sn = "";
            // Characters are copied up to the next separator, so a match inside the file name runs
            // to the end and includes the extension.
            for (int i = index; i < path.Length; i++)
            {
                char c = path[i];
                if (c == Path.DirectorySeparatorChar)
                    break;
                sn += c;
            }

            return sn;
        }

        #endregion PRIVATE METHODS


        #region EVENTS

        /// <summary>
        /// Reloads the manager and the report list, then rebuilds the dropdown from reportSNs as it
        /// stands, because ReportedSerNums is not reassigned here; the rebuild reselects ALL.
        /// </summary>
        public void UpdateWorkingDir(string dir)
        {
            RptMgr.Initialize(ReportXlateFile, HistoricWorkingDirs);
            ReportDirectories = RptMgr.CurrentReports;
            InitializeSerNums();
        }

        private void CtlReportTable_Load(object sender, EventArgs e)
        {
            RptMgr.Initialize(ReportXlateFile, HistoricWorkingDirs);
            ReportDirectories = RptMgr.CurrentReports;
            // This comes after ReportDirectories because rebuilding the dropdown fills the table
            // from reportDirs, which must already hold the new paths.
            ReportedSerNums = RptMgr.ReportSerialNumbers;


            // Header colors and centering are set per column at load, after the designer has built
            // the columns.
            foreach (OLVColumn col in objLVReport.Columns)
            {
                HeaderFormatStyle hfs = new HeaderFormatStyle();
                hfs.SetBackColor(Color.FromArgb(83, 83, 83));
                hfs.SetForeColor(Color.FromArgb(189, 189, 189));
                col.TextAlign = HorizontalAlignment.Center;
                col.HeaderFormatStyle = hfs;
            }

            // ObjectListView applies SelectedBackColor only while UseCustomSelectionColors is on.
            objLVReport.UseCustomSelectionColors = true;

            objLVReport.SelectedBackColor = Color.FromArgb(165, 125, 0);
        }

        private void FindReportFiles(string startingpath)
        {


        }

        // When a new report is created, need to find that file in the ObjectListView
        // and select it. This way, double-clicking on it will open it up.
        public void NewReportCreated(string filename)
        {
            // The reload comes first so reportDirs already holds the new file when the filter
            // below runs.
            RptMgr.Initialize(ReportXlateFile, HistoricWorkingDirs);
            ReportDirectories = RptMgr.CurrentReports;


            //================================================================
            // Get the folder name and from this, determine the device 
            // serial number. Add that serial number to the "reportSNs"
            // list and update the dropdown.
            //================================================================
            string dir_name = Path.GetFileName(filename);
            // The serial is the last path segment up to its first underscore, so "500123_a" gives
            // "500123". A name with no underscore, or one that starts with one, ends the method
            // with the list reloaded but nothing selected.
            int index = dir_name.IndexOf("_");
            if (index <= 0)
                return;

            string sn = dir_name.Substring(0, index);
            // Keeping the serial in reportSNs lets a later dropdown rebuild list it as well.
            if (!reportSNs.Contains(sn))
                reportSNs.Add(sn);

            //================================================================
            // Using tscomboSerNums.DataSource = reportSNs posed an issue
            // because when changing the datasource, the
            // "SelectedIndexChanged" event would not fire.
            //================================================================
            // A dropdown left empty at load (no reports yet) gets "ALL" at index 0 first.
            if (tscomboSerNums.Items.Count == 0)
                tscomboSerNums.Items.Add("ALL");
            if (!tscomboSerNums.Items.Contains(sn))
                tscomboSerNums.Items.Add(sn);

            int snIndex = tscomboSerNums.Items.IndexOf(sn);
            // Setting SelectedIndex to the value it already has does not raise
            // SelectedIndexChanged, so the handler is called directly to refilter the table with
            // the reloaded paths.
            if (tscomboSerNums.SelectedIndex == snIndex)    
            {
                tscomboSerNums_SelectedIndexChanged(this, null);
            }
            else
            {
                tscomboSerNums.SelectedIndex = snIndex;
            }

            tscomboSerNums.Text = sn;



            // Searches the rows now shown for the first ReportName that contains dir_name, selects
            // it and scrolls it into view, so a later double-click opens it; when none matches,
            // nothing is selected.
            foreach (PublishedReportItem item in objLVReport.Objects)
            {
                if (item.ReportName.Contains(dir_name))
                {
                    objLVReport.SelectObject(item);
                    objLVReport.EnsureVisible(objLVReport.IndexOf(item));
                    return;
                }
            }
        }

        #endregion EVENTS

        #region UI EVENTS

        /// <summary>
        /// Index 0 is "ALL"; any other index keeps the paths that contain the selected serial
        /// anywhere as a substring, so "500123" also matches a path containing "5001234". An index
        /// of -1 means no selection and leaves the table unchanged.
        /// </summary>
        private void tscomboSerNums_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = tscomboSerNums.SelectedIndex;
            if (index == -1)
                return;

            if (index == 0)
                UpdateTable(reportDirs);
            else
            {
                tempReports.Clear();
                foreach (string f in reportDirs)
                {
                    if (f.Contains(tscomboSerNums.Text))
                        tempReports.Add(f);
                }

                UpdateTable(tempReports);
            }
            currSerNumIndex = index;
        }

        private void objLVReport_DoubleClick(object sender, EventArgs e)
        {
            //================================================================
            // Determine if anything was selected.
            //================================================================
            if (objLVReport.SelectedIndex < 0)
                return;

            // MultiSelect is off, so SelectedObject is the one selected row.
            PublishedReportItem item = (PublishedReportItem)objLVReport.SelectedObject;

            // Here we're firing the event to the UserControl that is "subscribed"
            // to this event to get the "filename"
            SendUpdateDocSelected(item.ReportName);
        }

        private void tsbtnOpenFile_Click(object sender, EventArgs e)
        {
            // Uses the double-click path, so this button also needs a selection and does nothing
            // without one.
            objLVReport_DoubleClick(sender, e);
        }

        private void tsbtnTrash_Click(object sender, EventArgs e)
        {
            if (objLVReport.SelectedIndex < 0)
            {
                MessageBox.Show("Nothing Selected");
                return;
            }

            try
            {
                PublishedReportItem item = (PublishedReportItem)objLVReport.SelectedObject;
                // Answering No returns before any change; the dialog shows only the short name,
                // while the full ReportName is what gets deleted.
                if (MessageBox.Show("Do you wish to delete " + item.ShortReportName + "?", "Continue?", MessageBoxButtons.YesNo) == DialogResult.No)
                    return;

                // The file is deleted before the row is removed. If File.Delete throws, the row
                // stays and the error is shown. The path leaves the listed reports too, so a later
                // filter does not list it again.
                File.Delete(item.ReportName);
                reportDirs.Remove(item.ReportName);
                objLVReport.RemoveObject(item);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error deleting file:  " + ex.Message);
            }
        }

        private void tsbtnOpenFolder_Click(object sender, EventArgs e)
        {
            if (objLVReport.SelectedIndex < 0)
            {
                MessageBox.Show("Nothing Selected");
                return;
            }
            PublishedReportItem item = (PublishedReportItem)objLVReport.SelectedObject;
            string filename = item.ReportName;

            // Explorer opens on the folder that holds the report, not on the file itself.
            Process.Start("explorer.exe", Path.GetDirectoryName(filename));
        }

        private void objLVReport_FormatRow(object sender, FormatRowEventArgs e)
        {
            // BackColor was chosen per serial run in UpdateTable(List); this copies it onto each
            // row as the row is drawn.
            PublishedReportItem item = (PublishedReportItem)e.Item.RowObject;
            e.Item.BackColor = item.BackColor;
            e.Item.Font = cellFont;
        }

        /// <summary>
        /// CheckOnClick has already flipped Checked before Click runs, so true means the user just
        /// expanded and false means the user just collapsed.
        /// </summary>
        private void tsbtnExpand_Click(object sender, EventArgs e)
        {
            if (tsbtnExpand.Checked)
            {
                Height = fullHeight;
                Width = fullWidth;
                Invalidate();

                tsbtnExpand.Image = ARMFormsCtlLibrary.Properties.Resources.collapse;
            }
            else
            {
                tsbtnExpand.Image = ARMFormsCtlLibrary.Properties.Resources.expand_collapse;
                // The current size is saved before shrinking so the next expand can restore it;
                // the control then takes the size of the toolbar alone.
                fullHeight = Height;
                fullWidth = Width;
                Height = toolStrip.Height;
                Width = toolStrip.Width;
                objLVReport.Width = Width;
                objLVReport.Height = Height;
                Invalidate();
            }

            // The open, folder, filter and delete controls work only while the table is expanded.
            tsbtnOpenFile.Enabled = tsbtnExpand.Checked;
            tsbtnOpenFolder.Enabled = tsbtnExpand.Checked;
            tscomboSerNums.Enabled = tsbtnExpand.Checked;
            tsbtnTrash.Enabled = tsbtnExpand.Checked;

            SendUpdateTableExpanded(tsbtnExpand.Checked);
        }

        private void tsbtnResize_Click(object sender, EventArgs e)
        {
            SendUpdateResizeClicked();
        }

        private void tsbtnZoomIn_Click(object sender, EventArgs e)
        {
            SendUpdateZoomInClicked();
        }

        private void tsbtnZoomOut_Click(object sender, EventArgs e)
        {

            SendUpdateZoomOutClicked();
        }

        private void tsbtnPrint_Click(object sender, EventArgs e)
        {

            SendUpdatePrintClicked();
        }

        private void tsbtnAbout_Click(object sender, EventArgs e)
        {
            SendUpdateFormAbout();
        }

        #endregion UI EVENTS

        /// <summary>
        /// Draws a 1-pixel frame from 3 pixels above and left of the list view out to its right and
        /// bottom edges: with the designer values (0, 42) and 969 by 720, the rectangle is (-3, 39,
        /// 972, 723), which ends at x 969 and y 762.
        /// </summary>
        private void CtlReportTable_Paint(object sender, PaintEventArgs e)
        {
            // Turning off the list view's own border leaves only the drawn frame.
            objLVReport.BorderStyle = BorderStyle.None;
            Pen borderPen = new Pen(Color.FromArgb(56, 56, 56));
            Graphics g = e.Graphics;

            int borderThickness = 3;

            g.DrawRectangle(borderPen, 
                new Rectangle(objLVReport.Location.X - borderThickness, objLVReport.Location.Y - borderThickness,
                objLVReport.Width + borderThickness, objLVReport.Height + borderThickness));
            // A new pen is created on every paint, so it is disposed here each time.
            borderPen.Dispose();
        }

        #region Component Designer generated code

        private IContainer components = null;
        private ObjectListView objLVReport;
        private OLVColumn olvSN;
        private OLVColumn olvReportName;
        private OLVColumn olvDay;
        /// <summary>
        /// Shows the Time aspect under the "Event Time (UTC)" header.
        /// </summary>
        private OLVColumn olvColumn4;
        private OLVColumn olvGenerated;
        private ToolStrip toolStrip;
        private ToolStripButton tsbtnOpenFile;
        private ToolStripButton tsbtnTrash;
        private ToolStripComboBox tscomboSerNums;
        private ToolStripButton tsbtnOpenFolder;
        private ToolStripButton tsbtnExpand;
        private ToolStripButton tsbtnResize;
        private ToolStripButton tsbtnZoomIn;
        private ToolStripButton tsbtnZoomOut;
        private ToolStripButton tsbtnPrint;
        private ToolStripButton tsbtnAbout;

        /// <summary>
        /// Disposes the designer's component container when disposing, then lets the base class
        /// release the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The columns bind by AspectName to the SN, Day, Time, GenDate and ShortReportName
        /// properties of PublishedReportItem, and the report-name column fills the remaining width.
        /// The list view is docked to fill the control, and the zoom and print buttons start
        /// hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.objLVReport = new ObjectListView();
            this.olvSN = new OLVColumn();
            this.olvDay = new OLVColumn();
            this.olvColumn4 = new OLVColumn();
            this.olvGenerated = new OLVColumn();
            this.olvReportName = new OLVColumn();
            this.toolStrip = new ToolStrip();
            this.tsbtnExpand = new ToolStripButton();
            this.tsbtnOpenFile = new ToolStripButton();
            this.tscomboSerNums = new ToolStripComboBox();
            this.tsbtnOpenFolder = new ToolStripButton();
            this.tsbtnTrash = new ToolStripButton();
            this.tsbtnResize = new ToolStripButton();
            this.tsbtnZoomIn = new ToolStripButton();
            this.tsbtnZoomOut = new ToolStripButton();
            this.tsbtnPrint = new ToolStripButton();
            this.tsbtnAbout = new ToolStripButton();
            ((ISupportInitialize)(this.objLVReport)).BeginInit();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // objLVReport
            // 
            this.objLVReport.AllColumns.Add(this.olvSN);
            this.objLVReport.AllColumns.Add(this.olvDay);
            this.objLVReport.AllColumns.Add(this.olvColumn4);
            this.objLVReport.AllColumns.Add(this.olvGenerated);
            this.objLVReport.AllColumns.Add(this.olvReportName);
            this.objLVReport.BackColor = Color.FromArgb(64, 64, 64);
            this.objLVReport.CellEditUseWholeCell = false;
            this.objLVReport.Columns.AddRange(new ColumnHeader[] {
                this.olvSN,
                this.olvDay,
                this.olvColumn4,
                this.olvGenerated,
                this.olvReportName});
            this.objLVReport.Cursor = Cursors.Default;
            this.objLVReport.Dock = DockStyle.Fill;
            this.objLVReport.Font = new Font("Poppins", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.objLVReport.ForeColor = Color.FromArgb(95, 95, 95);
            this.objLVReport.FullRowSelect = true;
            this.objLVReport.HasCollapsibleGroups = false;
            this.objLVReport.HideSelection = false;
            this.objLVReport.Location = new Point(0, 42);
            this.objLVReport.Margin = new Padding(4, 6, 4, 6);
            this.objLVReport.MultiSelect = false;
            this.objLVReport.Name = "objLVReport";
            this.objLVReport.RowHeight = 32;
            this.objLVReport.ShowGroups = false;
            this.objLVReport.Size = new Size(969, 720);
            this.objLVReport.TabIndex = 2;
            this.objLVReport.UseCompatibleStateImageBehavior = false;
            this.objLVReport.View = View.Details;
            this.objLVReport.FormatRow += new EventHandler<FormatRowEventArgs>(this.objLVReport_FormatRow);
            this.objLVReport.DoubleClick += new EventHandler(this.objLVReport_DoubleClick);
            // 
            // olvSN
            // 
            this.olvSN.AspectName = "SN";
            this.olvSN.Text = "Serial Number";
            this.olvSN.Width = 120;
            // 
            // olvDay
            // 
            this.olvDay.AspectName = "Day";
            this.olvDay.Text = "Event Day";
            this.olvDay.Width = 143;
            // 
            // olvColumn4
            // 
            this.olvColumn4.AspectName = "Time";
            this.olvColumn4.Text = "Event Time (UTC)";
            this.olvColumn4.Width = 123;
            // 
            // olvGenerated
            // 
            this.olvGenerated.AspectName = "GenDate";
            this.olvGenerated.Text = "Generated Date";
            this.olvGenerated.Width = 114;
            // 
            // olvReportName
            // 
            this.olvReportName.AspectName = "ShortReportName";
            this.olvReportName.FillsFreeSpace = true;
            this.olvReportName.MinimumWidth = 350;
            this.olvReportName.Text = "Report Name";
            this.olvReportName.Width = 600;
            // 
            // toolStrip
            // 
            this.toolStrip.BackColor = Color.FromArgb(40, 40, 40);
            this.toolStrip.Font = new Font("Poppins", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip.ImageScalingSize = new Size(32, 32);
            this.toolStrip.Items.AddRange(new ToolStripItem[] {
                this.tsbtnExpand,
                this.tsbtnOpenFile,
                this.tscomboSerNums,
                this.tsbtnOpenFolder,
                this.tsbtnTrash,
                this.tsbtnResize,
                this.tsbtnZoomIn,
                this.tsbtnZoomOut,
                this.tsbtnPrint,
                this.tsbtnAbout});
            this.toolStrip.Location = new Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new Size(969, 42);
            this.toolStrip.TabIndex = 3;
            this.toolStrip.Text = "toolStrip1";
            // 
            // tsbtnExpand
            // 
            this.tsbtnExpand.Checked = true;
            this.tsbtnExpand.CheckOnClick = true;
            this.tsbtnExpand.CheckState = CheckState.Checked;
            this.tsbtnExpand.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbtnExpand.Image = ARMFormsCtlLibrary.Properties.Resources.collapse;
            this.tsbtnExpand.ImageTransparentColor = Color.Magenta;
            this.tsbtnExpand.Name = "tsbtnExpand";
            this.tsbtnExpand.Size = new Size(36, 39);
            this.tsbtnExpand.Text = "toolStripButton1";
            this.tsbtnExpand.ToolTipText = "Expand/Collapse Report Browser";
            this.tsbtnExpand.Click += new EventHandler(this.tsbtnExpand_Click);
            // 
            // tsbtnOpenFile
            // 
            this.tsbtnOpenFile.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbtnOpenFile.Image = ARMFormsCtlLibrary.Properties.Resources.open_report;
            this.tsbtnOpenFile.ImageTransparentColor = Color.Magenta;
            this.tsbtnOpenFile.Name = "tsbtnOpenFile";
            this.tsbtnOpenFile.Size = new Size(36, 39);
            this.tsbtnOpenFile.Text = "toolStripButton1";
            this.tsbtnOpenFile.ToolTipText = "Open Report File";
            this.tsbtnOpenFile.Click += new EventHandler(this.tsbtnOpenFile_Click);
            // 
            // tscomboSerNums
            // 
            this.tscomboSerNums.BackColor = Color.FromArgb(40, 40, 40);
            this.tscomboSerNums.DropDownStyle = ComboBoxStyle.DropDownList;
            this.tscomboSerNums.Font = new Font("Poppins", 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.tscomboSerNums.ForeColor = Color.FromArgb(189, 189, 189);
            this.tscomboSerNums.Name = "tscomboSerNums";
            this.tscomboSerNums.Size = new Size(160, 42);
            this.tscomboSerNums.ToolTipText = "Select Serial Number";
            this.tscomboSerNums.SelectedIndexChanged += new EventHandler(this.tscomboSerNums_SelectedIndexChanged);
            // 
            // tsbtnOpenFolder
            // 
            this.tsbtnOpenFolder.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbtnOpenFolder.Image = ARMFormsCtlLibrary.Properties.Resources.folder;
            this.tsbtnOpenFolder.ImageScaling = ToolStripItemImageScaling.None;
            this.tsbtnOpenFolder.ImageTransparentColor = Color.Magenta;
            this.tsbtnOpenFolder.Name = "tsbtnOpenFolder";
            this.tsbtnOpenFolder.Size = new Size(36, 39);
            this.tsbtnOpenFolder.Text = "toolStripButton1";
            this.tsbtnOpenFolder.ToolTipText = "Show File Location";
            this.tsbtnOpenFolder.Click += new EventHandler(this.tsbtnOpenFolder_Click);
            // 
            // tsbtnTrash
            // 
            this.tsbtnTrash.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbtnTrash.Image = ARMFormsCtlLibrary.Properties.Resources.bin;
            this.tsbtnTrash.ImageScaling = ToolStripItemImageScaling.None;
            this.tsbtnTrash.ImageTransparentColor = Color.Magenta;
            this.tsbtnTrash.Name = "tsbtnTrash";
            this.tsbtnTrash.Size = new Size(36, 39);
            this.tsbtnTrash.Text = "toolStripButton3";
            this.tsbtnTrash.ToolTipText = "Delete Report";
            this.tsbtnTrash.Click += new EventHandler(this.tsbtnTrash_Click);
            // 
            // tsbtnResize
            // 
            this.tsbtnResize.Alignment = ToolStripItemAlignment.Right;
            this.tsbtnResize.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbtnResize.Image = ARMFormsCtlLibrary.Properties.Resources.maximize;
            this.tsbtnResize.ImageScaling = ToolStripItemImageScaling.None;
            this.tsbtnResize.ImageTransparentColor = Color.Magenta;
            this.tsbtnResize.Name = "tsbtnResize";
            this.tsbtnResize.Overflow = ToolStripItemOverflow.Never;
            this.tsbtnResize.Size = new Size(36, 39);
            this.tsbtnResize.Text = "toolStripButton1";
            this.tsbtnResize.ToolTipText = "Expand/Collapse Report Window";
            this.tsbtnResize.Click += new EventHandler(this.tsbtnResize_Click);
            // 
            // tsbtnZoomIn
            // 
            this.tsbtnZoomIn.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbtnZoomIn.Image = ARMFormsCtlLibrary.Properties.Resources.zoom;
            this.tsbtnZoomIn.ImageTransparentColor = Color.Magenta;
            this.tsbtnZoomIn.Name = "tsbtnZoomIn";
            this.tsbtnZoomIn.Size = new Size(36, 39);
            this.tsbtnZoomIn.Text = "toolStripButton1";
            this.tsbtnZoomIn.ToolTipText = "Zoom In";
            this.tsbtnZoomIn.Visible = false;
            this.tsbtnZoomIn.Click += new EventHandler(this.tsbtnZoomIn_Click);
            // 
            // tsbtnZoomOut
            // 
            this.tsbtnZoomOut.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbtnZoomOut.Image = ARMFormsCtlLibrary.Properties.Resources.zoomout;
            this.tsbtnZoomOut.ImageTransparentColor = Color.Magenta;
            this.tsbtnZoomOut.Name = "tsbtnZoomOut";
            this.tsbtnZoomOut.Size = new Size(36, 39);
            this.tsbtnZoomOut.Text = "toolStripButton2";
            this.tsbtnZoomOut.ToolTipText = "Zoom Out";
            this.tsbtnZoomOut.Visible = false;
            this.tsbtnZoomOut.Click += new EventHandler(this.tsbtnZoomOut_Click);
            // 
            // tsbtnPrint
            // 
            this.tsbtnPrint.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbtnPrint.Image = ARMFormsCtlLibrary.Properties.Resources.printer;
            this.tsbtnPrint.ImageTransparentColor = Color.Magenta;
            this.tsbtnPrint.Name = "tsbtnPrint";
            this.tsbtnPrint.Size = new Size(36, 39);
            this.tsbtnPrint.Text = "toolStripButton3";
            this.tsbtnPrint.ToolTipText = "Print";
            this.tsbtnPrint.Visible = false;
            this.tsbtnPrint.Click += new EventHandler(this.tsbtnPrint_Click);
            // 
            // tsbtnAbout
            // 
            this.tsbtnAbout.Alignment = ToolStripItemAlignment.Right;
            this.tsbtnAbout.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbtnAbout.Image = ARMFormsCtlLibrary.Properties.Resources.About;
            this.tsbtnAbout.ImageTransparentColor = Color.Magenta;
            this.tsbtnAbout.Name = "tsbtnAbout";
            this.tsbtnAbout.Size = new Size(36, 39);
            this.tsbtnAbout.Text = "About...";
            this.tsbtnAbout.Click += new EventHandler(this.tsbtnAbout_Click);
            // 
            // CtlReportTable
            // 
            this.AutoScaleDimensions = new SizeF(6F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.objLVReport);
            this.Controls.Add(this.toolStrip);
            this.Font = new Font("Poppins", 7.8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new Padding(4, 6, 4, 6);
            this.Name = "CtlReportTable";
            this.Size = new Size(969, 762);
            this.Load += new EventHandler(this.CtlReportTable_Load);
            this.Paint += new PaintEventHandler(this.CtlReportTable_Paint);
            ((ISupportInitialize)(this.objLVReport)).EndInit();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
