/*
 * Reads the motor configuration record, stores its payload in cfgMgr under the motor-config tag,
 * and exposes the strokes limit that results.
 */
using ARMCommonUtils;
using Communication;
using System.Linq;

namespace ArmAPI.ArmCore
{
    public class ARMCmdMotorConfig : ARMCmdHandler
    {
        byte[] configsuccess = new byte[] { CONSTANTS.CMD_SUCCESS_PREFIX, CONSTANTS.CMD_MOTOR_CONFIG[1] };

        public int MotorStrokesLimit { get; set; }
        public ARMCmdMotorConfig()
        {
            command = new byte[] { 0x3f, 0x02, 0x01, 0x00, 0x05 };

        }

        public override bool ProcessCmd()
        {
            if (!base.ProcessCmd())
            {
                return false;
            }

            int rtncmd = CheckDataAndReturnStartPos(CONSTANTS.CMD_MOTOR_CONFIG[1]);
            if (rtncmd < 0)
            {
                LastCmdFailed = true;
                return false;
            }

            // The value size is the length field minus 3. The payload is read from fixed index 6
            // of comm.LastRespBytes, regardless of rtncmd.
            int length = rawRcvData[rtncmd+2] + (rawRcvData[rtncmd + 3] << 8) -3;
            if (!cfgMgr.SetConfig(ConfigCTAG.CTAG_MOTOR_CONFIG, comm.LastRespBytes.ToArray(), 6, length))
            {
                LastCmdFailed = true;
                return false;
            }

            // Read back from cfgMgr after SetConfig has parsed the record.
            MotorStrokesLimit = (int)cfgMgr.StrokesLimit;

            return true;
        }

    }
}
