using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Threading;

using ArmAPI.ArmCore;
using Communication;
using ARMCommonUtils;
using System.IO;
using ARMCommonUtils.Configuration;

namespace ArmAPI.ArmCore
{
    /// <summary>
    /// Handles primary markers commands and if they are successful or not
    /// </summary>
    
    public class ARMDevice
    {

        protected enum ARMCmdIndex
        {
            /// <summary>
            /// Unknown and Idle are negative so CommandHandler can reject them before indexing
            /// listCommands; every other value is a position in that list.
            /// </summary>
            Unknown = -999,
            Idle = -1,
            /// <summary>
            /// Each value from Ping to WriteLogPointer must equal the position at which
            /// InitCmdHandlers adds that handler. Reordering either side makes the casts there
            /// throw or pick the wrong handler.
            /// </summary>
            Ping = 0,
            Session = 1,
            BatteryConfig = 2,
            BaudRate = 3,
            BootVersion = 4,
            Config = 5,
            DateTime = 6,
            EndRetrieveHistory = 7,
            EndRetrieveLog = 8,
            Mode = 9,
            MotorConfig = 10,
            MotorTally = 11,
            Protocol = 12,
            ReadDataBlock = 13,
            ReadPointer = 14,
            SerialNumber = 15,
            Stream = 16,
            StartRetrieveHistory = 17,
            StartRetrieveLog = 18,
            SWVersion = 19,
            WriteHistoryPointer = 20,
            WriteLogPointer = 21,
            /// <summary>
            /// USBUpdate through EraseLog have no handler in listCommands, so passing them to
            /// CommandHandler indexes past the end of the list and throws.
            /// </summary>
            USBUpdate = 22,
            DldFlash = 23,
            WriteDataBlock = 24,
            USBUpdateModule = 25,
            ARMTest = 26,
            ReadProgFromFlash = 27,
            RemoteKeyPress = 28,
            EraseHistory = 29,
            EraseLog = 30
        }

        #region commands
        /// <summary>
        /// Indexed by ARMCmdIndex, so the order of entries is part of the contract with the enum.
        /// </summary>
        protected List<ARMCmdHandler> listCommands = new List<ARMCmdHandler>();

        // Individual commands
        protected ARMCmdPing cmdPing;
        protected ARMCmdSession cmdSession;
        protected ARMCmdReadDataBlock cmdData;
        protected ARMCmdBatteryConfig cmdBattCfg;
        protected ARMCmdBaudRate cmdBaud;
        protected ARMCmdBootVersion cmdBootVersion;
        protected ARMCmdConfig cmdConfig;
        protected ARMCmdSWVersion cmdSWVersion;
        protected ARMCmdDateTime cmdDateTime;
        protected ARMCmdMode cmdMode;
        protected ARMCmdProtocol cmdProtocol;
        protected ARMCmdMotorConfig cmdMotorConfig;
        protected ARMCmdMotorTally cmdTally;
        protected ARMCmdReadPointer cmdReadPtr;
        protected ARMCmdSerialNumber cmdSerNum;
        protected ARMCmdStream cmdStream;
        protected ARMCmdWriteHistoryPointer cmdWriteHistPtr;
        protected ARMCmdWriteLogPointer cmdWriteLogPtr;

        #endregion
        /***********************************************/
        #region Temp class variables
        protected string lastError = "";
        protected bool timeoutReadWrite = false;
        protected bool connected = false;
        protected string currCOMPort = "";
        protected Stopwatch timeout = new Stopwatch();
        protected int currBaudRate = CONSTANTS.BAUD_RATE_19200;
        public Comm serialPort;
        protected string Version = "";
        protected string SerNum = "";
        protected ConfigManager cfgMgr;
        protected ArmConfigFile currCfgFile;

        private string appBuildDate = "";
        #endregion

        #region CRC Checking
        protected CRC oCRC = new CRC();
        #endregion CRC Checking

        #region constructor

        /// <summary>
        /// Construcs an ARMDevice
        /// </summary>
        public ARMDevice()
        {
            // This constructor leaves serialPort null; InitSerial or ConnectToDevice must run
            // before any command is sent, and COMPort throws until then.
            IsInSession = false;
            IsInMaintMode = false;
            // Streaming is assumed on until DisableStreaming succeeds, so cleanup knows to
            // re-enable it.
            IsStreaming = true;
            connected = false;

            // The config manager is created before SetVersion, which forwards the version to it.
            cfgMgr = new ConfigManager();
            SetVersion("1.00");
            InitCmdHandlers();
            RmlFilename = RmhFilename = RmcFilename = "";
            currCfgFile = new ArmConfigFile();
        }

        public void SetConfigManager(ConfigManager mgr)
        {
            cfgMgr = mgr;

            // Pushes the shared manager into every handler so they stop using the private
            // instances each one made in its own constructor.
            foreach (ARMCmdHandler cmd in listCommands)
                cmd.SetConfigManager(mgr);

        }
        public void SetVersion(string ver)
        {
            Version = ver;
            cfgMgr.SetVersion(ver);
        }

        /// <summary>
        /// Constructs an ARMDevice and opens the Comm port
        /// </summary>
        /// <param name="comportName">String that specifies the comm name to open (ex. COM1)</param>
        public ARMDevice(string comportName, bool bluetooth = false)
        {
            IsInSession = false;
            IsInMaintMode = false;
            IsStreaming = true;
            connected = false;
            // Only this constructor turns progress updates on; the parameterless one leaves them
            // false, so SendUpdateProgress stays silent until the property is set.
            EnableProgressUpdates = true;


            // The config manager and config file are created as in the parameterless constructor,
            // so SetVersion, GetSoftwareVersion and the history and log methods work here too.
            cfgMgr = new ConfigManager();
            InitCmdHandlers();
            currCfgFile = new ArmConfigFile();

            // The port opens at 19200 regardless of the device's current rate; FindDeviceBaudRate
            // can locate the real rate.
            serialPort = new Comm(comportName, CONSTANTS.BAUD_RATE_19200);
            connected = serialPort.IsOpen();
            foreach (ARMCmdHandler cmd in listCommands)
                cmd.SetSerialPort(serialPort);
        }

