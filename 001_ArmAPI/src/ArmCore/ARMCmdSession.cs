/*
 * Opens, closes or queries the session. The Prepare methods pick a fixed frame and set isGetCmd.
 * ProcessCmd clears LastCmdFailed, then either matches a query reply against known status frames
 * in a fixed order, or checks open and close replies for the success frame. Status 0 comes from
 * the available frame, 1 from connected and 2 from busy. Available, busy and unrecognised replies
 * set LastCmdFailed, yet the method still returns true, so callers must read both SessionStatus
 * and LastCmdFailed.
 */
using System.Linq;
using Communication;

namespace ArmAPI.ArmCore
{
    /// <summary>
    /// Session command: open, close or query the session. Only query replies are decoded into
    /// SessionStatus; open and close replies must hold the unit's success frame.
    /// </summary>
    public class ARMCmdSession : ARMCmdHandler
    {
        byte[] sessionclose = new byte[] { 0x21, 0x30, 0x02, 0x00, 0x00, 0x00 };
        byte[] sessionopen = new byte[] { 0x21, 0x30, 0x02, 0x00, 0x01, 0x00 };
        byte[] getsession = new byte[] { 0x3f, 0x30, 0x00, 0x00};
        byte[] sessionavailable = new byte[] { 0x21,  0x30, 0x01, 0x00, 0x00, 0x30, 0xa8 };
        byte[] sessionconnected = new byte[] { 0x21, 0x30, 0x01, 0x00, 0x01, 0x11, 0xb8};
        byte[] sessionbusy = new byte[] { 0x21, 0x30, 0x01, 0x00, 0x02 };
        byte[] failedResponse = new byte[] { 0x3f, 0x30, 0x00, 0x00, 0x62, 0xb9 };
        byte[] sessionSuccess = new byte[] { 0x21, 0x30, 0x00, 0x00, 0x9f, 0x00};
        
        public int SessionStatus { get; set; }


        /// <summary>
        /// Starts with a status frame as the command and leaves isGetCmd at its default; each
        /// Prepare method replaces both.
        /// </summary>
        public ARMCmdSession()
        {
            command = sessionavailable;
        }
        
        public void PrepareCheckSessionStatus()
        {
            command = getsession;
            isGetCmd = true;
        }

        public void PrepareOpenSession()
        {
            command = sessionopen;
            isGetCmd = false;
        }

        public void PrepareCloseSession()
        {
            command = sessionclose;
            isGetCmd = false;
        }

        public override bool ProcessCmd()
        {

            if(!base.ProcessCmd())
            {
                return false;
            }


            // Cleared here so a failure flag from an earlier exchange does not carry over.
            LastCmdFailed = false;

            if (isGetCmd)
            {
                byte[] dta = this.rawRcvData.ToArray();
                // Each pattern must appear in the reply as one contiguous run.
                if (ContainsRun(dta, Communication.CONSTANTS.CMD_SESSION_AVAILABLE))
                {
                    SessionStatus = 0;   
                    LastCmdFailed = true;
                }
                else if (ContainsRun(dta, Communication.CONSTANTS.CMD_SESSION_CONNECTED))
                {
                    SessionStatus = 1;
                }
                else if (ContainsRun(dta, Communication.CONSTANTS.CMD_SESSION_BUSY))
                {
                    SessionStatus = 2;
                    LastCmdFailed = true;
                }
                else if (ContainsRun(dta, sessionSuccess))
                {
                    // The session success frame and the echoed query frame both count as connected
                    // without failure.
                    SessionStatus = 1;
                }
                else if (ContainsRun(dta, failedResponse))
                {
                    SessionStatus = 1;
                }
                else
                {
                    SessionStatus = 1;
                    LastCmdFailed = true;
                }

            }
            else if (CheckDataAndReturnStartPos(sessionopen[1]) < 0)
            {
                // Open and close need the unit's success frame for the session command.
                LastCmdFailed = true;
                return false;
            }
                return true;
        }
    }
}
