/*
 * Queries the software version and formats two payload bytes as "release.version".
 */
using Communication;
using System;
using System.Linq;

namespace ArmAPI.ArmCore
{
    public class ARMCmdSWVersion : ARMCmdHandler
    {
        public string SoftwareVersion { get; set; }

        public ARMCmdSWVersion()
        {
            command = new byte[] { 0x3f, 0x28, 0x01, 0x00, 0x07 };
        }

        public override bool ProcessCmd()
        {
            if (!base.ProcessCmd())
            {
                return false;
            }

            int rtncmd = CheckDataAndReturnStartPos(CONSTANTS.CMD_UNIT_SW_VERSION[1]);

            if (rtncmd < 0)
            {
                LastCmdFailed = true;
                return false;
            }

            if (rawRcvData.Count() < rtncmd + 4)
            {
                LastCmdFailed = true;
                return false;
            }

            // The payload size is the length field minus 1, and at least two bytes are needed for
            // the decoding below.
            int col = rawRcvData[rtncmd + 2] + (rawRcvData[rtncmd + 3] << 8) - 1;
            if (col < 2 || rawRcvData.Count() <= col || rtncmd + 5 + col > rawRcvData.Count())
            {
                LastCmdFailed = true;
                return false;
            }

            byte[] swstr = new byte[col];
            byte[] swready = rawRcvData.ToArray();

            if (rawRcvData.Count() <= col)
            {
                LastCmdFailed = true;
                return false;
            }

            Array.Copy(swready, rtncmd + 5, swstr, 0, col);
            // The second byte's upper six bits give the release, and its low two bits become bits
            // 8 and 9 above the first byte. E.g. bytes 0A 09 give release 2 and version 10 + 256,
            // so "2.266".
            int rel = swstr[1] >> 2;
            int soft = swstr[1] & 3;
            int vs = swstr[0] + (soft << 8);
            SoftwareVersion = rel.ToString() + "." + vs.ToString();

            return true;
        }
    }
}