        protected void InitCmdHandlers()
        {
            // Cleared first so a second call does not append duplicates and shift every index.
            listCommands.Clear();

            // The add order must match ARMCmdIndex values 0 to 21, because the typed fields below
            // are fetched by those values.
            listCommands.Add(new ARMCmdPing());
            listCommands.Add(new ARMCmdSession());
            listCommands.Add(new ARMCmdBatteryConfig());
            listCommands.Add(new ARMCmdBaudRate());
            listCommands.Add(new ARMCmdBootVersion());
            listCommands.Add(new ARMCmdConfig());
            listCommands.Add(new ARMCmdDateTime());
            listCommands.Add(new ARMCmdEndRetrieveHistory());
            listCommands.Add(new ARMCmdEndRetrieveLog());
            listCommands.Add(new ARMCmdMode());
            listCommands.Add(new ARMCmdMotorConfig());
            listCommands.Add(new ARMCmdMotorTally());
            listCommands.Add(new ARMCmdProtocol());
            listCommands.Add(new ARMCmdReadDataBlock());
            listCommands.Add(new ARMCmdReadPointer());
            listCommands.Add(new ARMCmdSerialNumber());
            listCommands.Add(new ARMCmdStream());
            listCommands.Add(new ARMCmdStartRetrieveHistory());
            listCommands.Add(new ARMCmdStartRetrieveLog());
            listCommands.Add(new ARMCmdSWVersion());
            listCommands.Add(new ARMCmdWriteHistoryPointer());
            listCommands.Add(new ARMCmdWriteLogPointer());

            // Typed references to the same handler objects held in listCommands, so state prepared
            // through a field is what CommandHandler processes.
            cmdSWVersion = (ARMCmdSWVersion)listCommands[(int)ARMCmdIndex.SWVersion];
            cmdBattCfg = (ARMCmdBatteryConfig)listCommands[(int)ARMCmdIndex.BatteryConfig];
            cmdBaud = (ARMCmdBaudRate)listCommands[(int)ARMCmdIndex.BaudRate];
            cmdBootVersion = (ARMCmdBootVersion)listCommands[(int)ARMCmdIndex.BootVersion];
            cmdConfig = (ARMCmdConfig)listCommands[(int)ARMCmdIndex.Config];
            cmdData = (ARMCmdReadDataBlock)listCommands[(int)ARMCmdIndex.ReadDataBlock];
            cmdDateTime = (ARMCmdDateTime)listCommands[(int)ARMCmdIndex.DateTime];
            cmdMode = (ARMCmdMode)listCommands[(int)ARMCmdIndex.Mode];
            cmdMotorConfig = (ARMCmdMotorConfig)listCommands[(int)ARMCmdIndex.MotorConfig];
            cmdPing = (ARMCmdPing)listCommands[(int)ARMCmdIndex.Ping];
            cmdTally = (ARMCmdMotorTally)listCommands[(int)ARMCmdIndex.MotorTally];
            cmdProtocol = (ARMCmdProtocol)listCommands[(int)ARMCmdIndex.Protocol];
            cmdReadPtr = (ARMCmdReadPointer)listCommands[(int)ARMCmdIndex.ReadPointer];
            cmdSession = (ARMCmdSession)listCommands[(int)ARMCmdIndex.Session];
            cmdSerNum = (ARMCmdSerialNumber)listCommands[(int)ARMCmdIndex.SerialNumber];
            cmdStream = (ARMCmdStream)listCommands[(int)ARMCmdIndex.Stream];
            cmdWriteHistPtr = (ARMCmdWriteHistoryPointer)listCommands[(int)ARMCmdIndex.WriteHistoryPointer];
            cmdWriteLogPtr = (ARMCmdWriteLogPointer)listCommands[(int)ARMCmdIndex.WriteLogPointer];
        }

        #endregion

        #region getters and setters

        /// <summary>
        /// Boolean if last command failed
        /// </summary>
        public bool LastCommFailed { get; set; }


        /// <summary>
        /// Boolean if serial port is open
        /// </summary>
        public bool IsConnected { get { return connected; } }
        /// <summary>
        /// Tells if in session
        /// </summary>
        public bool IsInSession { get; set; }
        /// <summary>
        /// Tells if unit is in maintenance mode 'silent mode' (data is NOT recorded)
        /// </summary>
        public bool IsInMaintMode { get; set; }
        /// <summary>
        /// Tells if unit is current streaming
        /// </summary>
        public bool IsStreaming { get; set; }
        /// <summary>
        /// Boole if progress updates are enabled
        /// </summary>
        public bool EnableProgressUpdates { get; set; }
        /// <summary>
        /// Cancels a file retrieve
        /// </summary>
        public bool CancelRetrieve { get; set; }
        /// <summary>
        /// Boolean if history was collected
        /// </summary>
        public bool CollectedHistory { get; set; }
        /// <summary>
        /// Boolean if log was collected
        /// </summary>
        public bool CollectedLog { get; set; }
        /// <summary>
        /// Get/Set the software build date
        /// </summary>
        public string SWAppBuildDate
        {
            get { return appBuildDate; }
            set { appBuildDate = value; }
        }
        /// <summary>
        /// Current COM Port
        /// </summary>
        public string COMPort
        {
            get { return serialPort.portName; }
        }

        /// <summary>
        /// Gets the Device Name
        /// </summary>
        public string DeviceName
        {
            get { return cmdConfig.DeviceName; }
            internal set { cmdConfig.DeviceName = value; }
        }
        /// <summary>
        /// Gets the battery settings
        /// </summary>
        public BatteryContent BattContent { get; internal set; }

