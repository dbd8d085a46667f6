/*
 * Starts history download; it succeeds when the reply holds a frame for the retrieve-history
 * command.
 */
using Communication;

namespace ArmAPI.ArmCore
{
    public class ARMCmdStartRetrieveHistory : ARMCmdHandler
    {
        int[] history_success_sequence  = new int[] { CONSTANTS.CMD_SUCCESS_PREFIX, CONSTANTS.CMD_HISTORY_POINTER[1] };
        public ARMCmdStartRetrieveHistory()
        {
            command = new byte[] { 0x3f, 0x0b, 0x01, 0x00, 0x01 };
        }

        public override bool ProcessCmd()
        {
            if (!base.ProcessCmd())
            {
                return false;
            }

            int checkit = CheckDataAndReturnStartPos(CONSTANTS.CMD_RETRIEVE_HISTORY[1]);
            // Only -1 counts as missing here, and this path returns false without setting
            // LastCmdFailed.
            if (checkit == -1)
            {
                return false;
            }

            return true;
        }

    }
}
