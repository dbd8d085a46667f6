/*
 * Enables or disables unit streaming. EnableStream selects the frame and remembers the requested
 * state, and ProcessCmd commits that state to LastStreamState only after the success pattern is
 * found.
 */
using Communication;
using System.Linq;

namespace ArmAPI.ArmCore
{
    public class ARMCmdStream : ARMCmdHandler
    {
        byte[] cmdEnableStream = new byte[] { 0x21, 0x13, 0x02, 0x00, 0x01, 0x00 };
        byte[] cmdDisableStream = new byte[] { 0x21, 0x13, 0x02, 0x00, 0x00, 0x00 };
        byte[] enableStreamSuccess = CONSTANTS.CMD_STREAMING_SUCCESS;
        /// <summary>
        /// Defaults to false, so calling ProcessCmd without EnableStream sends the disable frame
        /// and records false.
        /// </summary>
        bool newstate;

        public bool LastStreamState { get; set; }
        public ARMCmdStream()
        {
            command = cmdDisableStream;
            isGetCmd = false;
            // Starts as true before any command has been confirmed.
            LastStreamState = true;
            
        }
        public void EnableStream(bool enable)
        {
            newstate = enable;
            if (enable)
            {
                command = cmdEnableStream;

            }
            else
            {
                command = cmdDisableStream;
            }
        }

        public override bool ProcessCmd()
        {
            if(! base.ProcessCmd())
            {
                return false;
            }

            byte[] chk = rawRcvData.ToArray();
            // The same success pattern is expected for enabling and disabling, as one contiguous
            // run.
            if(!ContainsRun(chk, enableStreamSuccess))
            {
                LastCmdFailed = true;
                return false;
            }

            // On failure the method returns before this line, so LastStreamState keeps its
            // previous value.
            LastStreamState = newstate;

            return true;

        }
    }
}
