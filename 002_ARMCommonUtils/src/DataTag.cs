/*
 * Holds one decoded record: its name, type, unit and raw bytes, plus a number or a timestamp set
 * after construction. In ARMDecoder.ParseData the raw bytes keep the header byte at index 0, with
 * the value bytes after it.
 */
using System;

namespace ARMCommonUtils
{
    public class DataTag
    {
        public byte[] rawData { get; set; }
        public string dataName { get; set; }
        public string key { get; set; }
        public string dataType { get; set; }
        public string dataUnit { get; set; }

        /// <summary>
        /// long.MinValue marks that no number has been set; ProcessEventList also gives this value
        /// to the startup tags it creates.
        /// </summary>
        private long dataNumber = long.MinValue;
        private DateTime dataTime = DateTime.MinValue;

        public DataTag()
        {
            
        }

        public DataTag(string _dataName)
        {
            this.dataName = _dataName;
        }

        public DataTag(string _dataTypeName, byte[] _rawData)
        {
            this.dataName = _dataTypeName;
            this.rawData = _rawData;
        }

        public void SetDataValue(long _value)
        {
            this.dataNumber = _value;
        }

        public long GetDataValue()
        {
            return this.dataNumber;
        }

        public void SetDateTimeValue(DateTime _value)
        {
            this.dataTime = _value;
        }

        public DateTime GetDateTimeValue()
        {
            return this.dataTime;
        }
    }
}
