/*
 * Queries the bootloader version and decodes it as ASCII text from the reply payload, after
 * bounds-checking the frame's length field against the received bytes.
 */
using System;
using System.Linq;
using Communication;

namespace ArmAPI.ArmCore
{
    public class ARMCmdBootVersion: ARMCmdHandler
    {
        public string BootVersion { get; set; }
        public ARMCmdBootVersion()
        {
            command = new byte[] { 0x3f, 0x28, 0x01, 0x00, 0x0d };
        }



        public override bool ProcessCmd()
        {
            if (!base.ProcessCmd())
            {
                return false;
            }

            int rtncmd = CheckDataAndReturnStartPos(CONSTANTS.CMD_UNIT_BOOTLOADER[1]);
            if (rtncmd>=0)
            {
                // The length bytes at rtncmd + 2 and rtncmd + 3 must be in range.
                if (rawRcvData.Count() > rtncmd + 3)
                {
                    // The payload size is the little-endian length at offsets 2 and 3 minus 2;
                    // e.g. 0x07 0x00 gives 5 characters, copied from rtncmd + 5.
                    int col = rawRcvData[rtncmd + 2] + (rawRcvData[rtncmd + 3] << 8) -2;
                    // Rejects a negative size and any payload that would run past the received
                    // bytes.
                    if (col < 0 || rtncmd + 5 + col > rawRcvData.Count())
                    {
                        LastCmdFailed = true;
                        return false;
                    }
                    int[] btv = new int[col];
                    Array.Copy(rawRcvData.ToArray(),rtncmd+5,btv,0,col);
                    // rawRcvData holds ints, so they are narrowed to bytes before ASCII decoding,
                    // which turns values above 0x7F into '?'.
                    byte[] strbtv = Array.ConvertAll(btv, (c => (byte)c));
                    this.BootVersion = System.Text.Encoding.ASCII.GetString(strbtv);
                }
                else
                {
                    LastCmdFailed = true;
                    return false;
                }
                
            }
            else
            {
                LastCmdFailed = true;
                return false;
            }

            return true;
        }

    }
}
