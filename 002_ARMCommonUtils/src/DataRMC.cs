/*
 * Holds the key/value contents of one sectioned text configuration file. Each section goes into
 * its own string map, and the config section goes into a map of hex byte arrays.
 * ARMDecoder.ParseRmcData sorts the file's lines by their bracketed header and passes each group
 * to the constructor. DecodeRawConfigData then reads GetConfig, and its result is stored back
 * through SetConfigData, so the constructor must run before decoding. Every setter skips lines
 * without '=', such as headers and blank lines.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace ARMCommonUtils
{
    public class DataRmc
    {

        /// <summary>
        /// Each map is keyed by the text before the first '='. It keeps only the text between the
        /// first and second '=', and a repeated key makes Add throw ArgumentException.
        /// </summary>
        Dictionary<string, string> device = new Dictionary<string, string>();
        Dictionary<string, string> basic = new Dictionary<string, string>();
        Dictionary<string, string> logSession = new Dictionary<string, string>();
        Dictionary<string, string> historySession = new Dictionary<string, string>();
        Dictionary<string, byte[]> rawConfig = new Dictionary<string, byte[]>();
        /// <summary>
        /// Stays empty until SetConfigData is called; after that it is keyed like rawConfig, with a
        /// tag name and a number per entry.
        /// </summary>
        Dictionary<string, Tuple<string, long>> configData = new Dictionary<string, Tuple<string, long>>();

        public DataRmc()
        {

        }

        /// <summary>
        /// Null until SetBasic meets a Code_version line.
        /// </summary>
        public string CodeVersion { get; set; }

        public DataRmc(string[] _device, string[] _basic, string[] _config, string[] _logSession, string[] _historySession, string _configFileName)
        {
            SetDevice(_device);
            SetBasic(_basic, _configFileName);
            SetConfig(_config);
            SetLogSession(_logSession);
            SetHistorySession(_historySession);
        }

        public void SetConfig(string[] _rawConfig)
        {
            foreach (string config in _rawConfig)
            {
                if (config.Contains("="))
                {
                    // For "Config_03=1A 00 FF" the value splits on spaces into three tokens and
                    // becomes the bytes 0x1A, 0x00 and 0xFF. Empty tokens from doubled spaces are
                    // dropped, and a non-hex token or one above FF makes Convert.ToByte throw.
                    string[] keyValue = config.Split('=');
                    string[] valSplit = keyValue[1].Split(' ');
                    List<byte> currentBytes = new List<byte>();

                    foreach (string val in valSplit)
                    {
                        if (!string.IsNullOrWhiteSpace(val.Trim()))
                        {
                            currentBytes.Add(Convert.ToByte(val, 16));
                        }
                    }
                    rawConfig.Add(keyValue[0], currentBytes.ToArray());
                }
            }
        }

        public Dictionary<string, byte[]> GetConfig()
        {
            // Returns the live dictionary, not a copy, so changes made by the caller show up here.
            return rawConfig;
        }

        public void SetBasic(string[] _rawBasic, string fileName)
        {
            // Added before the file's own lines, so a File_name line in the section throws on the
            // duplicate Add.
            basic.Add("File_name", fileName);

            foreach (string rb in _rawBasic)
            {
                if (rb.Contains("="))
                {
                    string[] keyValue = rb.Split('=');
                    basic.Add(keyValue[0], keyValue[1]);

                    //For convenience of comparing RMC files
                    if (keyValue[0] == "Code_version")
                    {
                        CodeVersion = keyValue[1];
                    }

                }

            }
        }

        public Dictionary<string, string> GetBasic()
        {
            return basic;
        }

        public void SetLogSession(string[] _logSession)
        {
            foreach (string rb in _logSession)
            {
                if (rb.Contains("="))
                {
                    string[] keyValue = rb.Split('=');
                    logSession.Add(keyValue[0], keyValue[1]);
                }

            }
        }

        public Dictionary<string, string> GetLogSession()
        {
            return logSession;
        }

        public void SetHistorySession(string[] _historySession)
        {
            foreach (string rb in _historySession)
            {
                if (rb.Contains("="))
                {
                    string[] keyValue = rb.Split('=');
                    historySession.Add(keyValue[0], keyValue[1]);
                }

            }
        }

        public Dictionary<string, string> GetHistorySession()
        {
            return historySession;
        }

        public void SetDevice(string[] _device)
        {
            foreach (string rb in _device)
            {
                if (rb.Contains("="))
                {
                    string[] keyValue = rb.Split('=');
                    device.Add(keyValue[0], keyValue[1]);
                }

            }
        }

        public Dictionary<string, string> GetDevice()
        {
            return device;
        }

        public void SetConfigData(Dictionary<string, Tuple<string, long>> _rawConfigData)
        {
            configData = _rawConfigData;
        }

        public Dictionary<string, Tuple<string, long>> GetConfigData()
        {
            return configData;
        }
    }
}
