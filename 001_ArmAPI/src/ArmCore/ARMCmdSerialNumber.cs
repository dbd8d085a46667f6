/*
 * Queries the unit serial number and renders it as a decimal string from a 2- or 4-byte
 * little-endian value; any other size leaves the string empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ArmAPI.ArmCore
{
    public class ARMCmdSerialNumber : ARMCmdHandler
    {
        string serialnumber;

        public string SerialNumber { get { return serialnumber; } }

        public ARMCmdSerialNumber()
        {
            command = new byte[] { 0x3f, 0x02, 0x01, 0x00, 0x01};

        }

        public override bool ProcessCmd()
        {
            List<int> reply;

            if(! base.ProcessCmd())
            {
                return false;
            }

            int cmdrtn = CheckDataAndReturnStartPos(Communication.CONSTANTS.CMD_UNIT_SERIALNUMBER[1]);
            if (cmdrtn >= 0)
            {
                reply = new List<int>();
                // Copies from the frame start to the end of the reply, so the indices below are
                // frame-relative.
                for (int i = cmdrtn; i < rawRcvData.Count(); i++)
                {
                    reply.Add(rawRcvData[i]);
                }

                serialnumber = "";
                if (reply.Count > 4)
                {

                    // The length minus 3 is the value size; e.g. 0x07 0x00 gives 4, so bytes 5 to
                    // 8 form the number.
                    int len = reply[2] + (reply[3] << 8) - 3;
                    if (len > 0 && reply.Count >= 5 + len)
                    {

                        switch (len)
                        {
                            case 2:
                                serialnumber = (reply[5] + (reply[6] << 8)).ToString();
                                break;
                            case 4:
                                serialnumber = (reply[5] + (reply[6] << 8) + (reply[7] << 16) + (reply[8] << 24)).ToString();
                                break;
                            default:
                                break;
                        }


                    }
                }
            }

            // Fails only when nothing was received and no serial number is held. A reply without
            // the frame keeps the previous value and still returns true.
            if (rawRcvData.Count() == 0)
            {
                if (serialnumber == null || serialnumber=="")
                {
                    return false;
                }
            }

            return true;
            
        }


    }
}
