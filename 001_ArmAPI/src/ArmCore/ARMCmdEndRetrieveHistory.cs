/*
 * Sends the history-terminate command and succeeds only if the whole fixed acknowledgement appears
 * as one contiguous run in the reply.
 */
using System.Linq;

namespace ArmAPI.ArmCore
{
    /// <summary>
    /// Ends history download; the reply must contain the terminate acknowledgement.
    /// </summary>
    public class ARMCmdEndRetrieveHistory : ARMCmdHandler
    {
        /// <summary>
        /// Compared byte for byte, trailing bytes included, so a reply that differs in any position
        /// counts as a failure.
        /// </summary>
        byte[] historyTerminateSuccess = new byte[] { 0x21, 0x0b, 0x00, 0x00, 0xcb, 0x35 };
        public ARMCmdEndRetrieveHistory()
        {
            command = new byte[] { 0x3f, 0x0b, 0x01, 0x00, 0x00 };
        }

        public override bool ProcessCmd()
        {
            if (!base.ProcessCmd())
            {
                return false;
            }

            if (!ContainsRun(rawRcvData.ToArray(), historyTerminateSuccess))
            {
                LastCmdFailed = true;
                return false;
            }

            return true;
        }

    }
}
