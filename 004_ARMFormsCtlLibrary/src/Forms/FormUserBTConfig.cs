/*
 * Works through one BluetoothManager, created when the form is first shown. RefreshLists runs a
 * device scan and then a unit scan on the UI thread. It fills the in-range list from FoundDevices
 * and builds the paired list from BluetoothComports, which maps an address to a port. For each
 * address it reuses the caller's BTPairingInfo when one exists, then replaces the contents of
 * BTPairings with exactly these entries. Pair and Remove call the manager and rescan only on
 * success, and each list row carries its device or pairing in Tag for these handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ArmAPI.ArmCore;
using InTheHand.Net;
using InTheHand.Net.Sockets;

namespace ARMFormsCtlLibrary.Forms
{
    /// <summary>
    /// Bluetooth configuration: the units in range and the units paired, through
    /// BluetoothManager; pairs a unit in range and removes a paired one. BTPairings is kept to
    /// the paired units with their names and serial ports.
    /// </summary>
    public class FormUserBTConfig : Form
    {
        private Label lblInRange;
        private Label lblPaired;
        private ListView listInRange;
        private ListView listPaired;
        private ColumnHeader colRangeName;
        private ColumnHeader colRangeAddress;
        private ColumnHeader colPairedName;
        private ColumnHeader colPairedAddress;
        private ColumnHeader colPairedPort;
        private Button btnScan;
        private Button btnPair;
        private Button btnRemove;
        private Button btnClose;
        private Label lblStatus;

        /// <summary>
        /// Stays null until the form is shown; when the radio is inactive, the buttons that would
        /// use it are disabled.
        /// </summary>
        BluetoothManager btMgr;

        /// <summary>
        /// The caller's list, cleared and refilled in place so the caller's reference sees the
        /// result. When it is null, it is left alone and FindPairing finds nothing.
        /// </summary>
        public List<BTPairingInfo> BTPairings { get; set; }

        public FormUserBTConfig()
        {
            InitializeComponent();
        }

        private void FormUserBTConfig_Shown(object sender, EventArgs e)
        {
            btMgr = new BluetoothManager();
            if (!btMgr.IsActive)
            {
                lblStatus.Text = "Bluetooth is not available";
                // Close stays enabled, so the form can still be left; the lists stay empty.
                btnScan.Enabled = btnPair.Enabled = btnRemove.Enabled = false;
                return;
            }
            RefreshLists();
        }

        /// <summary>
        /// Scans for units in range and reads the paired ones with their ports, then brings
        /// BTPairings in line with the paired units.
        /// </summary>
        private void RefreshLists()
        {
            Cursor = Cursors.WaitCursor;
            lblStatus.Text = "Searching...";
            // Repaints the label now, because the scans below hold the UI thread and the text
            // would otherwise appear only after they finish.
            lblStatus.Refresh();

            btMgr.ScanDevicesInRangeSynch();
            listInRange.Items.Clear();
            foreach (BluetoothDeviceInfo dev in btMgr.FoundDevices)
            {
                ListViewItem item = new ListViewItem(dev.DeviceName);
                item.SubItems.Add(dev.DeviceAddress.ToString());
                // The device kept here is what btnPair_Click pairs.
                item.Tag = dev;
                listInRange.Items.Add(item);
            }

            // The paired rows come only from BluetoothComports after this scan; the device scan
            // above supplies names alone.
            btMgr.ScanArmInRangeSynch();
            List<BTPairingInfo> paired = new List<BTPairingInfo>();
            foreach (KeyValuePair<string, string> port in btMgr.BluetoothComports)
            {
                // A paired unit that is not in range keeps the name from its earlier entry, or
                // gets "" if it is new. Example: key "001122334455" with port "COM5", not found
                // and not known before, gives a row with an empty name, that address and COM5.
                BTPairingInfo info = FindPairing(port.Key) ?? new BTPairingInfo { Address = port.Key, DeviceName = "" };
                foreach (BluetoothDeviceInfo dev in btMgr.FoundDevices)
                {
                    // Addresses match as text, so a key counts only when it is written exactly as
                    // BluetoothAddress.ToString() writes it.
                    if (dev.DeviceAddress.ToString() == port.Key)
                        info.DeviceName = dev.DeviceName;
                }
                info.COMPort = port.Value;
                paired.Add(info);
            }

            listPaired.Items.Clear();
            foreach (BTPairingInfo info in paired)
            {
                ListViewItem item = new ListViewItem(info.DeviceName);
                item.SubItems.Add(info.Address);
                item.SubItems.Add(info.COMPort);
                item.Tag = info;
                listPaired.Items.Add(item);
            }
            if (BTPairings != null)
            {
                BTPairings.Clear();
                // Entries whose address is no longer in BluetoothComports drop out of BTPairings
                // here.
                BTPairings.AddRange(paired);
            }

            lblStatus.Text = listInRange.Items.Count + " in range, " + listPaired.Items.Count + " paired";
            Cursor = Cursors.Default;
        }

        private BTPairingInfo FindPairing(string address)
        {
            if (BTPairings == null)
                return null;
            // Returns the first entry whose address text is identical, or null.
            return BTPairings.Find(p => p.Address == address);
        }

        private void btnScan_Click(object sender, EventArgs e)
        {
            RefreshLists();
        }

        private void btnPair_Click(object sender, EventArgs e)
        {
            if (listInRange.SelectedItems.Count == 0)
                return;

            // MultiSelect is off, so the first selected row is the only one.
            BluetoothDeviceInfo dev = (BluetoothDeviceInfo)listInRange.SelectedItems[0].Tag;
            Cursor = Cursors.WaitCursor;
            // Pairing blocks the UI thread, which is why the wait cursor is set around it.
            bool paired = btMgr.PairDevice(dev);
            Cursor = Cursors.Default;
            if (!paired)
            {
                lblStatus.Text = "Unable to pair " + dev.DeviceName;
                return;
            }
            RefreshLists();
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            if (listPaired.SelectedItems.Count == 0)
                return;

            BTPairingInfo info = (BTPairingInfo)listPaired.SelectedItems[0].Tag;
            // The address text is matched back to the manager's own address objects. It is null
            // when the unit is no longer listed, and that is reported as unable to remove.
            BluetoothAddress address = btMgr.BluetoothAddresses.Find(a => a.ToString() == info.Address);
            if (address == null || !btMgr.RemoveDevice(address))
            {
                lblStatus.Text = "Unable to remove " + info.Address;
                return;
            }
            RefreshLists();
        }

        private void InitializeComponent()
        {
            this.lblInRange = new System.Windows.Forms.Label();
            this.lblPaired = new System.Windows.Forms.Label();
            this.listInRange = new System.Windows.Forms.ListView();
            this.listPaired = new System.Windows.Forms.ListView();
            this.colRangeName = new System.Windows.Forms.ColumnHeader();
            this.colRangeAddress = new System.Windows.Forms.ColumnHeader();
            this.colPairedName = new System.Windows.Forms.ColumnHeader();
            this.colPairedAddress = new System.Windows.Forms.ColumnHeader();
            this.colPairedPort = new System.Windows.Forms.ColumnHeader();
            this.btnScan = new System.Windows.Forms.Button();
            this.btnPair = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblInRange
            // 
            this.lblInRange.AutoSize = true;
            this.lblInRange.Font = new System.Drawing.Font("Poppins", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInRange.Location = new System.Drawing.Point(12, 12);
            this.lblInRange.Name = "lblInRange";
            this.lblInRange.Size = new System.Drawing.Size(140, 23);
            this.lblInRange.TabIndex = 0;
            this.lblInRange.Text = "UNITS IN RANGE";
            // 
            // colRangeName
            // 
            this.colRangeName.Text = "Name";
            this.colRangeName.Width = 180;
            // 
            // colRangeAddress
            // 
            this.colRangeAddress.Text = "Address";
            this.colRangeAddress.Width = 150;
            // 
            // listInRange
            // 
            this.listInRange.BackColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.listInRange.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colRangeName,
            this.colRangeAddress});
            this.listInRange.ForeColor = System.Drawing.Color.White;
            this.listInRange.FullRowSelect = true;
            this.listInRange.HideSelection = false;
            this.listInRange.Location = new System.Drawing.Point(16, 40);
            this.listInRange.MultiSelect = false;
            this.listInRange.Name = "listInRange";
            this.listInRange.Size = new System.Drawing.Size(440, 140);
            this.listInRange.TabIndex = 1;
            this.listInRange.View = System.Windows.Forms.View.Details;
            // 
            // btnScan
            // 
            this.btnScan.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnScan.Location = new System.Drawing.Point(466, 40);
            this.btnScan.Name = "btnScan";
            this.btnScan.Size = new System.Drawing.Size(95, 32);
            this.btnScan.TabIndex = 2;
            this.btnScan.Text = "Scan";
            this.btnScan.Click += new System.EventHandler(this.btnScan_Click);
            // 
            // btnPair
            // 
            this.btnPair.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPair.Location = new System.Drawing.Point(466, 82);
            this.btnPair.Name = "btnPair";
            this.btnPair.Size = new System.Drawing.Size(95, 32);
            this.btnPair.TabIndex = 3;
            this.btnPair.Text = "Pair";
            this.btnPair.Click += new System.EventHandler(this.btnPair_Click);
            // 
            // lblPaired
            // 
            this.lblPaired.AutoSize = true;
            this.lblPaired.Font = new System.Drawing.Font("Poppins", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPaired.Location = new System.Drawing.Point(12, 192);
            this.lblPaired.Name = "lblPaired";
            this.lblPaired.Size = new System.Drawing.Size(120, 23);
            this.lblPaired.TabIndex = 4;
            this.lblPaired.Text = "PAIRED UNITS";
            // 
            // colPairedName
            // 
            this.colPairedName.Text = "Name";
            this.colPairedName.Width = 180;
            // 
            // colPairedAddress
            // 
            this.colPairedAddress.Text = "Address";
            this.colPairedAddress.Width = 150;
            // 
            // colPairedPort
            // 
            this.colPairedPort.Text = "Port";
            this.colPairedPort.Width = 100;
            // 
            // listPaired
            // 
            this.listPaired.BackColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.listPaired.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colPairedName,
            this.colPairedAddress,
            this.colPairedPort});
            this.listPaired.ForeColor = System.Drawing.Color.White;
            this.listPaired.FullRowSelect = true;
            this.listPaired.HideSelection = false;
            this.listPaired.Location = new System.Drawing.Point(16, 220);
            this.listPaired.MultiSelect = false;
            this.listPaired.Name = "listPaired";
            this.listPaired.Size = new System.Drawing.Size(440, 140);
            this.listPaired.TabIndex = 5;
            this.listPaired.View = System.Windows.Forms.View.Details;
            // 
            // btnRemove
            // 
            this.btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRemove.Location = new System.Drawing.Point(466, 220);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(95, 32);
            this.btnRemove.TabIndex = 6;
            this.btnRemove.Text = "Remove";
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(12, 374);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(440, 32);
            this.lblStatus.TabIndex = 7;
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClose.Location = new System.Drawing.Point(466, 370);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(95, 32);
            this.btnClose.TabIndex = 8;
            this.btnClose.Text = "Close";
            // 
            // FormUserBTConfig
            // 
            this.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(576, 416);
            this.Controls.Add(this.lblInRange);
            this.Controls.Add(this.listInRange);
            this.Controls.Add(this.btnScan);
            this.Controls.Add(this.btnPair);
            this.Controls.Add(this.lblPaired);
            this.Controls.Add(this.listPaired);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnClose);
            this.Font = new System.Drawing.Font("Poppins", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.Color.White;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormUserBTConfig";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Bluetooth Configuration";
            this.Shown += new System.EventHandler(this.FormUserBTConfig_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
