namespace ARMFormsCtlLibrary
{
    /// <summary>
    /// One row of the device information list: a name and its value.
    /// </summary>
    public class ExtractInfoItem
    {
        public ExtractInfoItem(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public string Value { get; set; }
    }
}