        /// <summary>
        /// Gets the PC time string
        /// </summary>
        public string PCTime
        {
            get { return cmdDateTime.PCTime; }
        }
        /// <summary>
        /// Gets the unit time string
        /// </summary>
        public string UnitTime
        {
            get { return cmdDateTime.UnitTime; }
        }
        /// <summary>
        /// Gets the session status
        /// </summary>
        public byte SessionStatus
        {
            get { return (byte)cmdSession.SessionStatus; }
        }

        /// <summary>
        /// Compressions per minute
        /// </summary>
        public int CompressionsPerMinute
        {
            get { return cmdProtocol.CompressionsPerMinute; }
        }
        /// <summary>
        /// Compression depth
        /// </summary>
        public int CompressionDepth
        {
            get { return cmdProtocol.CompressionDepth; }
        }
        /// <summary>
        /// Next maintenance
        /// </summary>
        public int NextMaintenance
        {
            get { return cmdProtocol.NextMaintenance; }
        }
        /// <summary>
        /// Maintenance time
        /// </summary>
        public int MaintenanceTime
        {
            get { return (int)cmdProtocol.MaintenanceTime; }
        }

        /// <summary>
        /// Battery serial number
        /// </summary>
        public int BatterySerialNumber
        {
            get { return cmdBattCfg.BatterySerialNumber; }
        }
        /// <summary>
        /// Raw battery serial number
        /// </summary>
        public UInt16 BatteryRawSerialNumber
        {
            get { return cmdBattCfg.BatteryRawSerialNumber; }
        }
        /// <summary>
        /// How much charge is remaining on the battery
        /// </summary>
        public int BatteryCharge
        {
            get { return cmdBattCfg.BatteryCharge; }
        }
        /// <summary>
        /// When is the battery expiration
        /// </summary>
        public string BatteryExpiration
        {
            get { return cmdBattCfg.BatteryExpiration; }
        }
        /// <summary>
        /// Returns the motor tally
        /// </summary>
        public int MotorTally
        {
            get { return cmdTally.MotorTally; }
        }
        /// <summary>
        /// Returns the motor stroke limit
        /// </summary>
        public int MotorStrokesLimit
        {
            get { return cmdMotorConfig.MotorStrokesLimit; }
        }
        /// <summary>
        /// Returns the software version of the main application
        /// </summary>
        public string UnitSoftwareVersion
        {
            get { return cmdSWVersion.SoftwareVersion; }
        }
        /// <summary>
        /// Returns the last id'd config value
        /// </summary>
        public string LastConfigValue
        {
            get { return cmdConfig.LastCfgValueStr; }
        }
        /// <summary>
        /// Returns the last id'd config value as a byte array
        /// </summary>
        public byte[] LastConfigBytes
        {
            get { return cmdConfig.LastCfgValueByteArr; }
        }
        /// <summary>
        /// Returns the boot version of the bootloader
        /// </summary>
        public string UnitBootloaderVersion
        {
            get { return cmdBootVersion.BootVersion; }
        }
        /// <summary>
        /// Gets the read pointer
        /// </summary>
        public int ReadPointer
        {
            get { return cmdReadPtr.ReadPointerLoc; }
        }
        /// <summary>
        /// Gets the log write pointer
        /// </summary>
        public int LogWritePointer
        {
            get { return cmdWriteLogPtr.WritePointerLoc; }
        }
        /// <summary>
        /// Gets the history write pointer
        /// </summary>
        public int HistoryWritePointer
        {
            get { return cmdWriteHistPtr.WritePointerLoc; }
        }

        #region RMC File Params
        /// <summary>
        /// Boolean if the RML file was fully extracted
        /// </summary>
        public bool rmlExtractComplete { get; set; }
        /// <summary>
        /// Boolean if the RMH file was fully extracted
        /// </summary>
        public bool rmhExtractComplete { get; set; }
        /// <summary>
        /// The current RMC filename associated with the connection
        /// </summary>
        public string RmcFilename { get; set; }
        /// <summary>
        /// The current RML filename associated with the connection
        /// </summary>
        public string RmlFilename { get; set; }
        /// <summary>
        /// The current RMH filename associated with the connection
        /// </summary>
        public string RmhFilename { get; set; }
        #endregion RMC File Params
        /// <summary>
        /// Returns the last serial number polled
        /// </summary>
        public string ArmSerialNumber
        {
            get { return SerNum; }
        }

        #endregion
        /***********************************************/
        #region open/close comm

        /// <summary>
        /// Cheks the current command to that command index and then gets the handler for this class for that command
        /// </summary>
        /// <param name="cmd">Command index</param>
        /// <param name="get">Tells if a get or a set command</param>
        /// <returns>If the handling of the command was successful</returns>
        protected bool CommandHandler(ARMCmdIndex cmd, bool get = true)
        {
            // Negative sentinels would index outside listCommands, so they are refused here.
            if (cmd == ARMCmdIndex.Idle || cmd == ARMCmdIndex.Unknown) return false;
            ARMCmdHandler ac = listCommands[(int)cmd];
            // Serialises access to the shared port so two threads cannot interleave a request and
            // a reply. The lock is released even if ProcessCmd throws or the thread is aborted.
            Monitor.Enter(this);

            bool retval;
            try
            {
                retval = ac.ProcessCmd();
            }
            finally
            {
                Monitor.Exit(this);
            }

            return retval;
        }

        /// <summary>
        /// Sends the ping command to the ARM
        /// </summary>
        /// <returns>If the ping was successful or not</returns>
        public bool Ping()
        {
            // The serial number is kept only when the ping reply is non-null and contains "50";
            // otherwise SerNum keeps its earlier value.
            bool retStat = this.CommandHandler(ARMCmdIndex.Ping, true);
            if (retStat)
            {
                if (cmdPing.SerialNumber != null)
                {
                    if (cmdPing.SerialNumber.Contains("50"))
                        SerNum = cmdPing.SerialNumber;
                }
            }
            return retStat;
        }

