/*
 * Lists the events found in log files for one serial number, lets the user filter them by type and
 * date, tick events from a single day, and turn them into a report. Load creates a ReportManager
 * and a LogManager and fills the serial-number combo. One second later a timer selects the last
 * serial. Choosing a serial runs UpdateEventsList, which re-reads the files and calls FillListView
 * to build EventItem rows from LogInfoItem records. The type filter menu and the four date fields
 * narrow those rows. Report generation goes through a hidden FormReportCfg window. Its
 * FormEditComplete callback builds the report, raises OnUpdateDocumentCreated and stamps
 * LastReportedDate in the matching summary XML file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using ARMFormsCtlLibrary.Forms;
using ArmReporting;
using BrightIdeasSoftware;

namespace ARMFormsCtlLibrary
{
    public partial class CtlEventTable : UserControl
    {

        /// <summary>
        /// The managers stay null until Load runs, so any public method that touches RptMgr or
        /// LogMgr must not be called before the control has loaded.
        /// </summary>
        public CtlEventTable()
        {
            InitializeComponent();
            RptMgr = null;
            LogMgr = null;
            listLogItems = new List<LogInfoItem>();
            currentSerialNum = "";
            // The timer is only configured and started in Load; here it is just created so Load
            // can attach its Tick handler.
            timerInitialize = new System.Windows.Forms.Timer();
            WorkingDirectory = @"c:\acc";
            // Bounds start at the widest possible span. The first FillListView call with
            // resetBounds narrows them to the dates actually loaded.
            dtBoundMaxDate = DateTime.MaxValue;
            dtBoundMinDate = DateTime.MinValue;
            tsmiEventTypeAll.Checked = true;
            // Set directly because Checked is assigned false afterwards. CheckStateChanged only
            // fires on a change, so it would not repaint this item gray here.
            tsmiEventTypeError.BackColor = System.Drawing.Color.Green;
            tsmiEventTypeRescue.Checked = false;
            tsmiEventTypeError.Checked = false;
            loadingSingle = false;

        }

        /// <summary>
        /// Captured in Load from the config form before the user edits it. Report generation
        /// compares against it to tell whether a custom template was picked.
        /// </summary>
        private string defaultReportID = "";
        /// <summary>
        /// One instance lives for the whole control and is only shown and hidden, so its settings
        /// persist between reports.
        /// </summary>
        private FormReportCfg frmReportCfg = new FormReportCfg();
        /// <summary>
        /// Rows ticked by clicking, kept in click order. objLV_Click keeps every entry on the same
        /// calendar day as the first one.
        /// </summary>
        private List<EventItem> listSelItems = new List<EventItem>();
        private ReportManager RptMgr { get; set; }
        private LogManager LogMgr { get; set; }
        public string ReportXlateFile { get; set; }
        public List<string> HistoricWorkingDirs { get; set; }
        public string WorkingDirectory { get; set; }
        public bool ReportPCTime { get; set; }
        public bool ReportStdUnits { get; set; }
        /// <summary>
        /// Last event list loaded for the current serial. The filter and date-range handlers
        /// rebuild the view from it without re-reading files.
        /// </summary>
        private List<LogInfoItem> listLogItems;
        private string currentSerialNum;
        private System.Windows.Forms.Timer timerInitialize;

        /// <summary>
        /// When true, the serial combo's selection handler returns without reloading events.
        /// </summary>
        private bool loadingSingle;

        /// <summary>
        /// Current dates are the user-chosen subrange that FillListView shows. Bound dates are the
        /// earliest and latest event times of the last full load, used as limits in the date
        /// picker.
        /// </summary>
        private DateTime dtCurrentMinDate, dtCurrentMaxDate;
        private DateTime dtBoundMinDate, dtBoundMaxDate;

        public bool ShowToolbar
        {
            get { return toolStrip.Visible; }
            set { toolStrip.Visible = value; }
        }

        #region updateDocCreated

        public delegate void UpdateDocumentCreated(MigraDoc.DocumentObjectModel.Document doc, string filename);

        public CtlEventTable.UpdateDocumentCreated updateDocCreated;

        public event CtlEventTable.UpdateDocumentCreated OnUpdateDocumentCreated
        {
            // Only the first subscriber is stored; any later add while one is attached is ignored.
            // A remove clears it so another can attach.
            add { if (updateDocCreated == null) updateDocCreated += value; }
            remove { updateDocCreated -= value; }
        }

        private void SendUpdateDocCreated(MigraDoc.DocumentObjectModel.Document doc, string filename)
        {
            updateDocCreated?.Invoke(doc, filename);
        }

        #endregion

        #region updateResizeClicked

        public delegate void UpdateResizeClicked();

        public CtlEventTable.UpdateResizeClicked updateResizeClicked;

        public event CtlEventTable.UpdateResizeClicked OnUpdateResizeClicked
        {
            // Same single-subscriber rule as OnUpdateDocumentCreated: an add succeeds only while
            // no handler is attached.
            add { if (updateResizeClicked == null) updateResizeClicked += value; }
            remove { updateResizeClicked -= value; }
        }

        private void SendUpdateResizeClicked()
        {
            updateResizeClicked?.Invoke();
        }

        #endregion
        /// <summary>
        /// The order matters. Image lists and getters are set before any rows exist, RptMgr is
        /// initialized before InitSerNums reads its serial list, and LogMgr gets its file list from
        /// RptMgr afterwards.
        /// </summary>
        private void CtlEventTable_Load(object sender, EventArgs e)
        {
            defaultReportID = frmReportCfg.ReportID;
            InitImages();
            this.olvType.ImageGetter = this.TypeImageGetter;
            this.olvType.AspectToStringConverter = this.TypeAspectToStringConverter;
            this.olvReportSel.ImageGetter = this.ReportSelImageGetter;
            this.olvReportSel.AspectToStringConverter = this.TypeAspectToStringConverter;

            RptMgr = new ReportManager();
            RptMgr.Initialize(ReportXlateFile, HistoricWorkingDirs);

            InitSerNums();

            LogMgr = new LogManager();
            LogMgr.LogFiles = RptMgr.CurrentDataFiles;

            // Filling the table is deferred one second after Load through TimerInitialize_Tick.
            timerInitialize.Interval = 1000;
            timerInitialize.Tick += TimerInitialize_Tick;
            timerInitialize.Start();

            frmReportCfg.FormEditComplete += FrmReportCfg_FormEditComplete;
            frmReportCfg.UsePCTime = ReportPCTime;
            frmReportCfg.UseMetricUnits = !ReportStdUnits;
            frmReportCfg.Visible = false;
            frmReportCfg.Location = Cursor.Position;
            frmReportCfg.BringToFront();

            // Shown once and hidden again right away, so later clicks on the report button only
            // need to flip Visible and move it.
            frmReportCfg.Show();
            frmReportCfg.Visible = false;

            // Each column gets its own HeaderFormatStyle with the dark header colors, and its text
            // is centered.
            foreach (OLVColumn col in objLV.Columns)
            {
                var hfs = new HeaderFormatStyle();
                hfs.SetBackColor(Color.FromArgb(83, 83, 83));
                hfs.SetForeColor(Color.FromArgb(189, 189, 189));
                col.TextAlign = HorizontalAlignment.Center;
                col.HeaderFormatStyle = hfs;
            }

            objLV.UseCustomSelectionColors = true;
            objLV.SelectedBackColor = Color.FromArgb(165, 125, 0);

            toolStripDropDownButton1.DropDown.BackColor = Color.FromArgb(64, 64, 64);
            toolStripDropDownButton2.DropDown.BackColor = Color.FromArgb(64, 64, 64);

            // A null list clears the rows and disables the filter drop-down until events are
            // loaded.
            FillListView(null, false);

            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Runs once: the timer is disabled before InitializeTable, so a slow load cannot trigger a
        /// second tick.
        /// </summary>
        private void TimerInitialize_Tick(object sender, EventArgs e)
        {
            timerInitialize.Enabled = false;
            InitializeTable();
            timerInitialize.Stop();
        }

        /// <summary>
        /// Rebuilds the combo from RptMgr's serial list. Existing items, and any selection, are
        /// dropped first.
        /// </summary>
        private void InitSerNums()
        {
            tscomboSerNum.Items.Clear();

            if (RptMgr.LogSerialNumbers.Count > 0)
                tscomboSerNum.Items.AddRange(RptMgr.LogSerialNumbers.ToArray());
        }
        /// <summary>
        /// Re-initializes the report manager and tries to reselect the current serial. IndexOf
        /// returns -1 if that serial is gone, which clears the selection. Setting SelectedIndex can
        /// fire tscomboSerNum_SelectedIndexChanged, which reloads too, before the explicit
        /// UpdateEventsList call.
        /// </summary>
        public void UpdateWorkingDir(string workdir)
        {
            RptMgr.Initialize(ReportXlateFile, HistoricWorkingDirs);
            InitSerNums();

            int index = tscomboSerNum.Items.IndexOf(currentSerialNum);
            tscomboSerNum.SelectedIndex = index;
            UpdateEventsList(currentSerialNum);
        }

        /// <summary>
        /// Loads the given file set and takes the serial number from the first event header. The
        /// serial is added to the combo if it is new. Because the combo is a DropDownList, setting
        /// Text selects the matching item, which can fire the selection handler as well as the
        /// explicit reload.
        /// </summary>
        public void SetRMCFileForDisplay(string rmcfilename)
        {
            LogMgr.LoadAllFiles(rmcfilename);
            listLogItems = LogMgr.GetEventHeaderInfo();
            if (listLogItems == null || listLogItems.Count <= 0)
            {
                MessageBox.Show("Failed to load data - Check valid rmc file and log files");
                return;
            }

            if (!tscomboSerNum.Items.Contains(listLogItems[0].SerialNumber))
                tscomboSerNum.Items.Add(listLogItems[0].SerialNumber);

            currentSerialNum = listLogItems[0].SerialNumber;
            tscomboSerNum.Text = listLogItems[0].SerialNumber;
            UpdateEventsList(currentSerialNum);

        }


        /// <summary>
        /// Does nothing until Load has created both managers. With no serials the combo just shows
        /// a placeholder text and the list stays empty.
        /// </summary>
        private void InitializeTable()
        {
            if (LogMgr == null || RptMgr == null)
                return;

            if (RptMgr.LogSerialNumbers.Count == 0)
            {
                tscomboSerNum.Text = "NO FILES";
                return;
            }
            tscomboSerNum.Items.Clear();
            tscomboSerNum.Items.AddRange(RptMgr.LogSerialNumbers.ToArray());
            // Selects the last serial in RptMgr's list. A changed index fires the selection
            // handler, and UpdateEventsList then runs again for the same serial.
            tscomboSerNum.SelectedIndex = tscomboSerNum.Items.Count - 1;

            UpdateEventsList(tscomboSerNum.Text);
        }



        /// <summary>
        /// Re-initializes RptMgr on every call, so files added since the last load are picked up.
        /// The view's date bounds are then reset from the fresh event list.
        /// </summary>
        private void UpdateEventsList(string sernum)
        {
            if (String.IsNullOrEmpty(sernum))
                return;

            RptMgr.Initialize(ReportXlateFile, HistoricWorkingDirs);
            LogMgr.LogFiles = RptMgr.CurrentDataFiles;

            listLogItems = LogMgr.GetEvents(sernum, true);
            FillListView(listLogItems, true);
        }

        /// <summary>
        /// Applied to every row in objLV_FormatRow, overriding the list's own font.
        /// </summary>
        private Font cellFont = new Font(@"Microsoft Sans Serif", 14);

        #region ListView
        /// <summary>
        /// Day of the previous row shown and its band color. They drive the alternating shading per
        /// calendar day. clrLast is a field and is not reset, so the first band's color depends on
        /// where the last fill ended.
        /// </summary>
        private DateTime dtLastDate = DateTime.MinValue;
        private Color clrLast = Color.Gray;



        /// <summary>
        /// With resetBounds, all four date fields are seeded from the first event and then widened
        /// to the earliest and latest event times; every event is kept by date. Without it, events
        /// outside the current range are skipped, using full timestamps rather than days. For
        /// example, events at day 3 10:00, day 1 08:00 and day 5 12:00 give bounds from day 1 08:00
        /// to day 5 12:00.
        /// </summary>
        private void FillListView(List<LogInfoItem> events, bool resetBounds)
        {
            Color clr1 = Color.FromArgb(66, 66, 66);
            Color clr2 = Color.FromArgb(71, 71, 71);

            objLV.Items.Clear();


            // An empty or null list leaves the view empty and disables the filter drop-down, so no
            // date range can be chosen for it.
            if (events == null || events.Count <= 0)
            {
                toolStripDropDownButton1.Enabled = false;
                return;
            }

            toolStripDropDownButton1.Enabled = true;

            EventItem item;
            var Items = new List<EventItem>();

            if(resetBounds)
            {
                dtBoundMaxDate = dtCurrentMaxDate = dtBoundMinDate = dtCurrentMinDate = events[0].EventDate;
            }

            dtLastDate = DateTime.MinValue;
            foreach (LogInfoItem evt in events)
            {
                // Show all up to select range if resetBounds is set
                if (resetBounds)
                {
                    if (evt.EventDate < dtBoundMinDate)
                        dtCurrentMinDate = dtBoundMinDate = evt.EventDate;
                    if (evt.EventDate > dtBoundMaxDate)
                        dtCurrentMaxDate = dtBoundMaxDate = evt.EventDate;
                }
                else
                {
                    // Only runs when resetBounds is false, so a fresh load never hides events by
                    // date.
                    if (evt.EventDate < dtCurrentMinDate || evt.EventDate > dtCurrentMaxDate)
                        continue;
                }

                // Only show evet based on current settings
                if (!tsmiEventTypeRescue.Checked && !tsmiEventTypeError.Checked)  // i.e. not filtered
                {
                    // keep it
                }
                else 
                {
                    // Filtered
                    if (!(tsmiEventTypeRescue.Checked && evt.HasRescueEvent) && !(tsmiEventTypeError.Checked && evt.HasError))
                        continue;
                }

                // A change of calendar day flips the band color. If clrLast starts as the initial
                // gray, day A rows get clr1, day B rows clr2 and day C rows clr1 again. Several
                // events on one day share a color.
                if (evt.EventDate.Year != dtLastDate.Year ||
                    evt.EventDate.Month != dtLastDate.Month ||
                    evt.EventDate.Day != dtLastDate.Day)
                {
					dtLastDate = evt.EventDate;
					if (clrLast == clr1)
						clrLast = clr2;
					else
						clrLast = clr1;
				}
				item = new EventItem();
				item.BackColor = clrLast;
				item.LogFile = evt.LogFilename;
				item.ConfigFile = evt.ConfigFilename;
				item.HistoryFile = evt.HistoryFilename;

				item.Duration = evt.EventDuration;
                // Day and time are split into separate text columns. ActualDateTime keeps the full
                // value for the selection and report code.
                item.Day = evt.EventDate.ToString("yyyy-MM-dd");
                item.Type = evt.SourceType;
                item.Error = evt.HasError;
                item.Rescue = evt.HasRescueEvent;
                item.Time = evt.EventDate.ToString("HH:mm:ss");
                item.ActualDateTime = evt.EventDate;
                item.Reported = evt.Reported;
                // Every rebuild clears the report tick on the new row objects. listSelItems still
                // holds the old objects from before the rebuild.
                item.ReportSel = false;
                Items.Add(item);
            }

            objLV.SetObjects(Items);
            objLV.Invalidate();

            // Only a full load rewrites the menu text. tsmiDateRange_Click updates it after a user
            // change, in a different date format.
            if (resetBounds)
                tsmiDateRange.Text = "Date Range:  (" + dtCurrentMinDate.ToString("yyyy-MM-dd") + " to " + dtCurrentMaxDate.ToString("yyyy-MM-dd") + ")";

        }
        /// <summary>
        /// The same six keys go into both image lists. ReportSelImageGetter and TypeImageGetter
        /// return these key strings, so the names must match exactly.
        /// </summary>
        private void InitImages()
        {
            this.objLV.SmallImageList = new ImageList();

            this.objLV.SmallImageList.Images.Add("Rescue", Properties.Resources.rescue);
            this.objLV.SmallImageList.Images.Add("NonRescue", Properties.Resources.non_rescue);
            this.objLV.SmallImageList.Images.Add("RescueError", Properties.Resources.rescue_error);
            this.objLV.SmallImageList.Images.Add("NonRescueError", Properties.Resources.non_rescue_error);
            this.objLV.SmallImageList.Images.Add("CheckReport", Properties.Resources.report_checked);
            this.objLV.SmallImageList.Images.Add("UncheckReport", Properties.Resources.report_unchecked);
            this.objLV.LargeImageList = new ImageList();
            this.objLV.LargeImageList.Images.Add("Rescue", Properties.Resources.rescue);
            this.objLV.LargeImageList.Images.Add("NonRescue", Properties.Resources.non_rescue);
            this.objLV.LargeImageList.Images.Add("RescueError", Properties.Resources.rescue_error);
            this.objLV.LargeImageList.Images.Add("NonRescueError", Properties.Resources.non_rescue_error);
            this.objLV.LargeImageList.Images.Add("CheckReport", Properties.Resources.report_checked);
            this.objLV.LargeImageList.Images.Add("UncheckReport", Properties.Resources.report_unchecked);

        }

        private object ReportSelImageGetter(object rowobject)
        {
            EventItem evt = (EventItem)rowobject;
            if (evt.ReportSel)
                return "CheckReport";
            else
                return "UncheckReport";
        }
        /// <summary>
        /// Error and rescue flags combine into four icons. For example, Error=true with
        /// Rescue=false gives "NonRescueError".
        /// </summary>
        private object TypeImageGetter(object rowobject)
        {
            EventItem evt = (EventItem)rowobject;
            if (evt.Error)
            {
                if (evt.Rescue)
                    return "RescueError";
                else
                    return "NonRescueError";
            }
            else
            {
                if (evt.Rescue)
                    return "Rescue";
                else
                    return "NonRescue";
            }

        }
        /// <summary>
        /// Both image columns use this, so their cells show only the icon and no text from the
        /// bound aspect.
        /// </summary>
        private string TypeAspectToStringConverter(object rowobject)
        {
            return string.Empty;
        }

        #endregion
        /// <summary>
        /// Sets the wait cursor around the reload, which re-reads files through UpdateEventsList.
        /// </summary>
        private void tscomboSerNum_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (loadingSingle)
                return;

            this.Cursor = Cursors.WaitCursor;
            currentSerialNum = tscomboSerNum.SelectedItem.ToString();
            UpdateEventsList(currentSerialNum);
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Collects ticked rows by scanning every object in the list, not from listSelItems, so it
        /// reflects the current ReportSel flags after any rebuild.
        /// </summary>
        private List<EventItem> SelectedItems()
        {
            var items = new List<EventItem>();
            if (objLV.Objects == null)
                return items;

            foreach (EventItem item in objLV.Objects)
            {
                if (item.ReportSel)
                    items.Add(item);
            }
            return items;
        }



        private void objLV_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
        }

        private void objLV_DoubleClick(object sender, EventArgs e)
        {
            //toggleSel, Actually done in objLV_Click
        }

        /// <summary>
        /// One click toggles the tick on the selected row. Ticking a row on a different calendar
        /// day than the first entry in listSelItems unticks and refreshes all earlier picks first.
        /// For example, ticking two day-1 events and then a day-2 event leaves only the day-2 event
        /// ticked.
        /// </summary>
        private void objLV_Click(object sender, EventArgs e)
        {
            EventItem item = (EventItem)objLV.SelectedObject;
            if (item == null)
                return;

            //toggle sel
            item.ReportSel = !item.ReportSel;
            if (item.ReportSel == false)
                listSelItems.Remove(item);
            else
            {
                if (listSelItems.Count > 0)
                {
                    var oldItem = listSelItems[0];
                    if (item.ActualDateTime.Date != oldItem.ActualDateTime.Date)
                    {
                        //clear out old selections
                        foreach (EventItem itm in listSelItems)
                        {
                            itm.ReportSel = false;
                            objLV.RefreshObject(itm);
                        }

                        listSelItems.Clear();
                    }
                }
                listSelItems.Add(item);
            }

            objLV.RefreshObject(item);
        }


        private void CtlEventTable_MouseMove(object sender, MouseEventArgs e)
        {

        }



        /// <summary>
        /// Runs when the config form finishes. It only acts if the form asked for a report. Nothing
        /// happens if no rows are ticked.
        /// </summary>
        private void FrmReportCfg_FormEditComplete()
        {
            frmReportCfg.Visible = false;
            if (frmReportCfg.GenerateReport)
            {
                var items = SelectedItems();
                if (items.Count <= 0)
                {
                    MessageBox.Show("Nothing Selected");
                    return;
                }

                Cursor = Cursors.WaitCursor;

                var dateList = new List<DateTime>();

                // The config file of the first ticked row is loaded for all of them. Ticked rows
                // all share one calendar day because of objLV_Click.
                var configfile = items[0].ConfigFile;
                LogMgr.LoadAllFiles(configfile);
                foreach (EventItem item in items)
                    dateList.Add(item.ActualDateTime);

                string useThisTemplate = "";
                // An empty template string means the default report. A template ID is passed only
                // when the user chose something other than the ID captured in Load.
                if (frmReportCfg.ReportID != defaultReportID)
                    useThisTemplate = frmReportCfg.ReportID;

                RptMgr.MetricConversion = frmReportCfg.UseMetricUnits;
                RptMgr.UseLocalTime = frmReportCfg.UsePCTime;   // Form UseLocalTime set to reflect base unit settings for now, on report it can be independent
                RptMgr.CustomReportID = useThisTemplate;
                // Save "report" settings as new defaults)   Note:  Do not save form settings as these are individual event report settings
                ReportStdUnits = !frmReportCfg.UseMetricUnits;
                ReportPCTime = frmReportCfg.UsePCTime;

                //Directory to store report in
                var outdir = Path.Combine(WorkingDirectory, "ACC", "Reports");
                RptMgr.CreateNewReport(dateList, RptMgr.UseLocalTime, configfile, useThisTemplate, outdir);

                // Tell main form to display
                SendUpdateDocCreated(RptMgr.LastDocument, RptMgr.LastPDF);

                //Update last reported info for reported events (date)
                var filename = configfile.Replace(".rmc", "_Summary.xml");
                try
                {
                    XmlDocument xdoc = new XmlDocument();
                    xdoc.Load(filename);

                    foreach (DateTime dt in dateList)
                    {
                        // Each StartEventDate whose text matches the event time to the second gets
                        // the LastReportedDate child of its parent set to the current time. The
                        // file is saved after each match.
                        string localDateString = dt.ToString("yyyy-MM-ddTHH:mm:ss");
                        System.Xml.XmlNodeList xnlist = xdoc.SelectNodes(@"//EventSummary//StartEventDate");
                        foreach (System.Xml.XmlElement node in xnlist)
                        {
                            if (node.InnerText == localDateString)
                            {
                                foreach (System.Xml.XmlElement node1 in node.ParentNode)
                                {
                                    if (node1.Name == "LastReportedDate")
                                    {
                                        node1.InnerText = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                                        xdoc.Save(filename);
                                        break;
                                    }

                                }
                            }
                        }
                    }
                }
                catch (Exception e1)
                { }
                // UpdateObject redraws each row so the Reported column shows the new state without
                // a reload.
                foreach (EventItem item in items)
                {
                    item.Reported = true;
                    objLV.UpdateObject(item);
                }

                Cursor = Cursors.Default;
            }
        }

        private void Cfg_ControlClosing()
        {

        }

        /// <summary>
        /// The band color was computed in FillListView and stored on each EventItem. Here it is
        /// copied onto the row along with the shared cell font.
        /// </summary>
        private void objLV_FormatRow(object sender, FormatRowEventArgs e)
        {
            EventItem item = (EventItem)e.Item.RowObject;
            e.Item.BackColor = item.BackColor;
            e.Item.Font = cellFont;
        }

        /// <summary>
        /// Opens Explorer on the folder of the single ticked row's config file. Zero or several
        /// ticked rows only show a message.
        /// </summary>
        private void tsbtnOpenFolder_Click(object sender, EventArgs e)
        {
            var items = SelectedItems();
            if (items.Count <= 0)
            {
                MessageBox.Show("Nothing Selected");
                return;
            }

            if (items.Count != 1)
            {
                MessageBox.Show("Select only 1 item to open folder");
                return;
            }
            var configfile = items[0].ConfigFile;
            Process.Start("explorer.exe", Path.GetDirectoryName(configfile));
        }

        private void tsbtnResize_Click(object sender, EventArgs e)
        {
            SendUpdateResizeClicked();
        }

        private void tsmiEventTypeRescue_Click(object sender, EventArgs e)
        {
            tsmiEventTypeRescue.Checked = !tsmiEventTypeRescue.Checked;
            tsmiEventTypeAll.Checked = false;
            FillListView(listLogItems, false);
        }

        private void tsmiEventTypeError_Click(object sender, EventArgs e)
        {
            tsmiEventTypeError.Checked = !tsmiEventTypeError.Checked;
            tsmiEventTypeAll.Checked = false;
            FillListView(listLogItems, false);
        }

        private void tsmiDateRange_Click(object sender, EventArgs e)
        {
            var dateRange = new FormDateSelect();
            dateRange.SetMinMax(dtBoundMinDate, dtBoundMaxDate);
            dateRange.StartDate = dtCurrentMinDate;
            dateRange.EndDate = dtCurrentMaxDate;
            if (dateRange.ShowDialog() == DialogResult.OK)
            {
                dtCurrentMinDate = dateRange.StartDate;
                dtCurrentMaxDate = dateRange.EndDate;
                tsmiDateRange.Text = "Date Range:  (" + dtCurrentMinDate.ToString(@"MM/dd/yyyy") + " to " + dtCurrentMaxDate.ToString(@"MM/dd/yyyy") + ")";
                FillListView(listLogItems, false);
            }
        }

        /// <summary>
        /// Checks listSelItems, the click history, rather than the ticked flags. The config form is
        /// then shown at the cursor, and the report itself is built later in
        /// FrmReportCfg_FormEditComplete.
        /// </summary>
        private void tsbtnGenReport_Click(object sender, EventArgs e)
        {


            if (listSelItems.Count <= 0)
            {
                MessageBox.Show("No events have been selected");
                return;
            }

            Point p = Control.MousePosition;
            p.X += 10;

            frmReportCfg.Visible = true;
            frmReportCfg.Location = Cursor.Position;
            frmReportCfg.BringToFront();
        }

        /// <summary>
        /// The serial number is the part of the chosen file name before the first underscore. For
        /// example, "1234_a.rmc" gives serial "1234" and home folder
        /// WorkingDirectory\ACC\Logs\1234. Names with no underscore, or one in the first position,
        /// are ignored.
        /// </summary>
        private void tsbtnOpenFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog openDlg = new OpenFileDialog();
            openDlg.Filter = @"Config Files (*.rmc)|*.rmc|All Files (*.*)|*.*";
            openDlg.InitialDirectory = WorkingDirectory;
            if (openDlg.ShowDialog() == DialogResult.Cancel)
                return;

            var filename = Path.GetFileName(openDlg.FileName);
            int pos = filename.IndexOf("_");
            if (pos <= 0)
                return;

            var serial = filename.Substring(0, pos);
            var home = Path.Combine(WorkingDirectory, "ACC", "Logs", serial);
            if (!Directory.Exists(home))
                Directory.CreateDirectory(home);

            //Copy logs to home
            var newconfigfile = Path.Combine(home, filename);
            // The log and history files are expected next to the config file with the same name
            // and .rml or .rmh in place of .rmc. Each is copied only if it exists and is not
            // already in the home folder.
            var oldlogfile = openDlg.FileName.Replace(".rmc", ".rml");
            var oldhistoryfile = openDlg.FileName.Replace(".rmc", ".rmh");

            //Copy the config only if not already there
            if (!File.Exists(newconfigfile))
                File.Copy(openDlg.FileName, newconfigfile);


            if (File.Exists(oldlogfile))
            {
                var newfile = Path.Combine(home, Path.GetFileName(oldlogfile));
                if (!File.Exists(newfile)) //don't overwrite if already exists - generating lots of files can slow things down
                    File.Copy(oldlogfile, newfile);
            }

            if (File.Exists(oldhistoryfile))
            {
                var newfile = Path.Combine(home, Path.GetFileName(oldhistoryfile));
                if (!File.Exists(newfile))  //don't overwrite if already exists
                    File.Copy(oldhistoryfile, newfile);
            }



            RptMgr.Initialize(ReportXlateFile, HistoricWorkingDirs);
            InitSerNums();
            
            // Selecting the imported serial fires the selection handler, which loads its events.
            // This happens only if the index actually changes.
            int index = tscomboSerNum.Items.IndexOf(serial);
            if (index >= 0)
            {
                tscomboSerNum.SelectedIndex = index;
            }
        }

        private void tsmiOpenFile_Click(object sender, EventArgs e)
        {
            tsbtnOpenFile_Click(sender, e);

        }

        private void tsmiOpenFolder_Click(object sender, EventArgs e)
        {
            tsbtnOpenFolder_Click(sender, e);

        }

        private void tscomboSerNum_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The list's own border is turned off, and a 3-pixel-offset rectangle in a darker gray is
        /// drawn around it on every paint of the control.
        /// </summary>
        private void CtlEventTable_Paint(object sender, PaintEventArgs e)
        {
            // re-do borderstyle
            objLV.BorderStyle = System.Windows.Forms.BorderStyle.None;
            Pen myPen = new Pen(Color.FromArgb(56, 56, 56));
            Graphics g = e.Graphics;

            int borderwidth = 3;
            g.DrawRectangle(myPen, new Rectangle(objLV.Location.X - borderwidth, objLV.Location.Y - borderwidth, objLV.Width + borderwidth, objLV.Height + borderwidth));
            myPen.Dispose();
        }

        private void tscomboSerNum_Paint(object sender, PaintEventArgs e)
        {

        }
    
        /// <summary>
        /// Resets both type filters. FillListView then keeps every event within the current date
        /// range.
        /// </summary>
        private void tsmiEventTypeAll_Click(object sender, EventArgs e)
        {
            tsmiEventTypeRescue.Checked = false;
            tsmiEventTypeError.Checked = false;
            tsmiEventTypeAll.Checked = true;
            FillListView(listLogItems, false);
        }

        /// <summary>
        /// Gives the Error item a visible on or off state through its background: green when
        /// checked, gray when not.
        /// </summary>
        private void tsmiEventTypeError_CheckStateChanged(object sender, EventArgs e)
        {
            if (tsmiEventTypeError.Checked)
                tsmiEventTypeError.BackColor = Color.Green;
            else
                tsmiEventTypeError.BackColor = Color.Gray;
        }
    }
}
