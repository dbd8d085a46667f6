/*
 * Reads the default protocol record into cfgMgr and derives the rate, the depth and a maintenance
 * estimate. MotorStrokesLimit and MotorTally are only read here, so callers must assign them
 * before ProcessCmd for the estimate to reflect them.
 */
using ARMCommonUtils;
using Communication;
using System.Linq;

namespace ArmAPI.ArmCore
{
    public class ARMCmdProtocol : ARMCmdHandler
    {
        public int CompressionsPerMinute { get; set; }
        public int CompressionDepth { get; set; }
        public int MotorStrokesLimit { get; set; }
        public int NextMaintenance { get; set; }
        public double MotorTally { get; set; }
        public double MaintenanceTime { get; set; }

        public ARMCmdProtocol()
        {
            command = new byte[] { 0x3f, 0x02, 0x01, 0x00, 0x03 };
        }


        public override bool ProcessCmd()
        {
            if (!base.ProcessCmd())
            {
                return false;
            }

            int cmdrtn = CheckDataAndReturnStartPos(CONSTANTS.CMD_UNIT_PROTOCOL[1]);

            if (cmdrtn < 0)
            {
                LastCmdFailed = true;
                return false;
            }

            
            // As in the motor config reply, the value starts at fixed index 6 of
            // comm.LastRespBytes, and its size is the length minus 3.
            int length = rawRcvData[cmdrtn + 2] + (rawRcvData[cmdrtn + 3] << 8) - 3;
            if (!cfgMgr.SetConfig(ConfigCTAG.CTAG_DEFAULT_PROTOCOL, comm.LastRespBytes.ToArray(), 6, length))
            {
                LastCmdFailed = true;
                return false;
            }

            CompressionsPerMinute = cfgMgr.CompressionsRate;
            CompressionDepth = cfgMgr.CompressionDepth;
            double MotorDuration = cfgMgr.CompressionDuration;
            // A positive limit is used as is; zero or a negative value falls back to 1200000.
            if (MotorStrokesLimit > 0)
            {
                NextMaintenance = MotorStrokesLimit;
            }
            else
            {
                NextMaintenance = 1200000;
            }

            double remainingstrokes = NextMaintenance - MotorTally;
            if (CompressionsPerMinute == 0)
            {
                MaintenanceTime = 0;
            }
            else
            {
                // Remaining strokes are divided by the rate and then by 60. E.g. limit 1200000,
                // tally 200000 and rate 100 give 1000000 / 100 / 60 ≈ 166.7. A zero rate yields 0
                // instead of dividing by zero.
                MaintenanceTime = remainingstrokes / CompressionsPerMinute / 60;
            }


            return true;
        }

    }
}
