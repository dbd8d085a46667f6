/*
 * Hosts an extraction panel that drives an ARMCollector: it lists the found ports in a drop-down,
 * shows the connected unit's details and downloads three files from that unit in sequence.
 * InitializeControl stores the collector, subscribes this control's handlers to its events and
 * starts collection; CleanupControl stops collection and removes those handlers, so it belongs at
 * shutdown. Collector events may arrive on a thread other than the UI thread, so each handler
 * first re-enters itself on the UI thread through Invoke before it touches any control. A connect
 * event checks the unit's software version, fills the info table and starts retrieval. The config,
 * log and history completions then set one flag each, and the history completion checks all three
 * before loading the files for an error check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using ARMFormsCtlLibrary.UserControls;
using ARMFormsCtlLibrary.Forms;
using ArmAPI;
using ArmAPI.CollectEngine;
using ArmReporting;
using ArmAPI.ArmCore;
using ARMFormsCtlLibrary;
using ARMCommonUtils;
using System.Drawing.Drawing2D;
using System.Globalization;

namespace ARMFormsCtlLibrary
{
    public class CtlExtractCustom : CustomARMUserCtl
    {
        /// <summary>
        /// Properties and fields
        /// </summary>
        List<DeviceSelectorItem> listDevices = new List<DeviceSelectorItem>();
        /// <summary>
        /// Mirrors Collector.Connections in the same order as the device drop-down items, so the
        /// menu item at index i stands for listConnections[i]; UpdateDeviceList rebuilds both
        /// together.
        /// </summary>
        List<ARMConnectionInfo> listConnections = new List<ARMConnectionInfo>();
        /// <summary>
        /// Serial numbers of units whose three files all completed during this session, added in
        /// CheckAllFilesCollected and consulted by CheckIfAlreadyCollectedAndContinue before a new
        /// download.
        /// </summary>
        List<String> listCollectedDevices = new List<string>();
        /// <summary>
        /// True from the start of a retrieval until it completes, fails, is cancelled or the device
        /// disconnects; it decides whether the Download button starts or cancels, and whether file
        /// progress is shown.
        /// </summary>
        bool collecting = false;
        /// <summary>
        /// Path reported by the config file completion; CheckAllFilesCollected loads the logs from
        /// it, sends it to the files-collected subscriber and the error dialog shows it.
        /// </summary>
        string cfgFile;
        
        /// <summary>
        /// Connection passed in by the last device-connected event.
        /// </summary>
        ARMConnectionInfo currConnInfo;
        /// <summary>
        /// Set on a device-connected event and cleared on disconnect; the edit-name and clock-sync
        /// buttons are enabled only while it is true.
        /// </summary>
        bool stateDeviceConnected;
        bool isBluetooth;

        /// <summary>
        /// One flag per file of a retrieval, set by its completion handler; all three must be true
        /// before CheckAllFilesCollected finishes the download.
        /// </summary>
        bool rmcCollected;
        bool rmlCollected;
        bool rmhCollected;

        /// <summary>
        /// Set when the user cancels, so that the empty-filename completions which may follow the
        /// cancel are not reported as failures.
        /// </summary>
        bool downloadCancelled;

        /// <summary>
        /// Errors found by LogManager.CheckErrorsForService on the last complete download; a
        /// non-empty list makes the warning icon visible.
        /// </summary>
        List<DeviceError> errorList = new List<DeviceError>();

        /// <summary>
        /// Caption of the device drop-down while no unit is connected.
        /// </summary>
        string strNoDevices = "                            ---                            ";

        /// <summary>
        /// UpdateListView gives rows that have a value the plain font, and rows with an empty value
        /// (the heading and spacer rows) the bold, underlined one.
        /// </summary>
        private Font TableNoBoldFont = new Font("Poppins", 10f);
        private Font TableBoldFont = new Font("Poppins", 12f, FontStyle.Bold | FontStyle.Underline);

        /// <summary>
        /// Handed to the Bluetooth configuration dialog each time it is opened.
        /// </summary>
        public List<BTPairingInfo> BTPairings;

        LogManager LogMgr = new LogManager();
        /// <summary>
        /// Set from Collector.Device in InitializeControl; the connect and completion handlers read
        /// it, so the control must be initialized before any collector event arrives.
        /// </summary>
        public ARMDevice Device
        {
            get;
            set;
        }

        public ARMCollector Collector
        {
            get;
            set;
        }

        /// <summary>
        /// Read-only view of whether a retrieval is running.
        /// </summary>
        public bool IsCollecting => collecting;

        public string WorkingDirectory { get; set; }
        public string VersionCheckLink { get; set; }
        public string FileDownloadLink { get; set; }

        /// <summary>
        /// Shows or hides the Check for Updates menu item.
        /// </summary>
        public bool ShowUpdater
        {
            get { return tsmiCheckUpdates.Visible; }
            set { tsmiCheckUpdates.Visible = value; }
        }

        /// <summary>
        /// Shows or hides the status line.
        /// </summary>
        public bool ShowStatusText
        {
            get { return textStatus.Visible; }
            set { textStatus.Visible = value; }
        }


        public delegate void UpdateFilesCollected(string rmcFile);
        public UpdateFilesCollected updateFilesCollected;
        /// <summary>
        /// The add accessor keeps only the first handler: while one is attached, later
        /// subscriptions are ignored, and a new one can attach only after the current one is
        /// removed. The other three events below follow the same rule.
        /// </summary>
        public event UpdateFilesCollected OnUpdateFilesCollected
        {
            add
            {
                if (updateFilesCollected == null)
                    updateFilesCollected += value;
            }

            remove
            {
                updateFilesCollected -= value;
            }
        }
        /// <summary>
        /// Runs on the UI thread here, because its only caller, CheckAllFilesCollected, runs after
        /// the completion handler has been marshalled; the argument is the config file path.
        /// </summary>
        private void SendUpdateFilesCollected(string rmcFile)
        {
            if (updateFilesCollected != null)
                updateFilesCollected(rmcFile);
        }


        public delegate void UpdateDeviceInfo(List<ARMConnectionInfo> infoList);
        public UpdateDeviceInfo updateDeviceInfo;
        public event UpdateDeviceInfo OnUpdateDeviceInfo
        {
            add
            {
                if (updateDeviceInfo == null)
                    updateDeviceInfo += value;
            }

            remove
            {
                updateDeviceInfo -= value;
            }
        }
        /// <summary>
        /// Called on each device connection with the collector's current connection list.
        /// </summary>
        private void SendUpdateDeviceInfo(List<ARMConnectionInfo> infoList)
        {
            if (updateDeviceInfo != null)
                updateDeviceInfo(infoList);
        }


        public delegate void UpdateWorkingDirChanged(String newDir);
        public UpdateWorkingDirChanged updateWorkingDirChanged;
        public event UpdateWorkingDirChanged OnUpdateWorkingDirChanged
        {
            add
            {
                if (updateWorkingDirChanged == null)
                    updateWorkingDirChanged += value;
            }

            remove
            {
                updateWorkingDirChanged -= value;
            }
        }
        /// <summary>
        /// Raised after the user picks a new folder, with the path that the collector has also just
        /// been given.
        /// </summary>
        private void SendUpdateWorkingDirChanged(string newDir)
        {
            if (updateWorkingDirChanged != null)
                updateWorkingDirChanged(newDir);
        }



        public delegate void UpdateResizeClicked();
        public UpdateResizeClicked updateResizeClicked;
        public event UpdateResizeClicked OnUpdateResizeClicked
        {
            add
            {
                if (updateResizeClicked == null)
                    updateResizeClicked += value;
            }

            remove
            {
                updateResizeClicked -= value;
            }
        }
        private void SendUpdateResizeClicked()
        {
            if (updateResizeClicked != null)
                updateResizeClicked();
        }

        #region *** Constructors, Dispose, Init ***
        /// <summary>
        /// The drop-down back colours are set after InitializeComponent, because the tool strip
        /// items exist only once it has run.
        /// </summary>
        public CtlExtractCustom()
        {
            InitializeComponent();
            tsdropDevices.DropDown.BackColor = Color.FromArgb(64, 64, 64);
            tsdropbtnSettings.DropDown.BackColor= Color.FromArgb(64, 64, 64);
            
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;

        private Label lblDeviceName;
        private PictureBox pictureEditDeviceName;
        private PictureBox pictureSynchClocks;
        private BrightIdeasSoftware.OLVColumn olvValue;
        private BrightIdeasSoftware.OLVColumn olvName;
        private PictureBox pictureWarning;
        private BrightIdeasSoftware.ObjectListView objLV;
        private DefibProgBar progbarSingleData;
        private DefibProgBar progbarAllDownload;
        private TextBox textStatus;
        private Label lblDateTime;
        private ToolStrip toolStrip1;
        private ToolStripDropDownButton tsdropDevices;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem toolStripMenuItem2;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton tsbtnDownload;
        private ToolStripButton tsbtnRescan;
        private ToolStripDropDownButton tsdropbtnSettings;
        private ToolStripMenuItem tsmiBTCfg;
        private ToolStripMenuItem tsmiCheckUpdates;
        private ToolStripMenuItem tsmiWorkingFolder;
        private ToolStripButton tsbtnResize;
        private TextBox textWorkingDir;
        private GroupBox groupboxDevInfo;
        private GroupBox groupBox2;
        private Label label2;
        private Label label1;

        /// <summary>
        /// Resets the control to the no-device state when it loads. WorkingDirectory must already
        /// be set by then to appear in the folder box, and with stateDeviceConnected false the
        /// edit-name and clock-sync buttons start disabled.
        /// </summary>
        private void CtlExtract_Load(object sender, EventArgs e)
        {
            collecting = false;
            isBluetooth = false;
            stateDeviceConnected = false;
            tsbtnDownload.Enabled = false;
            textWorkingDir.Text = this.WorkingDirectory;
            tsdropDevices.DropDownItems.Clear();
            tsdropDevices.Text = strNoDevices;
            UpdateButtonStatesDuringRetrieval(false);

            progbarAllDownload.ForeColor = Color.Yellow;
            progbarSingleData.ForeColor = Color.Yellow;
            UpdateStatus("Searching for devices...");
        }

        /// <summary>
        /// Returns false for a null collector or when StartCollection fails. The handlers are
        /// subscribed before collection starts, so that events raised while it is starting are not
        /// missed.
        /// </summary>
        public bool InitializeControl(ARMCollector collector)
        {
            if (collector == null)
                return false;

            Collector = collector;
            Device = Collector.Device;
            InitCollector();

            if (!collector.StartCollection())
                return false;

            return true;
        }

        /// <summary>
        /// Subscribes every collector event this control handles; CleanupCollector removes the same
        /// nine handlers.
        /// </summary>
        private void InitCollector()
        {
            if (Collector is null)
                return;

            Collector.OnUpdateConnectionInfoChanged += new ARMCollector.UpdateConnectionInfo(Collector_OnUpdateConnectionInfoChanged);
            Collector.OnUpdateDeviceConnected += new ARMCollector.UpdateDeviceConnected(Collector_OnUpdateDeviceConnected);
            Collector.OnUpdateDeviceDisconnected += new ARMCollector.UpdateDeviceDisconnected(Collector_OnUpdateDeviceDisconnected);
            Collector.OnUpdateDownloadProgress += new ARMCollector.UpdateDownloadProgress(Collector_OnUpdateDownloadProgress);
            Collector.OnUpdateRetrievalStarted += new ARMCollector.UpdateRetrievalStarted(Collector_OnUpdateRetrievalStarted);
            Collector.OnUpdateConfigFileCompleted += new ARMCollector.UpdateConfigFileCompleted(Collector_OnUpdateConfigFileCompleted);
            Collector.OnUpdateLogFileCompleted += new ARMCollector.UpdateLogFileCompleted(Collector_OnUpdateLogFileCompleted);
            Collector.OnUpdateHistoryFileCompleted += new ARMCollector.UpdateHistoryFileCompleted(Collector_OnUpdateHistoryFileCompleted);
            Collector.OnUpdateFileProgress += new ARMCollector.UpdateFileProgress(Collector_OnUpdateFileProgress);
        }

        /// <summary>
        /// The parameter hides the field of the same name, so the enabled states follow the
        /// argument and not the field. For example, a connected USB unit that is not collecting
        /// gets both picture buttons enabled, while a Bluetooth unit never does; Settings depends
        /// only on collecting.
        /// </summary>
        private void UpdateButtonStatesDuringRetrieval(bool collecting)
        {
            pictureEditDeviceName.Enabled = !collecting && stateDeviceConnected && !isBluetooth;
            pictureSynchClocks.Enabled = !collecting && stateDeviceConnected && !isBluetooth;
            tsdropbtnSettings.Enabled = !collecting;
        }

        /// <summary>
        /// Turns the collector's auto-collect and auto-connect on or off together; the dialog
        /// handlers switch them off while a modal dialog is open and back on afterwards. Collector
        /// must not be null.
        /// </summary>
        private void UpdateCollectAndSearchState(bool enable)
        {
            this.Collector.AutoCollectData = enable;
            this.Collector.AutoConnect1stPort = enable;
        }

        #endregion


        #region  *** External interface functions ***
        /// <summary>
        /// Each collector handler checks InvokeRequired on one of its controls and, if the event
        /// came on another thread, re-runs itself through Invoke and returns, so the body always
        /// runs on the UI thread.
        /// </summary>
        private void Collector_OnUpdateRetrievalStarted()
        {
            if (pictureEditDeviceName.InvokeRequired)
            {
                this.Invoke(new System.Action(Collector_OnUpdateRetrievalStarted));
                return;
            }
            UpdateButtonStatesDuringRetrieval(true);
        }

        /// <summary>
        /// The collecting check comes before marshalling, so progress that arrives outside a
        /// retrieval is dropped at no cost. The value is clamped to 0..100, so 120 shows as 100 and
        /// -5 as 0.
        /// </summary>
        private void Collector_OnUpdateFileProgress(int progress)
        {
            if (collecting is false)
                return;

            if (progbarSingleData.InvokeRequired)
            {
                this.Invoke(new Action<int>(Collector_OnUpdateFileProgress), progress);
                return;
            }
            progress = Math.Max(progress, 0);
            progress = Math.Min(progress, 100);
            progbarSingleData.Value = progress;
        }

        /// <summary>
        /// Scans Serial Ports and restarts collector
        /// </summary>
        /// <returns></returns>
        public bool ReconnectDevices()
        {
            if (Collector is null)
                return false;

            bool retVal = Collector.StartCollection();
            if (retVal)
            {
                Collector.AutoCollectData = true;
                Collector.AutoConnect1stPort = true;
            }
            return retVal;
        }

        /// <summary>
        /// Disconnects from a connected device
        /// </summary>
        /// <returns></returns>
        public bool DisconnectDevice()
        {
            if (Collector is null)
                return false;

            if (this.stateDeviceConnected is false)
                return false;

            bool retVal = Collector.StopCollection();
            if (retVal)
            {
                UpdateStatus("Device Connection Closed");
                ClearAllInfo();
            }

            return retVal;
        }

        /// <summary>
        /// Unsubscribes collector events and prepares for shutdown
        /// </summary>
        private void CleanupCollector()
        {
            if (Collector is null)
                return;

            Collector.OnUpdateConnectionInfoChanged -= new ARMCollector.UpdateConnectionInfo(Collector_OnUpdateConnectionInfoChanged);
            Collector.OnUpdateDeviceConnected -= new ARMCollector.UpdateDeviceConnected(Collector_OnUpdateDeviceConnected);
            Collector.OnUpdateDeviceDisconnected -= new ARMCollector.UpdateDeviceDisconnected(Collector_OnUpdateDeviceDisconnected);
            Collector.OnUpdateDownloadProgress -= new ARMCollector.UpdateDownloadProgress(Collector_OnUpdateDownloadProgress);
            Collector.OnUpdateRetrievalStarted -= new ARMCollector.UpdateRetrievalStarted(Collector_OnUpdateRetrievalStarted);
            Collector.OnUpdateConfigFileCompleted -= new ARMCollector.UpdateConfigFileCompleted(Collector_OnUpdateConfigFileCompleted);
            Collector.OnUpdateLogFileCompleted -= new ARMCollector.UpdateLogFileCompleted(Collector_OnUpdateLogFileCompleted);
            Collector.OnUpdateHistoryFileCompleted -= new ARMCollector.UpdateHistoryFileCompleted(Collector_OnUpdateHistoryFileCompleted);
            Collector.OnUpdateFileProgress -= new ARMCollector.UpdateFileProgress(Collector_OnUpdateFileProgress);
        }

        #endregion

        #region *** Device Retrieval Functions ***
        /// <summary>
        /// Updates the status text box
        /// </summary>
        /// <param name="status"></param>
        private void UpdateStatus(string status)
        {
            if (textStatus.InvokeRequired)
            {
                this.Invoke(new Action<string>(UpdateStatus), status);
                return;
            }
            textStatus.Text = status;
        }

        /// <summary>
        /// Called before each retrieval, so that completions from an earlier download cannot count
        /// toward the current one.
        /// </summary>
        private void ResetCollectedFlags()
        {
            rmcCollected = false;
            rmhCollected = false;
            rmlCollected = false;
        }
        /// <summary>
        /// Does nothing until all three flags are set, and it is called only from the history
        /// handler, so a download finishes only when the history file completes after the config
        /// and log files. It then ends the collecting state, records the serial number, puts back
        /// the Download icon and checks the loaded files for service errors.
        /// </summary>
        private void CheckAllFilesCollected()
        {
            if (rmcCollected && rmhCollected && rmlCollected)
            {
                collecting = false;
                UpdateButtonStatesDuringRetrieval(false);
                listCollectedDevices.Add(Device.ArmSerialNumber);
                Image imgDownload = ARMFormsCtlLibrary.Properties.Resources.ResourceManager.GetObject("download") as System.Drawing.Image;
                tsbtnDownload.Image = imgDownload;
                tsbtnDownload.ToolTipText = "Download Files";

                if (!rmcCollected || !rmlCollected || !rmhCollected)
                {
                    UpdateStatus("Error collecting all files");
                }
                else
                {
                    // A new LogManager replaces the old one, so nothing loaded for an earlier
                    // device is reused.
                    LogMgr = new LogManager();
                    LogMgr.LoadAllFiles(cfgFile);
                    errorList = LogMgr.CheckErrorsForService();

                    UpdateStatus("All Files Collected");
                    SendUpdateFilesCollected(cfgFile);

                    // When errors are found, the warning icon is shown and the error dialog opens
                    // at once; the icon reopens it later.
                    if (errorList.Count > 0)
                    {
                        pictureWarning.Visible = true;
                        pictureWarning_Click(null, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Puts the Download button, both progress bars and the collecting state back to idle after
        /// a file fails. The file flags are not cleared here; the next retrieval resets them.
        /// </summary>
        private void RestoreDownloadState()
        {
            Image imgDownload = ARMFormsCtlLibrary.Properties.Resources.ResourceManager.GetObject("download") as System.Drawing.Image;
            tsbtnDownload.ToolTipText = "Download Files";
            tsbtnDownload.Image = imgDownload;
            progbarAllDownload.Value = 0;
            progbarSingleData.Value = 0;

            collecting = false;
            UpdateButtonStatesDuringRetrieval(false);
        }

        void Collector_OnUpdateHistoryFileCompleted(string filename)
        {
            if (progbarAllDownload.InvokeRequired)
            {
                this.Invoke(new Action<string>(Collector_OnUpdateHistoryFileCompleted), filename);
                return; // The function will return to its caller
            }

            // An empty filename means the file failed. After a user cancel the failure is ignored,
            // because the cancel path has already reset the button and progress bars.
            if (filename == "")
            {
                if (!downloadCancelled)
                {
                    UpdateStatus("History File Failed");
                    RestoreDownloadState();
                }
            }
            else
            {
                // The overall bar moves in thirds per file: config 33, log 66, history 100.
                progbarAllDownload.Value = 100;
                UpdateStatus("History file completed - Checking Files");
                rmhCollected = true;
                CheckAllFilesCollected();
            }
        }

        void Collector_OnUpdateLogFileCompleted(string filename)
        {
            if (progbarAllDownload.InvokeRequired)
            {
                this.Invoke(new Action<string>(Collector_OnUpdateLogFileCompleted), filename);
                return; // The function will return to its caller
            }

            if (filename == "")
            {
                if (!downloadCancelled)
                {
                    UpdateStatus("Log File Failed");
                    RestoreDownloadState();
                }
            }
            else
            {
                // The log completion only records its flag; the history completion checks all
                // three flags.
                progbarAllDownload.Value = 66;
                UpdateStatus("Log File Completed - Collecting History File");
                rmlCollected = true;
            }
        }

        void Collector_OnUpdateConfigFileCompleted(string filename)
        {      
            if (progbarAllDownload.InvokeRequired)
            {
                this.Invoke(new Action<string>(Collector_OnUpdateConfigFileCompleted), filename);
                return; // The function will return to its caller
            }

            if (filename == "")
            {
                if (!downloadCancelled)
                {
                    UpdateStatus("Config File Failed");
                    RestoreDownloadState();
                }
            }
            else
            {
                // The config path is kept for the log check, the error dialog and the
                // files-collected event.
                cfgFile = filename;
                progbarAllDownload.Value = 33;
                UpdateStatus("Config File Completed - Collecting Log File");
                rmcCollected = true;
            }
        }


        /// <summary>
        /// Only marshals to the UI thread; the event's value is not shown.
        /// </summary>
        void Collector_OnUpdateDownloadProgress(int progress)
        {
            if (progbarAllDownload.InvokeRequired)
            {
                this.Invoke(new Action<int>(Collector_OnUpdateDownloadProgress), progress);
                return; // The function will return to its caller
            }

        }

        /// <summary>
        /// Resets all device and download state, then turns first-port auto-connect back on so that
        /// the next unit found can be connected. Collector must be set.
        /// </summary>
        void Collector_OnUpdateDeviceDisconnected()
        {
            if (progbarAllDownload.InvokeRequired)
            {
                this.Invoke(new Action(Collector_OnUpdateDeviceDisconnected));
                return; // The function will return to its caller
            }

            collecting = false;
            UpdateButtonStatesDuringRetrieval(false);
            tsbtnDownload.Enabled = false;
            UpdateStatus("Device disconnected");
            ClearAllInfo();
            this.stateDeviceConnected = false;
            progbarAllDownload.Value = 0;
            progbarSingleData.Value = 0;
            tsdropDevices.Text = strNoDevices;
            Collector.AutoConnect1stPort = true;
        }

        /// <summary>
        /// Clears only the displayed information; the collecting state and the file flags are left
        /// as they are.
        /// </summary>
        private void ClearAllInfo()
        {
            lblDateTime.Text = "";
            lblDeviceName.Text = "";
            objLV.Items.Clear();
            pictureWarning.Visible = false;
            progbarAllDownload.Value = 0;
            progbarSingleData.Value = 0;
        }

        /// <summary>
        /// Updates the list view with the device's information
        /// </summary>
        private void UpdateListView()
        {
            
            List<ExtractInfoItem> itemList = new List<ExtractInfoItem>();
            ExtractInfoItem item = null;

            if (Device.UnitSoftwareVersion.Contains("2."))
                item = new ExtractInfoItem("ARM XR (RMU-2000)", "");
            else if (Device.UnitSoftwareVersion.Contains("1."))
                item = new ExtractInfoItem("ARM (RMU-1000)", "");
            else
                item = new ExtractInfoItem("ARM - UNKNOWN", "");

            itemList.Add(item);

            item = new ExtractInfoItem("Serial Number", Device.ArmSerialNumber);
            itemList.Add(item);

            item = new ExtractInfoItem("Time to Maintenance", Device.MaintenanceTime.ToString() + " hours (" + Math.Round(((double)Device.MaintenanceTime / 200d) * 100).ToString() + "%)");
            itemList.Add(item);

            item = new ExtractInfoItem("Total Compressions", Device.MotorTally.ToString());
            itemList.Add(item);

            item = new ExtractInfoItem("Version", "V" + Device.UnitSoftwareVersion);
            itemList.Add(item);

            item = new ExtractInfoItem("", "");
            itemList.Add(item);

            item = new ExtractInfoItem("BATTERY PACK", "");
            itemList.Add(item);

            // Version 1 units show the raw battery serial as hex, so 255 reads "FF"; other units
            // show the decimal battery serial number.
            if (Device.UnitSoftwareVersion.Contains("1."))
                item = new ExtractInfoItem("Battery Identifier", Device.BatteryRawSerialNumber.ToString("X"));
            else
                item = new ExtractInfoItem("Battery Serial Number", Device.BatterySerialNumber.ToString());
            itemList.Add(item);

            // A charge of 0 together with a battery serial of 0 is shown as mains power instead of
            // 0 %.
            if (Device.BatteryCharge == 0 && Device.BatterySerialNumber == 0)
                item = new ExtractInfoItem("Battery Charge", "AC Powered");
            else
                item = new ExtractInfoItem("Battery Charge", Device.BatteryCharge.ToString() + " %");
            itemList.Add(item);

            item = new ExtractInfoItem("Battery Expiration", Device.BatteryExpiration);
            itemList.Add(item);


            // Fonts are set after SetObjects, because the list view items exist only then; the
            // loop reads the second cell of each row, so both columns must be present.
            objLV.SetObjects(itemList);
            foreach (System.Windows.Forms.ListViewItem i in objLV.Items)
            {
                if (!string.IsNullOrEmpty(i.SubItems[1].Text))
                {
                    i.SubItems[0].Font = TableNoBoldFont;
                    i.SubItems[1].Font = TableNoBoldFont;
                }
                else
                {
                    i.SubItems[0].Font = TableBoldFont;
                }

            }
        }

        /// <summary>
        /// The message box is modal, so the unit stays connected until the user closes it.
        /// </summary>
        private void DisconnectBadUnit()
        {
            MessageBox.Show("Incompatible ARM unit detected:  v" + Device.UnitSoftwareVersion);
            UpdateStatus("Device disconnected");
            Collector.DisconnectDevice();
        }

        /// <summary>
        /// Handles a new connection: it passes the connection list to the subscriber, marks the
        /// device connected and enables Download before the version check, so a rejected unit is
        /// disconnected through DisconnectBadUnit. An accepted unit gets its details, clock and
        /// caption filled in, and retrieval then starts automatically unless the user declines a
        /// repeat download of the same serial number.
        /// </summary>
        void Collector_OnUpdateDeviceConnected(ARMConnectionInfo info)
        {
            if (groupboxDevInfo.InvokeRequired)
            {
                this.Invoke(new Action<ARMConnectionInfo>(Collector_OnUpdateDeviceConnected), info);
                return; // The function will return to its caller
            }

            SendUpdateDeviceInfo(Collector.Connections);

            currConnInfo = info;
            tsbtnDownload.Enabled = true;
            UpdateStatus("Device Connected");
            stateDeviceConnected = true;

            // The version string is parsed as a number with a point for the decimals, whatever the
            // PC's culture. Anything that fails to parse, such as "1.2.3", counts as incompatible,
            // as does anything 3.0 or higher. For example, "2.1" is accepted and "3.0" is rejected.
            try
            {
                float ver = Convert.ToSingle(Device.UnitSoftwareVersion, CultureInfo.InvariantCulture);
                if (ver >= 3.0)
                {
                    DisconnectBadUnit();
                    return;
                }
            }
            catch
            {
                DisconnectBadUnit();
                return;
            } 
            
            
            UpdateListView();

            // An empty device name is shown as a placeholder in the label; the drop-down caption
            // then shows the serial number alone.
            if (Device.DeviceName == "")
                lblDeviceName.Text = "[No Device Name]";
            else
                lblDeviceName.Text = Device.DeviceName;

            // Stored for UpdateButtonStatesDuringRetrieval, which keeps the edit-name and
            // clock-sync buttons disabled on Bluetooth.
            isBluetooth = info.IsBluetooth;

            pictureSynchClocks.Enabled = !info.IsBluetooth;
            pictureEditDeviceName.Enabled = !info.IsBluetooth;

            string unitDateStr;
            Device.GetDateTime(out unitDateStr);
            lblDateTime.Text = unitDateStr;

            if (info.IsBluetooth)
            {
                tsdropDevices.Image = ARMFormsCtlLibrary.Properties.Resources.Bluetooth;
            }
            else
            {
                tsdropDevices.Image = ARMFormsCtlLibrary.Properties.Resources.USB;
            }
            // The leading spaces keep the caption clear of the icon, because the drop-down draws
            // text and image overlaid with the image at the left.
            tsdropDevices.Text = "     " + Device.ArmSerialNumber;
            if (Device.DeviceName != "")
                tsdropDevices.Text = tsdropDevices.Text + ":  " + Device.DeviceName;
            
            // If the user declines a repeat download, the unit stays connected with Download
            // enabled, but no retrieval is started.
            if (!CheckIfAlreadyCollectedAndContinue())
                return;

            UpdateStatus("Device Connected - Beginning Extraction");

            // Flags are cleared before retrieval, so completions from an earlier run cannot count
            // toward this one, and failures of this download are reported after an earlier cancel.
            ResetCollectedFlags();
            downloadCancelled = false;
            Image imgCancel = ARMFormsCtlLibrary.Properties.Resources.cancel;
            tsbtnDownload.ToolTipText = "Cancel Download";
            tsbtnDownload.Image = imgCancel;
            collecting = true;
            Collector.RetrieveData();  

        }

        /// <summary>
        /// Returns true when the serial number has no completed download in this session, or when
        /// the user answers Yes to collecting again.
        /// </summary>
        private bool CheckIfAlreadyCollectedAndContinue()
        {
            string serial = Device.ArmSerialNumber;
            if (listCollectedDevices.Contains(serial))
            {
                if (MessageBox.Show("Data was already collected for " + serial + ".  Do you wish to collect data again?", "Data Previously Collected",
                    MessageBoxButtons.YesNo) == DialogResult.No)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the drop-down from the collector's connections, or empties it when there are
        /// none.
        /// </summary>
        void Collector_OnUpdateConnectionInfoChanged()
        {
            if (textStatus.InvokeRequired)
            {
                this.Invoke(new Action(Collector_OnUpdateConnectionInfoChanged));
                return; // The function will return to its caller
            }
            listDevices.Clear();
            if (Collector.Connections.Count > 0)
                UpdateDeviceList();
            else
                tsdropDevices.DropDownItems.Clear();
        }

        /// <summary>
        /// Each connection becomes one menu item: an empty serial number shows "[No Device]", which
        /// DeviceMenuItemHandler recognises, and otherwise the item reads like "1234 : Unit A",
        /// with a Bluetooth or USB icon.
        /// </summary>
        private void UpdateDeviceList()
        {
            if (Collector.Connections.Count <= 0)
                return;
            tsdropDevices.DropDownItems.Clear();
            string strItem = "";
            Image img = null;
            listConnections.Clear();
            foreach (ARMConnectionInfo info in Collector.Connections)
            {
                listConnections.Add(info);
                if (info.SerialNumber == "")
                    strItem = "[No Device]";
                else
                    strItem = info.SerialNumber + " : " + info.DeviceName;

                if (info.IsBluetooth)
                    img = ARMFormsCtlLibrary.Properties.Resources.Bluetooth;
                else
                    img = ARMFormsCtlLibrary.Properties.Resources.USB;

                tsdropDevices.DropDownItems.Add(strItem, img, DeviceMenuItemHandler);
            }
        }


        /// <summary>
        /// Maps the clicked item to a connection by its drop-down index. Placeholder entries only
        /// show instructions; otherwise, after the user confirms stopping any running download, the
        /// current retrieval is cancelled, the device is disconnected and the panel cleared, and
        /// then the chosen connection is opened.
        /// </summary>
        private void DeviceMenuItemHandler(object sender, EventArgs e)
        {
            var menuItem = (ToolStripMenuItem)sender;
            var indexInParentDropDown = tsdropDevices.DropDownItems.IndexOf(menuItem);

            // An index past the end of listConnections is ignored.
            if (indexInParentDropDown >= listConnections.Count)
                return;

            if (tsdropDevices.DropDownItems[indexInParentDropDown].Text.Contains("No Device"))
            {
                textStatus.Text = "No Device available on port";
                if (listConnections[indexInParentDropDown].IsBluetooth)
                    MessageBox.Show("No Device available on port - \r\n\r\n1.Power on device\r\n2.Briefly press Bluetooth button on device\r\n3.Press Rescan Ports to find device\r\n4.Select device");
                else
                    MessageBox.Show("No Device available on port - Verify device is turned on and USB cable is connected");
                return;
            }

            if (collecting)
            {
                var result = MessageBox.Show("Stop data collection on current device?", "Cancel Retrieval?",
                    MessageBoxButtons.YesNo);

                if (result == DialogResult.No)
                    return;
            }

            Collector.CancelDataRetrieval();
            Collector.DisconnectDevice();
            ClearAllInfo();
            bool connected = Collector.ConnectToDevice(listConnections[indexInParentDropDown]);

            if (connected)
                tsdropDevices.Text = "     " + Collector.Device.ArmSerialNumber + " : " + Collector.Device.DeviceName;
            else
            {
                tsdropDevices.Text = strNoDevices;
                if (listConnections[indexInParentDropDown].IsBluetooth)
                    textStatus.Text = "Unable to connect on Bluetooth";
                else
                    textStatus.Text = "Unable to connect on USB";
            }
        }

        /// <summary>
        /// Cancels any hanging things and cleans up before app shutdown
        /// </summary>
        /// <returns></returns>
        public bool CleanupControl()
        {
            if (Collector.StopCollection() == false)
                return false;

            CleanupCollector();
            collecting = false;
            return true;
        }

        #endregion

        private void tsbtnRescan_Click(object sender, EventArgs e)
        {
            // ManualFindPorts runs on the UI thread, so the wait cursor stays on until it returns.
            Cursor = Cursors.WaitCursor;
            tsdropDevices.DropDownItems.Clear();
            tsdropDevices.Text = strNoDevices;
            Collector.ManualFindPorts();
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// The same button starts a download when idle and cancels it when collecting.
        /// </summary>
        private void tsbtnDownload_Click(object sender, EventArgs e)
        {
            if (!collecting)
            {
                // Check if data has already been collected
                if (CheckIfAlreadyCollectedAndContinue() == false)
                    return;
                // Starting clears the cancel flag and swaps in the cancel icon before asking the
                // collector for data.
                downloadCancelled = false;
                Image imgCancel = ARMFormsCtlLibrary.Properties.Resources.cancel;
                tsbtnDownload.Image = imgCancel;
                
                tsbtnDownload.ToolTipText = "Cancel Download";

                Collector.RetrieveData();
                collecting = true;

                ResetCollectedFlags();
            }
            else
            {
                var result = MessageBox.Show("Are you sure you wish to cancel?", "Cancel Retrieval",
                    MessageBoxButtons.YesNo);

                if (result == DialogResult.No)
                    return;

                // downloadCancelled is set before CancelDataRetrieval, so that empty-filename
                // completions raised by the cancel are not reported as failures by the completion
                // handlers.
                downloadCancelled = true;
                Collector.CancelDataRetrieval();
                Image imgDownload = ARMFormsCtlLibrary.Properties.Resources.ResourceManager.GetObject("download") as System.Drawing.Image;
                tsbtnDownload.ToolTipText = "Download Files";
                tsbtnDownload.Image = imgDownload;
                progbarAllDownload.Value = 0;
                progbarSingleData.Value = 0;
                textStatus.Text = "Download cancelled";

                collecting = false;
                UpdateButtonStatesDuringRetrieval(false);
            }
        }

        /// <summary>
        /// Opens the rename dialog at the mouse position and disposes of it on either path. After a
        /// successful write to the unit, it updates the label, the drop-down caption and the first
        /// menu item whose text contains the serial number.
        /// </summary>
        private void pictureEditDeviceName_Click(object sender, EventArgs e)
        {
            if (!Collector.IsConnected)
                return;

            FormDeviceName dlg = new FormDeviceName(Cursor.Position.X, Cursor.Position.Y);
            dlg.CurrentName = Collector.Device.DeviceName;
            if (dlg.ShowDialog() == DialogResult.Cancel)
            {
                dlg.Dispose();
                return;
            }

            string newName = dlg.NewName;
            dlg.Dispose();
            if (Collector.Device.SetDeviceName(newName))
            {
                lblDeviceName.Text = newName;
                tsdropDevices.Text = "     " + Device.ArmSerialNumber;
                if (Device.DeviceName != "")
                    tsdropDevices.Text = tsdropDevices.Text + ":  " + Device.DeviceName;
                foreach (ToolStripDropDownItem i in tsdropDevices.DropDownItems)
                {
                    if (i.Text.Contains(Device.ArmSerialNumber))
                    {
                        i.Text = tsdropDevices.Text;
                        break;
                    }
                }
            }
            else
            {
                MessageBox.Show("Error Setting Device Name!", "Configuration Error");
            }
        }

        /// <summary>
        /// Reads the unit's clock as a string, parsed with the PC's current culture, and shows the
        /// absolute difference from PC time; for example, a unit at 12:00:05 against a PC at
        /// 12:00:00 shows 5.0 seconds. An unparsable string stops with an error message.
        /// </summary>
        private void pictureSynchClocks_Click(object sender, EventArgs e)
        {
            if (!Collector.IsConnected)
                return;

            string dStr = "";
            Collector.Device.GetDateTime(out dStr);

            DateTime now = DateTime.Now;
            DateTime unitTime;
            if (!DateTime.TryParse(dStr, out unitTime))
            {
                MessageBox.Show("Error converting time", "Configuration Error");
                return;
            }

            DialogResult result;
            var diffInSeconds = Math.Abs((now - unitTime).TotalSeconds);

            result = MessageBox.Show(string.Format("Current Device Date/Time: {0}\r\nDifference From Local Time: {1:0.0} seconds\r\nSynchronize to PC time?", unitTime.ToString("yyyy-MM-dd HH:mm:ss"), diffInSeconds), "Clock Settings", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);

            if (result == DialogResult.Yes)
            {
                // The PC time is read again after the dialog, because the user may have waited
                // before answering.
                now = DateTime.Now;

                if (!Collector.Device.SetDateTime(now))
                {
                    MessageBox.Show("Error Setting Date/Time", "Configuration Error");
                    return;
                }

                // The clock is read back from the unit, so the label shows what the unit now holds
                // and not the value that was sent.
                string uStr;
                Collector.Device.GetDateTime(out uStr);
                lblDateTime.Text = uStr;
            }
        }

        /// <summary>
        /// Pauses auto-collect and auto-connect while the folder dialog is open and turns them back
        /// on whether the user picks a folder or cancels. A new folder is given to the collector
        /// and to the subscriber.
        /// </summary>
        private void tsmiWorkingFolder_Click(object sender, EventArgs e)
        {
            UpdateCollectAndSearchState(false);

            FolderBrowserDialog folderBrowserDialog1 = new FolderBrowserDialog();
            folderBrowserDialog1.RootFolder = Environment.SpecialFolder.MyComputer;
            folderBrowserDialog1.SelectedPath = textWorkingDir.Text;

            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                textWorkingDir.Text = folderBrowserDialog1.SelectedPath;

                this.WorkingDirectory = textWorkingDir.Text;
                Collector.WorkingDirectory = this.WorkingDirectory;
                SendUpdateWorkingDirChanged(WorkingDirectory);
            }
            folderBrowserDialog1.Dispose();
            UpdateCollectAndSearchState(true);
        }

        /// <summary>
        /// Pauses the collector's automatic behaviour while the modal Bluetooth dialog is open and
        /// passes it the current pairings.
        /// </summary>
        private void bluetoothConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FormUserBTConfig form = new FormUserBTConfig();
            UpdateCollectAndSearchState(false);
            form.BTPairings = this.BTPairings;
            form.ShowDialog();
            form.Dispose();
            UpdateCollectAndSearchState(true);
        }

        /// <summary>
        /// Also called directly by CheckAllFilesCollected with a null sender, so it must not read
        /// its arguments; it shows errorList for the current cfgFile.
        /// </summary>
        private void pictureWarning_Click(object sender, EventArgs e)
        {
            FormDeviceError form = new FormDeviceError(errorList, cfgFile);
            form.TopMost = true;
            form.StartPosition = FormStartPosition.CenterParent;
            form.ShowDialog();
            form.Dispose();
        }

        /// <summary>
        /// Pauses the collector while the update dialog is open, and passes it the version-check
        /// and download links.
        /// </summary>
        private void tsmiCheckForUpdates_Click(object sender, EventArgs e)
        {
            UpdateCollectAndSearchState(false);
            FormUpdate form = new FormUpdate();
            form.VersionCheckLink = this.VersionCheckLink;
            form.FileDownloadLink = this.FileDownloadLink;
            form.ShowDialog();
            form.Dispose();
            UpdateCollectAndSearchState(true);
        }

        /// <summary>
        /// Uses the FormUpdate(bool) constructor with true and, unlike the menu item, does not
        /// pause the collector.
        /// </summary>
        public void InitialCheckForUpdates()
        {
            FormUpdate form = new FormUpdate(true);
            form.VersionCheckLink = this.VersionCheckLink;
            form.FileDownloadLink = this.FileDownloadLink;
            form.ShowDialog();
            form.Dispose();
        }

        private void tsbtnResize_Click(object sender, EventArgs e)
        {
            SendUpdateResizeClicked();
        }

        /// <summary>
        /// Both group boxes send their Paint events here, and DrawGroupBox does the drawing.
        /// </summary>
        private void groupBox_Paint(object sender, PaintEventArgs e)
        {
            DrawGroupBox((GroupBox)sender, e.Graphics);
        }

        private void CtlExtractCustom_Paint(object sender, PaintEventArgs e)
        {
            
        }

        private void tsdropDevices_Click(object sender, EventArgs e)
        {

        }

        private void toolStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

        }

        private void objLV_MouseMove(object sender, MouseEventArgs e)
        {
            
        }

        private void objLV_FormatRow(object sender, BrightIdeasSoftware.FormatRowEventArgs e)
        {

        }

        private void objLV_SelectionChanged(object sender, EventArgs e)
        {
            // Unselect any selected items
            if (objLV.SelectedItem != null)
                objLV.SelectedItem.Selected = false;
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtlExtractCustom));
            this.lblDeviceName = new System.Windows.Forms.Label();
            this.olvValue = new BrightIdeasSoftware.OLVColumn();
            this.olvName = new BrightIdeasSoftware.OLVColumn();
            this.objLV = new BrightIdeasSoftware.ObjectListView();
            this.textStatus = new System.Windows.Forms.TextBox();
            this.lblDateTime = new System.Windows.Forms.Label();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsdropDevices = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbtnRescan = new System.Windows.Forms.ToolStripButton();
            this.tsbtnDownload = new System.Windows.Forms.ToolStripButton();
            this.tsdropbtnSettings = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsmiBTCfg = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiCheckUpdates = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiWorkingFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbtnResize = new System.Windows.Forms.ToolStripButton();
            this.textWorkingDir = new System.Windows.Forms.TextBox();
            this.groupboxDevInfo = new System.Windows.Forms.GroupBox();
            this.pictureWarning = new System.Windows.Forms.PictureBox();
            this.pictureEditDeviceName = new System.Windows.Forms.PictureBox();
            this.pictureSynchClocks = new System.Windows.Forms.PictureBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.progbarSingleData = new ARMFormsCtlLibrary.DefibProgBar();
            this.progbarAllDownload = new ARMFormsCtlLibrary.DefibProgBar();
            ((System.ComponentModel.ISupportInitialize)(this.objLV)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.groupboxDevInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureWarning)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEditDeviceName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureSynchClocks)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblDeviceName
            // 
            this.lblDeviceName.BackColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblDeviceName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblDeviceName.Font = new System.Drawing.Font("Poppins", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDeviceName.ForeColor = System.Drawing.Color.White;
            this.lblDeviceName.Location = new System.Drawing.Point(9, 23);
            this.lblDeviceName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblDeviceName.Name = "lblDeviceName";
            this.lblDeviceName.Size = new System.Drawing.Size(220, 34);
            this.lblDeviceName.TabIndex = 98;
            this.lblDeviceName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // olvValue
            // 
            this.olvValue.AspectName = "Value";
            this.olvValue.FillsFreeSpace = true;
            this.olvValue.Text = "Value";
            this.olvValue.Width = 200;
            // 
            // olvName
            // 
            this.olvName.AspectName = "Name";
            this.olvName.AutoCompleteEditor = false;
            this.olvName.AutoCompleteEditorMode = System.Windows.Forms.AutoCompleteMode.None;
            this.olvName.IsEditable = false;
            this.olvName.Text = "Name";
            this.olvName.Width = 200;
            // 
            // objLV
            // 
            this.objLV.AllColumns.Add(this.olvName);
            this.objLV.AllColumns.Add(this.olvValue);
            this.objLV.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.objLV.AutoArrange = false;
            this.objLV.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.objLV.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.objLV.CausesValidation = false;
            this.objLV.CellEditUseWholeCell = false;
            this.objLV.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.olvName,
            this.olvValue});
            this.objLV.CopySelectionOnControlC = false;
            this.objLV.CopySelectionOnControlCUsesDragSource = false;
            this.objLV.Cursor = System.Windows.Forms.Cursors.Default;
            this.objLV.Font = new System.Drawing.Font("Poppins", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.objLV.ForeColor = System.Drawing.Color.White;
            this.objLV.HasCollapsibleGroups = false;
            this.objLV.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.objLV.HideSelection = false;
            this.objLV.Location = new System.Drawing.Point(9, 111);
            this.objLV.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.objLV.MultiSelect = false;
            this.objLV.Name = "objLV";
            this.objLV.OwnerDraw = false;
            this.objLV.RowHeight = 32;
            this.objLV.SelectAllOnControlA = false;
            this.objLV.SelectColumnsMenuStaysOpen = false;
            this.objLV.SelectColumnsOnRightClick = false;
            this.objLV.SelectColumnsOnRightClickBehaviour = BrightIdeasSoftware.ObjectListView.ColumnSelectBehaviour.None;
            this.objLV.ShowGroups = false;
            this.objLV.ShowSortIndicators = false;
            this.objLV.Size = new System.Drawing.Size(430, 673);
            this.objLV.SortGroupItemsByPrimaryColumn = false;
            this.objLV.TabIndex = 109;
            this.objLV.TriggerCellOverEventsWhenOverHeader = false;
            this.objLV.UpdateSpaceFillingColumnsWhenDraggingColumnDivider = false;
            this.objLV.UseCompatibleStateImageBehavior = false;
            this.objLV.UseHotControls = false;
            this.objLV.UseOverlays = false;
            this.objLV.View = System.Windows.Forms.View.Details;
            this.objLV.FormatRow += new System.EventHandler<BrightIdeasSoftware.FormatRowEventArgs>(this.objLV_FormatRow);
            this.objLV.SelectionChanged += new System.EventHandler(this.objLV_SelectionChanged);
            this.objLV.MouseMove += new System.Windows.Forms.MouseEventHandler(this.objLV_MouseMove);
            // 
            // textStatus
            // 
            this.textStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textStatus.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.textStatus.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textStatus.Enabled = false;
            this.textStatus.Font = new System.Drawing.Font("Poppins", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textStatus.ForeColor = System.Drawing.Color.White;
            this.textStatus.Location = new System.Drawing.Point(105, 28);
            this.textStatus.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.textStatus.Name = "textStatus";
            this.textStatus.ReadOnly = true;
            this.textStatus.Size = new System.Drawing.Size(295, 20);
            this.textStatus.TabIndex = 92;
            this.textStatus.Text = "STATUS:  ";
            // 
            // lblDateTime
            // 
            this.lblDateTime.BackColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblDateTime.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblDateTime.Font = new System.Drawing.Font("Poppins", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDateTime.ForeColor = System.Drawing.Color.White;
            this.lblDateTime.Location = new System.Drawing.Point(9, 63);
            this.lblDateTime.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblDateTime.Name = "lblDateTime";
            this.lblDateTime.Size = new System.Drawing.Size(220, 34);
            this.lblDateTime.TabIndex = 100;
            this.lblDateTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // toolStrip1
            // 
            this.toolStrip1.AutoSize = false;
            this.toolStrip1.BackColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip1.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsdropDevices,
            this.toolStripSeparator1,
            this.tsbtnRescan,
            this.tsbtnDownload,
            this.tsdropbtnSettings,
            this.tsbtnResize});
            this.toolStrip1.Location = new System.Drawing.Point(11, 4);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(448, 42);
            this.toolStrip1.TabIndex = 113;
            this.toolStrip1.Text = "toolStrip1";
            this.toolStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStrip1_ItemClicked);
            // 
            // tsdropDevices
            // 
            this.tsdropDevices.AutoSize = false;
            this.tsdropDevices.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1,
            this.toolStripMenuItem2});
            this.tsdropDevices.Font = new System.Drawing.Font("Poppins", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsdropDevices.ForeColor = System.Drawing.Color.FromArgb(189, 189, 189);
            this.tsdropDevices.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tsdropDevices.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsdropDevices.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsdropDevices.Name = "tsdropDevices";
            this.tsdropDevices.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.tsdropDevices.Size = new System.Drawing.Size(317, 36);
            this.tsdropDevices.Text = "                             ---                                        ";
            this.tsdropDevices.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tsdropDevices.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.tsdropDevices.Click += new System.EventHandler(this.tsdropDevices_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Image = global::ARMFormsCtlLibrary.Properties.Resources.COM_port;
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(209, 38);
            this.toolStripMenuItem1.Text = "Device 1 USB";
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Image = global::ARMFormsCtlLibrary.Properties.Resources.Bluetooth;
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(209, 38);
            this.toolStripMenuItem2.Text = "Device 2 BT";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 42);
            // 
            // tsbtnRescan
            // 
            this.tsbtnRescan.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtnRescan.Image = ((System.Drawing.Image)(resources.GetObject("tsbtnRescan.Image")));
            this.tsbtnRescan.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnRescan.Name = "tsbtnRescan";
            this.tsbtnRescan.Size = new System.Drawing.Size(36, 39);
            this.tsbtnRescan.Text = "toolStripButton2";
            this.tsbtnRescan.ToolTipText = "Rescan Ports";
            this.tsbtnRescan.Click += new System.EventHandler(this.tsbtnRescan_Click);
            // 
            // tsbtnDownload
            // 
            this.tsbtnDownload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtnDownload.Image = global::ARMFormsCtlLibrary.Properties.Resources.download;
            this.tsbtnDownload.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbtnDownload.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnDownload.Name = "tsbtnDownload";
            this.tsbtnDownload.Size = new System.Drawing.Size(36, 39);
            this.tsbtnDownload.Text = "toolStripButton1";
            this.tsbtnDownload.ToolTipText = "Download Files";
            this.tsbtnDownload.Click += new System.EventHandler(this.tsbtnDownload_Click);
            // 
            // tsdropbtnSettings
            // 
            this.tsdropbtnSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsdropbtnSettings.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiBTCfg,
            this.tsmiCheckUpdates,
            this.tsmiWorkingFolder});
            this.tsdropbtnSettings.ForeColor = System.Drawing.Color.Black;
            this.tsdropbtnSettings.Image = ((System.Drawing.Image)(resources.GetObject("tsdropbtnSettings.Image")));
            this.tsdropbtnSettings.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsdropbtnSettings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsdropbtnSettings.Name = "tsdropbtnSettings";
            this.tsdropbtnSettings.ShowDropDownArrow = false;
            this.tsdropbtnSettings.Size = new System.Drawing.Size(36, 39);
            this.tsdropbtnSettings.Text = "toolStripDropDownButton2";
            this.tsdropbtnSettings.ToolTipText = "Tools";
            // 
            // tsmiBTCfg
            // 
            this.tsmiBTCfg.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.tsmiBTCfg.Font = new System.Drawing.Font("Poppins", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsmiBTCfg.ForeColor = System.Drawing.Color.White;
            this.tsmiBTCfg.Image = global::ARMFormsCtlLibrary.Properties.Resources.bluetooth_config;
            this.tsmiBTCfg.Name = "tsmiBTCfg";
            this.tsmiBTCfg.Size = new System.Drawing.Size(331, 38);
            this.tsmiBTCfg.Text = "Bluetooth Configuration";
            this.tsmiBTCfg.Click += new System.EventHandler(this.bluetoothConfigurationToolStripMenuItem_Click);
            // 
            // tsmiCheckUpdates
            // 
            this.tsmiCheckUpdates.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.tsmiCheckUpdates.Font = new System.Drawing.Font("Poppins", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsmiCheckUpdates.ForeColor = System.Drawing.Color.White;
            this.tsmiCheckUpdates.Image = global::ARMFormsCtlLibrary.Properties.Resources.check_updates;
            this.tsmiCheckUpdates.Name = "tsmiCheckUpdates";
            this.tsmiCheckUpdates.Size = new System.Drawing.Size(331, 38);
            this.tsmiCheckUpdates.Text = "Check for Updates...";
            this.tsmiCheckUpdates.Click += new System.EventHandler(this.tsmiCheckForUpdates_Click);
            // 
            // tsmiWorkingFolder
            // 
            this.tsmiWorkingFolder.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.tsmiWorkingFolder.Font = new System.Drawing.Font("Poppins", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsmiWorkingFolder.ForeColor = System.Drawing.Color.White;
            this.tsmiWorkingFolder.Image = global::ARMFormsCtlLibrary.Properties.Resources.working_folder;
            this.tsmiWorkingFolder.Name = "tsmiWorkingFolder";
            this.tsmiWorkingFolder.Size = new System.Drawing.Size(331, 38);
            this.tsmiWorkingFolder.Text = "Working Folder";
            this.tsmiWorkingFolder.Click += new System.EventHandler(this.tsmiWorkingFolder_Click);
            // 
            // tsbtnResize
            // 
            this.tsbtnResize.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtnResize.Image = ((System.Drawing.Image)(resources.GetObject("tsbtnResize.Image")));
            this.tsbtnResize.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnResize.Name = "tsbtnResize";
            this.tsbtnResize.Size = new System.Drawing.Size(36, 36);
            this.tsbtnResize.Text = "toolStripButton1";
            this.tsbtnResize.ToolTipText = "Expand/Collapse Extract Window";
            this.tsbtnResize.Visible = false;
            // 
            // textWorkingDir
            // 
            this.textWorkingDir.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textWorkingDir.BackColor = System.Drawing.Color.FromArgb(56, 56, 56);
            this.textWorkingDir.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textWorkingDir.ForeColor = System.Drawing.Color.White;
            this.textWorkingDir.Location = new System.Drawing.Point(12, 1038);
            this.textWorkingDir.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.textWorkingDir.Name = "textWorkingDir";
            this.textWorkingDir.ReadOnly = true;
            this.textWorkingDir.Size = new System.Drawing.Size(447, 16);
            this.textWorkingDir.TabIndex = 111;
            this.textWorkingDir.Text = "WORKING DIRECTORY:  C:\\ACC\\Logs";
            // 
            // groupboxDevInfo
            // 
            this.groupboxDevInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupboxDevInfo.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupboxDevInfo.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.groupboxDevInfo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.groupboxDevInfo.Controls.Add(this.pictureWarning);
            this.groupboxDevInfo.Controls.Add(this.objLV);
            this.groupboxDevInfo.Controls.Add(this.lblDeviceName);
            this.groupboxDevInfo.Controls.Add(this.pictureEditDeviceName);
            this.groupboxDevInfo.Controls.Add(this.lblDateTime);
            this.groupboxDevInfo.Controls.Add(this.pictureSynchClocks);
            this.groupboxDevInfo.Font = new System.Drawing.Font("Poppins", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupboxDevInfo.ForeColor = System.Drawing.Color.White;
            this.groupboxDevInfo.Location = new System.Drawing.Point(11, 227);
            this.groupboxDevInfo.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.groupboxDevInfo.Name = "groupboxDevInfo";
            this.groupboxDevInfo.Padding = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.groupboxDevInfo.Size = new System.Drawing.Size(447, 799);
            this.groupboxDevInfo.TabIndex = 114;
            this.groupboxDevInfo.TabStop = false;
            this.groupboxDevInfo.Text = "Device Information";
            this.groupboxDevInfo.Paint += new System.Windows.Forms.PaintEventHandler(this.groupBox_Paint);
            // 
            // pictureWarning
            // 
            this.pictureWarning.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureWarning.BackColor = System.Drawing.Color.Transparent;
            this.pictureWarning.BackgroundImage = global::ARMFormsCtlLibrary.Properties.Resources.warning;
            this.pictureWarning.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pictureWarning.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureWarning.InitialImage = null;
            this.pictureWarning.Location = new System.Drawing.Point(363, 38);
            this.pictureWarning.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.pictureWarning.Name = "pictureWarning";
            this.pictureWarning.Size = new System.Drawing.Size(36, 46);
            this.pictureWarning.TabIndex = 103;
            this.pictureWarning.TabStop = false;
            this.pictureWarning.Visible = false;
            this.pictureWarning.Click += new System.EventHandler(this.pictureWarning_Click);
            // 
            // pictureEditDeviceName
            // 
            this.pictureEditDeviceName.BackColor = System.Drawing.Color.Transparent;
            this.pictureEditDeviceName.BackgroundImage = global::ARMFormsCtlLibrary.Properties.Resources.edit1;
            this.pictureEditDeviceName.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pictureEditDeviceName.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureEditDeviceName.InitialImage = null;
            this.pictureEditDeviceName.Location = new System.Drawing.Point(237, 21);
            this.pictureEditDeviceName.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.pictureEditDeviceName.Name = "pictureEditDeviceName";
            this.pictureEditDeviceName.Size = new System.Drawing.Size(27, 36);
            this.pictureEditDeviceName.TabIndex = 91;
            this.pictureEditDeviceName.TabStop = false;
            this.pictureEditDeviceName.Click += new System.EventHandler(this.pictureEditDeviceName_Click);
            // 
            // pictureSynchClocks
            // 
            this.pictureSynchClocks.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.pictureSynchClocks.BackgroundImage = global::ARMFormsCtlLibrary.Properties.Resources.sync;
            this.pictureSynchClocks.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pictureSynchClocks.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureSynchClocks.InitialImage = null;
            this.pictureSynchClocks.Location = new System.Drawing.Point(237, 61);
            this.pictureSynchClocks.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.pictureSynchClocks.Name = "pictureSynchClocks";
            this.pictureSynchClocks.Size = new System.Drawing.Size(27, 36);
            this.pictureSynchClocks.TabIndex = 94;
            this.pictureSynchClocks.TabStop = false;
            this.pictureSynchClocks.Click += new System.EventHandler(this.pictureSynchClocks_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBox2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.progbarSingleData);
            this.groupBox2.Controls.Add(this.progbarAllDownload);
            this.groupBox2.Controls.Add(this.textStatus);
            this.groupBox2.Font = new System.Drawing.Font("Poppins", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox2.ForeColor = System.Drawing.Color.White;
            this.groupBox2.Location = new System.Drawing.Point(11, 53);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.groupBox2.Size = new System.Drawing.Size(448, 162);
            this.groupBox2.TabIndex = 112;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Device Status";
            this.groupBox2.Paint += new System.Windows.Forms.PaintEventHandler(this.groupBox_Paint);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Poppins", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(35, 28);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(61, 23);
            this.label2.TabIndex = 96;
            this.label2.Text = "STATUS";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Poppins", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(35, 55);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(77, 23);
            this.label1.TabIndex = 95;
            this.label1.Text = "PROGRESS";
            // 
            // progbarSingleData
            // 
            this.progbarSingleData.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progbarSingleData.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.progbarSingleData.ForeColor = System.Drawing.Color.Gold;
            this.progbarSingleData.Location = new System.Drawing.Point(39, 84);
            this.progbarSingleData.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.progbarSingleData.Name = "progbarSingleData";
            this.progbarSingleData.Size = new System.Drawing.Size(361, 17);
            this.progbarSingleData.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progbarSingleData.TabIndex = 63;
            // 
            // progbarAllDownload
            // 
            this.progbarAllDownload.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progbarAllDownload.BackColor = System.Drawing.Color.DarkGray;
            this.progbarAllDownload.ForeColor = System.Drawing.Color.FromArgb(128, 255, 255);
            this.progbarAllDownload.Location = new System.Drawing.Point(39, 110);
            this.progbarAllDownload.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.progbarAllDownload.Name = "progbarAllDownload";
            this.progbarAllDownload.Size = new System.Drawing.Size(361, 33);
            this.progbarAllDownload.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progbarAllDownload.TabIndex = 62;
            // 
            // CtlExtractCustom
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.textWorkingDir);
            this.Controls.Add(this.groupboxDevInfo);
            this.Controls.Add(this.groupBox2);
            this.Font = new System.Drawing.Font("Poppins", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.Name = "CtlExtractCustom";
            this.Size = new System.Drawing.Size(470, 1068);
            this.Load += new System.EventHandler(this.CtlExtract_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.CtlExtractCustom_Paint);
            ((System.ComponentModel.ISupportInitialize)(this.objLV)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.groupboxDevInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureWarning)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEditDeviceName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureSynchClocks)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    #endregion
    }
}
