using System.Xml.Serialization;

namespace ARMCommonUtils
{
    /// <summary>
    /// Defines the value types and tag names for an ARM value, used for CSV mappings.
    /// </summary>
    public class ArmDataDefinition
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="_value"></param>
        /// <param name="_historyTagName"></param>
        /// <param name="_dataType"></param>
        /// <param name="_dataUnit"></param>
        public ArmDataDefinition(int _value, string _historyTagName, string _dataType, string _dataUnit = "")
        {
            // The unit defaults to empty when omitted; the other values are stored as given, nulls
            // included, with no check that the data type is Float or Int.
            value = _value;
            historyTagName = _historyTagName;
            dataType = _dataType;
            dataUnit = _dataUnit;
        }

        /// <summary>
        /// Value of the ARM defined data.
        /// </summary>
        public int value;

        /// <summary>
        /// Name of tag to be exported and saved to CSV.
        /// </summary>
        public string historyTagName = "";

        /// <summary>
        /// Data type (Float or Int) of value in CSV.
        /// </summary>
        public string dataType = "";

        /// <summary>
        /// Name of data type (a Volt, Amp, etc).
        /// </summary>
        public string dataUnit = "";
    }
}
