namespace ARMFormsCtlLibrary.Forms
{
    /// <summary>
    /// One Bluetooth pairing kept in the app settings.
    /// </summary>
    public class BTPairingInfo
    {
        public string DeviceName { get; set; }
        public string Address { get; set; }
        /// <summary>
        /// The serial port the pairing gives the unit; empty until the system names one.
        /// </summary>
        public string COMPort { get; set; }
    }
}
