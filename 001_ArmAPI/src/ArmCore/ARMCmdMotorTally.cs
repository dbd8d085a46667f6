/*
 * Queries the motor tally and converts the bytes that follow the reply header into MotorTally.
 */
using System.Linq;
using ARMCommonUtils;
using Communication;

namespace ArmAPI.ArmCore
{
    public class ARMCmdMotorTally : ARMCmdHandler
    {
        public int MotorTally { get; set; }
        public ARMCmdMotorTally()
        {
            command = new byte[] { 0x3f, 0x28, 0x01, 0x00, 0x06 };
        }

        public override bool ProcessCmd()
        {

            if (!base.ProcessCmd())
            {
                return false;
            }

            int rtncmd = CheckDataAndReturnStartPos(CONSTANTS.CMD_MOTOR_TALLY[1]);

            // Requires bytes up to rtncmd + 8, so indices rtncmd + 5 through rtncmd + 8 exist for
            // the conversion.
            if (rtncmd<0 || rawRcvData.Count < rtncmd + 9)
            {
                LastCmdFailed = true;
                return false;
            }


            MotorTally = CommonUtils.ConvertArrayToInt(rawRcvData.ToArray(), rtncmd + 5);

            return true;
        }

    }
}
