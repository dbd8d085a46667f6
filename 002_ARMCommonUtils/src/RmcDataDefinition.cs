using System.Xml.Serialization;

namespace ARMCommonUtils
{
    /// <summary>
    /// Defines an individual RMC data value or collection for CSV mappings.
    /// </summary>
    public class RmcDataDefinition
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="_tagName"></param>
        /// <param name="_dataType"></param>
        /// <param name="_size"></param>
        /// <param name="_offset"></param>
        public RmcDataDefinition(string _tagName, string _dataType, int _size, int _offset)
            : this("", _tagName, _dataType, _size, _offset)
        {
        }

        /// <summary>
        /// Default constructor with Key value as well.
        /// </summary>
        /// <param name="_key"></param>
        /// <param name="_tagName"></param>
        /// <param name="_dataType"></param>
        /// <param name="_size"></param>
        /// <param name="_offset"></param>
        public RmcDataDefinition(string _key, string _tagName, string _dataType, int _size, int _offset)
        {
            // The four-argument constructor arrives here with an empty Key. Size and Offset are
            // stored without range checks, so negative or overlapping regions are accepted as
            // given.
            Key = _key;
            TagName = _tagName;
            DataType = _dataType;
            Size = _size;
            Offset = _offset;
        }


        /// <summary>
        /// Key value.
        ///     IMPORTANT, used for mapping objects.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Name of tag to be exported and saved to CSV.
        /// </summary>
        public string TagName { get; set; }

        /// <summary>
        /// Data type (Float or Int) of value in CSV.
        /// </summary>
        public string DataType { get; set; }

        /// <summary>
        /// Size of data in RMC memory.
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// Offset of data in RMC memory.
        /// </summary>
        public int Offset { get; set; }
    }
}
