// Stand-in RMU unit (not the product): plays one unit on its end of a pseudo-terminal pair
// until stopped, and registers the unit's plug-and-play entry (and, for a Bluetooth unit, its
// radio entry) where the System.Management and Bluetooth stand-ins look (RMU_PNP_DIR, default
// <temp>/rmu-pnp). Started by stubs/rmu-unit.sh.
//
// RmuUnit.exe --line <unit end> --host <program end, COMn link> --com COMn [--bt ADDRESS]
//             [--serial N] [--name TEXT] [--rmc file] [--rml file] [--rmh file]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace RmuUnit
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Dictionary<string, string> opt = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
                opt[args[i].TrimStart('-')] = args[i + 1];
            if (!opt.ContainsKey("line") || !opt.ContainsKey("host") || !opt.ContainsKey("com"))
            {
                Console.Error.WriteLine("usage: RmuUnit.exe --line <unit end> --host <COMn link> --com COMn [--bt ADDRESS] [--serial N] [--name TEXT] [--rmc f] [--rml f] [--rmh f]");
                return 2;
            }

            Unit unit = new Unit();
            DefaultConfig(unit);
            string v;
            if (opt.TryGetValue("rmc", out v)) LoadRmc(unit, v);
            if (opt.TryGetValue("rml", out v)) unit.LogMemory = File.ReadAllBytes(v);
            if (opt.TryGetValue("rmh", out v)) unit.HistoryMemory = File.ReadAllBytes(v);
            if (opt.TryGetValue("serial", out v)) unit.SerialNumber = uint.Parse(v);
            if (opt.TryGetValue("name", out v)) unit.Config[30] = Encoding.UTF8.GetBytes(v);
            string address;
            unit.Bluetooth = opt.TryGetValue("bt", out address);
            unit.Log = s => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + s);

            string com = opt["com"];
            string entry = Register(com, address, unit.SerialNumber);
            Console.WriteLine("RMU unit " + unit.SerialNumber + " \"" + unit.DeviceName + "\" on " + com +
                (unit.Bluetooth ? " (Bluetooth " + address + ")" : " (USB)") + ", log " + unit.LogMemory.Length +
                " bytes, history " + unit.HistoryMemory.Length + " bytes; entry " + entry);

            Line line = new Line(opt["line"], opt["host"]);
            try
            {
                while (true)
                {
                    byte[] got = line.Read(200);
                    if (got.Length == 0)
                        continue;
                    byte[] reply = unit.Receive(got, line.HostSpeed());
                    if (reply.Length > 0)
                        line.Write(reply);
                    unit.Sent();
                }
            }
            finally
            {
                line.Close();
                File.Delete(entry);
            }
        }

        /// <summary>The folder where running stand-in units list their device entries.</summary>
        public static string RegistryDir()
        {
            string dir = Environment.GetEnvironmentVariable("RMU_PNP_DIR");
            if (string.IsNullOrEmpty(dir))
                dir = Path.Combine(Path.GetTempPath(), "rmu-pnp");
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Writes the unit's plug-and-play entry as Windows lists it: a USB unit as
        /// "RMU-1000 (COMn)", a Bluetooth unit as a serial link whose DeviceID holds its address.
        /// A Bluetooth unit also joins the radio's paired list, as a unit paired before.
        /// </summary>
        static string Register(string com, string address, uint serial)
        {
            string dir = RegistryDir();
            string file = Path.Combine(dir, com + ".pnp");
            List<string> lines = new List<string>();
            if (address == null)
            {
                lines.Add("Caption=RMU-1000 (" + com + ")");
                lines.Add("DeviceID=USB\\VID_1D6B&PID_0A01\\" + serial);
            }
            else
            {
                lines.Add("Caption=Standard Serial over Bluetooth link (" + com + ")");
                lines.Add("DeviceID=BTHENUM\\{00001101-0000-1000-8000-00805F9B34FB}_LOCALMFG&0002\\7&1A2B3C4D&0&" + address + "_C00000000");
                lines.Add("BluetoothAddress=" + address);
                lines.Add("BluetoothName=RMU Data " + serial);
                string paired = Path.Combine(dir, "paired");
                if (!File.Exists(paired) || !File.ReadAllLines(paired).Contains(address))
                    File.AppendAllText(paired, address + "\n");
            }
            lines.Add("Pid=" + System.Diagnostics.Process.GetCurrentProcess().Id);
            File.WriteAllLines(file, lines);
            return file;
        }

        /// <summary>
        /// A version 1 unit's configuration, in the layouts ConfigManager reads for it.
        /// </summary>
        static void DefaultConfig(Unit unit)
        {
            Func<int[], int[], byte[]> pack = (sizes, values) =>
            {
                List<byte> b = new List<byte>();
                for (int i = 0; i < sizes.Length; i++)
                    b.AddRange(BitConverter.GetBytes((long)values[i]).Take(sizes[i]));
                return b.ToArray();
            };
            DateTime b2000 = new DateTime(2000, 1, 1);
            unit.Config[0] = BitConverter.GetBytes(1);                                              // config version
            unit.SerialNumber = 5012345;                                                            // serial number
            unit.Config[2] = BitConverter.GetBytes((int)(new DateTime(2021, 3, 15) - b2000).TotalSeconds); // manufactured
            unit.Config[3] = pack(new[] { 1, 1, 2, 2, 2, 2, 2 }, new[] { 100, 30, 2000, 300, 1500, 2, 10 }); // protocol
            unit.Config[4] = pack(new[] { 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4 },
                new[] { 100, 4000, 6, 100, 4000, 6, 100, 4000, 2, 100, 4000, 2, 100, 4000, 2 });    // ADC limits
            unit.Config[5] = pack(new[] { 4, 4, 4 }, new[] { 1200000, 1000, 800 });                 // motor
            unit.Config[6] = BitConverter.GetBytes(5000);                                           // UI
            unit.Config[7] = pack(new[] { 1, 1, 2, 2, 2, 2, 2 }, new[] { 5, 95, 1, 11000, 10500, 16000, 16600 }); // charger
            unit.Config[8] = BitConverter.GetBytes(1000);                                           // model number
            unit.Config[9] = new byte[] { 12 };                                                     // mechanical
            unit.Config[10] = BitConverter.GetBytes((int)(new DateTime(2025, 3, 15) - b2000).TotalSeconds); // maintenance
            unit.Config[30] = Encoding.UTF8.GetBytes("RMU Station 1");                              // unit name
        }

        /// <summary>
        /// Takes the unit's state from a config file written by a download (.rmc): the config
        /// entries, versions, battery, tally, and the unit clock's distance from the PC clock.
        /// </summary>
        static void LoadRmc(Unit unit, string file)
        {
            Dictionary<string, string> basic = new Dictionary<string, string>();
            foreach (string l in File.ReadAllLines(file))
            {
                int eq = l.IndexOf('=');
                if (eq < 0) continue;
                string key = l.Substring(0, eq), val = l.Substring(eq + 1).Trim();
                int tag;
                if (key.StartsWith("Config_") && int.TryParse(key.Substring(7), out tag))
                {
                    if (val == "") unit.Config.Remove(tag);
                    else unit.Config[tag] = val.Split(' ').Select(h => Convert.ToByte(h, 16)).ToArray();
                }
                else if (!basic.ContainsKey(key))
                    basic[key] = val;
            }
            string v;
            int n;
            DateTime pc, u;
            if (basic.TryGetValue("Code_version", out v) && v.Contains("."))
            {
                unit.SWRelease = int.Parse(v.Split('.')[0]);
                unit.SWBuild = int.Parse(v.Split('.')[1]);
            }
            if (basic.TryGetValue("Boot_Version", out v) && v != "") unit.BootVersion = v;
            if (basic.TryGetValue("Battery_SN", out v) && int.TryParse(v, out n)) unit.BatterySerial = n;
            if (basic.TryGetValue("Battery_Charge", out v) && int.TryParse(v, out n)) unit.BatteryCharge = n;
            if (basic.TryGetValue("Current_compressions", out v) && int.TryParse(v, out n)) unit.MotorTally = n;
            if (basic.TryGetValue("PC", out v) && DateTime.TryParse(v, CultureInfo.InvariantCulture, DateTimeStyles.None, out pc) &&
                basic.TryGetValue("Unit", out v) && DateTime.TryParse(v, CultureInfo.InvariantCulture, DateTimeStyles.None, out u))
                unit.ClockOffset = u - pc;
        }
    }
}
