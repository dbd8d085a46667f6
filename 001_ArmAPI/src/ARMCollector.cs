/*
 * Finds serial ports that lead to the unit over USB or Bluetooth, connects to one, keeps the link
 * checked and downloads its configuration, log and history into files. StartCollection hooks two
 * timers: the port search fills connections, probes each entry and, while AutoConnect1stPort
 * holds, connects to the first entry that answers. The keep-alive check then pings and queries the
 * unit and drops the link when a query fails. RetrieveData runs the download on its own thread.
 * The connected and retrievingdata flags are shared by the timer threads, the download thread and
 * callers. Progress and results go out through single-handler events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Management;
using System.Threading;
using System.IO.Ports;
using System.Timers;

using InTheHand.Net;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;

using Communication;

using ArmAPI.ArmCore;

using ArmAPI.CollectEngine;

namespace ArmAPI
{
    /// <summary>
    /// Owns one device object for the live link (currentARM) and a second one (tempDevice) used
    /// only to probe ports, so probing never touches the open connection.
    /// </summary>
    public class ARMCollector
    {
        /// <summary>
        /// Kinds of failure recorded in LastError; none is the only value SetLastError treats as
        /// success.
        /// </summary>
        public enum CollectorErrors
        {
            none = 0,
            lostconnection,
            comportopenfail,
            configfail,
            logfail,
            historyfail,
            disconnect,
            cmdfailed,
            nullarmdevice,
            failedbaudchange,
            failedrestorebaud
        }
        public delegate void UpdateConnectionInfo();
        public delegate void UpdateDeviceDetected(ARMConnectionInfo info);
        public delegate void UpdateDeviceConnected(ARMConnectionInfo info);
        public delegate void UpdateDeviceDisconnected();
        public delegate void UpdateFileProgress(int progress);
        public delegate void UpdateDownloadProgress(int progress);
        public delegate void UpdateConfigFileCompleted(string filename);
        public delegate void UpdateLogFileCompleted(string filename);
        public delegate void UpdateHistoryFileCompleted(string filename);
        public delegate void UpdateRetrievalStarted();

        /// <summary>
        /// The auto-connect loop counts tries in con next to i and breaks once con passes this
        /// value, so at most list entries 0 to 3 are tried.
        /// </summary>
        private const int MAX_DEVICES_TO_TRY = 3;

        private ARMDevice currentARM = new ARMDevice();
        private ARMConnectionInfo currentInfo;

        /// <summary>
        /// Probe-only device used by TryConnectedDevice; it is opened and released for each port
        /// checked.
        /// </summary>
        private ARMDevice tempDevice = new ARMDevice();

        private BluetoothManager btMgr = new BluetoothManager();
        private ARMCommonUtils.ConfigManager cfgMgr = new ARMCommonUtils.ConfigManager();

        /// <summary>
        /// Set only after a port opens and the module info has been read, and cleared first thing
        /// in DisconnectDevice, so the keep-alive timer stops pinging at once.
        /// </summary>
        private bool connected;
        /// <summary>
        /// True while the download thread runs; RetrieveData refuses a second start while it is
        /// set.
        /// </summary>
        private bool retrievingdata;

        private System.Timers.Timer timerFindPorts;
        private System.Timers.Timer timerKeepAndCheckAlive;
        /// <summary>
        /// Bare port names (such as "COM7") from the last search, without the " [USB]" or "
        /// [Bluetooth]" suffix the returned display list carries.
        /// </summary>
        private List<String> cleanCOMPorts = new List<String>();
        private Thread threadRetrieveData;

        public UpdateConnectionInfo updateConnectionInfo;
        public UpdateDeviceDetected updateDevDet;
        public UpdateDeviceConnected updateDevConn;
        public UpdateDeviceDisconnected updateDevDis;
        public UpdateFileProgress updateFileProgress;
        public UpdateDownloadProgress updateProgress;
        public UpdateConfigFileCompleted updateCfgDone;
        public UpdateLogFileCompleted updateLogDone;
        public UpdateHistoryFileCompleted updateHistoryDone;
        public UpdateRetrievalStarted updateRetrievalStarted;

        public int KeepAliveUpdateRatems { get; set; }
        public int FindPortsUpdateRatems { get; set; }

        public bool IsConnected { get { return connected; } }

        public bool AutoCollectData { get; set; }

        public bool AutoConnect1stPort { get; set; }

        /// <summary>
        /// Replaced as a whole by each port search, so a caller holding the old list keeps a stable
        /// copy.
        /// </summary>
        public List<ARMConnectionInfo> Connections { get { return connections; } }

        private List<ARMConnectionInfo> connections = new List<ARMConnectionInfo>();

        public CollectorErrors LastError { get; set; }

        public ARMDevice Device { get { return currentARM; } }

        public string WorkingDirectory { get; set; }

        public bool LogCollected { get; set; }
        public bool HistoryCollected { get; set; }

        /////////////////////////////////////////////////////////

        public ARMCollector()
        {
            // The timers get their intervals here, but their handlers are attached only in
            // StartCollection, so nothing runs before that call.
            currentARM = new ARMDevice();
            currentInfo = null;
            LastError = CollectorErrors.none;

            timerFindPorts = new System.Timers.Timer(5000);
            timerKeepAndCheckAlive = new System.Timers.Timer(10000);

            AutoConnect1stPort = true;

            connected = false;
            retrievingdata = false;

            LogCollected = false;
            HistoryCollected = false;

            // Forwards the device's 0 to 100 progress to OnUpdateFileProgress subscribers.
            currentARM.EnableProgressUpdates = true;
            currentARM.OnUpdateProgress += CurrentARM_OnUpdateProgress;
            currentARM.SetConfigManager(cfgMgr);
        }

        private void CurrentARM_OnUpdateProgress(int prog0to100)
        {
            SendUpdateFileProgress(prog0to100);
        }

        public void Initialize()
        {
        }

        public void EnableDebug(bool enable, string debugFile)
        {
            if (currentARM == null) return;
            currentARM.EnableCommLogging(enable, debugFile);
        }

        public bool Ping()
        {
            if (currentARM == null) return false;
            return currentARM.Ping();
        }

        /// <summary>
        /// Records the error and returns true only for none, so "return SetLastError(x)" both
        /// stores a failure and yields false.
        /// </summary>
        private bool SetLastError(CollectorErrors error)
        {
            LastError = error;
            return (error == CollectorErrors.none) ? true : false;

        }

        /// <summary>
        /// Keep-alive pass on a timer thread. The timer is disabled on entry and re-enabled only
        /// after a clean ping, serial read and version read, so passes never overlap and checking
        /// ends by itself once the link is found dead or no longer connected.
        /// </summary>
        private void TimerKeepAndCheckAlive_Elapsed(object sender, ElapsedEventArgs e)
        {
            timerKeepAndCheckAlive.Enabled = false;
            if (connected && currentARM != null)
            {
                // ping the device
                if (!currentARM.Ping())
                {
                    // A failed ping is treated as lost contact: any download is asked to stop, the
                    // port is closed and the disconnected event fires, without the baud restore
                    // DisconnectDevice would send.
                    timerKeepAndCheckAlive.Stop();

                    // cancel possible retrieval
                    CancelDataRetrieval();

                    currentARM.ClosePort();
                    connected = false;

                    SendUpdateDeviceDisconnected();
                }
                else
                {
                    string version, serial;
                    // Answering a ping is not enough: serial and version must also be readable, or
                    // the link is dropped in the same way.
                    if (!currentARM.GetSerialNumber(out serial) || !currentARM.GetSoftwareVersion(out version))
                    {
                        timerKeepAndCheckAlive.Stop();

                        // cancel possible retrieval
                        CancelDataRetrieval();

                        currentARM.ClosePort();
                        connected = false;

                        SendUpdateDeviceDisconnected();
                    }
                    else
                    {
                        timerKeepAndCheckAlive.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Runs a search at once on the caller's thread. It does nothing while the timer is
        /// disabled, which covers both a stopped collector and a search already in progress.
        /// </summary>
        public void ManualFindPorts()
        {
            if (!timerFindPorts.Enabled) return;

            TimerFindPorts_Elapsed(this, null);
        }

        /// <summary>
        /// Port search pass. The timer is disabled on entry and re-armed at 5000 ms when done,
        /// because StartCollection sets AutoReset to false, so a slow WMI or Bluetooth scan never
        /// overlaps the next one.
        /// </summary>
        private void TimerFindPorts_Elapsed(object sender, ElapsedEventArgs e)
        {
            timerFindPorts.Enabled = false;

            List<String> currentComports = FindPorts();
            if (currentComports.Count > 0)
            {
                // Every found entry is probed for baud rate, serial and name before listeners are
                // told the list changed.
                CollectConnectedDeviceInfo();
                SendUpdateConnectionInfo();

                if (!connected && connections.Count > 0 && AutoConnect1stPort)
                {
                    int con = 0;
                    for (int i = 0; i < connections.Count; i++, con++)
                    {
                        if (con > MAX_DEVICES_TO_TRY) break;

                        currentInfo = connections[i];
                        if (ConnectToDevice(currentInfo))
                        {
                            // After the first success, auto-connect is switched off, so a later
                            // disconnect does not make the search reconnect by itself.
                            AutoConnect1stPort = false;
                            break;
                        }
                    }
                }
            }

            timerFindPorts.Interval = 5000;
            timerFindPorts.Enabled = true;
        }

        /// <summary>
        /// The first search fires after 1000 ms; later ones come every 5000 ms. The keep-alive
        /// timer is only hooked here and started by ConnectToDevice.
        /// </summary>
        public bool StartCollection()
        {
            timerFindPorts.Elapsed += TimerFindPorts_Elapsed;
            timerKeepAndCheckAlive.Elapsed += TimerKeepAndCheckAlive_Elapsed;

            timerFindPorts.AutoReset = false;
            timerFindPorts.Interval = 1000;
            timerFindPorts.Start();

            return true;
        }

        public bool StopCollection()
        {
            if (timerFindPorts != null)
                timerFindPorts.Stop();

            if (timerKeepAndCheckAlive != null)
                timerKeepAndCheckAlive.Stop();

            // A search or check that is running re-arms its timer when it ends; without their
            // handlers the timers then do nothing, so the stopped collector probes no more ports.
            timerFindPorts.Elapsed -= TimerFindPorts_Elapsed;
            timerKeepAndCheckAlive.Elapsed -= TimerKeepAndCheckAlive_Elapsed;

            // Aborted between two commands, under the device's command lock: aborted while it
            // waited for a reply, that reply would come in as the answer to the disconnect's
            // first command.
            if (threadRetrieveData != null && threadRetrieveData.IsAlive)
                lock (currentARM)
                    threadRetrieveData.Abort();
            // The aborted thread cannot clear the flag itself, so the next download could not start.
            retrievingdata = false;

            DisconnectDevice();

            return true;
        }

        /// <summary>
        /// Connects by port name. If that port is already the live one it returns true without
        /// reconnecting; otherwise it looks the name up in the last search result and returns
        /// false, leaving LastError unchanged, when it is not listed.
        /// </summary>
        public bool ConnectToDevice(string comport)
        {
            if (connected)
            {
                if (comport == currentInfo.COMPort)
                    return true;
            }

            foreach (ARMConnectionInfo info in connections)
            {
                if (info.COMPort == comport)
                    return ConnectToDevice(info);
            }

            return false;
        }

        /// <summary>
        /// Connect sequence: drop any current link, probe the baud rate the unit answers at, open
        /// the port at that rate, read module info, then switch USB links to the fast rate.
        /// connInfo becomes currentInfo, so every rate written below updates the caller's object
        /// too.
        /// </summary>
        public bool ConnectToDevice(ARMConnectionInfo connInfo)
        {
            if (currentARM == null)
                return SetLastError(CollectorErrors.nullarmdevice);

            // The unit connected now is released with its own connection info before the new one
            // is taken.
            if (connected)
                DisconnectDevice();
            currentInfo = connInfo;

            // A negative probe result (-999) means the port would not open or the unit did not
            // answer; this returns false without setting LastError.
            connInfo.BaudRate = FindBaudRate();
            if (connInfo.BaudRate < 0)
                return false;

            if (!currentARM.ConnectToDevice(currentInfo.COMPort, currentInfo.BaudRate, currentInfo.IsBluetooth))
                return SetLastError(CollectorErrors.comportopenfail);

            // A failed module read still leaves the link up; only the serial number is not copied
            // and LastError holds cmdfailed.
            if (GetModuleInfo())
                connInfo.SerialNumber = currentARM.ArmSerialNumber;

            connected = true;

            int baud = CONSTANTS.BAUD_RATE_576000;

            // For Bluetooth the recorded rate is set to the target first, so the comparison below
            // is false and no rate-change command is sent.
            if(connInfo.IsBluetooth)
            {
                baud = CONSTANTS.BAUD_RATE_115200;
                currentInfo.BaudRate = CONSTANTS.BAUD_RATE_115200;
            }

            if(currentInfo.BaudRate != baud)
            {
                if (!currentARM.SetBaudrate(baud))
                {
                    // connected is already true here, so DisconnectDevice runs in full and tries
                    // to put the unit back at 19200 before failedbaudchange is recorded.
                    DisconnectDevice();
                    return SetLastError(CollectorErrors.failedbaudchange);
                }
                currentInfo.BaudRate = baud;

            }

            timerKeepAndCheckAlive.Start();
            SendUpdateDeviceConnected(currentInfo);

            return true;
        }

        /// <summary>
        /// Returns false when nothing is connected. For USB it first commands the unit back to
        /// 19200 and reopens the port at that rate, the rate FindBaudRate and TryConnectedDevice
        /// open at, before releasing the device; Bluetooth links skip the rate change. Any
        /// exception is turned into the disconnect error and a cleanup.
        /// </summary>
        public bool DisconnectDevice()
        {
            if (!connected) return false;

            try
            {
                connected = false;

                if (!currentInfo.IsBluetooth)
                {
                    if (!currentARM.SetBaudrate(CONSTANTS.BAUD_RATE_19200))
                    {
                        currentARM.CleanupFailedConnection();
                        return SetLastError(CollectorErrors.failedrestorebaud);
                    }
                    currentInfo.BaudRate = CONSTANTS.BAUD_RATE_19200;

                    // close old and reopen
                    if (!currentARM.ConnectToDevice(currentInfo.COMPort, currentInfo.BaudRate, currentInfo.IsBluetooth))
                    {
                        currentARM.CleanupFailedConnection();
                        return SetLastError(CollectorErrors.comportopenfail);
                    }
                }

                if (currentARM != null)
                {
                    if(currentARM.IsConnected)
                        currentARM.FreeDevice();
                }
            }
            catch (Exception)
            {
                LastError = CollectorErrors.disconnect;

                if (currentARM != null)
                    currentARM.CleanupFailedConnection();

                return false;
            }
            return true;
        }

        /// <summary>
        /// Starts the download thread and returns at once; the results come back through the
        /// config, log and history events. It returns false when no unit is connected or a download
        /// already runs.
        /// </summary>
        public bool RetrieveData()
        {
            if (!connected || retrievingdata)
                return false;

            LogCollected = false;
            HistoryCollected = false;

            retrievingdata = true;

            threadRetrieveData = new Thread(DataRetrievalThread);
            threadRetrieveData.Start();

            return true;
        }

        /// <summary>
        /// Only sets the device's CancelRetrieve flag; returns false when no download is in
        /// progress.
        /// </summary>
        public bool CancelDataRetrieval()
        {
            if (!connected || !retrievingdata)
                return false;

            currentARM.CancelRetrieve = true;

            return true;
        }

        /// <summary>
        /// Runs on its own thread. Steps, in order: config file, log pointers and log, history
        /// pointer and history, each reported through its event. A failed config still goes on,
        /// reporting an empty name; a failed log stops before history is read. retrievingdata is
        /// cleared on every exit.
        /// </summary>
        private void DataRetrievalThread()
        {
            string serial = Device.ArmSerialNumber;
            DateTime dt = DateTime.Now;

            // The fallback is stored back into WorkingDirectory, so it also holds for later
            // downloads.
            if (WorkingDirectory == "" || WorkingDirectory == null)
                WorkingDirectory = @"c:\acc\logs";

            string dir = Path.Combine(WorkingDirectory, "ACC", "Logs", serial);
            if(!Directory.Exists(dir))
            {
                try
                {
                    Directory.CreateDirectory(dir);
                }
                catch
                {
                    // A folder that cannot be created ends the session: the link is dropped and
                    // the disconnected event fires.
                    retrievingdata = false;
                    DisconnectDevice();

                    SendUpdateDeviceDisconnected();
                    return;
                }
            }

            SendUpdateRetrievalStarted();

            // Base name is serial_yyyyMMdd_HHmmss inside the serial's folder; the three files
            // share it and add .rmc, .rml and .rmh.
            string filename = Path.Combine(dir, serial + "_" + dt.ToString("yyyyMMdd") + "_" + dt.ToString("HHmmss"));
            bool succ = currentARM.CreateConfigFile(filename+".rmc", false);
            string conffile = "";
            if (succ) conffile = currentARM.RmcFilename;

            SendUpdateConfigFileCompleted(conffile);

            currentARM.GetLogWritePointer();
            currentARM.GetReadPointer();

            succ = currentARM.GetLog(filename + ".rml");
            if(!succ)
            {
                LogCollected = false;
                retrievingdata = false;
                SendUpdateLogFileCompleted("");
                return;
            }

            LogCollected = true;
            SendUpdateLogFileCompleted(currentARM.RmlFilename);

            currentARM.GetHistoryWritePointer();
            succ = currentARM.GetHistory(filename + ".rmh");
            if (!succ)
            {
                HistoryCollected = false;
                retrievingdata = false;
                SendUpdateHistoryFileCompleted("");
                return;
            }

            HistoryCollected = true;
            SendUpdateHistoryFileCompleted(currentARM.RmhFilename);

            retrievingdata = false;
        }

        /////////////////////////////////////////////

        public event UpdateConnectionInfo OnUpdateConnectionInfoChanged
        {
            // A handler is added only while none is set, so each event holds at most one
            // subscriber and later adds are ignored until it is removed. The same rule applies to
            // every event below.
            add
            {
                if (updateConnectionInfo == null)
                    updateConnectionInfo += value;

            }
            remove
            {
                this.updateConnectionInfo -= value;
            }
        }

        /// <summary>
        /// Raised after each search that finds ports, once the found entries have been probed.
        /// </summary>
        private void SendUpdateConnectionInfo()
        {
            if (updateConnectionInfo != null) updateConnectionInfo();
        }

        public event UpdateDeviceDetected OnUpdateDeviceDetected
        {
            add
            {
                if (updateDevDet == null)
                    updateDevDet += value;

            }
            remove
            {
                this.updateDevDet -= value;
            }
        }

        private void SendUpdateDeviceDetected(ARMConnectionInfo info)
        {
            if (updateDevDet != null) updateDevDet(info);
        }


        public event UpdateDeviceConnected OnUpdateDeviceConnected
        {
            add
            {
                if (updateDevConn == null)
                    updateDevConn += value;

            }
            remove
            {
                this.updateDevConn -= value;
            }
        }

        private void SendUpdateDeviceConnected(ARMConnectionInfo info)
        {
            if (updateDevConn != null) updateDevConn(info);
        }


        public event UpdateDeviceDisconnected OnUpdateDeviceDisconnected
        {
            add
            {
                if (updateDevDis == null)
                    updateDevDis += value;

            }
            remove
            {
                this.updateDevDis -= value;
            }
        }

        private void SendUpdateDeviceDisconnected()
        {
            if (updateDevDis != null) updateDevDis();
        }

        public event UpdateFileProgress OnUpdateFileProgress
        {
            add
            {
                if (updateFileProgress == null)
                    updateFileProgress += value;

            }
            remove
            {
                this.updateFileProgress -= value;
            }
        }

        private void SendUpdateFileProgress(int progress)
        {
            if (updateFileProgress != null) updateFileProgress(progress);
        }

        public event UpdateDownloadProgress OnUpdateDownloadProgress
        {
            add
            {
                if (updateProgress == null)
                    updateProgress += value;

            }
            remove
            {
                this.updateProgress -= value;
            }
        }

        private void SendUpdateDownloadProgress(int progress)
        {
            if (updateProgress != null) updateProgress(progress);
        }

        public event UpdateConfigFileCompleted OnUpdateConfigFileCompleted
        {
            add
            {
                if (updateCfgDone == null)
                    updateCfgDone += value;

            }
            remove
            {
                this.updateCfgDone -= value;
            }
        }

        private void SendUpdateConfigFileCompleted(string filename)
        {
            if (updateCfgDone != null) updateCfgDone(filename);
        }

        public event UpdateLogFileCompleted OnUpdateLogFileCompleted
        {
            add
            {
                if (updateLogDone == null)
                    updateLogDone += value;

            }
            remove
            {
                this.updateLogDone -= value;
            }
        }

        private void SendUpdateLogFileCompleted(string filename)
        {
            if (updateLogDone != null) updateLogDone(filename);
        }

        public event UpdateHistoryFileCompleted OnUpdateHistoryFileCompleted
        {
            add
            {
                if (updateHistoryDone == null)
                    updateHistoryDone += value;

            }
            remove
            {
                this.updateHistoryDone -= value;
            }
        }

        private void SendUpdateHistoryFileCompleted(string filename)
        {
            if (updateHistoryDone != null) updateHistoryDone(filename);
        }

        public event UpdateRetrievalStarted OnUpdateRetrievalStarted
        {
            add
            {
                if (updateRetrievalStarted == null)
                    updateRetrievalStarted += value;

            }
            remove
            {
                this.updateRetrievalStarted -= value;
            }
        }

        private void SendUpdateRetrievalStarted()
        {
            if (updateRetrievalStarted != null) updateRetrievalStarted();
        }

        #region PRIVATE FUNCTIONS

        private void EnumerateDevices()
        {
            foreach (ARMConnectionInfo info in connections)
            {

            }
        }

        /// <summary>
        /// Fills connInfo with baud rate, serial and name by opening its port with tempDevice. The
        /// port of the live link is not reopened; its details are copied from currentInfo instead.
        /// A port that opens but whose serial cannot be read ends in CleanupFailedConnection and
        /// returns that call's result.
        /// </summary>
        private bool TryConnectedDevice(ARMConnectionInfo connInfo)
        {
            if (tempDevice == null || connInfo == null) return false;

            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();


            if (connected)
            {
                if (connInfo.COMPort == currentInfo.COMPort)
                {
                    connInfo.COMPort = currentInfo.COMPort;
                    connInfo.BaudRate = currentInfo.BaudRate;
                    connInfo.DeviceName = currentInfo.DeviceName;
                    connInfo.SerialNumber = currentInfo.SerialNumber;

                    stopwatch.Stop();
                    return true;
                }
            }

            int baudrate = -999;

            // Probing always starts at 19200, the rate DisconnectDevice leaves USB units at.
            if (!tempDevice.InitSerial(connInfo.COMPort, CONSTANTS.BAUD_RATE_19200, false)) return false;
            baudrate = tempDevice.FindDeviceBaudRate();

            connInfo.BaudRate = baudrate;
            // A failed probe releases the port and the unit, so a later connection can open it.
            if (connInfo.BaudRate < 0)
                return tempDevice.CleanupFailedConnection();

            if (!tempDevice.ConnectToDevice(connInfo.COMPort, connInfo.BaudRate, connInfo.IsBluetooth)) return false;

            string serial = "";
            if (tempDevice.GetSerialNumber(out serial))
                connInfo.SerialNumber = serial;
            else { stopwatch.Stop(); return tempDevice.CleanupFailedConnection(); }

            // The name is taken from the device's DeviceName property; the out value only signals
            // that the read worked, and a failed read leaves the name empty.
            if (tempDevice.GetDeviceName(out serial))
                connInfo.DeviceName = tempDevice.DeviceName;
            else
                connInfo.DeviceName = "";

            // The probed unit is released so a later ConnectToDevice can open the same port.
            tempDevice.FreeDevice();

            stopwatch.Stop();
            return true;
        }

        /// <summary>
        /// Probes every found entry; single results are ignored and it returns false only when the
        /// list is empty.
        /// </summary>
        private bool CollectConnectedDeviceInfo()
        {
            if (connections.Count <= 0) return false;

            foreach(ARMConnectionInfo info in connections)
                TryConnectedDevice(info);

            return true;
        }

        /// <summary>
        /// Opens the current port at 19200, asks the device for its rate and closes the port again,
        /// so ConnectToDevice can reopen it at the found rate. Returns -999 when there is no
        /// current entry or the port will not open, and stores the result in currentInfo.
        /// </summary>
        private int FindBaudRate()
        {
            int baud = -999;

            if (currentInfo == null || currentARM == null) return baud;

            string port = currentInfo.COMPort;

            if (!currentARM.InitSerial(port, CONSTANTS.BAUD_RATE_19200, false)) return baud;
            baud = currentARM.FindDeviceBaudRate();
            currentARM.ClosePort();

            currentInfo.BaudRate = baud;

            return baud;
        }

        /// <summary>
        /// Builds the port list from two sources: Windows PnP entities whose caption contains the
        /// device tag followed by "(COM" (USB) and the Bluetooth manager's ports for units in
        /// range. Returns display strings with a type suffix and refills cleanCOMPorts and
        /// connections from the same pass.
        /// </summary>
        private List<string> FindPorts()
        {
            List<string> comList = new List<string>();
            // Built apart and swapped in whole at the end, so a reader on another thread never
            // sees the list empty or half built, nor changed while it enumerates it.
            List<ARMConnectionInfo> found = new List<ARMConnectionInfo>();

            cleanCOMPorts.Clear();

            ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2",
                "Select * FROM WIN32_PnPEntity"
                );

            foreach (ManagementObject queryObj in searcher.Get())
            {
                if (queryObj["Caption"] != null)
                {
                    if (queryObj["Caption"].ToString().Contains("RMU-1000 (COM"))
                    {
                        string com = (string)queryObj["Caption"];
                        // Example: for a caption ending "(COM7)", the first Substring leaves
                        // "(COM7)", ")" is at index 5 and Substring(1, 4) gives "COM7".
                        int i = com.IndexOf("(COM");
                        if (i != -1)
                        {
                            com = com.Substring(i);
                            i = com.IndexOf(")");
                            com = com.Substring(1, i - 1);
                            comList.Add(com + " [USB]");
                            cleanCOMPorts.Add(com);

                            ARMConnectionInfo info = new ARMConnectionInfo();
                            info.COMPort = com;
                            info.ConnectionType = ARMConnectionInfo.CommType.usb;
                            found.Add(info);
                        }
                    }
                }
            }
            searcher.Dispose();


            // Each Bluetooth entry maps an identifier (kept in BTIdentification) to its COM port
            // name.
            if (btMgr.ScanArmInRangeSynch())
            {
                foreach (KeyValuePair<string, string> item in btMgr.BluetoothComports)
                {
                    ARMConnectionInfo info = new ARMConnectionInfo();
                    info.COMPort = item.Value;
                    info.ConnectionType = ARMConnectionInfo.CommType.bluetooth;
                    info.BTIdentification = item.Key;
                    found.Add(info);

                    comList.Add(item.Value + " [Bluetooth]");
                    cleanCOMPorts.Add(item.Value);
                }
            }
            connections = found;

            return comList;
        }

        /// <summary>
        /// Reads serial, software version, device name, battery, motor config, tally, boot version,
        /// protocol and clock in that order and stops at the first failed command with cmdfailed.
        /// The name read is not checked. Of the values read, only the software version is kept
        /// here, handed to cfgMgr.
        /// </summary>
        private bool GetModuleInfo()
        {
            string serial, sw, fw, name;
            int strokesLimit;

            if (!currentARM.GetSerialNumber(out serial)) return SetLastError(CollectorErrors.cmdfailed);
            if (!currentARM.GetSoftwareVersion(out sw)) return SetLastError(CollectorErrors.cmdfailed);
            cfgMgr.SetVersion(sw);
            currentARM.GetDeviceName(out name);

            int battSerNum, battCharge;
            string battExpiration;
            if (!currentARM.GetBatteryInfo(out battSerNum, out battCharge, out battExpiration)) return SetLastError(CollectorErrors.cmdfailed);
            if (!currentARM.GetMotorConfig(out strokesLimit)) return SetLastError(CollectorErrors.cmdfailed);
            int tally;
            if (!currentARM.GetMotorTally(out tally)) return SetLastError(CollectorErrors.cmdfailed);
            if (!currentARM.GetBootVersion(out fw)) return SetLastError(CollectorErrors.cmdfailed);
            int compressPerMin, compressDepth, nextMaint;
            if (!currentARM.GetARMProtocol(out compressPerMin, out compressDepth, out nextMaint)) return SetLastError(CollectorErrors.cmdfailed);

            string time;
            if (!currentARM.GetDateTime(out time)) return SetLastError(CollectorErrors.cmdfailed);

            return SetLastError(CollectorErrors.none);
        }

        #endregion


    }

}
