/*
 * Holds what is known about one port that may lead to a unit: port name, link type, probed baud
 * rate, serial and name, plus text forms for display.
 */
using System;

namespace ArmAPI.CollectEngine
{
    public class ARMConnectionInfo
    {
        public enum CommType
        {
            unknown = -1,
            usb,
            bluetooth,
        }

        public ARMConnectionInfo()
        {
            VerifiedDevice = false;
            SerialNumber = "";
            DeviceName = "";
            ConnectionType = CommType.unknown;
            COMPort = "";
            // -999 marks a rate not yet probed, the same value FindBaudRate and the device probe
            // give on failure.
            BaudRate = -999;
        }

        public string COMPort { get; set; }

        public int BaudRate { get; set; }

        public bool VerifiedDevice { get; set; }

        public string SerialNumber { get; set; }

        public string DeviceName { get; set; }

        public CommType ConnectionType { get; set; }

        public string BTIdentification { get; set; }

        public bool IsBluetooth
        {
            get { return (ConnectionType == CommType.bluetooth ? true : false); }
        }

        /// <summary>
        /// Any value other than usb or bluetooth yields "Unknown".
        /// </summary>
        public string Type
        {
            get
            {
                string type = "";
                switch (ConnectionType)
                {
                    case CommType.usb:
                        type = "USB";
                        break;
                    case CommType.bluetooth:
                        type = "Bluetooth";
                        break;
                    case CommType.unknown:
                    default:
                        type = "Unknown";
                        break;
                }

                return type;
            }
        }

        /// <summary>
        /// Example: port "COM7" over USB with an empty serial gives "COM7 [USB] - ", since an
        /// unprobed entry has an empty serial.
        /// </summary>
        public string DisplayName { get { return COMPort + " [" + Type + "] - " + SerialNumber; } }
    }
}