        /// <summary>
        /// Checks if the device is currently in a session
        /// </summary>
        /// <returns>True if in session else false</returns>
        public bool InSession()
        {
            // The session handler is shared by check, open and close, so the request must be
            // prepared right before each send.
            cmdSession.PrepareCheckSessionStatus();
            return this.CommandHandler(ARMCmdIndex.Session, true);
        }
        /// <summary>
        /// Starts a session
        /// </summary>
        /// <returns>True if the command was successfull else fals</returns>
        public bool StartSession()
        {
            cmdSession.PrepareOpenSession();
            return this.CommandHandler(ARMCmdIndex.Session, false);
        }
        /// <summary>
        /// Ends a session
        /// </summary>
        /// <returns>True if the command was successfull else false</returns>
        public bool EndSession()
        {
            cmdSession.PrepareCloseSession();
            return this.CommandHandler(ARMCmdIndex.Session, false);
        }
        /// <summary>
        /// Sends a command to set the device into maint. mode
        /// </summary>
        /// <returns>Boolean if the command was successful or not</returns>
        public bool SetMaintMode()
        {
            cmdMode.PrepSetMaintMode();
            // Mode and date/time sets pass get=true; CommandHandler ignores the flag, so it has no
            // effect.
            return this.CommandHandler(ARMCmdIndex.Mode, true);
        }
        /// <summary>
        /// Sends a command to set the device into normal mode
        /// </summary>
        /// <returns>Boolean if the command was successful or not</returns>
        public bool SetNormalMode()
        {
            cmdMode.PrepSetNormMode();
            return this.CommandHandler(ARMCmdIndex.Mode, true);
        }

        /// <summary>
        /// Sends a command to enable streaming
        /// </summary>
        /// <returns>Boolean if the command was successful or not</returns>
        public bool EnableStreaming()
        {
            cmdStream.EnableStream(true);
            bool ret = this.CommandHandler(ARMCmdIndex.Stream, false);
            if (ret)
                IsStreaming = true;

            return ret;
        }
        /// <summary>
        /// Sends a command to disable streaming
        /// </summary>
        /// <returns>Boolean if the command was successful or not</returns>
        public bool DisableStreaming()
        {
            cmdStream.EnableStream(false);
            bool ret = this.CommandHandler(ARMCmdIndex.Stream, false);
            if (ret)
                IsStreaming = false;
            return ret;
        }

        /// <summary>
        /// Gets the current serial number
        /// </summary>
        /// <param name="sernum">out variable with the serial number</param>
        /// <returns>Boolean if the command returned successfully</returns>
        public bool GetSerialNumber(out string sernum)
        {
            bool bRet = this.CommandHandler(ARMCmdIndex.SerialNumber, true);
            // Copied even when the command failed, so sernum may hold a value from an earlier
            // reply.
            sernum = SerNum = cmdSerNum.SerialNumber;
            return bRet;
        }
        /// <summary>
        /// Gets the current motor configuration's stroke limit
        /// </summary>
        /// <param name="motorstrokeslimit">out variable with the motor stroke limit</param>
        /// <returns>Boolean if the command returned successfully</returns>
        public bool GetMotorConfig(out int motorstrokeslimit)
        {
            bool bRet = this.CommandHandler(ARMCmdIndex.MotorConfig, true);
            // The out values are filled from the handler whatever the result, so callers must
            // check the return value before trusting them.
            motorstrokeslimit = this.MotorStrokesLimit;
            return bRet;

        }
        /// <summary>
        /// Gets the current motor battery info (serial number, current, and expiration date)
        /// </summary>
        /// <param name="battSerNum">out Battery serial number</param>
        /// <param name="battCharge">out Battery's current charge</param>
        /// <param name="battExpiration">out Battery's expiration date</param>
        /// <returns>True if the command returned successfully else false</returns>
        public bool GetBatteryInfo(out int battSerNum, out int battCharge, out string battExpiration)
        {
            ARMCmdIndex cmd = ARMCmdIndex.BatteryConfig;
            bool bRet = this.CommandHandler(cmd, true);
            battSerNum = this.BatterySerialNumber;
            battCharge = this.BatteryCharge;
            battExpiration = this.BatteryExpiration;
            // Read back through the list by the same index as cmdBattCfg, so both refer to the
            // same handler object.
            BattContent = ((ARMCmdBatteryConfig)listCommands[(int)cmd]).BatteryContent;
            return bRet;
        }
        /// <summary>
        /// Gets the bootloader version of ARM device
        /// </summary>
        /// <param name="version">out variable with the device boot loader version</param>
        /// <returns>True if the command returned successfully else false</returns>
        public bool GetBootVersion(out string version)
        {
            bool bRet = this.CommandHandler(ARMCmdIndex.BootVersion, true);
            version = UnitBootloaderVersion;
            return bRet;
        }
        /// <summary>
        /// Gets the software version of the device
        /// </summary>
        /// <param name="version">Out string of the device software version</param>
        /// <returns>True if the command returned successfully else false</returns>
        public bool GetSoftwareVersion(out string version)
        {
            // Used as the version when the command fails; the shared version is only changed on
            // success.
            version = "-1.0";

            bool bRet = this.CommandHandler(ARMCmdIndex.SWVersion, true);

            if (bRet)
            {
                version = UnitSoftwareVersion;
                SetVersion(version);
            }
            else
                return false;

            return bRet;
        }
        /// <summary>
        /// Gets the device name
        /// </summary>
        /// <param name="name">Device name string</param>
        /// <returns>True if the command returned successfully else false</returns>
        public bool GetDeviceName(out string name)
        {
            string strval;
            // Config index 30 holds the device name; SetDeviceName writes to the same index.
            bool bRet = GetConfig((int)ConfigCTAG.CTAG_UNIT_NAME, out strval);
            if (!bRet)
            {
                // On failure the cached name is cleared, so a stale name is not reported.
                name = DeviceName = "";
                return bRet;
            }
            name = DeviceName;
            return bRet;
        }
        /// <summary>
        /// Sets the device's name
        /// </summary>
        /// <param name="deviceName">String of a new device name</param>
        /// <returns>True if successful else false</returns>
        public bool SetDeviceName(string deviceName)
        {
            // Names longer than 60 characters are cut to 60 before ASCII encoding. Non-ASCII
            // characters become '?'. A null name throws here.
            if (deviceName.Count() > 60) //we can only send 62 bytes so truncate the string
                deviceName = deviceName.Substring(0, 60);
            byte[] value = Encoding.ASCII.GetBytes(deviceName);
            cmdConfig.PrepSetCfg((int)ConfigCTAG.CTAG_UNIT_NAME, value);
            bool bRet = this.CommandHandler(ARMCmdIndex.Config, false);
            if (bRet)
                DeviceName = deviceName;
            return bRet;
        }
        /// <summary>
        /// Gets ARM protocol info
        /// </summary>
        /// <param name="compressPerMin">out variable for the number of compressions per mine</param>
        /// <param name="compressDepth">out variable for the compression depth</param>
        /// <param name="nextMaint">out variable for the nest maintenance</param>
        /// <returns>True if successful else false</returns>
        public bool GetARMProtocol(out int compressPerMin, out int compressDepth, out int nextMaint)
        {
            bool bRet = this.CommandHandler(ARMCmdIndex.Protocol, true);
            compressPerMin = CompressionsPerMinute;
            compressDepth = CompressionDepth;
            nextMaint = NextMaintenance;
            return bRet;

        }
        /// <summary>
        /// Returns the date/time of the unit
        /// </summary>
        /// <param name="datetime">String of the date/time</param>
        /// <returns>True if successful else false</returns>
        public bool GetDateTime(out string datetime)
        {
            cmdDateTime.PrepGetDateTime();

            bool bRet = this.CommandHandler(ARMCmdIndex.DateTime, true);
            datetime = UnitTime;
            return bRet;
        }

