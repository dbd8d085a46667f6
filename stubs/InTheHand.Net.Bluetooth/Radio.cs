// Stand-in for InTheHand.Net.Bluetooth 4.2.5 (which calls the Windows Bluetooth stack): a radio
// that knows the stand-in RMU units started as Bluetooth (stubs/RmuUnit). The units in range are
// the running Bluetooth units registered in RMU_PNP_DIR (default <temp>/rmu-pnp), each with its
// name ("RMU Data ..."), address and serial port; the paired addresses are kept in the file
// "paired" there, as the stack keeps its pairings. Only the members the program calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;

namespace InTheHand.Net
{
    public sealed class BluetoothAddress
    {
        private readonly ulong value;

        public BluetoothAddress(ulong address)
        {
            value = address & 0xFFFFFFFFFFFFUL;
        }

        public static BluetoothAddress Parse(string text)
        {
            return new BluetoothAddress(Convert.ToUInt64(text.Replace(":", "").Replace("-", ""), 16));
        }

        public override string ToString()
        {
            return value.ToString("X12");
        }

        public override bool Equals(object obj)
        {
            return obj is BluetoothAddress && ((BluetoothAddress)obj).value == value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }
    }

    /// <summary>The radio's view of the registered units and of the pairings.</summary>
    internal static class Radio
    {
        static string Dir()
        {
            string dir = Environment.GetEnvironmentVariable("RMU_PNP_DIR");
            if (string.IsNullOrEmpty(dir))
                dir = Path.Combine(Path.GetTempPath(), "rmu-pnp");
            return dir;
        }

        /// <summary>Bluetooth units whose process is running: address and name.</summary>
        public static List<BluetoothDeviceInfo> InRange()
        {
            List<BluetoothDeviceInfo> list = new List<BluetoothDeviceInfo>();
            if (!Directory.Exists(Dir()))
                return list;
            foreach (string file in Directory.GetFiles(Dir(), "*.pnp").OrderBy(f => f))
            {
                Dictionary<string, string> e = new Dictionary<string, string>();
                try
                {
                    foreach (string line in File.ReadAllLines(file))
                        if (line.IndexOf('=') > 0)
                            e[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
                }
                catch (IOException)
                {
                    continue;
                }
                if (e.ContainsKey("BluetoothAddress") && e.ContainsKey("Pid") && Directory.Exists("/proc/" + e["Pid"]))
                    list.Add(new BluetoothDeviceInfo(BluetoothAddress.Parse(e["BluetoothAddress"]), e["BluetoothName"]));
            }
            return list;
        }

        public static List<string> Paired()
        {
            string file = Path.Combine(Dir(), "paired");
            return File.Exists(file) ? File.ReadAllLines(file).Where(l => l.Trim() != "").ToList() : new List<string>();
        }

        public static void SetPaired(List<string> addresses)
        {
            Directory.CreateDirectory(Dir());
            File.WriteAllLines(Path.Combine(Dir(), "paired"), addresses);
        }
    }
}

namespace InTheHand.Net.Bluetooth
{
    public enum ClassOfDevice : uint
    {
        Uncategorized = 0x1F00
    }

    public static class BluetoothService
    {
        public static readonly Guid SerialPort = new Guid("00001101-0000-1000-8000-00805F9B34FB");
    }

    public static class BluetoothSecurity
    {
        /// <summary>Pairs with a unit in range; the PIN is not checked by the units.</summary>
        public static bool PairRequest(BluetoothAddress device, string pin)
        {
            if (!Radio.InRange().Any(d => d.DeviceAddress.Equals(device)))
                return false;
            List<string> paired = Radio.Paired();
            if (!paired.Contains(device.ToString()))
                paired.Add(device.ToString());
            Radio.SetPaired(paired);
            return true;
        }

        public static bool RemoveDevice(BluetoothAddress device)
        {
            List<string> paired = Radio.Paired();
            if (!paired.Remove(device.ToString()))
                return false;
            Radio.SetPaired(paired);
            return true;
        }
    }
}

namespace InTheHand.Net.Sockets
{
    public class BluetoothDeviceInfo
    {
        internal BluetoothDeviceInfo(BluetoothAddress address, string name)
        {
            DeviceAddress = address;
            DeviceName = name;
        }

        public BluetoothAddress DeviceAddress { get; private set; }
        public string DeviceName { get; private set; }
        public ClassOfDevice ClassOfDevice { get { return ClassOfDevice.Uncategorized; } }

        /// <summary>The units offer their serial port service whenever they run.</summary>
        public void SetServiceState(Guid service, bool state)
        {
            if (service != BluetoothService.SerialPort)
                throw new ArgumentException("service not offered");
        }
    }

    public class BluetoothClient : IDisposable
    {
        private BluetoothAddress connected;

        /// <summary>The units in range that are paired.</summary>
        public IEnumerable<BluetoothDeviceInfo> PairedDevices
        {
            get
            {
                List<string> paired = Radio.Paired();
                return Radio.InRange().Where(d => paired.Contains(d.DeviceAddress.ToString())).ToList();
            }
        }

        public IReadOnlyCollection<BluetoothDeviceInfo> DiscoverDevices()
        {
            return Radio.InRange();
        }

        public void Connect(BluetoothAddress address, Guid service)
        {
            if (service != BluetoothService.SerialPort || !Radio.InRange().Any(d => d.DeviceAddress.Equals(address)))
                throw new SocketException(10060);
            connected = address;
        }

        public void Close()
        {
            connected = null;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
