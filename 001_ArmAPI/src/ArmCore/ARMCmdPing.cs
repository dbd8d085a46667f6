/*
 * Sends a ping and scans the reply for either an exact echo of the ping frame or a frame with the
 * same start and length 4 that carries a serial number. The scan stops at the first match. The
 * method returns true whenever the base exchange succeeded, so callers read DeviceFound for the
 * outcome.
 */
using ARMCommonUtils;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ArmAPI.ArmCore
{
    public class ARMCmdPing:ARMCmdHandler
    {
        List<byte> cmdPingBytes = new List<byte>(new byte[] { 0x21, 0x00, 0x00, 0x00, 0x3a, 0xc5 });

        public bool DeviceFound { get; set; }
        public bool SerialEmbeddedPacket { get; set; }

        public string SerialNumber { get; set; }
        public ARMCmdPing()
        {
            command = new byte[] { 0x21, 0x00, 0x00, 0x00, 0x3a, 0xc5 };
        }

        public override bool ProcessCmd()
        {
            if (! base.ProcessCmd())
            {
                return false;
            }

            // This method only ever sets DeviceFound and SerialEmbeddedPacket to true, so a reused
            // instance keeps earlier results.
            int i = 0;
            while (i < rawRcvData.Count())
            {
                // The window of ping-frame length starting exactly at i.
                if (rawRcvData.Skip(i).Take(cmdPingBytes.Count()).SequenceEqual(cmdPingBytes) == true)
                {
                    DeviceFound = true;
                    break;
                }
                // Checking that i + 7 is in range ensures the four serial bytes at i + 4 through i
                // + 7 exist before they are read.
                if (i + 7 < rawRcvData.Count() && rawRcvData[i] == 0x21 && rawRcvData[i+1] == 0x00 && rawRcvData[i+2] == 0x04 && rawRcvData[i + 3] == 0x00)
                {
                    DeviceFound = true;
                    SerialEmbeddedPacket = true;
                    byte[] serdata = new byte[] { rawRcvData[i + 4], rawRcvData[i + 5], rawRcvData[i + 6], rawRcvData[i + 7] };
                    SerialNumber = CommonUtils.CreateSerialNumber(serdata);

                    break;
                }
                i++;
            }

            return true;
        }

    }
}
