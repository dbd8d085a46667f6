/*
 * Holds one device configuration in two forms and copies values between them: a typed content
 * object in the ARM1 or ARM2 layout, and a flat set of categorized properties. Initialize decodes
 * an .rmc download and picks the layout from the device code version. It then passes each raw
 * config block, by its position, to SetConfig, which has the active content object parse the bytes
 * and copies the parsed fields out to the properties. UpdateActiveConfigWithProps copies the
 * properties back into the content object. SaveConfigXML and LoadConfig write or read that object
 * as XML, and LoadConfig refreshes every property afterward.
 */
using ARMCommonUtils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace ARMCommonUtils
{
    public class ConfigManager
    {
        /// <summary>
        /// One content object per layout, both created by the constructor, so SetVersion can switch
        /// layouts without discarding what either one has parsed.
        /// </summary>
        private ConfigArm1Content arm1Config;
        private ConfigArm2Content arm2Config;
        /// <summary>
        /// Points at arm1Config or arm2Config once SetVersion has run, or at the deserialized
        /// object after LoadConfig; every SetConfig and GetConfig case goes through this reference.
        /// </summary>
        private ConfigContent activeConfig;
        /// <summary>
        /// Decoded .rmc data, kept from the last Initialize; its sections feed rmcData and its
        /// config blocks feed SetConfig.
        /// </summary>
        private DataRmc rmc;
        private ARMDecoder decoder;
        private Definitions definitions = new Definitions();
        /// <summary>
        /// Name/value rows from the device, basic, history and log sections in one list, so a
        /// single Find can search all of them.
        /// </summary>
        private List<Tuple<string, string>> rmcData;

        /// <summary>
        /// Starts in the ARM1 layout and allocates fixed-size arrays: five ADC limit slots, ten
        /// AP-to-depth vertices and five lbf-to-flex vertices. The copy loops in SetTherapyConfig,
        /// SetFlexCompConfig and SetADCLimits index into these arrays, so their lengths bound what
        /// those loops can hold.
        /// </summary>
        public ConfigManager()
        {
            arm1Config = new ConfigArm1Content();
            arm2Config = new ConfigArm2Content();
            // "1.00.00" parses to a Version with Major 1, so arm1Config becomes the active
            // content.
            SetVersion("1.00.00");

            // Initialize the ADC cfg type
            ADCLimitsMins = new int[5];
            // Parallel arrays that SetADCLimits fills alongside ADCLimits, one element per limit
            // slot.
            ADCLimitsMaxs = new int[5];
            ADCLimitsErrors = new ConfigContent.ErrorTypeCfg[5];
            ADCLimits = new ADCCfg[5];
            // Fills each slot so the per-field assignments in SetADCLimits and
            // UpdateActiveConfigWithProps start from a constructed element.
            for (int I = 0; I < 5; I++)
                ADCLimits[I] = new ADCCfg();

            // The AP-to-depth table is kept three ways: the vertex array, plus separate X and Y
            // arrays that SetTherapyConfig fills from the same vertices.
            APmilsToDepthmilsXvals = new Int16[10];
            APmilsToDepthmilsYvals = new Int16[10];
            APmilsToDepthmils = new LUTVertexCfg[10];
            for (int I = 0; I < 10; I++)
                APmilsToDepthmils[I] = new LUTVertexCfg();

            // The lbf-to-flex table uses the same three-array layout with five vertices;
            // SetFlexCompConfig fills all three together.
            LbfToFlexXvals = new Int16[5];
            LbfToFlexYvals = new Int16[5];
            LbfToFlex_mils = new LUTVertexCfg[5];
            for (int I = 0; I < 5; I++)
                LbfToFlex_mils[I] = new LUTVertexCfg();

            rmcData = new List<Tuple<string, string>>();
        }

        /// <summary>
        /// Returns false only when the name does not contain ".rmc", which is a substring test, so
        /// "x.rmc.bak" passes. Nothing here catches exceptions, so decode errors, unparsable times
        /// and missing rows throw. Find returns null when no row matches, and the .Item2 that
        /// follows then throws NullReferenceException.
        /// </summary>
        public bool Initialize(string rmcFilename)
        {
            if (!rmcFilename.Contains(".rmc"))
                return false;
            else
                RmcFileName = rmcFilename;

            // The decoder is built from the file and a type definition, and ProcessRawData must
            // run before RMC is read.
            decoder = new ARMDecoder(rmcFilename, definitions.velralorConfigDataTypeDef);
            decoder.ProcessRawData(definitions);

            rmc = decoder.RMC;

            // Clearing first keeps rows from an earlier Initialize out of this file's lookups. The
            // order of the AddRange calls decides which section's row a substring Find returns
            // first: device, then basic, history and log.
            rmcData.Clear();
            rmcData.AddRange(DictionaryToList(rmc.GetDevice()));
            rmcData.AddRange(DictionaryToList(rmc.GetBasic()));
            rmcData.AddRange(DictionaryToList(rmc.GetHistorySession()));
            rmcData.AddRange(DictionaryToList(rmc.GetLogSession()));

            DeviceSoftwareVersion = rmc.CodeVersion;
            // Must run before the SetConfig loop so the blocks are parsed into the layout for this
            // device. For example, "2.01.05" has Major 2 and selects ARM2.
            SetVersion(rmc.CodeVersion);
            rmc.GetConfig();

            // The position of each block in GetConfig's enumeration is cast to ConfigCTAG: the
            // first block becomes tag value 0, the second value 1, and so on. The block order must
            // therefore match the enum numbering. A position with no matching case falls to
            // SetConfig's default and is ignored.
            int index = 0;
            byte[] values;

            foreach (KeyValuePair<string,byte[]> kvp in rmc.GetConfig())
            {
                values = kvp.Value;
                // SetConfig's result is not checked here, so a block that fails to parse leaves
                // its properties at their earlier values.
                SetConfig((ConfigCTAG)index, values);
                index++;
            }

            // Get the utility software version at download
            ArmConnectVersion = rmcData.Find(armcv => armcv.Item1.Contains("App_Version")).Item2;

            // Determine the time difference between when the data were downloaded from the ARM,
            // relative to what the PC says the time was when the program was started.
            string timeText = rmcData.Find(time => time.Item1.Contains("PC")).Item2;
            // Find takes the first row whose key contains "PC" anywhere in it. DateTime.Parse uses
            // the current culture and throws FormatException on text it cannot read.
            PCDownloadTime = DateTime.Parse(timeText);

            timeText = rmcData.Find(time => time.Item1.Contains("Unit")).Item2;
            ArmDownloadTime = DateTime.Parse(timeText);
            // Unit time minus PC time, so the result is positive when the unit clock is ahead.
            // With unit 10:05:30 and PC 10:00:00 the text is "00:05:30"; with the clocks reversed
            // it is "-00:05:30".
            TimeDifference = ArmDownloadTime.Subtract(PCDownloadTime).ToString();

            // Each session dictionary's first value is taken as that session's file path and
            // reduced to its name.
            RmhFileName = GetFilename(rmc.GetHistorySession());
            RmlFileName = GetFilename(rmc.GetLogSession());
            // This lookup is an exact key match, unlike the substring matches above, so the key
            // must be spelled exactly.
            DeviceLifetimeCompressions = rmcData.Find(d => d.Item1 == "Current_compressions").Item2;

            return true;
        }

        /// <summary>
        /// Returns "" for an empty dictionary. Only the first entry in enumeration order is used,
        /// and any later entries are ignored.
        /// </summary>
        private string GetFilename(Dictionary<string, string> dict)
        {
            string filename = "";
            List<Tuple<string, string>> list = DictionaryToList(dict);

            if (list.Count > 0)
            {
                string tmp = list[0].Item2;
                // Keeps the text after the last backslash or system separator (a download under
                // Mono writes "/"). For "a\b.rmh" (backslash at index 1) this is Substring(2),
                // giving "b.rmh". With neither, LastIndexOfAny gives -1 and the whole string is kept.
                tmp = tmp.Substring(tmp.LastIndexOfAny(new[] { '\\', Path.DirectorySeparatorChar })+1);
                filename = tmp;
            }

            return filename;
        }
        /// <summary>
        /// Copies each pair in enumeration order into a list so callers can search it with Find.
        /// </summary>
        private List<Tuple<string, string>> DictionaryToList(Dictionary<string, string> _tDict)
        {
            List<Tuple<string, string>> tList = new List<Tuple<string, string>>();

            foreach (KeyValuePair<string, string> kvp in _tDict)
                tList.Add(Tuple.Create(kvp.Key, kvp.Value));

            return tList;
        }

        /// <summary>
        /// Summary values set by Initialize and SetConfig for a single download; none of them is
        /// written back into the content object.
        /// </summary>
        public DateTime PCDownloadTime { get; set; }
        public DateTime ArmDownloadTime { get; set; }
        public string TimeDifference { get; set; }
        public string ArmConnectVersion { get; set; }
        public string RmcFileName { get; set; }
        public string RmhFileName { get; set; }
        public string RmlFileName { get; set; }
        public string DeviceSerialNumber { get; set; }
        public string DeviceManufactureDate { get; set; }
        public string DeviceSoftwareVersion { get; set; }
        public string DeviceLifetimeCompressions { get; set; }
        public double CompressionRate { get; set; }
        public string ProtocolMode { get; set; }
        public double ProtocolBreaths { get; set; }
        public double ContinuousBreathing { get; set; }

        /// <summary>
        /// Returns the live content object, not a copy. Edits made through it reach GetConfig
        /// directly. SaveConfigXML first runs UpdateActiveConfigWithProps, though, so edits to
        /// fields that method writes are replaced by the property values.
        /// </summary>
        public ConfigContent CurrentConfig
        {
            get { return activeConfig; }
        }

        public Version CodeVersion { get; set; }

        #region Config Properties
        /// <summary>
        /// These properties mirror the content fields group by group. The Category attribute groups
        /// them in a property grid, and each Description is empty.
        /// </summary>
        [Description("")]
        [Category("Info")]
        public UInt32 ConfigVersion { get; set; }

        [Description("")]
        [Category("Info")]
        public UInt32 SerialNumber { get; set; }

        /// <summary>
        /// Written back into the content object only on the ARM2 path of
        /// UpdateActiveConfigWithProps.
        /// </summary>
        [Description("")]
        [Category("Info")]
        public Byte[] BluetoothInfo { get; set; }

        [Description("")]
        [Category("Info")]
        public UInt32 ModelNumber { get; set; }

        [Description("")]
        [Category("Info")]
        public DateTime MfgDate { get; set; }

        [Description("")]
        [Category("Info")]
        public DateTime MaintenanceDate { get; set; }

        [Description("")]
        [Category("Info")]
        public string DeviceName { get; set; }


        // Protocol Config
        [Description("")]
        [Category("Protocol")]
        public Byte CompressionsRate { get; set; }

        [Description("")]
        [Category("Protocol")]
        public Byte CompressionsPerCycle { get; set; }

        /// <summary>
        /// Exists only in the ARM1 protocol block; the ARM2 path neither reads nor writes it.
        /// </summary>
        [Description("")]
        [Category("Protocol")]
        public UInt16 CompressionDepth { get; set; }

        /// <summary>
        /// Exists only in the ARM2 protocol block; the ARM1 path neither reads nor writes it.
        /// </summary>
        [Description("")]
        [Category("Protocol")]
        public UInt16 DecompressionHeight { get; set; }

        [Description("")]
        [Category("Protocol")]
        public UInt16 CompressionDuration { get; set; }

        [Description("")]
        [Category("Protocol")]
        public UInt16 BreathsDuration { get; set; }

        [Description("")]
        [Category("Protocol")]
        public UInt16 BreathsPerCycle { get; set; }

        [Description("")]
        [Category("Protocol")]
        public UInt16 VentilationRate { get; set; }

        /// <summary>
        /// UpdateActiveConfigWithProps writes back only this array. Edits made to ADCLimitsMins,
        /// ADCLimitsMaxs or ADCLimitsErrors never reach the content object.
        /// </summary>
        [Description("")]
        [Category("ADC Limits")]
        public ADCCfg[] ADCLimits { get; set; }

        [Description("")]
        [Category("ADC Limits")]
        public int[] ADCLimitsMins { get; set; }

        [Description("")]
        [Category("ADC Limits")]
        public int[] ADCLimitsMaxs { get; set; }

        [Description("")]
        [Category("ADC Limits")]
        public ConfigContent.ErrorTypeCfg[] ADCLimitsErrors { get; set; }

        // Motor Config
        [Description("")]
        [Category("Motor Config")]
        public UInt32 StrokesLimit { get; set; }

        /// <summary>
        /// Used only by the ARM1 motor block, together with HoldPWMLimit.
        /// </summary>
        [Description("")]
        [Category("Motor Config")]
        public UInt32 CoastCountLimit { get; set; }

        [Description("")]
        [Category("Motor Config")]
        public UInt32 HoldPWMLimit { get; set; }

        /// <summary>
        /// This property and the adjust and ramp properties below are used only by the ARM2 motor
        /// block. StrokesLimit is shared by both layouts.
        /// </summary>
        [Description("")]
        [Category("Motor Config")]
        public UInt16 ACOffAdvance_ms { get; set; }

        [Description("")]
        [Category("Motor Config")]
        public UInt16 HoldingCurrentThreshold_mA { get; set; }

        [Description("")]
        [Category("Motor Config")]
        public UInt32 MaxCompressionsInAir { get; set; }
        [Description("")]
        [Category("Motor Config")]

        public UInt32 AdjustStartSpeed { get; set; }

        [Description("")]
        [Category("Motor Config")]
        public UInt32 AdjustEndSpeed { get; set; }

        [Description("")]
        [Category("Motor Config")]
        public UInt32 AdjustRampDelay_ms { get; set; }

        [Description("")]
        [Category("Motor Config")]
        public UInt32 AdjustRampDuration_ms { get; set; }

        // UI Config
        [Description("")]
        [Category("UI Config")]
        public UInt32 BatterySwapDelayms { get; set; }

        // Charger
        [Description("")]
        [Category("Charger")]
        public Byte HysteresisLow { get; set; }

        [Description("")]
        [Category("Charger")]
        public Byte HysteresisHigh { get; set; }

        [Description("")]
        [Category("Charger")]
        public UInt16 ChargerFlags { get; set; }

        [Description("")]
        [Category("Charger")]
        public UInt16 PVDDThresholdIdle { get; set; }

        [Description("")]
        [Category("Charger")]
        public UInt16 PVDDThresholdRunning { get; set; }

        [Description("")]
        [Category("Charger")]
        public UInt16 ThresholdActiveCharging { get; set; }

        [Description("")]
        [Category("Charger")]
        public UInt16 ThresholdDisplayFull { get; set; }

        // Mech Calibration
        [Description("")]
        [Category("Mech. Cal.")]
        public Byte ReferencePositionArm1 { get; set; }

        /// <summary>
        /// ARM2 stores the reference position as UInt16, while ARM1 uses the Byte
        /// ReferencePositionArm1 above; each layout reads and writes only its own property.
        /// </summary>
        [Description("")]
        [Category("Mech. Cal.")]
        public UInt16 ReferencePositionArm2 { get; set; }

        [Description("")]
        [Category("Mech. Cal.")]
        public UInt16 CupDistanceCorrection_mils { get; set; }

        [Description("")]
        [Category("Mech. Cal.")]
        public UInt16 HomeToBackboard_mils { get; set; }

        // Soft Start - ARM2 Specific start
        [Description("")]
        [Category("Soft Start")]
        public Byte CompressionCountPerDepth { get; set; }

        /// <summary>
        /// Set to the content's array reference and written back the same way, so the property and
        /// the content share one array.
        /// </summary>
        [Description("")]
        [Category("Soft Start")]
        public Byte[] Depths { get; set; }

        [Description("")]
        [Category("Therapy")]
        public Int16 MinimumCompression_mils { get; set; }

        [Description("")]
        [Category("Therapy")]
        public Int16 MinimumDecompression_mils { get; set; }

        [Description("")]
        [Category("Therapy")]
        public Int16 MinimumDwellTime_ms { get; set; }

        [Description("")]
        [Category("Therapy")]
        public Int16 MinimumCPM { get; set; }

        [Description("")]
        [Category("Therapy")]
        public Int16 CPMIncrement { get; set; }

        [Description("")]
        [Category("Therapy")]
        public Int16 DistIncrement_mils { get; set; }

        [Description("")]
        [Category("Therapy")]
        public LUTVertexCfg[] APmilsToDepthmils { get; set; }

        /// <summary>
        /// The X and Y arrays are derived from the vertices only for display.
        /// UpdateActiveConfigWithProps writes back the vertex array, not these.
        /// </summary>
        [Description("")]
        [Category("Therapy")]
        public Int16[] APmilsToDepthmilsXvals { get; set; }

        [Description("")]
        [Category("Therapy")]
        public Int16[] APmilsToDepthmilsYvals { get; set; }

        [Description("")]
        [Category("Flex Comp.")]
        public Int16 DefaultFlex_mils { get; set; }

        [Description("")]
        [Category("Flex Comp.")]
        public Int16 WeakChestPstallToPrestMin_mils { get; set; }

        [Description("")]
        [Category("Flex Comp.")]
        public Int16 StiffChestPstallToPrestMax_mils { get; set; }

        [Description("")]
        [Category("Flex Comp.")]
        public Int16 WeakChestFlex_mils { get; set; }

        [Description("")]
        [Category("Flex Comp.")]
        public Int16 NormalChestFlex_mils { get; set; }

        [Description("")]
        [Category("Flex Comp.")]
        public Int16 StiffChestFlex_mils { get; set; }

        [Description("")]
        [Category("Flex Comp.")]
        public Int16 FlexAdjustmentMargin_mils { get; set; }

        [Description("")]
        [Category("Flex Comp.")]
        public Int16 FlexAdjustmentUp_mils { get; set; }

        [Description("")]
        [Category("Flex Comp.")]
        public Int16 FlexAdjustmentDown_mils { get; set; }

        [Description("")]
        [Category("Flex Comp.")]
        public LUTVertexCfg[] LbfToFlex_mils { get; set; }

        [Description("")]
        [Category("Flex Comp.")]
        public Int16[] LbfToFlexXvals { get; set; }

        [Description("")]
        [Category("Flex Comp.")]
        public Int16[] LbfToFlexYvals { get; set; }

        // Production Config
        [Description("")]
        [Category("Product Config")]
        public UInt32 BurnInDuration_ms { get; set; }

        /// <summary>
        /// Production values are read out of arm2Config but are not written back by
        /// UpdateActiveConfigWithProps.
        /// </summary>
        [Description("")]
        [Category("Product Config")]
        public UInt32 ProductCfgFlags { get; set; }

        // End Production Config
        #endregion

        public void SetVersion(string ver)
        {
            // Null or empty text falls back so that Version gets parsable input. Other bad text,
            // such as "abc" or a lone "2", makes new Version throw.
            if (ver == null || ver == "")
                ver = "1.00.00";

            CodeVersion = new Version(ver);
            // Only Major 2 selects ARM2; Major 1, 3 or any other value selects ARM1. Switching
            // only repoints activeConfig, and no values are copied between the two layouts.
            if (CodeVersion.Major == 2)
            {
                activeConfig = arm2Config;
            }
            else
            {
                activeConfig = arm1Config;
            }
        }

        /// <summary>
        /// Simple tags are parsed by the active content and copied into one property; grouped tags
        /// go to the Set* helpers. The result is true even when a helper reports a parse failure or
        /// the tag is unknown. The bytes are parsed in whichever layout is active, so SetVersion
        /// must have chosen the layout first.
        /// </summary>
        public bool SetConfig(ConfigCTAG ctag, byte[] bytes)
        {
            switch (ctag)
            {
                case ConfigCTAG.CTAG_BLUETOOTH:
                    activeConfig.SetBluetoothInfo(bytes);
                    BluetoothInfo = activeConfig.BluetoothInfo;
                    break;

                case ConfigCTAG.CTAG_CONFIG_VERSION:
                    activeConfig.SetConfigVersion(bytes);
                    ConfigVersion = activeConfig.CfgVersion;
                    break;

                case ConfigCTAG.CTAG_SERIAL_NUMBER:
                    activeConfig.SetSerialNumber(bytes);
                    DeviceSerialNumber = activeConfig.SerialNumber;
                    break;

                case ConfigCTAG.CTAG_MANUFACTURING_DATE:
                    activeConfig.SetMfgDate(bytes);
                    MfgDate = activeConfig.MfgDate;
                    // Kept both as a DateTime and as date-only text in year-month-day order.
                    DeviceManufactureDate = activeConfig.MfgDate.ToString("yyyy-MM-dd");
                    break;

                case ConfigCTAG.CTAG_DEFAULT_PROTOCOL:
                    SetProtocol(bytes);
                    break;

                case ConfigCTAG.CTAG_ADC_LIMITS:
                    SetADCLimits(bytes);
                    break;

                case ConfigCTAG.CTAG_MOTOR_CONFIG:
                    SetMotorConfig(bytes);
                    break;

                case ConfigCTAG.CTAG_UI:
                    SetUIConfig(bytes);
                    break;

                case ConfigCTAG.CTAG_CHARGER:
                    SetCharger(bytes);
                    break;

                case ConfigCTAG.CTAG_MODEL_NUMBER:
                    activeConfig.SetModelNumber(bytes);
                    // The content stores the model number as int, cast here to UInt32;
                    // UpdateActiveConfigWithProps casts it back.
                    ModelNumber = (UInt32)activeConfig.ModelNumber;
                    break;

                case ConfigCTAG.CTAG_MECHANICAL:
                    SetMechConfig(bytes);
                    break;

                case ConfigCTAG.CTAG_MAINTENANCE:
                    activeConfig.SetMaintenanceDate(bytes);
                    MaintenanceDate = activeConfig.MaintDate;
                    break;

                case ConfigCTAG.CTAG_SOFT_START:
                    SetSoftStartConfig(bytes);
                    break;

                case ConfigCTAG.CTAG_THERAPY:
                    SetTherapyConfig(bytes);
                    break;

                case ConfigCTAG.CTAG_FLEX:
                    SetFlexCompConfig(bytes);
                    break;

                case ConfigCTAG.CTAG_UNIT_NAME:
                    activeConfig.SetDeviceName(bytes);
                    DeviceName = activeConfig.DeviceName;
                    break;

                case ConfigCTAG.CTAG_PRODUCTION:
                    SetProductCfg(bytes);
                    break;
                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// Copies bufflength bytes starting at bufferindex into a new array. For example, a 20-byte
        /// buffer with index 4 and length 8 yields bytes 4 through 11. Array.Copy throws when the
        /// range runs past the end of the buffer.
        /// </summary>
        public bool SetConfig(ConfigCTAG ctag, byte[] buffer,
                            int bufferindex, int bufflength)
        {
            byte[] bytes = new byte[bufflength];
            Array.Copy(buffer, bufferindex, bytes, 0, bufflength);
            return SetConfig(ctag, bytes);
        }

        /// <summary>
        /// Serializes from the content object, not from the properties, so property edits appear
        /// here only after UpdateActiveConfigWithProps. Returns null for a tag with no case.
        /// </summary>
        public byte[] GetConfig(ConfigCTAG ctag)
        {
            byte[] bytes = null;

            switch (ctag)
            {
                case ConfigCTAG.CTAG_BLUETOOTH:
                    bytes = activeConfig.GetBluetoothInfo();
                    break;

                case ConfigCTAG.CTAG_CONFIG_VERSION:
                    bytes = activeConfig.GetConfigVersion();
                    break;

                case ConfigCTAG.CTAG_SERIAL_NUMBER:
                    bytes = activeConfig.GetSerialNumber();
                    break;

                case ConfigCTAG.CTAG_MANUFACTURING_DATE:
                    bytes = activeConfig.GetMfgDate();
                    break;

                case ConfigCTAG.CTAG_DEFAULT_PROTOCOL:
                    bytes = activeConfig.GetProtocol();
                    break;

                case ConfigCTAG.CTAG_ADC_LIMITS:
                    bytes = activeConfig.GetADCLimits();
                    break;

                case ConfigCTAG.CTAG_MOTOR_CONFIG:
                    bytes = activeConfig.GetMotorConfig();
                    break;

                case ConfigCTAG.CTAG_UI:
                    bytes = activeConfig.GetUICfg();
                    break;

                case ConfigCTAG.CTAG_CHARGER:
                    bytes = activeConfig.GetChargerCfg();
                    break;

                case ConfigCTAG.CTAG_MODEL_NUMBER:
                    bytes = activeConfig.GetModelNumber();
                    break;

                case ConfigCTAG.CTAG_MECHANICAL:
                    bytes = activeConfig.GetMechCal();
                    break;

                case ConfigCTAG.CTAG_MAINTENANCE:
                    bytes = activeConfig.GetMaintenanceDate();
                    break;

                case ConfigCTAG.CTAG_SOFT_START:
                    bytes = activeConfig.GetSoftStartCfg();
                    break;

                case ConfigCTAG.CTAG_THERAPY:
                    bytes = activeConfig.GetTherapyCfg();
                    break;

                case ConfigCTAG.CTAG_FLEX:
                    bytes = activeConfig.GetFlexCompCfg();
                    break;

                case ConfigCTAG.CTAG_UNIT_NAME:
                    bytes = activeConfig.GetDeviceName();
                    break;

                case ConfigCTAG.CTAG_PRODUCTION:
                    bytes = activeConfig.GetProductCfg();
                    break;
                default:
                    break;
            }

            return bytes;
        }

        public bool SetProtocol(byte[] bytes)
        {
            // On a parse failure ProtocolMode is set to a single space, and every other protocol
            // property keeps its earlier value.
            if (!activeConfig.SetProtocol(bytes))
            {
                ProtocolMode = " ";
                return false;
            }
            else
                SetProtocol();

            return true;
        }

        private void SetProtocol()
        {
            // Active ARM1 content (SetVersion or LoadConfig chose it) reads the ARM1 fields; ARM2
            // content reads ARM2. CompressionDepth and CompressionDuration exist only in the ARM1
            // block, so on the ARM2 path they keep their earlier values.
            if (activeConfig.GetType() == typeof(ConfigArm1Content))
            {
                BreathsDuration = arm1Config.ProtocolCfg.breaths_duration;
                BreathsPerCycle = arm1Config.ProtocolCfg.breaths_per_cycle;
                CompressionDepth = arm1Config.ProtocolCfg.compressions_depth;
                CompressionDuration = arm1Config.ProtocolCfg.compressions_duration;
                CompressionsPerCycle = arm1Config.ProtocolCfg.compressions_per_cycle;
                CompressionsRate = arm1Config.ProtocolCfg.compressions_rate;
                VentilationRate = arm1Config.ProtocolCfg.ventilation_rate;
            }
            else
            {
                BreathsDuration = arm2Config.ProtocolCfg.breaths_duration;
                BreathsPerCycle = arm2Config.ProtocolCfg.breaths_per_cycle;
              CompressionsPerCycle = arm2Config.ProtocolCfg.compressions_per_cycle;
                CompressionsRate = arm2Config.ProtocolCfg.compressions_rate;
                DecompressionHeight = arm2Config.ProtocolCfg.decompressions_height;
                VentilationRate = arm2Config.ProtocolCfg.ventilation_rate;
            }

            // Compressions per cycle and breaths per cycle joined with a colon, so 30 and 2 give
            // "30:2".
            ProtocolMode = CompressionsPerCycle.ToString() + 
                ":" + BreathsPerCycle.ToString();
            // Divides by 1000.0 so the result is fractional; a BreathsDuration of 1500 gives 1.5.
            ProtocolBreaths = BreathsDuration / 1000.0d;
            ContinuousBreathing = BreathsPerCycle;
        }

        public bool SetADCLimits(byte[] bytes)
        {
            if (!activeConfig.SetADCLimits(bytes))
                return false;
            else
                SetADCLimits();

            return true;
        }

        private void SetADCLimits()
        {
            int I = 0;

            // One pass per limit in the content. The target arrays hold five elements, so content
            // with more than five limits throws IndexOutOfRangeException at the sixth.
            foreach (ADCCfg limits in activeConfig.ADCLimits.limits)
            {
                ADCLimits[I].min = limits.min;
                ADCLimits[I].max = limits.max;
                ADCLimits[I].error_type = limits.error_type;

                ADCLimitsMins[I] = limits.min;
                ADCLimitsMaxs[I] = limits.max;
                ADCLimitsErrors[I] = limits.error_type;
                I++;
            }
        }

        public bool SetMotorConfig(byte[] bytes)
        {
            if (!activeConfig.SetMotorConfig(bytes))
                return false;
            else
                SetMotorConfig();

            return true;
        }

        /// <summary>
        /// The ARM1 path copies three limits. The ARM2 path copies the strokes limit plus the
        /// current and ramp fields. Properties that belong to the other layout keep their earlier
        /// values.
        /// </summary>
        private void SetMotorConfig()
        {
            if (activeConfig.GetType() == typeof(ConfigArm1Content))
            {
                StrokesLimit = arm1Config.MotorCfg.service_strokes_limit;
                CoastCountLimit = arm1Config.MotorCfg.coast_count_limit;
                HoldPWMLimit = arm1Config.MotorCfg.hold_pwm_limit;
            }
            else
            {
                StrokesLimit = arm2Config.MotorCfg.service_strokes_limit;
                ACOffAdvance_ms = arm2Config.MotorCfg.AC_off_advance_ms;
                HoldingCurrentThreshold_mA = arm2Config.MotorCfg.holding_current_threshold_mA;
                MaxCompressionsInAir = arm2Config.MotorCfg.max_compressions_in_air;
                AdjustStartSpeed = arm2Config.MotorCfg.adjust_start_speed;
                AdjustEndSpeed = arm2Config.MotorCfg.adjust_end_speed;
                AdjustRampDelay_ms = arm2Config.MotorCfg.adjust_ramp_delay_ms;
                AdjustRampDuration_ms = arm2Config.MotorCfg.adjust_ramp_duration_ms;
            }
        }

        public bool SetUIConfig(byte[] bytes)
        {
            if (!activeConfig.SetUICfg(bytes))
                return false;
            else
                SetUIConfig();

            return true;
        }

        private void SetUIConfig()
        {
            // Read through the base type, since both layouts expose the same UI block.
            BatterySwapDelayms = activeConfig.UICfg.battery_swap_delay_ms;
        }

        public bool SetCharger(byte[] bytes)
        {
            if (!activeConfig.SetChargerCfg(bytes))
                return false;
            else
                SetCharger();

            return true;
        }

        private void SetCharger()
        {
            // Read through the base type, since both layouts share the charger block; all seven
            // fields are copied on every call.
            HysteresisLow = activeConfig.ChargerCfg.hysteresis_low;
            HysteresisHigh = activeConfig.ChargerCfg.hysteresis_high;
            ChargerFlags = activeConfig.ChargerCfg.flags;
            PVDDThresholdIdle = activeConfig.ChargerCfg.PVDD_threshold_idle;
            PVDDThresholdRunning = activeConfig.ChargerCfg.PVDD_threshold_running;
            ThresholdActiveCharging = activeConfig.ChargerCfg.threshold_active_charging;
            ThresholdDisplayFull = activeConfig.ChargerCfg.threshold_display_full;

        }

        public bool SetMechConfig(byte[] bytes)
        {
            if (!activeConfig.SetMechCal(bytes))
                return false;
            else
                SetMechConfig();

            return true;
        }

        private void SetMechConfig()
        {
            // The test here is for ARM2, so any other content type, including a plain
            // ConfigContent, takes the ARM1 branch.
            if (activeConfig.GetType() == typeof(ConfigArm2Content))
            {
                ReferencePositionArm2 = arm2Config.MechCalCfg.reference_position;
                CupDistanceCorrection_mils = arm2Config.MechCalCfg.cup_distance_correction_mils;
                HomeToBackboard_mils = arm2Config.MechCalCfg.home_to_backboard_mils;
            }
            else
            {
                ReferencePositionArm1 = arm1Config.MechCalCfg.reference_position;
            }
        }

        public bool SetSoftStartConfig(byte[] bytes)
        {
            if (!activeConfig.SetSoftStartCfg(bytes))
                return false;
            else
                SetSoftStartConfig();

            return true;
        }

        private void SetSoftStartConfig()
        {
            // Reads arm2Config whichever layout is active. Under ARM1 these values are whatever
            // arm2Config last held.
            CompressionCountPerDepth = arm2Config.SoftStartCfg.compressions_count_per_depth;
            Depths = arm2Config.SoftStartCfg.depths;
        }

        public bool SetTherapyConfig(byte[] bytes)
        {
            if (!activeConfig.SetTherapyCfg(bytes))
                return false;
            else
                SetTherapyConfig();

            return true;
        }
        
        private void SetTherapyConfig()
        {
            // Like soft start, these values come from arm2Config directly rather than from
            // activeConfig.
            MinimumCompression_mils = arm2Config.TherapyCfg.minimum_compression_mils;
            MinimumDecompression_mils = arm2Config.TherapyCfg.minimum_decompression_mils;
            MinimumDwellTime_ms = arm2Config.TherapyCfg.minimum_dwell_time_ms;
            MinimumCPM = arm2Config.TherapyCfg.minimum_cpm;
            CPMIncrement = arm2Config.TherapyCfg.cpm_increment;
            DistIncrement_mils = arm2Config.TherapyCfg.dist_increment_mils;
            
            // The table is copied only when the content has one. The loop then copies exactly ten
            // entries, so a present table must hold at least ten.
            if(arm2Config.TherapyCfg.AP_mils_to_depth_mils != null)
            {
                for(int I = 0; I < 10; I++)
                {
                    APmilsToDepthmils[I] = arm2Config.TherapyCfg.AP_mils_to_depth_mils[I];
                    // X and Y are taken from the slot just assigned, so all three arrays stay in
                    // step.
                    APmilsToDepthmilsXvals[I] = APmilsToDepthmils[I].x;
                    APmilsToDepthmilsYvals[I] = APmilsToDepthmils[I].y;
                }
            }
        }

        public bool SetFlexCompConfig(byte[] bytes)
        {
            if (!activeConfig.SetFlexCompCfg(bytes))
                return false;
            else
                SetFlexCompConfig();

            return true;
        }

        private void SetFlexCompConfig()
        {
            DefaultFlex_mils = arm2Config.FlexCompCfg.default_flex_mils;
            WeakChestPstallToPrestMin_mils = arm2Config.FlexCompCfg.weak_chest_pstall_to_prest_min_mils;
            StiffChestFlex_mils = arm2Config.FlexCompCfg.stiff_chest_flex_mils;
            WeakChestFlex_mils = arm2Config.FlexCompCfg.weak_chest_flex_mils;
            StiffChestPstallToPrestMax_mils = arm2Config.FlexCompCfg.stiff_chest_pstall_to_prest_max_mils;
            NormalChestFlex_mils = arm2Config.FlexCompCfg.normal_chest_flex_mils;
            FlexAdjustmentMargin_mils = arm2Config.FlexCompCfg.flex_adjustment_margin_mils;
            FlexAdjustmentDown_mils = arm2Config.FlexCompCfg.flex_adjustment_down_mils;
            FlexAdjustmentUp_mils = arm2Config.FlexCompCfg.flex_adjustment_up_mils;

            // Copies exactly five entries when the table is present, so the content table must
            // hold at least five.
            if(arm2Config.FlexCompCfg.lbf_to_flex_mils != null)
            {
                for(int I = 0; I < 5; I++)
                {
                    LbfToFlex_mils[I] = arm2Config.FlexCompCfg.lbf_to_flex_mils[I];
                    LbfToFlexXvals[I] = arm2Config.FlexCompCfg.lbf_to_flex_mils[I].x;
                    LbfToFlexYvals[I] = arm2Config.FlexCompCfg.lbf_to_flex_mils[I].y;
                }
            }
        }

        public bool SetProductCfg(byte[] bytes)
        {
            if (!activeConfig.SetProductCfg(bytes))
                return false;
            else
                SetProductCfg();
            return true;
        }

        private void SetProductCfg()
        {
            // Read from arm2Config directly, as with the other ARM2-only groups.
            BurnInDuration_ms = arm2Config.ProductCfg.burn_in_duration_ms;
            ProductCfgFlags = arm2Config.ProductCfg.flags;
        }

        /// <summary>
        /// Reverse of the Set* helpers: shared fields are written first, then the protocol,
        /// mechanical and motor blocks of the active layout. On ARM2 the Bluetooth, soft start,
        /// therapy and flex blocks follow. Production settings and the ADC parallel arrays are not
        /// written back.
        /// </summary>
        public void UpdateActiveConfigWithProps()
        {

            activeConfig.CfgVersion = ConfigVersion;
            activeConfig.SerialNumber = DeviceSerialNumber;
            activeConfig.ModelNumber = (int)ModelNumber;
            activeConfig.MfgDate = MfgDate;
            activeConfig.MaintDate = MaintenanceDate;
            activeConfig.DeviceName = DeviceName;

            // Loops over all five ADCLimits slots, so the content's limits must hold at least five
            // entries.
            for (int I = 0; I < ADCLimits.Length; I++)
            {
                activeConfig.ADCLimits.limits[I].min = ADCLimits[I].min;
                activeConfig.ADCLimits.limits[I].max = ADCLimits[I].max;
                activeConfig.ADCLimits.limits[I].error_type = ADCLimits[I].error_type;
            }

            // Declared without new, so the compiler requires every field to be assigned before the
            // struct is stored. Adding a field to any of these config structs stops compilation
            // until this method assigns it.
            ARMxUICfg ui;
            ui.battery_swap_delay_ms = BatterySwapDelayms;

            activeConfig.UICfg = ui;

            ARMxChargerCfg charger;
            charger.hysteresis_low = HysteresisLow;
            charger.hysteresis_high = HysteresisHigh;
            charger.flags = ChargerFlags;
            charger.PVDD_threshold_idle = PVDDThresholdIdle;
            charger.PVDD_threshold_running = PVDDThresholdRunning;
            charger.threshold_active_charging = ThresholdActiveCharging;
            charger.threshold_display_full = ThresholdDisplayFull;

            activeConfig.ChargerCfg = charger;

            if (activeConfig.GetType() == typeof(ConfigArm1Content))
            {
                ARM1ProtocolCfg protocol;
                protocol.breaths_duration = BreathsDuration;
                protocol.breaths_per_cycle = BreathsPerCycle;
                protocol.compressions_depth = CompressionDepth;
                protocol.compressions_duration = CompressionDuration;
                protocol.compressions_per_cycle = CompressionsPerCycle;
                protocol.compressions_rate = CompressionsRate;
                protocol.ventilation_rate = VentilationRate;

                ((ConfigArm1Content)activeConfig).ProtocolCfg = protocol;

                ARM1MechCalCfg mech;
                mech.reference_position = ReferencePositionArm1;

                ((ConfigArm1Content)activeConfig).MechCalCfg = mech;
                ARM1MotorCfg motor;
                motor.coast_count_limit = CoastCountLimit;
                motor.hold_pwm_limit = HoldPWMLimit;
                motor.service_strokes_limit = StrokesLimit;

                ((ConfigArm1Content)activeConfig).MotorCfg = motor;
            }
            else
            {
                // Bluetooth data is written back only for ARM2; ARM1 content keeps what it parsed.
                activeConfig.BluetoothInfo = BluetoothInfo;

                ARM2ProtocolCfg protocol;
                protocol.breaths_per_cycle = BreathsPerCycle;
                protocol.breaths_duration = BreathsDuration;
                protocol.compressions_per_cycle = CompressionsPerCycle;
                protocol.compressions_rate = CompressionsRate;
                protocol.decompressions_height = DecompressionHeight;
                protocol.ventilation_rate = VentilationRate;

                ((ConfigArm2Content)activeConfig).ProtocolCfg = protocol;

                ARM2MechCalCfg mech;
                mech.cup_distance_correction_mils = CupDistanceCorrection_mils;
                mech.home_to_backboard_mils = HomeToBackboard_mils;
                mech.reference_position = ReferencePositionArm2;

                ((ConfigArm2Content)activeConfig).MechCalCfg = mech;

                ARM2MotorCfg motor;
                motor.AC_off_advance_ms = ACOffAdvance_ms;
                motor.adjust_end_speed = AdjustEndSpeed;
                motor.adjust_ramp_delay_ms = AdjustRampDelay_ms;
                motor.adjust_ramp_duration_ms = AdjustRampDuration_ms;
                motor.adjust_start_speed = AdjustStartSpeed;
                motor.holding_current_threshold_mA = HoldingCurrentThreshold_mA;
                motor.max_compressions_in_air = MaxCompressionsInAir;
                motor.service_strokes_limit = StrokesLimit;

                ((ConfigArm2Content)activeConfig).MotorCfg = motor;

                ARM2SoftStartCfg softstart;
                softstart.compressions_count_per_depth = CompressionCountPerDepth;
                softstart.depths = Depths;

                ((ConfigArm2Content)activeConfig).SoftStartCfg = softstart;

                ARM2TherapyCfg therapy;
                // The content receives this array reference, so later changes to APmilsToDepthmils
                // elements are visible through the content too.
                therapy.AP_mils_to_depth_mils = APmilsToDepthmils;
                therapy.cpm_increment = CPMIncrement;
                therapy.dist_increment_mils = DistIncrement_mils;
                therapy.minimum_compression_mils = MinimumCompression_mils;
                therapy.minimum_cpm = MinimumCPM;
                therapy.minimum_decompression_mils = MinimumDecompression_mils;
                therapy.minimum_dwell_time_ms = MinimumDwellTime_ms;

                ((ConfigArm2Content)activeConfig).TherapyCfg = therapy;

                ARM2FlexCompCfg flex;
                flex.default_flex_mils = DefaultFlex_mils;
                flex.flex_adjustment_down_mils = FlexAdjustmentDown_mils;
                flex.flex_adjustment_margin_mils = FlexAdjustmentMargin_mils;
                flex.flex_adjustment_up_mils = FlexAdjustmentUp_mils;
                flex.lbf_to_flex_mils = LbfToFlex_mils;
                flex.normal_chest_flex_mils = NormalChestFlex_mils;
                // The reserved field is always written as zero, whatever value was parsed.
                flex.reserved = 0;
                flex.stiff_chest_flex_mils = StiffChestFlex_mils;
                flex.stiff_chest_pstall_to_prest_max_mils = StiffChestPstallToPrestMax_mils;
                flex.weak_chest_flex_mils = WeakChestFlex_mils;
                flex.weak_chest_pstall_to_prest_min_mils = WeakChestPstallToPrestMin_mils;

                ((ConfigArm2Content)activeConfig).FlexCompCfg = flex;
            }
        }

        public bool SaveConfigXML(string filename)
        {
            try
            {
                // Pushes property edits into the content first, so the file reflects the current
                // properties rather than only the last parsed bytes.
                UpdateActiveConfigWithProps();

                // Serializing by the runtime type makes the root element ConfigArm1Content or
                // ConfigArm2Content, which is what LoadConfig checks. Any exception returns false,
                // and an existing file is overwritten because the StreamWriter does not append.
                var writer = new XmlSerializer(activeConfig.GetType());
                var file = new StreamWriter(filename, false);
                writer.Serialize(file, activeConfig);
                file.Close();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Refreshes properties from activeConfig after a load: ConfigVersion, the unit's info and
        /// every group, so that a save after the load writes the loaded values back.
        /// </summary>
        private void InitConfigs()
        {
            ConfigVersion = activeConfig.CfgVersion;
            DeviceSerialNumber = activeConfig.SerialNumber;
            ModelNumber = (UInt32)activeConfig.ModelNumber;
            MfgDate = activeConfig.MfgDate;
            MaintenanceDate = activeConfig.MaintDate;
            DeviceName = activeConfig.DeviceName;
            // Copied for both layouts, although only the ARM2 path of UpdateActiveConfigWithProps
            // writes it back.
            BluetoothInfo = activeConfig.BluetoothInfo;
            // These helpers read arm2Config for flex, product, soft start and therapy, so after an
            // ARM1 load those properties show arm2Config's current values.
            SetADCLimits();
            SetCharger();
            SetFlexCompConfig();
            SetMechConfig();
            SetMotorConfig();
            SetProductCfg();
            SetProtocol();
            SetSoftStartConfig();
            SetTherapyConfig();
            SetUIConfig();

        }

        public bool LoadConfig(string filename)
        {
            // Replaced before anything is read, so on a false return activeConfig is this empty
            // object rather than the earlier layout.
            activeConfig = new ConfigContent();

            // Verify this is an Armx config file

            try
            {
                // The whole file is loaded once only to inspect the root element's local name; any
                // root other than the two layout names returns false.
                XDocument doc = XDocument.Load(filename);

                Type t;
                if (doc.Root.Name.LocalName == "ConfigArm1Content")
                    t = typeof(ConfigArm1Content);
                else if (doc.Root.Name.LocalName == "ConfigArm2Content")
                    t = typeof(ConfigArm2Content);
                else
                    return false;

                var reader = new XmlSerializer(t);
                // The file is opened a second time for deserialization; the using declaration
                // disposes the stream even if Deserialize throws.
                using var file = new FileStream(filename, FileMode.Open, FileAccess.Read);
                if (t == typeof(ConfigArm1Content))
                {
                    activeConfig = (ConfigArm1Content)reader.Deserialize(file);
                    // The loaded object also replaces arm1Config, so helpers that read arm1Config
                    // directly see the loaded values; arm2Config is left unchanged.
                    arm1Config = (ConfigArm1Content)activeConfig;
                }
                else
                {
                    activeConfig = (ConfigArm2Content)reader.Deserialize(file);
                    // Likewise replaces arm2Config, so the ARM2-only helpers read the loaded
                    // values; arm1Config is left unchanged.
                    arm2Config = (ConfigArm2Content)activeConfig;
                }


                file.Close();
                // Loading does not change CodeVersion. The helpers called by InitConfigs choose
                // ARM1 or ARM2 fields by the loaded content's type.
                InitConfigs();
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
