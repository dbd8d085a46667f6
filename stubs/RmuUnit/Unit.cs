// Stand-in RMU unit (not the product): one unit's state and its answers to the serial protocol
// the program's ARMCmd* classes speak. Frames are prefix (0x21 set/success, 0x3F query/failure),
// command, 16-bit little-endian length, payload, CRC-16/CCITT-FALSE stored low byte first; each
// reply is an ACK byte followed by a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RmuUnit
{
    public class Unit
    {
        const byte SET = 0x21, QUERY = 0x3F, ACK = 0x06, NAK = 0x15;
        const int BLOCK_SIZE = 512;
        public static readonly int[] Speeds = { 19200, 57600, 115200, 576000 };
        static readonly DateTime UnitBase = new DateTime(2000, 1, 1, 0, 0, 0);

        // Config entries by tag (0-31): the value bytes the unit keeps, without tag or CRC.
        public Dictionary<int, byte[]> Config = new Dictionary<int, byte[]>();
        public int SWRelease = 1, SWBuild = 23;
        public string BootVersion = "1.04";
        public int BatteryCharge = 87, BatterySerial = 4711, BatteryVoltagemV = 16400;
        public DateTime BatteryExpiration = new DateTime(2029, 6, 1);
        public int MotorTally = 12345;
        public TimeSpan ClockOffset = TimeSpan.Zero;
        public byte[] LogMemory = new byte[0], HistoryMemory = new byte[0];
        public int LogReadPointer = 0;
        public bool Bluetooth;

        public bool InSession, MaintMode, Streaming = true;
        public int Speed = 19200;
        private int pendingSpeed;
        private byte[] retrieving;
        private int retrievePos;

        private List<byte> rx = new List<byte>();
        private byte[] droppable;

        public Action<string> Log = s => { };

        public uint SerialNumber
        {
            get { byte[] v; return Config.TryGetValue(1, out v) && v.Length == 4 ? BitConverter.ToUInt32(v, 0) : 0; }
            set { Config[1] = BitConverter.GetBytes(value); }
        }

        public string DeviceName
        {
            get { byte[] v; return Config.TryGetValue(30, out v) ? Encoding.UTF8.GetString(v) : ""; }
        }

        public DateTime Clock { get { return DateTime.Now + ClockOffset; } }

        public static byte[] Crc16(IEnumerable<byte> data)
        {
            int crc = 0xFFFF;
            foreach (byte b in data)
            {
                crc ^= b << 8;
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 0x8000) != 0 ? ((crc << 1) ^ 0x1021) & 0xFFFF : (crc << 1) & 0xFFFF;
            }
            return new byte[] { (byte)(crc & 0xFF), (byte)(crc >> 8) };
        }

        public static byte[] Frame(byte prefix, byte cmd, params byte[] payload)
        {
            List<byte> f = new List<byte> { prefix, cmd, (byte)(payload.Length & 0xFF), (byte)(payload.Length >> 8) };
            f.AddRange(payload);
            f.AddRange(Crc16(f));
            return f.ToArray();
        }

        static byte[] WithCrc(byte[] data)
        {
            return data.Concat(Crc16(data)).ToArray();
        }

        /// <summary>
        /// Takes the bytes that arrived on the line and returns what the unit sends back. Bytes
        /// sent at a speed other than the unit's are noise to it and are dropped (a Bluetooth
        /// unit's serial link has no speed).
        /// </summary>
        public byte[] Receive(byte[] bytes, int hostSpeed)
        {
            if (!Bluetooth && hostSpeed != 0 && hostSpeed != Speed)
            {
                Log("noise at " + hostSpeed + " (unit at " + Speed + "): " + BitConverter.ToString(bytes));
                rx.Clear();
                return new byte[0];
            }
            rx.AddRange(bytes);
            List<byte> output = new List<byte>();
            while (rx.Count > 0)
            {
                // The program appends a CRC to every command, also to one that already ends in
                // its CRC (the ping); those two trailing bytes belong to the frame just answered.
                if (droppable != null && rx.Count >= 2 && rx[0] == droppable[0] && rx[1] == droppable[1])
                {
                    rx.RemoveRange(0, 2);
                    droppable = null;
                    continue;
                }
                if (rx[0] != SET && rx[0] != QUERY)
                {
                    rx.RemoveAt(0);
                    continue;
                }
                if (rx.Count < 6)
                    break;
                int len = rx[2] + (rx[3] << 8);
                if (rx.Count < len + 6)
                    break;
                byte[] frame = rx.GetRange(0, len + 6).ToArray();
                if (!Crc16(frame.Take(len + 4)).SequenceEqual(frame.Skip(len + 4)))
                {
                    Log("bad CRC: " + BitConverter.ToString(frame));
                    rx.Clear();
                    output.Add(NAK);
                    break;
                }
                rx.RemoveRange(0, len + 6);
                droppable = Crc16(frame);
                int newSpeed = 0;
                byte[] reply = Answer(frame[0], frame[1], frame.Skip(4).Take(len).ToArray(), ref newSpeed);
                Log("RX " + BitConverter.ToString(frame) + "  TX " + BitConverter.ToString(reply));
                output.Add(ACK);
                output.AddRange(reply);
                if (newSpeed != 0)
                {
                    // Acknowledged at the old speed; the caller sends the reply, then the unit
                    // takes the new one.
                    pendingSpeed = newSpeed;
                }
            }
            return output.ToArray();
        }

        /// <summary>Called once a reply has gone out: a speed change is taken now.</summary>
        public void Sent()
        {
            if (pendingSpeed != 0)
            {
                Speed = pendingSpeed;
                pendingSpeed = 0;
                Log("speed now " + Speed);
            }
        }

        private byte[] Fail(byte cmd, byte code)
        {
            return Frame(QUERY, cmd, code);
        }

        private byte[] Answer(byte prefix, byte cmd, byte[] p, ref int newSpeed)
        {
            switch (cmd)
            {
                case 0x00: // ping: answered with the unit's serial number
                    return Frame(SET, 0x00, BitConverter.GetBytes(SerialNumber));

                case 0x02: // config entry: read (tag) or write (tag, value, CRC of tag and value)
                    if (prefix == QUERY)
                    {
                        byte[] value;
                        if (p.Length != 1 || !Config.TryGetValue(p[0], out value))
                            return Fail(0x02, 0x02);
                        return Frame(SET, 0x02, WithCrc(new[] { p[0] }.Concat(value).ToArray()));
                    }
                    if (p.Length < 3 || p[0] > 31 || !Crc16(p.Take(p.Length - 2)).SequenceEqual(p.Skip(p.Length - 2)))
                        return Fail(0x02, 0x01);
                    Config[p[0]] = p.Skip(1).Take(p.Length - 3).ToArray();
                    return Frame(SET, 0x02, p[0]);

                case 0x05: // clock, read or set: the clock in seconds since 2000-01-01, little-endian
                    if (prefix == QUERY)
                        return Frame(SET, 0x05, BitConverter.GetBytes((int)(Clock - UnitBase).TotalSeconds));
                    if (p.Length != 4)
                        return Fail(0x05, 0x01);
                    ClockOffset = UnitBase.AddSeconds(BitConverter.ToInt32(p, 0)) - DateTime.Now;
                    return Frame(SET, 0x05, BitConverter.GetBytes((int)(Clock - UnitBase).TotalSeconds));

                case 0x0B: // history retrieval start (1) / end (0)
                case 0x0C: // log retrieval start (1) / end (0)
                    if (p.Length != 1)
                        return Fail(cmd, 0x01);
                    if (p[0] == 1)
                    {
                        retrieving = cmd == 0x0B ? HistoryMemory : LogMemory;
                        retrievePos = 0;
                        return Frame(SET, cmd, 0x01);
                    }
                    retrieving = null;
                    return Frame(SET, cmd);

                case 0x0D: // next data block of the memory being retrieved; empty at its end
                    if (retrieving == null)
                        return Fail(0x0D, 0x01);
                    int n = Math.Min(BLOCK_SIZE, retrieving.Length - retrievePos);
                    byte[] block = retrieving.Skip(retrievePos).Take(n).ToArray();
                    retrievePos += n;
                    return Frame(SET, 0x0D, block);

                case 0x10: // mode: 1 maintenance, 0 normal
                    if (prefix == QUERY)
                        return Frame(SET, 0x10, (byte)(MaintMode ? 1 : 0));
                    if (p.Length < 1)
                        return Fail(0x10, 0x01);
                    MaintMode = p[0] == 1;
                    return Frame(SET, 0x10, p[0]);

                case 0x13: // streaming on (1) / off (0)
                    if (p.Length < 1)
                        return Fail(0x13, 0x01);
                    Streaming = p[0] == 1;
                    return Frame(SET, 0x13);

                case 0x18: // battery: battery_manufacturer_data (42 bytes) and its CRC
                    return Frame(SET, 0x18, WithCrc(BatteryData()));

                case 0x28: // unit values by selector
                    if (p.Length != 1)
                        return Fail(0x28, 0x01);
                    switch (p[0])
                    {
                        case 0x00: return Frame(SET, 0x28, Sel(0x00, BitConverter.GetBytes(HistoryMemory.Length)));
                        case 0x01: return Frame(SET, 0x28, Sel(0x01, BitConverter.GetBytes((LogReadPointer + LogMemory.Length) % 1000000)));
                        case 0x02: return Frame(SET, 0x28, Sel(0x02, BitConverter.GetBytes(LogReadPointer)));
                        case 0x06: return Frame(SET, 0x28, Sel(0x06, BitConverter.GetBytes(MotorTally)));
                        case 0x07: return Frame(SET, 0x28, 0x07, (byte)(SWBuild & 0xFF), (byte)((SWRelease << 2) | ((SWBuild >> 8) & 3)));
                        case 0x0D: return Frame(SET, 0x28, Sel(0x0D, Encoding.ASCII.GetBytes(BootVersion).Concat(new byte[] { 0 }).ToArray()));
                        default: return Fail(0x28, 0x02);
                    }

                case 0x2D: // line speed, acknowledged at the old speed
                    int rate = p.Length == 4 ? BitConverter.ToInt32(p, 0) : 0;
                    if (!Speeds.Contains(rate))
                        return Fail(0x2D, 0x01);
                    newSpeed = rate;
                    return Frame(SET, 0x2D, p);

                case 0x30: // session: query, open (1), close (0)
                    if (prefix == QUERY)
                        return Frame(SET, 0x30, (byte)(InSession ? 1 : 0));
                    if (p.Length < 1)
                        return Fail(0x30, 0x01);
                    InSession = p[0] == 1;
                    return Frame(SET, 0x30);

                default:
                    return Fail(cmd, 0x03);
            }
        }

        static byte[] Sel(byte selector, byte[] value)
        {
            return new[] { selector }.Concat(value).ToArray();
        }

        private byte[] BatteryData()
        {
            List<byte> b = new List<byte>();
            Action<int> u16 = v => b.AddRange(BitConverter.GetBytes((ushort)v));
            Action<int> u32 = v => b.AddRange(BitConverter.GetBytes((uint)v));
            u16(0);                          // flags
            u16(BatterySerial & 0xFFFF);     // serial number
            u16(BatteryVoltagemV);           // voltage
            u16(BatteryCharge);              // charge
            u16(2950);                       // temperature
            for (int c = 0; c < 5; c++)
                u16(BatteryVoltagemV / 5);   // cells
            u16(42);                         // cycles count
            u16(3000);                       // full capacity
            u32(BatterySerial);              // serial number full data
            u32(BatterySerial);              // full serial number
            u32((int)(BatteryExpiration - UnitBase).TotalSeconds);
            u16(500);                        // cycles capacity
            u16(0);                          // full charge expired
            b.Add(1);                        // battery type
            b.Add(20);                       // fast charge x100 mA
            return b.ToArray();
        }
    }
}
