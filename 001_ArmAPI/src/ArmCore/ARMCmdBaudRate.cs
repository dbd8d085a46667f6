/*
 * Changes the link speed. PrepBaudRate stores the requested rate and builds the command around it;
 * ProcessCmd switches the host port through comm.SetBaudrate once the unit acknowledges.
 */
using Communication;
using System;

namespace ArmAPI.ArmCore
{
    public class ARMCmdBaudRate : ARMCmdHandler
    {
        /// <summary>
        /// Stays -1 until PrepBaudRate is called, and ProcessCmd passes whatever is stored here to
        /// SetBaudrate.
        /// </summary>
        int newBaudRate = -1;

        public ARMCmdBaudRate()
        {
            command = new byte[] { 0x21, 0x2d, 0x04, 0x00 };
        }

        public void PrepBaudRate(int newrate)
        {
            newBaudRate = newrate;
            CRC oCRC = new CRC();
            byte[] data = new byte[4];

            // The int is copied in BitConverter byte order, little-endian on common platforms;
            // e.g. 115200 becomes 00 C2 01 00.
            Array.Copy(BitConverter.GetBytes(newrate), data, BitConverter.GetBytes(newrate).Length);
            this.command = oCRC.AppendBytes(CONSTANTS.CMD_BAUD_RATE, data);
        }

        public override bool ProcessCmd()
        {
            if (!base.ProcessCmd())
            {
                return false;
            }

            byte[] chk = rawRcvData.ToArray();
            int dest = CheckDataAndReturnStartPos(CONSTANTS.CMD_BAUD_RATE[1]);
            if (dest < 0)
            {
                LastCmdFailed = true;
                return false;
            }

            // Runs only after the acknowledgement has been read at the old rate.
            comm.SetBaudrate(newBaudRate);

            return true;
        }


    }
}