        /// <summary>
        ///  Sets the device's date/time
        /// </summary>
        /// <param name="dt">The DateTime to set the device's current time</param>
        /// <returns>True if successful else false</returns>
        public bool SetDateTime(DateTime dt)
        {
            // The device time is set from the given DateTime, not always the PC clock.
            cmdDateTime.PrepSetDateTime(dt);
            return this.CommandHandler(ARMCmdIndex.DateTime, true);
        }
        /// <summary>
        /// Returns the current motor tally
        /// </summary>
        /// <param name="tally">out variable for the motor tally</param>
        /// <returns>True if successful else false</returns>
        public bool GetMotorTally(out int tally)
        {
            bool bRet = this.CommandHandler(ARMCmdIndex.MotorTally, true);
            tally = MotorTally;
            return bRet;
        }
        /// <summary>
        /// Gets the configuration specified by a config index
        /// </summary>
        /// <param name="cfgIndex">The config index request</param>
        /// <param name="value">out variable for the requested config's value</param>
        /// <returns>True if successful else false</returns>
        public bool GetConfig(int cfgIndex, out string value)
        {
            cmdConfig.PrepGetCfg(cfgIndex);
            bool bRet = this.CommandHandler(ARMCmdIndex.Config, true);
            value = LastConfigValue;
            return bRet;
        }

        /// <summary>
        /// Gets the history from the device and saves it in the specified filename
        /// </summary>
        /// <param name="filename">The filename the history data is going to be saved 
        ///to extension is going to be overridden to be .rmh</param>
        /// <returns>True if successful else false</returns>
        public bool GetHistory(string filename)
        {
            // Flags are reset first, so a failed or cancelled run leaves CollectedHistory false.
            CancelRetrieve = false;
            CollectedHistory = false;

            if (!CommandHandler(ARMCmdIndex.StartRetrieveHistory))
                return false;

            int count = 0;
            // The history write pointer is read from its handler's last reply. This method does
            // not request it, so a stale or zero value is possible.
            int TotalBytes = HistoryWritePointer;
            if (TotalBytes <= 0)
                TotalBytes = -100;

            List<byte> logBytelist = new List<byte>();

            bool bSuccess = true;
            while (bSuccess)
            {
                bSuccess = CommandHandler(ARMCmdIndex.ReadDataBlock);
                if (!bSuccess) return false;
                // An empty block marks the end of the data.
                if (cmdData.TotalDataRead == 0)
                {
                    SendUpdateProgress(100);
                    break;
                }

                count += cmdData.TotalDataRead;
                // Integer division happens after the float cast. Example: 2,500 of 10,000 bytes
                // gives 25.
                SendUpdateProgress((int)(count * 100f) / TotalBytes);

                // Raw blocks, including reply framing, are gathered here; ProcessLogFile strips
                // the framing later.
                logBytelist.AddRange(cmdData.DataBytes);
                if (CancelRetrieve)
                {
                    // On cancel the retrieval is still ended on the device so it is not left
                    // mid-transfer.
                    currCfgFile.FinishIncompleteExtractRMCFile(false, false, CancelRetrieve);
                    CommandHandler(ARMCmdIndex.EndRetrieveHistory);
                    return false;
                }
            }
            if (!CommandHandler(ARMCmdIndex.EndRetrieveHistory))
            {
                currCfgFile.FinishIncompleteExtractRMCFile(false, false, CancelRetrieve);
                return false;
            }

            try
            {
                // The CRC set inside ProcessLogFile is read through CurrFileCRC below, so this
                // call must stay before SetRMHFileInfo.
                List<byte> lst = ProcessLogFile(logBytelist);
                if (!WriteLogFile(filename, lst, FileType.rmh))
                    throw new IOException("Cannot write " + filename);
                RmhFilename = filename;
                currCfgFile.SetRMHFileInfo(filename, lst.Count, CurrFileCRC);
                FinishRMCFile();
            }
            catch (Exception)
            {
                currCfgFile.FinishIncompleteExtractRMCFile(false, false, CancelRetrieve);
                return false;
            }

            CollectedHistory = true;
            return true;
        }

