namespace ARMFormsCtlLibrary.Forms
{
    /// <summary>
    /// One Bluetooth pairing kept in the app settings.
    /// </summary>
    public class BTPairingInfo
    {
    }
}
