/*
 * Finds, pairs and removes Bluetooth devices whose name contains "RMU Data", using the 32feet
 * BluetoothClient and BluetoothSecurity APIs, and maps each paired device's address to a Windows
 * COM port name through WMI. The constructor or InitializeBluetoothClient creates the shared
 * client and sets IsActive, which the scan methods check before they touch the client.
 * ScanArmInRangeSynch fills BluetoothComports and BluetoothAddresses from the paired list and then
 * calls SetBluetoothComports to add the port names. ScanDevicesInRangeSynch instead runs a radio
 * discovery and fills FoundDevices, whose entries can be handed to PairDevice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.IO.Ports;
using System.Management;
using InTheHand.Net.Bluetooth;
using InTheHand.Net;
using InTheHand.Net.Sockets;



namespace ArmAPI.ArmCore
{
    public class BluetoothManager
    {
        /// <summary>
        /// Keyed by the device address string; each value starts empty and becomes a port name such
        /// as COM5 only when a WMI entry for that address names one.
        /// </summary>
        public Dictionary<string, string> BluetoothComports { get; internal set; }
        public List<BluetoothAddress> BluetoothAddresses { get; internal set; }
        public List<BluetoothDeviceInfo> FoundDevices { get; internal set; }
        public BluetoothClient client { get; internal set; }

        public bool IsActive { get; internal set; }
        public bool IsAuthenticated { get; set; }


        public BluetoothManager()
        {
            // The lists come first, so they exist even where no Bluetooth radio works.
            BluetoothComports = new Dictionary<string, string>();
            BluetoothAddresses = new List<BluetoothAddress>();
            FoundDevices = new List<BluetoothDeviceInfo>();
            // IsActive records whether a client could be created; the exception itself only
            // reaches the console.
            try
            {
                client = new BluetoothClient();
                IsActive = true;
            }
            catch (Exception exception)
            {
                Console.WriteLine("Bluetooth Cxn Error - " + exception.Message);
                IsActive = false;
            }
            IsAuthenticated = false;

        }
        public bool InitializeBluetoothClient()
        {
            try
            {
                // The old client is disposed before a new one is made. If creation then fails,
                // client still refers to the disposed instance, and only IsActive being false
                // keeps the scan methods away from it.
                if (client != null)
                    client.Dispose();
                client = new BluetoothClient();
                IsActive = true;
            }
            catch (Exception exception)
            {
                Console.WriteLine("Bluetooth Cxn Error - " + exception.Message);
                IsActive = false;
            }
            return IsActive;
        }
        public bool ScanArmInRangeSynch()
        {
            if (!IsActive) return false;
            var pairedDevices = client.PairedDevices;
            // Both collections are rebuilt on each call, so devices unpaired since the last scan
            // drop out.
            BluetoothComports.Clear();
            BluetoothAddresses.Clear();

            // Returns true only when a paired device is named "RMU Data".
            if (pairedDevices.Count() > 0)
            {
                foreach (var device in pairedDevices)
                {
                    if (device.DeviceName.Contains("RMU Data"))
                    {
                        Console.WriteLine(device.DeviceName + " " + device.DeviceAddress + " " + device.ClassOfDevice);

                        if (!BluetoothComports.ContainsKey(device.DeviceAddress.ToString()))
                        {
                            BluetoothComports.Add(device.DeviceAddress.ToString(), "");
                            BluetoothAddresses.Add(device.DeviceAddress);
                        }
                    }
                }
                // Port names are looked up only after every matching address is in the dictionary,
                // because SetBluetoothComports fills in values just for keys that already exist.
                SetBluetoothComports();
                return BluetoothComports.Count > 0;
            }
            else
            {
                Console.WriteLine("NO DEVICES FOUND");
                return false;
            }
        }

        /// <summary>
        /// Pairing and enabling the serial port service are separate steps. A false return can
        /// follow a pair request that already succeeded, if the later connect or service change
        /// throws.
        /// </summary>
        public bool PairDevice(BluetoothDeviceInfo devinfo)
        {


            // Pairs with device, won't need to pair next time.
            if (!BluetoothSecurity.PairRequest(devinfo.DeviceAddress, "0000"))
            {
                return false;
            }
            try // Connnect to the device.
            {
                // Set the paired serial port to enabled.
                using (BluetoothClient dev1 = new BluetoothClient())
                {
                    // A short-lived client connects on the serial port service so that its state
                    // can be switched on, and the using block disposes that client again.
                    dev1.Connect(devinfo.DeviceAddress, BluetoothService.SerialPort);
                    devinfo.SetServiceState(BluetoothService.SerialPort, true);
                    dev1.Close();
                }
                Console.WriteLine("Paired Successfully");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error Pairing:  " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Scan for devices in range from host system (PC).
        /// </summary>
        /// <returns>bool.</returns>
        public bool ScanDevicesInRangeSynch()
        {
            bool ret = false;
            // FoundDevices is cleared before the IsActive check, so an inactive manager returns
            // false with an empty list.
            FoundDevices.Clear();
            if (!IsActive) return ret;
            // DiscoverDevices is a blocking call, so the caller waits for the whole inquiry.
            List<BluetoothDeviceInfo> devices = client.DiscoverDevices().ToList();



            if (devices.Count() > 0)
            {
                foreach (var device in devices)
                {
                    Console.WriteLine(device.DeviceName + "-" + device.DeviceName);
                    Console.WriteLine((uint)device.ClassOfDevice);

                    // The name test is a case-sensitive substring match.
                    if (device.DeviceName.Contains("RMU Data"))
                    {
                        FoundDevices.Add(device);
                        ret = true;
                    }
                }
            }
            else
            {
                Console.WriteLine("NO DEVICES FOUND");
            }

            return ret;
        }
        /// <summary>
        /// Runs the same discovery on a worker thread but keeps no device list. Each matching
        /// device gets a pair request with no PIN, and IsAuthenticated ends up holding the result
        /// of the last such request.
        /// </summary>
        public async Task ScanDevicesInRange()
        {
            if (!IsActive) return;
            await Task.Run(() =>
            {
                List<BluetoothDeviceInfo> devices = client.DiscoverDevices().ToList();

                if (devices.Count() > 0)
                {
                    foreach (var device in devices)
                    {
                        Console.WriteLine(device.DeviceName + "-" + device.DeviceName);
                        Console.WriteLine((uint)device.ClassOfDevice);

                        if (device.DeviceName.Contains("RMU Data"))
                        {
                            IsAuthenticated = BluetoothSecurity.PairRequest(device.DeviceAddress, null);
                        }

                    }
                }
                else
                {
                    Console.WriteLine("NO DEVICES FOUND");

                }

            });


        }
        public void SetBluetoothComports()
        {
            // Every Plug and Play entity whose caption mentions Bluetooth is examined. A match
            // with a device depends on its address string appearing verbatim inside the entity's
            // DeviceID.
            string wmiQuery = "SELECT * FROM Win32_PnPEntity WHERE Caption LIKE '%Bluetooth%'";
            using (var searcher = new ManagementObjectSearcher(@"root\CIMV2", wmiQuery))
            {
                var portnames = new List<string>();
                foreach (ManagementObject queryObj in searcher.Get())
                {

                    string str = string.Format("{0} - {1}", queryObj["Caption"], queryObj["DeviceID"]);
                    string caption = queryObj["Caption"].ToString();
                    string devid = queryObj["DeviceID"].ToString();


                    foreach (String deviceaddr in BluetoothComports.Keys)
                    {
                        if (devid.Contains(deviceaddr))
                        {
                            // The port is the text between the first opening and the last closing
                            // parenthesis, e.g. a caption ending "(COM5)" gives "COM5". An IndexOf
                            // result of -1 makes portStart 0.
                            var portStart = caption.IndexOf("(") + 1;
                            var portLength = caption.LastIndexOf(")") - portStart;
                            // An entry of this device that names no port is passed over.
                            if (portStart == 0 || portLength < 0)
                                break;
                            string comport = caption.Substring(portStart, portLength);
                            BluetoothComports[deviceaddr] = comport;
                            // Only the first matching address is used for each WMI entry, but a
                            // later entry for the same address overwrites the port found earlier.
                            break;
                        }
                    }

                }
            }
        }
        public bool RemoveDevice(BluetoothAddress address)
        {
            bool ret = true;
            try
            {
                // The local collections change only when the system reports that the removal
                // succeeded. An exception leaves them unchanged and returns false.
                ret = BluetoothSecurity.RemoveDevice(address);
                if (ret)
                {
                    BluetoothAddresses.Remove(address);
                    BluetoothComports.Remove(address.ToString());
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error RemoveDevice: " + ex.Message);
                ret = false;
            }
            return ret;
        }
    }
}
