using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ArmAPI.ArmCore
{
    /// <summary>
    /// Builds the .rmc text summary: a [Device] and [Basic] header, 32 config lines, then [Log] and
    /// [History] sections that point at the downloaded .rml and .rmh files.
    /// </summary>
    public class ArmConfigFile
    {
        private readonly string[] armConfigData;
        private string fileRMC;
        private int failureCount;
        private bool fileComplete;
        private string rmlFile;
        private string rmhFile;

        public ArmConfigFile()
        {
            // One slot per config index 0 to 31; AddDataToConfig ignores indexes outside this
            // range.
            armConfigData = new string[32];
            failureCount = 0;
        }
        public string WorkingDirectory { get; set; }
        public string Filename { get; set; }
        public string SerialNumber { get; set; }
        public string AbsRmcFilePath { get; set; }
        public string AbsRmlFilePath { get; set; }
        public int RmlFileSize { get; set; }
        public int RmlFileCRC { get; set; }
        public string AbsRmhFilePath { get; set; }
        public int RmhFileSize { get; set; }
        public int RmhFileCRC { get; set; }
        public string SoftwareVersion { get; set; }
        public string SWBuildDate { get; set; }
        public string PCTime { get; set; }
        public string UnitTime { get; set; }
        public int BatterySerialNumber { get; set; }
        public int BatteryCharge { get; set; }
        public int MotorTally { get; set; }
        public int NextMaintenance { get; set; }
        public string ArmBootVersion { get; set; }
        public string ArmSWVersion { get; set; }

        /// <summary>
        /// Starts a new RMC File creation
        /// </summary>
        /// <param name="file">Absolute Path with RMC file name.</param>
        /// <returns></returns>
        public bool StartNewRMCFile(string file)
        {
            // Later writes always go to this path, so StartNewRMCFile must run before any Finish
            // call.
            fileRMC = file;
            Filename = file;

            /// Get the working Directory from this file.
            WorkingDirectory = Path.GetDirectoryName(file);

            /// Create the empty file.
            try
            {
                // Reset before creating the file so that a new run can be finished again even if
                // the previous one completed.
                fileComplete = false;
                rmhFile = rmlFile = "";
                // File.Create leaves the handle open, so Close is needed or the later StreamWriter
                // on the same path fails.
                File.Create(file).Close();
            }
            catch
            {
                return false;
            }
            ClearConfigData();
            // WriteConfigFile writes nothing once 32 failures have been counted, so the count must
            // restart with each file.
            failureCount = 0;
            
            return true;
        }
        private void ClearConfigData()
        {
            for (int i = 0; i < 32; i++)
            {
                armConfigData[i] = "";
            }
        }
        /// <summary>
        /// Invoked when an incomplete RMC file must be completed without the .RML and .RMH (history) information.
        /// </summary>
        /// <param name="historyCollected">Indicates if the history file has been collected.</param>
        /// <param name="logCollected">Indicates if the log file has been collected.</param>
        /// <param name="cancelled">Indicates if the operation was cancelled by the user.</param>
        /// <returns></returns>
        public bool FinishIncompleteExtractRMCFile(bool historyCollected, bool logCollected, bool cancelled)
        {
            // This is the case when the Operation was canceled or a major problem happened.
            try
            {
                string file = "";
                string loggerfile = "";
                string historyfile = "";

                // When no file has been started, nothing is written and the method still returns
                // true.
                if (fileRMC != "")
                {
                    file = fileRMC;
                    // Only the extension changes, whatever its case, so neither name can be the
                    // config file itself.
                    historyfile = Path.ChangeExtension(file, ".rmh");
                    loggerfile = Path.ChangeExtension(file, ".rml");
                    // Rewrites the header and config first, because WriteConfigFile overwrites the
                    // file and would erase the sections appended below.
                    WriteConfigFile();
                    if (!historyCollected)
                    {
                        if (File.Exists(historyfile))
                        {
                            // Removes a partial download so that no stale file sits next to an
                            // .rmc that reports the error.
                            File.Delete(historyfile);
                        }
                        if (cancelled)
                        {
                            var writer1 = new StreamWriter(file, true);
                            writer1.WriteLine("");
                            writer1.WriteLine("[History]");
                            writer1.WriteLine("USER ABORTED OPERATIONS!");
                            writer1.Close();
                        }
                        else
                        {
                            var writer1 = new StreamWriter(file, true);
                            writer1.WriteLine("");
                            writer1.WriteLine("[History]");
                            writer1.WriteLine("ERROR DOWNLOADING HISTORY FILE!");
                            writer1.Close();
                        }
                    }
                    if (!logCollected)
                    {
                        if (File.Exists(loggerfile))
                        {
                            File.Delete(loggerfile);
                        }
                        if (cancelled)
                        {
                            var writer1 = new StreamWriter(file, true);
                            writer1.WriteLine("");
                            writer1.WriteLine("[Log]");
                            writer1.WriteLine("USER ABORTED OPERATIONS!");
                            writer1.Close();
                        }
                        else
                        {
                            var writer1 = new StreamWriter(file, true);
                            writer1.WriteLine("");
                            writer1.WriteLine("[Log]");
                            writer1.WriteLine("ERROR DOWNLOADING LOG FILE!");
                            writer1.Close();
                        }
                    }
                }
                // Left false so that a later FinishRMCFile call can still write the full file.
                fileComplete = false;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Used to write the lines on the .RMC file.
        /// </summary>
        /// <param name="rmlFile">Absolute Path of the .RML file.</param>
        /// <param name="rmhFile">Absolute Path of the .RMH file.</param>
        /// <returns></returns>
        public bool FinishRMCFile(string rmlFile, string rmhFile)
        {
            /// Make sure we only execute the finish once.
            if (fileComplete)
            {
                return true;
            }
            try
            {
                /// Update the .RMC file.
                WriteConfigFile();

                /// Finalize the file operation.
                FinalizeEndOfFile(rmlFile, rmhFile);
                // Only marks the file complete when both paths are non-empty; otherwise a later
                // call rewrites the file from the start.
                if (rmlFile != "" && rmhFile != "")
                {
                    fileComplete = true;
                }
            }
            catch
            {
                return false;
            }
            

            return true;
        }
        /// <summary>
        /// Used to add new Configurations obtained through BLE.
        /// </summary>
        /// <param name="index">Index at which the information is to be stored.</param>
        /// <param name="str">String with the configuration value.</param>
        public void AddDataToConfig(int index, string str)
        {
            if (index < 0 || index >= 32)
            {
                return;
            }
            armConfigData[index] = str;
        }
        /// <summary>
        /// Used to store the configurations from the API or when extracting the RMH and RML files, only one command is given to the ARM and multiple responses are given, the RX buffer is filled with multiple responses and this is taken into account when adding new data to the configuration.
        /// </summary>
        public void AddDataToConfig(int currIndex, int[] data)
        {
            if (currIndex < 0 || currIndex >= 32)
            {
                return;
            }
            int idx = -1;
            bool bFound = false;
            byte[] bytedata = data.Select(i => (byte)i).ToArray();
            // Stops one byte short of the end because every check also reads the next byte.
            for (int i = 0; i < bytedata.Count() - 1; i++)
            {
                // A success reply starts with the success prefix followed by the second byte of
                // the config command; the first match wins.
                if (bytedata[i] == Communication.CONSTANTS.CMD_SUCCESS_PREFIX && bytedata[i + 1] == Communication.CONSTANTS.CMD_UNIT_CONFIG[1])
                {
                    idx = i;
                    bFound = true;
                    break;
                }
                // A failure reply with code 0x02 stores an empty entry such as "Config_05=" and
                // adds to the failure count.
                if (bytedata[i] == Communication.CONSTANTS.CMD_FAILURE_PREFIX && bytedata[i + 1] == 0x02)
                {
                    string configName = "Config_" + currIndex.ToString("00") + "=";
                    armConfigData[currIndex] = configName;
                    idx = -1;
                    bFound = true;
                    failureCount++;
                    break;
                }
            }

            if (idx >= 0 && idx + 3 < bytedata.Length)
            {
                // Little-endian 16-bit length at idx+2..idx+3, minus 3. For example, length bytes
                // 0x08 0x00 give 5 payload bytes, starting at idx+5.
                int payloadLength = bytedata[idx + 2] + (bytedata[idx + 3] << 8) - 3;
                // Drops a reply that is truncated or has a negative length, and leaves the slot
                // unchanged.
                if (payloadLength < 0 || idx + 5 > bytedata.Length || payloadLength > bytedata.Length - (idx + 5))
                {
                    return;
                }
                var bytecommand = new byte[payloadLength];
                Array.Copy(bytedata, idx + 5, bytecommand, 0, bytecommand.Length);

                // Stored as space-separated hex, for example "Config_03=01 A0 FF".
                string newConfigStr = "Config_" + currIndex.ToString("00") + "=" + BitConverter.ToString(bytecommand).Replace("-", " ");

                armConfigData[currIndex] = newConfigStr;

            }
        }

        /// <summary>
        /// This function will write the ascii file with the parameters not obtained from the ARM, such as the PC time
        /// and app software version, followed by the unit information and configurations.
        /// </summary>
        /// <returns></returns>
        private void WriteConfigFile()
        {
            // Once 32 failures are counted, meaning every index failed, the file is left
            // untouched.
            if (armConfigData.Count() >= 32 && failureCount < 32)
            {
                SoftwareVersion = Application.ProductVersion;
                FileInfo fi = new FileInfo(Application.ExecutablePath);
                // The build date is taken from the executable's file creation time, so copying the
                // file changes it.
                DateTime creationTime = fi.CreationTime;

                SWBuildDate = creationTime.ToString("MM/dd/yyyy hh:mm:ss tt");

                Filename = fileRMC;
                StreamWriter writer = null;
                try
                {
                    writer = new StreamWriter(Filename, false);
                    string software_version = SoftwareVersion;
                    string buildDate = SWBuildDate;
                    writer.WriteLine("[Device]");
                    writer.WriteLine("DeviceType=ACC");
                    writer.WriteLine("");
                    writer.WriteLine("[Basic]");
                    writer.WriteLine("PC=" + PCTime);
                    writer.WriteLine("App_Version=" + software_version);
                    writer.WriteLine("App_Build_Date=" + buildDate);
                    writer.WriteLine("Unit=" + UnitTime);
                    writer.WriteLine("Battery_SN=" + BatterySerialNumber.ToString());
                    writer.WriteLine("Battery_Charge=" + BatteryCharge.ToString());
                    writer.WriteLine("Current_compressions=" + MotorTally.ToString());
                    writer.WriteLine("Next_maintenance=" + NextMaintenance.ToString());
                    writer.WriteLine("Boot_Version=" + ArmBootVersion);
                    writer.WriteLine("Code_version=" + ArmSWVersion);
                    writer.WriteLine("");
                    writer.WriteLine("[Config]");
                    foreach (string cfg in armConfigData)
                    {
                        writer.WriteLine(cfg);
                    }
                    writer.Close();
                }
                catch (Exception)
                {
                    // The file is released, and the failure reaches the Finish methods, which then
                    // report it.
                    if (writer != null)
                        writer.Close();
                    throw;
                }
            }
        }
        public void SetRMHFileInfo(string rmhfile, int filesize, int crc)
        {
            AbsRmhFilePath = rmhfile;
            RmhFileSize = filesize;
            RmhFileCRC = crc;
        }
        public void SetRMLFileInfo(string rmlfile, int filesize, int crc)
        {
            AbsRmlFilePath = rmlfile;
            RmlFileSize = filesize;
            RmlFileCRC = crc;
        }
        private void FinalizeEndOfFile(string _rmlfile, string _rmhfile)
        {
            // Each section is written only when the path contains the matching extension, so an
            // empty path skips it.
            if (_rmlfile.Contains(".rml"))
            {
                var writer = new StreamWriter(fileRMC, true);
                writer.WriteLine("");
                writer.WriteLine("[Log]");
                writer.WriteLine("File_name=" + _rmlfile);
                writer.WriteLine("File_size=" + RmlFileSize.ToString());
                writer.WriteLine("File_CRC=" + RmlFileCRC.ToString());

                writer.Close();
                rmlFile = _rmlfile;
            }
            if (_rmhfile.Contains(".rmh"))
            {
                var writer = new StreamWriter(fileRMC, true);
                writer.WriteLine("");
                writer.WriteLine("[History]");
                writer.WriteLine("File_name=" + _rmhfile);
                writer.WriteLine("File_size=" + RmhFileSize.ToString());
                writer.WriteLine("File_CRC=" + RmhFileCRC.ToString());

                writer.Close();
                rmhFile = _rmhfile;
            }
        }
    }
}
