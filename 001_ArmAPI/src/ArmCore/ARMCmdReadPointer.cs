/*
 * Queries the log read pointer and decodes the bytes after the reply header into an int.
 * ReadPointerLoc is left at -1 whenever the exchange or the parsing fails.
 */
using Communication;

namespace ArmAPI.ArmCore
{
    public class ARMCmdReadPointer: ARMCmdHandler
    {
        public int ReadPointerLoc { get; set; }

        public ARMCmdReadPointer()
        {
            command = CONSTANTS.CMD_LOG_READ_POINTER;
            ReadPointerLoc = -1;
        }


        public override bool ProcessCmd()
        {

            // Reset before the exchange so that a failed call never leaves a stale location.
            ReadPointerLoc = -1;

            if (!base.ProcessCmd())
            {
                return false;
            }

            // E.g. bytes 10 27 00 00 at rtncmd + 5 give 10000.
            int cmdrtn = CheckDataAndReturnStartPos(CONSTANTS.CMD_LOG_READ_POINTER[1]);
            if (cmdrtn < 0 || rawRcvData.Count < cmdrtn + 9)
            {
                LastCmdFailed = true;
                return false;
            }

            // The four-byte little-endian pointer is read at offsets 5 to 8; the length check above
            // ensures cmdrtn + 8 is in range.
            this.ReadPointerLoc = rawRcvData[cmdrtn + 5] + (rawRcvData[cmdrtn + 6] << 8) + (rawRcvData[cmdrtn + 7] << 16) + (rawRcvData[cmdrtn + 8] << 24);

            return true;
        }


    }
}
