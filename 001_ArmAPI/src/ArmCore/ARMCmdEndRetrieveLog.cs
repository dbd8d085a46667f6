/*
 * Sends the log-terminate command and treats the exchange as successful only when the fixed
 * six-byte acknowledgement is found as one contiguous run in the reply.
 */
using System.Linq;

namespace ArmAPI.ArmCore
{
    /// <summary>
    /// Ends log download; the reply must contain the terminate acknowledgement.
    /// </summary>
    public class ARMCmdEndRetrieveLog : ARMCmdHandler
    {
        /// <summary>
        /// Matched exactly, trailing bytes included, so any other byte in this run makes the
        /// command fail.
        /// </summary>
        byte[] logTerminateSuccess = new byte[] { 0x21, 0x0c, 0x00, 0x00, 0x5b, 0xb0 };
        public ARMCmdEndRetrieveLog()
        {
            command = new byte[] { 0x3f, 0x0c, 0x01, 0x00, 0x00};
        }

        public override bool ProcessCmd()
        {
            if (!base.ProcessCmd())
            {
                return false;
            }
           
            if (!ContainsRun(rawRcvData.ToArray(), logTerminateSuccess))
            {
                LastCmdFailed = true;
                return false;
            }

            return true;
        }

    }
}
