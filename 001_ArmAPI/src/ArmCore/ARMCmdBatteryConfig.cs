/*
 * Reads the unit's battery record. After the base exchange succeeds, the reply frame is located
 * and its little-endian length field gives the payload size. BatteryContent then parses that
 * payload from comm.LastRespBytes. On success the serial, raw serial, charge and formatted
 * expiration are copied into flat properties; any failure sets LastCmdFailed and returns false.
 */
using ARMCommonUtils.Configuration;
using Communication;
using System;
using System.Linq;

namespace ArmAPI.ArmCore
{
    public class ARMCmdBatteryConfig: ARMCmdHandler
    {
        /// <summary>
        /// Created once in the constructor, so the BatteryContent property returns the same object
        /// across calls.
        /// </summary>
        BatteryContent battContent;

        public BatteryContent BatteryContent { get { return battContent; } }
        
        public int BatterySerialNumber { get; set; }

        public UInt16 BatteryRawSerialNumber { get; set; }
        public int BatteryCharge { get; set; }
        public string BatteryExpiration { get; set; }

        public ARMCmdBatteryConfig()
        {
            command = new byte[] { 0x3f, 0x18, 0x00, 0x00 };
            battContent = new BatteryContent();

        }

        public override bool ProcessCmd()
        {
            if (!base.ProcessCmd())
            {
                return false;
            }

            int rtncmd = CheckDataAndReturnStartPos(CONSTANTS.CMD_BATTERY_INFO[1]);
            if (rtncmd < 0)
            {
                LastCmdFailed = true;
                return false;
            }

            try
            {
                // The length is little-endian at offsets 2 and 3; e.g. bytes 0x0A 0x00 give 10, so
                // 8 payload bytes starting at rtncmd + 5 go to SetBatteryContent. The offset was
                // found in rawRcvData but is used to index comm.LastRespBytes.
                int length = rawRcvData[rtncmd + 2] + (rawRcvData[rtncmd + 3] << 8);
                if (battContent.SetBatteryContent(comm.LastRespBytes.ToArray(), rtncmd + 5, length - 2))
                {
                    BatterySerialNumber = (int)battContent.FullSerialNumber;
                    BatteryRawSerialNumber = battContent.RawSerialNumber;
                    BatteryCharge = battContent.Charge;
                    // The escaped slash is written literally instead of the culture's date
                    // separator, giving a four-digit year, a slash and a two-digit month.
                    BatteryExpiration = battContent.BatteryExpiration.ToString("yyyy\\/MM");
                }
                else
                {
                    LastCmdFailed = true;
                    return false;
                }
            }
            catch (Exception ex)
            {
                LastCmdFailed = true;
                return false;
            }

            return true;
        }

    }
}
