/*
 * Wraps a serial port to send commands and collect the unit's responses. Write and WriteAndRead
 * append a CRC16 to each command and record the sent bytes in lastCmd. Responses land in lastRcvd
 * and rawRXBuffer, which WriteAndRead, CheckReadBuffer and the DataReceived handler each clear and
 * refill, so the public buffer properties show the latest exchange. When logging is enabled,
 * WriteAndRead appends the command and response to the log file as hex lines.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using static Communication.CONSTANTS;
using System.IO;

namespace ArmAPI.ArmCore
{
    public class Comm
    {
        private CRC oCRC = new CRC();
        protected SerialPort port;
        private List<byte> lastCmd;
        private List<byte> lastRcvd;
        private byte lastAckVal;
        private Stopwatch time = new Stopwatch();
        /// <summary>
        /// Receives rawRXBuffer itself, not a copy, so a handler that keeps the list sees it
        /// cleared and refilled by the next read.
        /// </summary>
        public Action<List<byte>> DataReceived;
        private bool enableLogging;
        private string loggerFilename;
        private List<byte> rawRXBuffer = new List<byte>();
        private byte[] readBuff = new byte[4096];
        public Comm()
        {
            port = new SerialPort();
            enableLogging = false;
            loggerFilename = "";
            lastCmd = new List<byte>();
            lastRcvd = new List<byte>();
        }
        public Comm(string comport, int baudrate)
        {
            port = new SerialPort(comport, baudrate);
            enableLogging = false;
            loggerFilename = "";

            lastCmd = new List<byte>();
            lastRcvd = new List<byte>();

            try
            {
                // A failed Open is swallowed and the port closed, so callers learn of the failure
                // only through IsOpen.
                port.Open();
            }
            catch (Exception)
            {
                port.Close();
            }
        }
        /// <summary>
        /// These properties hand out the live internal lists, which later reads and writes clear
        /// and refill.
        /// </summary>
        public List<byte> LastRawRXBuffer { get { return rawRXBuffer;  }}
        public string portName { get { return port.PortName; } }
        public bool IsOpen()
        {
            if (port == null)
            {
                return false;
            }
            return port.IsOpen;
        }
        public List<byte> LastCmdBytes
        {
            get
            {
                return lastCmd;
            }
        }
        public List<byte> LastRespBytes
        {
            get
            {
                return lastRcvd;
            }
        }
        /// <summary>
        /// The file is opened in append mode and closed at once to prove it can be written; if that
        /// fails, logging stays off. Disabling leaves the old file name in place.
        /// </summary>
        public bool EnableCommLogging(bool enable, string file="")
        {
            enableLogging = enable;
            if (enableLogging)
            {
                try
                {
                    loggerFilename = file;
                    StreamWriter writer = new StreamWriter(loggerFilename, true);
                    writer.Close();
                }
                catch (Exception)
                {
                    enableLogging = false;
                    loggerFilename = "";
                    return false;
                }
            }
            return true;
        }
        private bool LogTXRX()
        {
            if (!enableLogging)
            {
                return true;
            }
            
            try
            {
                StreamWriter writer = new StreamWriter(loggerFilename, true);

                byte[] cmdbytes = lastCmd.ToArray();
                // Bytes are written as dash-separated hex pairs, e.g. 01-0A-FF, with one TX line
                // and one RX line per exchange.
                writer.WriteLine("TX -  Cmd:  " + BitConverter.ToString(cmdbytes));
                cmdbytes = lastRcvd.ToArray();
                writer.WriteLine("RX - Resp:  " + BitConverter.ToString(cmdbytes));
                writer.WriteLine("");
                writer.Close();
            }
            catch 
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Drains every byte waiting on the port into both receive lists and passes rawRXBuffer to
        /// DataReceived. Any exception, including one thrown by the handler or raised because no
        /// handler is set, is swallowed.
        /// </summary>
        private void port_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            
            lastRcvd.Clear();
            rawRXBuffer.Clear();
            time.Restart();
            try
            {
                while (port.BytesToRead > 0)
                {
                    int val = port.ReadByte();
                    lastRcvd.Add((byte)val);
                    rawRXBuffer.Add((byte)val);
                }
                if (rawRXBuffer !=  null && rawRXBuffer.Count > 0)
                {
                    DataReceived(rawRXBuffer);
               }
            }
            catch (Exception)
            {
            }

        }
        public void SetBaudrate(int baud)
        {
            // Pending input is discarded before the rate changes, so bytes already received are
            // dropped with the switch. The BaudRate property below changes the rate without this
            // step.
            port.DiscardInBuffer();
            port.BaudRate = baud;
        }
        public int BaudRate { get { return port.BaudRate; } set { port.BaudRate = value; } }
        public void Write(byte[] cmd)
        {
            if (port.IsOpen)
            {

                // The CRC is computed over the command with initial value 0xffff and appended, so
                // callers pass the frame without its checksum.
                byte[] crcbytes = oCRC.CRC16(cmd, 0xffff);

                byte[] cmdbytes = oCRC.AppendBytes(cmd, crcbytes);
                try
                {
                    lastCmd.Clear();
                    lastCmd.AddRange(cmdbytes);
                    port.Write(cmdbytes, 0, cmdbytes.Length);
                }
                catch (Exception Ex)
                {
                    Console.Write("ERROR - " + Ex.Message);
                }
            }
            else
            {
                Console.Write("PORT IS CLOSED... CAN'T WRITE.");
            }
        }
        /// <summary>
        /// Nothing is cleared when the port is closed, so the buffers then keep the previous
        /// response and the method returns false.
        /// </summary>
        public bool CheckReadBuffer()
        {
            // Read all available bytes into the buffer.
            bool BytesAvail = false;
            if (port.IsOpen)
            {
                lastRcvd.Clear();
                rawRXBuffer.Clear();
                while (port.BytesToRead > 0)
                {
                    BytesAvail = true;
                    int val = port.ReadByte();
                    lastRcvd.Add((byte)val);
                    rawRXBuffer.Add((byte)val);
                }
            }
            return BytesAvail;
        }



        /// <summary>
        /// Used to Send any messages and receive simple short responses.
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="timeoutms">Set a timeout for the command to fail.</param>
        /// <returns></returns>
        ///
        public bool WriteAndRead(byte[] cmd, int timeoutms)
        {

            // The stopwatch starts before the write, so timeoutms covers sending, the initial wait
            // and the whole read.
            time.Restart();
            if (port.IsOpen)
            {

                byte[] crcbytes = oCRC.CRC16(cmd, 0xffff);
                byte[] cmdbytes = oCRC.AppendBytes(cmd, crcbytes);
                try
                {
                    // Write the whole buffer.

                    lastCmd.Clear();
                    lastCmd.AddRange(cmdbytes);
                    port.Write(cmdbytes, 0, cmdbytes.Length);
                }
                catch (Exception Ex)
                {
                    Console.Write("ERROR - " + Ex.Message);
                    return false;
                }

                // Wait 10ms before reading the response.
                Thread.Sleep(10);
                lastRcvd.Clear();
                rawRXBuffer.Clear();
                try
                {
                    while (port.BytesToRead <= 0 && time.ElapsedMilliseconds < timeoutms) { Thread.Sleep(10); };
                    if (time.ElapsedMilliseconds >= timeoutms)
                    {
                        LogTXRX();
                        return false;
                    }
                    // The expected length starts as the size of the sent frame and is replaced
                    // once the length field has arrived.
                    int numBytes = lastCmd.Count;
                    // Reading goes on while bytes are pending, even past the expected count, so
                    // trailing bytes already in the port's buffer are collected too.
                    while (port.BytesToRead > 0 || lastRcvd.Count < numBytes)
                    {
                        if (time.ElapsedMilliseconds >= timeoutms)
                        {
                            LogTXRX();
                            return false;
                        }
                        
                        if (port.BytesToRead == 0)
                        {
                            Thread.Sleep(10);
                        } 
                        else
                        {
                            int val = port.ReadByte();
                            lastRcvd.Add((byte)val);
                            rawRXBuffer.Add((byte)val);
                            if (lastRcvd.Count == 1)
                            {
                                lastAckVal = lastRcvd[0];
                                // A first byte of 0x09 or CMD_RESPONSE_NAK ends the read with that
                                // single byte, and the call still returns true. lastAckVal keeps
                                // the first byte in every case.
                                if ((lastRcvd[0] == 0x09) || (lastRcvd[0] == CMD_RESPONSE_NAK))
                                {
                                    break;
                                }        
                            }

                            if (lastRcvd.Count == 5)
                            {
                                // Bytes 3 and 4 hold a length read by BitConverter in host byte
                                // order, and six more bytes are expected beyond that value. For
                                // example, 0x04 0x00 on a little-endian PC gives 4 + 6 = 10 bytes.
                                numBytes = BitConverter.ToInt16(lastRcvd.ToArray(), 3) + 6;
                            }
                        }

                    }
                    LogTXRX();
                }
                catch (Exception)
                {
                    // An exception during the read returns false without writing to the log.
                    return false;
                }
            }
            else
            {
                Console.Write("PORT IS CLOSED... CAN'T WRITE.");
                return false;
            }
            return true;
        }
        public int CheckReadBufferCount()
        {
            return port.BytesToRead;


        }
        public int CheckWriteBufferCount()
        {
            return port.BytesToWrite;


        }
        public void ClearReadBuffer()
        {
            port.DiscardInBuffer();
        }
        public void ClosePort()
        {
            port.Close();
        }
        public void OpenPort()
        {
            port.Open();
        }
        /// <summary>
        /// Returns false without changes when the port is already open. Otherwise it sets the rate
        /// and name with 8 data bits, no parity and one stop bit before opening.
        /// </summary>
        public bool OpenPort(String comport, int baud)
        {
            try
            {
                if (port.IsOpen)
                {
                    return false;
                }
                port.BaudRate = baud; 
                port.PortName = comport;
                port.Parity = Parity.None;
                port.DataBits = 8;
                port.StopBits = StopBits.One;
                port.Open();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
