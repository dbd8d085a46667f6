/*
 * Base configuration record for a device: it stores identity fields, the shared ADC limit, UI and
 * charger blocks, and the config version, and converts each between device bytes and typed
 * properties. The serial number and version travel as four bytes read little-endian and the model
 * number in host byte order. Dates travel as seconds from a fixed epoch, the device name as UTF-8,
 * and blocks as marshalled struct images checked by exact size. Model-specific blocks are virtual
 * stubs that return false or null, which ConfigArm1Content and ConfigArm2Content override.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Globalization;

namespace ARMCommonUtils
{
    [Serializable]
    public class ConfigContent
    {
        /// <summary>
        /// Each value equals a category base plus a kind from the constants below, e.g. ERROR 4 +
        /// PERSISTENT 2 = 6 (PERSISTENT_ERROR) and WARNING 0 + SERVICE 3 = 3 (SERVICE_WARNING).
        /// </summary>
        public enum ErrorTypeCfg
        {
            CLEAR_WARNING,      // 0
            TRANSIENT_WARNING,  // 1
            PERSISTENT_WARNING, // 2
            SERVICE_WARNING,    // 3
            CLEAR_ERROR,        // 4
            TRANSIENT_ERROR,    // 5
            PERSISTENT_ERROR,   // 6
            SERVICE_ERROR,      // 7
        };

        #region Private Variables

        private const int ERROR = 4;
        private const int WARNING = 0;
        private const int CLEAR = 0;
        private const int TRANSIENT = 1;
        private const int PERSISTENT = 2;
        private const int SERVICE = 3;

        /// <summary>
        /// The constructor fills this object with five ADCCfg entries, and SetADCLimits can replace
        /// the whole object.
        /// </summary>
        protected ARMxADCLimits adcLimits = new ARMxADCLimits();

        /// <summary>
        /// Four-slot scratch array shared by the byte-array overloads of SetMfgDate and
        /// SetMaintenanceDate and overwritten on each call.
        /// </summary>
        private int[] numarr;

        #endregion

        public ConfigContent()
        {
            numarr = new int[4];
            adcLimits.limits = new ADCCfg[5];

            for (int i = 0; i < 5; i++)
                adcLimits.limits[i] = new ADCCfg();

        }

        #region Device Config

        public string SerialNumber { get; set; }

        public byte[] BluetoothInfo { get; set; }

        public DateTime MfgDate { get; set; }

        public int ModelNumber { get; set; }

        public string DeviceName { get; set; }

        public DateTime MaintDate { get; set; }

        #endregion

        #region ADC Limits

        public ARMxADCLimits ADCLimits
        {
            get { return adcLimits; }
            set { this.adcLimits = value; }
        }

        #endregion

        #region UI Cfg

        public ARMxUICfg UICfg { get; set; }

        #endregion

        #region charger cfg

        public ARMxChargerCfg ChargerCfg { get; set; }

        #endregion

        #region InitCfg

        /// <summary>
        /// Set the config version number
        /// </summary>
        public uint CfgVersion { get; set; }

        /// <summary>
        /// Reads the first four bytes little-endian and returns true in every case; a null or short
        /// array stores int.MinValue, which becomes 2147483648 as a uint.
        /// </summary>
        public virtual bool SetConfigVersion(byte[] bytes)
        {
            this.CfgVersion = (UInt32)CommonUtils.ConvertArrayToInt(bytes, 0);
            return true;
        }

        /// <summary>
        /// The cast reinterprets the bits, so on little-endian hosts values above int.MaxValue
        /// round-trip unchanged through the four bytes.
        /// </summary>
        public virtual byte[] GetConfigVersion()
        {
            return CommonUtils.ConvertIntToBytes((int)this.CfgVersion);
        }

        #endregion

        #region InitConfig

        #region Device Config

        /// <summary>
        /// Setting for the bluetooth info
        /// </summary>
        /// <param name="btInfo"></param>
        /// <returns></returns>
        public virtual bool SetBluetoothInfo(byte[] btInfo)
        {
            // Empty input is rejected as well as null, so BluetoothInfo keeps its previous value
            // in both cases.
            if (btInfo == null || btInfo.Length == 0)
            {
                return false;
            }

            //Initialize the containing object
            this.BluetoothInfo = new byte[btInfo.Length];
            //Cycle through
            for (int i = 0; i < btInfo.Length; i++)
            {
                this.BluetoothInfo[i] = btInfo[i];
            }
            return true;
        }

        /// <summary>
        /// Gets the bluetooth module settings
        /// </summary>
        /// <returns></returns>
        public virtual byte[] GetBluetoothInfo()
        {
            // Hands back a copy, so callers cannot change the stored bytes through the result;
            // returns null when nothing was stored.
            if (BluetoothInfo == null || BluetoothInfo.Length == 0)
            {
                return null;
            }

            byte[] array = new byte[this.BluetoothInfo.Length];
            for (int i = 0; i < this.BluetoothInfo.Length; i++)
            {
                array[i] = this.BluetoothInfo[i];
            }
            return array;
        }

        /// <summary>
        /// Needs exactly four bytes; a null array throws on the Length check instead of returning
        /// false.
        /// </summary>
        public virtual bool SetSerialNumber(byte[] arr)
        {
            if (arr.Length != 4)
                return false;

            this.SerialNumber = CommonUtils.CreateSerialNumber(arr);
            return true;
        }

        /// <summary>
        /// A null, non-numeric or out-of-range SerialNumber makes int.Parse throw, and that
        /// exception is turned into a null result.
        /// </summary>
        public virtual byte[] GetSerialNumber()
        {
            try
            {
                return CommonUtils.ConvertIntToBytes(int.Parse(this.SerialNumber));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Entries are bytes, least significant first, counting seconds from the epoch. Example:
        /// {0x80, 0x51, 0x01, 0} gives 128 + 81*256 + 65536 = 86400, one day after the epoch.
        /// </summary>
        public virtual bool SetMfgDate(int[] arr)
        {
            if (arr.Length != 4)
                return false;

            int seconds = CommonUtils.ConvertDateBytesToSeconds(arr);
            this.MfgDate = DateTime.ParseExact("1/1/2000 00:00:00", "M/d/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            this.MfgDate = this.MfgDate.AddSeconds(seconds);
            return true;
        }

        /// <summary>
        /// Widens the bytes into numarr so that the int[] overload does the conversion; a null
        /// array throws on the Length check.
        /// </summary>
        public virtual bool SetMfgDate(byte[] bytes)
        {
            if (bytes.Length != 4)
                return false;

            for (int i = 0; i < 4; ++i)
                numarr[i] = bytes[i];

            return this.SetMfgDate(numarr);
        }

        /// <summary>
        /// Inverse of SetMfgDate: the whole seconds between MfgDate and the epoch, with fractional
        /// seconds truncated by the cast, as four host-order bytes.
        /// </summary>
        public virtual byte[] GetMfgDate()
        {
            try
            {
                TimeSpan ts = this.MfgDate - DateTime.ParseExact("1/1/2000 00:00:00", "M/d/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                return CommonUtils.ConvertIntToBytes((int)ts.TotalSeconds);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Uses the same encoding as SetMfgDate(int[]), applied to MaintDate.
        /// </summary>
        public virtual bool SetMaintenanceDate(int[] arr)
        {
            if (arr.Length != 4)
                return false;

            int seconds = CommonUtils.ConvertDateBytesToSeconds(arr);
            this.MaintDate = DateTime.ParseExact("1/1/2000 00:00:00", "M/d/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            this.MaintDate = this.MaintDate.AddSeconds(seconds);
            return true;
        }

        public virtual bool SetMaintenanceDate(byte[] bytes)
        {
            if (bytes.Length != 4)
                return false;

            for (int i = 0; i < 4; ++i)
                numarr[i] = bytes[i];

            return this.SetMaintenanceDate(numarr);
        }

        /// <summary>
        /// Mirrors GetMfgDate for MaintDate, so on little-endian hosts a date set from four bytes
        /// gives the same four bytes back.
        /// </summary>
        public virtual byte[] GetMaintenanceDate()
        {
            try
            {
                TimeSpan ts = this.MaintDate - DateTime.ParseExact("1/1/2000 00:00:00", "M/d/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                return CommonUtils.ConvertIntToBytes((int)ts.TotalSeconds);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// BitConverter reads in host byte order, unlike the fixed little-endian sum in
        /// ConvertArrayToInt, and GetModelNumber writes in the same host order.
        /// </summary>
        public virtual bool SetModelNumber(byte[] bytes)
        {
            if (bytes.Length != 4)
                return false;

            this.ModelNumber = BitConverter.ToInt32(bytes, 0);
            return true;
        }

        public virtual byte[] GetModelNumber()
        {
            return BitConverter.GetBytes(this.ModelNumber);
        }

        /// <summary>
        /// Any byte count is accepted: an empty array leaves DeviceName as an empty string rather
        /// than null, and any non-null input returns true.
        /// </summary>
        public virtual bool SetDeviceName(byte[] bytes)
        {
            this.DeviceName = "";

            if (bytes.Length != 0)
            {
                this.DeviceName = Encoding.UTF8.GetString(bytes);
            }
            return true;
        }

        public virtual byte[] GetDeviceName()
        {
            // Null only when DeviceName was never assigned, because SetDeviceName always assigns a
            // string, even if empty.
            if (this.DeviceName == null)
            {
                return null;
            }
            // Written as UTF-8, the encoding SetDeviceName reads.
            return Encoding.UTF8.GetBytes(this.DeviceName);
        }

        #endregion

        /// <summary>
        /// Sets the Protocol configuration
        /// </summary>
        /// <param name="bytes">Protocol configuration in bytes</param>
        /// <returns>True if success</returns>
        public virtual bool SetProtocol(byte[] bytes)
        {
            // The protocol, mechanical calibration and motor stubs here return false or null;
            // ConfigArm1Content and ConfigArm2Content override all three.
            return false;
        }

        public virtual byte[] GetProtocol()
        {
            return null;
        }

        /// <summary>
        /// Set the Mechanical Calibration
        /// </summary>
        /// <param name="bytes">Mechanical calibration in bytes</param>
        /// <returns>True if success</returns>
        public virtual bool SetMechCal(byte[] bytes)
        {
            return false;
        }

        public virtual byte[] GetMechCal()
        {
            return null;
        }

        public virtual bool SetMotorConfig(byte[] bytes)
        {
            return false;
        }

        public virtual byte[] GetMotorConfig()
        {
            return null;
        }

        /// <summary>
        /// Uses the same exact-size check, unmarshal and assign steps as the subclass blocks, with
        /// the current ADCLimits supplying the target type and size.
        /// </summary>
        public virtual bool SetADCLimits(byte[] bytes)
        {
            if(CheckBytesAndStructSize(bytes, ADCLimits) == false)
            {
                return false;
            }

            object tempObj = ADCLimits;
            CommonUtils.ByteArrayToStruct(bytes, ref tempObj);
            this.ADCLimits = (ARMxADCLimits)tempObj;
            
            return true;
        }

        public virtual byte[] GetADCLimits()
        {
            return CommonUtils.StructToByteArray(ADCLimits);
        }

        /// <summary>
        /// The size check rejects a null current UICfg, so the setter needs an existing value to
        /// learn the expected size; SetChargerCfg works the same way.
        /// </summary>
        public virtual bool SetUICfg(byte[] bytes)
        {
            if (CheckBytesAndStructSize(bytes, UICfg) == false)
            {
                return false;
            }

            object tempObj = UICfg;
            CommonUtils.ByteArrayToStruct(bytes, ref tempObj);
            this.UICfg = (ARMxUICfg)tempObj;

            return true;
        }

        public virtual byte[] GetUICfg()
        {
            return CommonUtils.StructToByteArray(UICfg);
        }

        public virtual bool SetChargerCfg(byte[] bytes)
        {
            if (CheckBytesAndStructSize(bytes, ChargerCfg) == false)
            {
                return false;
            }

            object tempObj = ChargerCfg;
            CommonUtils.ByteArrayToStruct(bytes, ref tempObj);
            this.ChargerCfg = (ARMxChargerCfg)tempObj;

            return true;
        }

        public virtual byte[] GetChargerCfg()
        {
            return CommonUtils.StructToByteArray(ChargerCfg);
        }

        /// <summary>
        /// Among these classes, only ConfigArm2Content overrides the soft start, therapy, flex
        /// compensation and product stubs.
        /// </summary>
        public virtual bool SetSoftStartCfg(byte[] bytes)
        {
            return false;
        }

        public virtual byte[] GetSoftStartCfg()
        {
            return null;
        }

        public virtual bool SetTherapyCfg(byte[] bytes)
        {
            return false;
        }

        public virtual byte[] GetTherapyCfg()
        {
            return null;
        }

        public virtual bool SetFlexCompCfg(byte[] bytes)
        {
            return false;
        }

        public virtual byte[] GetFlexCompCfg()
        {
            return null;
        }

        public virtual bool SetProductCfg(byte[] bytes)
        {
            return false;
        }

        public virtual byte[] GetProductCfg()
        {
            return null;
        }
        #endregion

        /// <summary>
        /// Applies the same rule as CommonUtils.CheckBytesAndStructSize: both arguments must be
        /// non-null, and the byte count must equal Marshal.SizeOf of the object.
        /// </summary>
        protected bool CheckBytesAndStructSize(byte[] bytes, object obj)
        {
            if (bytes == null || obj == null)
            {
                return false;
            }

            return bytes.Length == Marshal.SizeOf(obj);
        }
    }
}
