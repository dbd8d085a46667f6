/*
 * Switches the unit between maintenance and normal mode, or queries the mode. The Prep methods
 * select a fixed frame and record whether it is a get and, for sets, which mode was requested.
 * ProcessCmd checks set replies against the matching success frame. Get replies pass once the base
 * exchange succeeds and are not decoded.
 */
using System.Linq;
using Communication;

namespace ArmAPI.ArmCore
{
    public class ARMCmdMode : ARMCmdHandler
    {
        byte[] getmode = new byte [] { 0x3f, 0x10, 0x00, 0x00};
        byte[] setmaintmode = new byte[] { 0x21, 0x10, 0x02, 0x00, 0x01, 0x00};
        byte[] setnormmode = new byte[] { 0x21, 0x10, 0x02, 0x00, 0x00, 0x00};
        byte[] maintmodesuccess = new byte[] { 0x21, 0x10, 0x01, 0x00, 0x01}; 
        byte[] normmodesuccess = new byte[] { 0x21, 0x10, 0x01, 0x00, 0x00}; 
        /// <summary>
        /// Set by the last set Prep and left unchanged by PrepGetMode. Its default of false selects
        /// the normal-mode pattern.
        /// </summary>
        bool setMaintMode;


        /// <summary>
        /// Assigns no command; one of the Prep methods supplies it before an exchange.
        /// </summary>
        public ARMCmdMode()
        {

        }

        public void PrepSetMaintMode()
        {
            command = setmaintmode;
            isGetCmd = false;
            setMaintMode = true;
        }

        public void PrepSetNormMode()
        {
            command = setnormmode;
            isGetCmd = false;
            setMaintMode = false;
        }

        public void PrepGetMode()
        {
            command = getmode;
            isGetCmd = true;
        }

        public override bool ProcessCmd()
        {
            byte[] expectedReply;
            if (! base.ProcessCmd())
            {
                return false;
            }

            if (!isGetCmd)
            {
                byte[] reply = this.rawRcvData.ToArray();
                // True expects the maintenance-mode success frame; any other value expects the
                // normal-mode frame.
                switch (setMaintMode)
                {
                    case true:
                        expectedReply = maintmodesuccess;
                        break;
                    default:
                        expectedReply = normmodesuccess;
                        break;
                }

                // The expected reply must appear in the received data as one contiguous run.
                if (!ContainsRun(reply, expectedReply))
                {
                    LastCmdFailed = true;
                    return false;
                }

            }
            return true;
        }

    }
}
