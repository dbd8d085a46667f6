using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Threading;
using Communication;
using ARMCommonUtils;

namespace ArmAPI.ArmCore
{
    /// <summary>
    /// Primary class to handle the the individual command writing, reading, and processing
    /// </summary>
    public class ARMCmdHandler
    {
        /// <summary>
        /// Sets the serial timeout in milliseconds
        /// </summary>
        public int Timeoutms { get { return timeoutms; } set { timeoutms = value; } }
        /// <summary>
        /// Set on timeout and cleared when the next command starts.
        /// </summary>
        protected bool timeoutReadWrite = false;
        protected int timeoutms = 1000;
        protected int lastErrorCode = 0;
        /// <summary>
        /// Gets communications
        /// </summary>
        public Comm DeviceComm { get { return comm; } set { comm = value; } }
        /// <summary>
        /// Send data ASAP
        /// </summary>
        public bool ReadyForCmd { get; set; }
        /// <summary>
        /// Tells if the last com had failed
        /// </summary>
        public bool LastCmdFailed { get; set; }

        /// <summary>
        /// Tells if the last fail was due to a timeout
        /// </summary>
        public bool LastFailTimedOut { get { return timeoutReadWrite; } }

        /// <summary>
        /// The current command sent to ARM
        /// </summary>
        protected byte[] command;
        /// <summary>
        /// The last command received from the ARM
        /// </summary>
        protected byte[] response;
        /// <summary>
        /// Only the pertinent data from the query
        /// </summary>
        protected List<byte> rawRcvData;
        /// <summary>
        /// Tells if it is a get command or not
        /// </summary>
        protected bool isGetCmd = false;
        protected Comm comm;
        /// <summary>
        /// Class to handle CRC calcuations
        /// </summary>
        protected CRC oCRC;
        protected ConfigManager cfgMgr;

        public ARMCmdHandler()
        {
            oCRC = new CRC();
            cfgMgr = new ConfigManager();
        }

        public void SetConfigManager(ConfigManager mgr)
        {
            if (mgr == null)
                return;
            cfgMgr = mgr;

        }
        /// <summary>
        /// Sets the serial port
        /// </summary>
        /// <param name="port">Serial port to use</param>
        /// <returns>Returns true if successful else false</returns>
        public bool SetSerialPort(Comm port)
        {
            comm = port;
            return true;
        }

        /// <summary>
        /// Processes the raw data received
        /// </summary>
        /// <param name="data">The response sent in byte arrary form from the ARM</param>
        public virtual void ProcessData(byte[] data)
        {

            // rawRcvData is null until a successful ProcessCmd, so calling this first throws.
            rawRcvData.Clear();
            rawRcvData.AddRange(data);
        }
        /// <summary>
        /// Processes the write to serial port and then verifies if the process was successful
        /// 
        /// NOTE: This also sets the LastCmdFail variable when there is an ERROR
        /// 
        /// </summary>
        /// <returns>If the process was successful or not</returns>
        public virtual bool ProcessCmd()
        {
            try
            {
                timeoutReadWrite = false;
                if (comm == null || !comm.IsOpen())
                {
                    LastCmdFailed = true;
                    return false;
                }
                LastCmdFailed = false;
                // Stale bytes are dropped so the reply read next belongs to this command.
                if (comm.CheckReadBufferCount() > 0)
                    comm.ClearReadBuffer();

                if (!comm.WriteAndRead(command, timeoutms))
                {
                    Console.WriteLine("Message Timeout!");
                    // A timeout sets both timeoutReadWrite and LastCmdFailed.
                    timeoutReadWrite = true;
                    LastCmdFailed = true;
                    return false;
                }

                // Holds the port's receive buffer itself, not a copy; removing the first byte here
                // also changes comm.LastRawRXBuffer.
                rawRcvData = comm.LastRawRXBuffer;
                if (rawRcvData.Count >= 1)
                    rawRcvData.RemoveAt(0);
                return true;
            }
            catch (Exception)
            {
                LastCmdFailed = true;
                return false;

            }
        }

        /// <summary>
        /// True when pattern appears in data as one contiguous run of bytes.
        /// </summary>
        protected static bool ContainsRun(byte[] data, byte[] pattern)
        {
            for (int i = 0; i + pattern.Length <= data.Length; i++)
            {
                if (data.Skip(i).Take(pattern.Length).SequenceEqual(pattern))
                    return true;
            }
            return false;
        }

        protected int CheckDataAndReturnStartPos(int cmdCode)
        {
            int startidx = -1;
            // A bad CRC over the whole reply returns -1, the same value as a missing header, so
            // callers cannot tell the two apart.
            if (!oCRC.CheckCRC(rawRcvData.ToArray()))
            {
                return startidx;
            }

            // Returns the index of the first success prefix followed by the expected command code,
            // or -1.
            for (int i = 0; i < rawRcvData.Count() - 1; i++)
            {
               
                if (rawRcvData[i] == CONSTANTS.CMD_SUCCESS_PREFIX && rawRcvData[i + 1] == cmdCode)
                {
                    startidx = i;
                    break;
                }
                
            }
            return startidx;
        }
    }
}
