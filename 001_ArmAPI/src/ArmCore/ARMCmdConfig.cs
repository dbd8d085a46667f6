/*
 * Reads or writes one configuration entry by index. The Prep methods build the command and record
 * CurrentIndex and isGetCmd, so one of them must run before each exchange, and ProcessCmd branches
 * on isGetCmd. Get replies are bounds-checked and exposed both as a hex string and as a byte
 * array. They are then stored through cfgMgr.SetConfig under the id byte carried in the reply.
 * DeviceName is refreshed only when that id is the unit-name tag.
 */
using ARMCommonUtils;
using Communication;
using System;
using System.Linq;

namespace ArmAPI.ArmCore
{
    /// <summary>
    /// Reads or writes one indexed configuration entry. Get replies are parsed into the config
    /// manager; set replies must hold the unit's success frame.
    /// </summary>
    public class ARMCmdConfig : ARMCmdHandler
    {
        byte[] cmdSet = new byte[] { 0x21, 0x02 };
        byte[] cmdGet = new byte[] { 0x3f, 0x02, 0x01, 0x00 };

        public string DeviceName { get; set; }
        public string LastCfgValueStr { get; set; }
        public byte[] LastCfgValueByteArr { get; set; }
        public int CurrentIndex { get; set; }

        public ARMCmdConfig()
        {
            command = cmdGet;
            isGetCmd = true;
            DeviceName = "";
        }

        /// <summary>
        /// Frame layout: CMD_SET_UNIT_CONFIG, a two-byte little-endian length, then the index byte,
        /// the data and a CRC16 over index plus data. The length counts the CRC bytes too, so index
        /// 3 with two data bytes gives three bytes plus the CRC. Indexes above 255 are truncated by
        /// the byte cast.
        /// </summary>
        public void PrepSetCfg(int cfgIndex, byte[] data)
        {
            byte[] cfgarr= new byte[]{ (byte)cfgIndex};
            byte[] cfgdata = oCRC.AppendBytes(cfgarr, data);
            cfgdata = oCRC.AppendBytes(cfgdata, oCRC.CRC16(cfgdata ));

            int cfglen = cfgdata.Count();
            byte[] leng = new byte[] { (byte)(cfglen & 0xff), (byte)(cfglen >> 8 & 0xff) };
            command = oCRC.AppendBytes(CONSTANTS.CMD_SET_UNIT_CONFIG, leng);
            command = oCRC.AppendBytes(command, cfgdata);
            CurrentIndex = cfgIndex;
            isGetCmd = false;



        }

        public void PrepGetCfg( int cfgIndex)
        {
            byte[] cfgarr = new byte[] { (byte)cfgIndex };
            command = oCRC.AppendBytes(CONSTANTS.CMD_UNIT_CONFIG, cfgarr);
            CurrentIndex = cfgIndex;
            isGetCmd = true;

        }


        private bool ProcessGetCmd()
        {
            int rtncmd = -1;
            // Preset so that a failed parse leaves only the "Config_NN=" prefix and a null byte
            // array.
            LastCfgValueStr = "Config_" + CurrentIndex.ToString("00") + "=";
            LastCfgValueByteArr = null;

            byte[] retData = rawRcvData.ToArray();

            rtncmd = CheckDataAndReturnStartPos(CONSTANTS.CMD_UNIT_CONFIG[1]);
            
            if(rtncmd < 0)
            {
                LastCmdFailed = true;
                return false;

            }

            // Guarantees that offsets 2 to 4, which hold the length and the id, exist before they
            // are read.
            if (retData.Length < rtncmd + 5)
            {
                LastCmdFailed = true;
                return false;
            }

            // The length minus 3 is the value size; e.g. 0x05 0x00 yields 2 bytes from rtncmd + 5,
            // shown as "Config_07=01 A0" for index 7 and data 01 A0.
            int length = retData[rtncmd + 2] + (retData[rtncmd + 3] << 8) - 3;
            if (length < 0 || rtncmd + 5 + length > retData.Length)
            {
                LastCmdFailed = true;
                return false;
            }
            byte[] strData = new byte[length];
            Array.Copy(retData, rtncmd +5, strData, 0, length);

            
            this.LastCfgValueStr = "Config_" + CurrentIndex.ToString("00") + "=" + BitConverter.ToString(strData).Replace("-", " ");
            LastCfgValueByteArr = strData;
            
            // The id comes from the reply, not from CurrentIndex. Both value properties are
            // already filled even if SetConfig then rejects the data.
            byte cfgID = retData[rtncmd + 4];
            if(!cfgMgr.SetConfig((ConfigCTAG)cfgID, strData))
            {
                LastCmdFailed = true;
                return false;
            }
            else
            {
                if(cfgID == (int)ConfigCTAG.CTAG_UNIT_NAME)
                {
                    DeviceName = cfgMgr.DeviceName;
                }
                
            }

            return true; 
        }

        private bool ProcessSetCmd()
        {
            if (CheckDataAndReturnStartPos(CONSTANTS.CMD_SET_UNIT_CONFIG[1]) < 0)
            {
                LastCmdFailed = true;
                return false;
            }
            return true;
        }


        public override bool ProcessCmd()
        {
            if(! base.ProcessCmd())
            {
                return false;
            }

            // Set commands succeed when the unit's success frame for the command is found.
            return (isGetCmd == true ? ProcessGetCmd() : ProcessSetCmd());


        }


    }
}
