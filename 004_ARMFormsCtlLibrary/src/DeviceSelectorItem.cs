namespace ARMFormsCtlLibrary
{
    /// <summary>
    /// An entry of the extract panel's device list; the panel only keeps and clears that list.
    /// </summary>
    public class DeviceSelectorItem
    {
    }
}