        /// <summary>
        /// Gets the log from the device and saves it in the specified filename
        /// </summary>
        /// <param name="filename">The filename the log data is going to be saved 
        ///to extension is going to be overridden to be .rml</param>
        /// <returns>True if successful else false</returns>
        public bool GetLog(string filename)
        {
            CancelRetrieve = false;
            CollectedLog = false;

            if (!CommandHandler(ARMCmdIndex.StartRetrieveLog))
                return false;

            List<byte> logBytelist = new List<byte>();
            bool bSuccess = true;
            int count = 0;
            int TotalBytes;
            // Both pointers come from earlier replies; this method does not refresh them.
            if (LogWritePointer <= ReadPointer)
            {
                // Handles the pointer wrapping past the end of a 1,000,000-byte circular area.
                // Example: read 900,000 and write 100,000 give 200,000 bytes. When the pointers
                // are equal it assumes a full buffer.
                TotalBytes = 1000000 - ReadPointer + LogWritePointer;
            }
            else
            {
                TotalBytes = LogWritePointer - ReadPointer;
            }
            if (TotalBytes <= 0)
                TotalBytes = -100;
            SendUpdateProgress(0);

            while (bSuccess)
            {
                bSuccess = CommandHandler(ARMCmdIndex.ReadDataBlock);
                if (!bSuccess) return false;
                if (cmdData.TotalDataRead == 0)
                {
                    SendUpdateProgress(100);
                    break;
                }

                count += cmdData.TotalDataRead;
                // Unlike GetHistory, the whole product is divided in float before truncation.
                SendUpdateProgress((int)(count * 100f / TotalBytes));
                logBytelist.AddRange(cmdData.DataBytes);
                if (CancelRetrieve)
                {
                    CommandHandler(ARMCmdIndex.EndRetrieveLog);
                    // CollectedHistory is passed so an already saved history file is still
                    // recorded in the incomplete config file.
                    currCfgFile.FinishIncompleteExtractRMCFile(CollectedHistory, false, CancelRetrieve);
                    return false;
                }
            }
            if (!CommandHandler(ARMCmdIndex.EndRetrieveLog))
            {
                currCfgFile.FinishIncompleteExtractRMCFile(CollectedHistory, false, CancelRetrieve);
                return false;
            }

            try
            {
                List<byte> lst = ProcessLogFile(logBytelist);
                if (!WriteLogFile(filename, lst, FileType.rml))
                    throw new IOException("Cannot write " + filename);
                RmlFilename = filename;
                currCfgFile.SetRMLFileInfo(filename, lst.Count, CurrFileCRC);
                FinishRMCFile();
            }
            catch (Exception)
            {
                currCfgFile.FinishIncompleteExtractRMCFile(CollectedHistory, false, CancelRetrieve);
                return false;
            }
            CollectedLog = true;
            return true;

        }
        /// <summary>
        /// Sets the baud rate of the ARM device only (not PC) to the specified baudrate
        /// </summary>
        /// <param name="baudrate">The baud, currently it accepts will 4 values: 19200, 57600, 115200, or 576000</param>
        /// <returns>True if sucessful else false</returns>
        public bool SetBaudrate(int baudrate)
        {
            // Only the device rate is changed; the PC port stays at its old rate until it is
            // reopened, as ChangeDeviceBaudRate does.
            cmdBaud.PrepBaudRate(baudrate);

            return this.CommandHandler(ARMCmdIndex.BaudRate, true);
        }

        /// <summary>
        /// Returns the location of the read pointer
        /// </summary>
        /// <returns>True if command successful else false</returns>
        public bool GetReadPointer()
        {
            return this.CommandHandler(ARMCmdIndex.ReadPointer, true);
        }

        public bool GetHistoryWritePointer()
        {
            return this.CommandHandler(ARMCmdIndex.WriteHistoryPointer, true);
        }
        public bool GetLogWritePointer()
        {
            return this.CommandHandler(ARMCmdIndex.WriteLogPointer, true);
        }

        #endregion

