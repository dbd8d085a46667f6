/*
 * Reads one data block. A reply of exactly six bytes counts as an empty block; any longer reply is
 * copied whole, header included, into DataBytes.
 */
using Communication;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ArmAPI.ArmCore
{
    public class ARMCmdReadDataBlock : ARMCmdHandler
    {

        public ARMCmdReadDataBlock()
        {
            command = CONSTANTS.CMD_DATA_BLOCK;
            DataBytes = new List<byte>();
        }

        public int TotalDataRead { get; set; }

        public List<byte> DataBytes { get; set; }

        public override bool ProcessCmd()
        {
            if (!base.ProcessCmd())
            {
                return false;
            }

            if (rawRcvData.Count < 6)
            {
                LastCmdFailed = true;
                return false;
            }

            // Cleared only after the size check, so a too-short reply leaves the previous block in
            // place. A missing frame id returns false without setting LastCmdFailed.
            DataBytes.Clear();
            if (CheckDataAndReturnStartPos(CONSTANTS.CMD_DATA_BLOCK[1]) == -1)
            {
                return false;
            }

            if (rawRcvData.Count == 6)
            {
                TotalDataRead = 0;
                return true;
            }
            
            // TotalDataRead counts every received byte, including the frame header.
            DataBytes.AddRange(rawRcvData);
            TotalDataRead = DataBytes.Count;
            return true;
        }

    }
}
