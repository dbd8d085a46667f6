/*
 * Gets or sets the unit clock, which counts seconds from midnight at the start of 2000.
 * PrepSetDateTime encodes a DateTime that way, and PrepGetDateTime restores the get frame. For a
 * set, ProcessCmd checks the acknowledgement; for a get, it decodes the unit time and records the
 * PC time alongside it.
 */
using System;
using ARMCommonUtils;
using Communication;

namespace ArmAPI.ArmCore
{
    public class ARMCmdDateTime : ARMCmdHandler
    {
        byte[] getDT = new byte[] { 0x3f, 0x05, 0x00, 0x00 }; 
        byte[] setDT = new byte[] { 0x21, 0x05, 0x04, 0x00 };

        public string UnitTime { get; set; }
        public string PCTime { get; set; }


        public ARMCmdDateTime()
        {
            command = getDT;
            isGetCmd = true;
        }

        public void PrepSetDateTime(DateTime dt)
        {
            DateTime unitBaseTime = new DateTime(2000, 1, 1, 0, 0, 0);
            // Seconds are truncated to int and sent as four BitConverter bytes; one day after the
            // base gives 86400, i.e. 80 51 01 00. Only offsets up to about 68 years fit in an int,
            // and DateTime.Kind is not considered.
            byte[] datetimecmd = BitConverter.GetBytes((int)dt.Subtract(unitBaseTime).TotalSeconds);
            this.command = oCRC.AppendBytes(CONSTANTS.CMD_SET_UNIT_DATETIME, datetimecmd);
            this.isGetCmd = false;
        }

        public void PrepGetDateTime()
        {
            this.isGetCmd = true;
            this.command = getDT;
        }

        private bool GetDateTime()
        {

            int cmdrtn = CheckDataAndReturnStartPos(CONSTANTS.CMD_GET_UNIT_DATETIME[1]);
            // Requires the four time values at cmdrtn + 4 through cmdrtn + 7.
            if (cmdrtn < 0 || rawRcvData.Count < cmdrtn + 8)
            {
                LastCmdFailed = true;
                return false;
            }

            try
            {
                int[] dtval = new int[4];
                // Captured at decode time, so callers can compare it with UnitTime.
                DateTime dt = DateTime.Now;
                byte[] dtarr = rawRcvData.ToArray();
                Array.Copy(dtarr, cmdrtn + 4, dtval, 0, 4);
                UnitTime = CommonUtils.ConvertDateBytesFromSecondsToDT(dtval).ToString("yyyy-MM-dd HH:mm:ss");
                PCTime = dt.ToString("yyyy-MM-dd HH:mm:ss");
            }
            catch(Exception e)
            {
                LastCmdFailed = true;
                return false;
            }
            return true;
        }

        public override bool ProcessCmd()
        {
            if (!base.ProcessCmd())
            {
                return false;
            }

            // Set commands succeed when the unit's success frame is found; only get commands decode
            // the time.
            if (!isGetCmd && CheckDataAndReturnStartPos(CONSTANTS.CMD_SET_UNIT_DATETIME[1]) < 0)
            {
                LastCmdFailed = true;
                return false;
            }
            return (!isGetCmd || GetDateTime());
        }
    }
}