        #region Log File Processing
        private List<byte> ProcessLogFile(List<byte> byteList)
        {
            CRC ocrc = new CRC();
            List<byte> lststrByteLst = new List<byte>();
            MemoryStream ms = new MemoryStream();
            int loopcounter = 0;
            // Scans for each block header: a success prefix, the data-block code, then a two-byte
            // little-endian length, then the data.
            for (int i = 0; i < byteList.Count - 1; i++)
            {
                if (byteList[i] == Communication.CONSTANTS.CMD_SUCCESS_PREFIX &&
                        byteList[i + 1] == Communication.CONSTANTS.CMD_DATA_BLOCK[1])
                {
                    // Example: length bytes 0x10 and 0x02 give 0x0210 = 528 data bytes.
                    int counter = byteList[i + 2] + (byteList[i + 3] << 8);
                    loopcounter += (counter * 100);
                    if (counter > 0)
                    {
                        // A length running past the end of the buffer throws in GetRange, and that
                        // block is dropped silently.
                        try
                        {
                            lststrByteLst.AddRange(byteList.GetRange(i + 4, counter));
                            // Skips the payload. With the loop's own increment the scan resumes
                            // three bytes after the payload starts plus its length, which lands
                            // where the next header can start.
                            i = i + counter + 2;
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
            // The CRC covers only the unframed payload, seeded with 0xFFFF and stored low byte
            // first.
            byte[] byarrcrc = lststrByteLst.ToArray();
            byte[] bycalcCRC = ocrc.CRC16(byarrcrc, 0xFFFF);
            CurrFileCRC = bycalcCRC[0] + (bycalcCRC[1] << 8);
            return lststrByteLst;
        }
        public int CurrFileCRC { get; set; }
        /// <summary>
        /// Any existing file is overwritten. I/O errors give false, which GetHistory and GetLog
        /// report as a failed download.
        /// </summary>
        private bool WriteLogFile(string filename, List<byte> byteList, FileType filetype = FileType.rml)
        {
            byte[] bylogBytes = byteList.ToArray();
            try
            {
                using (FileStream outStream = new FileStream(filename, FileMode.Create, FileAccess.Write))
                {
                    using (BinaryWriter writer = new BinaryWriter(outStream))
                    {
                        foreach (byte b in bylogBytes)
                        {
                            writer.Write(b);
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Progress Events 

        /// <summary>
        /// Delegate for the update progress event
        /// </summary>
        /// <param name="prog0to100">Sets the progress from 0 to 100</param>
        public delegate void UpdateProgress(int prog0to100);
        /// <summary>
        /// Passes an UpdateProgress event, only one subscriber is kept
        /// </summary>
        public event UpdateProgress OnUpdateProgress
        {
            // Only the first subscriber is kept; later ones are ignored until the field is
            // cleared. The public field can still be assigned directly.
            add
            {
                if (updateProg == null)
                    updateProg += value;
            }
            remove
            {
                updateProg -= value;
            }
        }
        public UpdateProgress updateProg;
        private void SendUpdateProgress(int progress)
        {
            if (!EnableProgressUpdates) return;

            // Negative values, which come from an unknown total, are shown as 33 and not as an
            // error. Values above 100 are capped.
            if (progress < 0)
                progress = 33;
            else if (progress > 100)
                progress = 100;

            if (updateProg != null)
                updateProg(progress);
        }

        #endregion

        /// <summary>
        /// performs setup tasks to acquire ARM device
        /// returns true if arm is ready for communication
        /// </summary>
        /// <param name="comPort">Comm Port to open</param>
        /// <param name="baudrate">Baud rate to open the port with</param>
        /// <param name="bluetooth">If it is a bluetooth connection</param>
        public bool ConnectToDevice(string comPort, int baudrate, bool bluetooth = false)
        {
            // An existing connection is released before reconnecting, so the device is not left in
            // session or in maintenance mode.
            if (connected) // free it first
                FreeDevice();

            connected = false;
            if (!InitSerial(comPort, baudrate, bluetooth)) return false;
            // Each step needs the one before it. Flags are set right after each success so
            // CleanupFailedConnection undoes only what took effect.
            if (!Ping()) return (CleanupFailedConnection());
            if (!StartSession()) return (CleanupFailedConnection());
            IsInSession = true;
            if (!SetMaintMode()) return (CleanupFailedConnection());
            IsInMaintMode = true;
            if (!DisableStreaming()) return (CleanupFailedConnection());
            IsStreaming = false;
            // InitSerial already set connected, which lets cleanup run its teardown; this restates
            // it once all steps succeed.
            connected = true;
            return true;
        }

        /// <summary>
        /// Frees up COM port
        /// </summary>
        /// <returns>True if Success else false</returns>
        public bool FreeDevice()
        {
            if (!connected) return false;
            // Teardown runs in reverse of ConnectToDevice. Individual failures are ignored so the
            // port is always closed.
            SetNormalMode();
            EnableStreaming();
            EndSession();
            // Port close runs while connected is still true, because ClosePort refuses when it is
            // false.
            ClosePort();
            IsInSession = false;
            IsInMaintMode = false;
            IsStreaming = true;
            connected = false;
            return true;
        }

        /// <summary>
        /// This is called if can't connect fully to the unit,
        /// try to stop everything in a safe clean up manner
        /// </summary>
        public bool CleanupFailedConnection()
        {
            if (connected)
            {
                // Teardown is attempted only when InitSerial succeeded; otherwise only the flags
                // are reset.
                if (IsInSession) EndSession();
                if (IsInMaintMode) SetNormalMode();
                if (!IsStreaming) EnableStreaming();
                ClosePort();
            }
            IsInSession = false;
            IsInMaintMode = false;
            IsStreaming = true;
            connected = false;
            // Always returns false so callers can return its result directly as a failed connect.
            return false;
        }


        public bool CreateConfigFile(string filename, bool justcfg = false)
        {
            if (!currCfgFile.StartNewRMCFile(filename))
                return false;
            RmlFilename = RmhFilename = "";
            //currently add because app requires it
            currCfgFile.SetRMHFileInfo("NA", 0, 0);
            currCfgFile.SetRMLFileInfo("NA", 0, 0);

            int marker_BattSerNum, marker_Charge;
            int motorstrokes, marker_tally, mot_compress, mot_depth, mot_nextmaint;
            string marker_DateTime, marker_expiration, marker_version, marker_boot;

            // Any failed device query aborts, leaving the started config file unfinished.
            if (!GetDateTime(out marker_DateTime)) return false;
            if (!GetBatteryInfo(out marker_BattSerNum, out marker_Charge, out marker_expiration)) return false;
            if (!GetBootVersion(out marker_boot)) return false;
            if (!GetSoftwareVersion(out marker_version)) return false;
            if (!GetMotorConfig(out motorstrokes)) return false;
            if (!GetMotorTally(out marker_tally)) return false;
            if (!GetARMProtocol(out mot_compress, out mot_depth, out mot_nextmaint)) return false;

            currCfgFile.SWBuildDate = appBuildDate;
            currCfgFile.ArmBootVersion = UnitBootloaderVersion;
            currCfgFile.ArmSWVersion = UnitSoftwareVersion;
            currCfgFile.BatteryCharge = BatteryCharge;
            currCfgFile.BatterySerialNumber = BatterySerialNumber;
            currCfgFile.MotorTally = MotorTally;
            currCfgFile.NextMaintenance = NextMaintenance;
            currCfgFile.PCTime = PCTime;
            currCfgFile.UnitTime = UnitTime;

             //Device configurations
            string strResp;
            // Reads config indexes 0 to 31. A non-timeout failure still records whatever value the
            // handler last held, and only a timeout aborts.
            for (int c = 0; c < (int)ConfigCTAG.CTAG_COUNT; c++)
            {
                if (!GetConfig(c, out strResp))
                {
                    if (cmdConfig.LastFailTimedOut)
                    {
                        return false;
                    }
                }
                currCfgFile.AddDataToConfig(c, cmdConfig.LastCfgValueStr);
            }

            // With justcfg the file is finished now; otherwise GetHistory or GetLog finishes it
            // after adding their files.
            if(justcfg)
                FinishRMCFile();
            RmcFilename = filename; //save file name
            return true;
        }

        /// <summary>
        /// Finishes the RMC file
        /// </summary>
        private void FinishRMCFile()
        {
            currCfgFile.FinishRMCFile(RmlFilename, RmhFilename);
        }

        /// <summary>
        /// Initializes the comms
        /// </summary>
        /// <param name="comPort">Comm Port to open</param>
        /// <returns>Returns if successful</returns>
        public bool InitSerial(string comPort, int baudrate, bool bluetooth = false)
        {
            if (serialPort == null) serialPort = new Comm();

            // A port left open is closed before reopening, so the port can be reopened with new
            // settings.
            if (connected || serialPort.IsOpen()) // something is wrong
            {
                serialPort.ClosePort();
            }

            // Only these four rates are accepted; anything else fails before the port is touched.
            if (baudrate != CONSTANTS.BAUD_RATE_19200 && baudrate != CONSTANTS.BAUD_RATE_57600 && baudrate != CONSTANTS.BAUD_RATE_115200 && baudrate != CONSTANTS.BAUD_RATE_576000)
                return false;

            try
            {
                if (serialPort.OpenPort(comPort, baudrate))
                {
                    currBaudRate = baudrate;
                    currCOMPort = comPort;
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                lastError = e.Message;
                if (e.InnerException != null) lastError += " " + e.InnerException.Message;
                return false;
            }

            // Handlers are rebound every time, because the Comm created here may differ from the
            // one they held.
            foreach (ARMCmdHandler aCmd in listCommands)
            {
                aCmd.SetSerialPort(serialPort);
            }

            connected = true;
            return true;
        }

        /// <summary>
        /// Boolean if the port is open or not
        /// </summary>
        /// <returns>True if current port is open else false</returns>
        public bool IsPortOpen()
        {
            try
            {
                if (serialPort != null)
                {
                    return serialPort.IsOpen();
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Closes the port
        /// </summary>
        /// <returns>True if the port was closed else false</returns>
        public bool ClosePort()
        {
            if (!connected)
                return false;

            if (serialPort == null)
                return false;

            if (!serialPort.IsOpen())
                return false;

            try
            {
                serialPort.ClosePort();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Changes the current baud rate
        /// </summary>
        /// <param name="baud">The baud to change the current device to</param>
        /// <param name="bluetooth">If it is a bluetooth connection</param>
        /// <returns>Boolean if successful or not</returns>
        public bool ChangeDeviceBaudRate(int baud, bool bluetooth = false)
        {
            bool inSession = IsInSession, streaming = IsStreaming, maintMode = IsInMaintMode;

            if (!this.SetBaudrate(baud))
            {
                return false;
            }
            // Closes the PC side after the device switches rate. The reply to SetBaudrate arrives
            // at the old rate.
            if (!this.ClosePort())
            {
                return false;
            }
            // The port is closed, so the reconnect below does not try to free the device on it.
            connected = false;
            // The reconnect opens a new session and sets maintenance mode, with streaming off. The
            // earlier states are then put back and reapplied by the block below.
            if (!this.ConnectToDevice(COMPort, baud, bluetooth))
            {
                return false;
            }
            IsInSession = inSession;
            IsStreaming = streaming;
            IsInMaintMode = maintMode;
            if (IsInSession)
            {
                this.StartSession();
                if (IsStreaming)
                    EnableStreaming();
                else
                    DisableStreaming();

                if (IsInMaintMode)
                    SetMaintMode();
                else
                    SetNormalMode();
            }
            else
                this.EndSession();
            return true;
        }

        /// <summary>
        /// Cycles the current valid baud rates and returns the discovered
        /// device's baud rate
        /// </summary>
        /// <returns>Int of the passed baudrate and -999 if there's an error</returns>
        public int FindDeviceBaudRate()
        {
            int baud = -999;

            if (serialPort == null)
                return baud;

            // Rates are tried in the order ValidBaudRates declares, and the first rate that
            // answers a ping wins.
            foreach (ValidBaudRates br in Enum.GetValues(typeof(ValidBaudRates)))
            {
                if (TryBaudRate((int)br))
                {
                    baud = (int)br;
                    break;
                }
            }
            return baud;
        }

        /// <summary>
        /// Each attempt closes and reopens the port, and the port is left closed afterwards, so the
        /// caller must reconnect at the rate found.
        /// </summary>
        private bool TryBaudRate(int baud)
        {
            bool bRet = false;

            if (serialPort == null)
                return bRet;

            serialPort.ClosePort();
            try
            {

                // The port is reopened with its stored settings before the rate is changed.
                serialPort.OpenPort();
                serialPort.SetBaudrate(baud);

                if (this.Ping())
                {
                    bRet = true;
                }
                serialPort.ClosePort();
            }
            catch
            {
                // eat error
            }
            return bRet;
        }

        public bool EnableCommLogging(bool enable, string filename = "")
        {
            if (serialPort == null)
                return false;

            return serialPort.EnableCommLogging(enable, filename);
        }
    }
}
