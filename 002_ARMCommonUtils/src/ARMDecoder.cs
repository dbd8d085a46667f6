using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace ARMCommonUtils
{
    /// <summary>
    /// Decodes either a binary history/log file (definitions keyed by version and type) or a text
    /// RMC file (definitions keyed by name). Which constructor is used decides the path.
    /// </summary>
    public class ARMDecoder
    {
        string ArmFileName;

        int armCodeVersion;

        bool isRMC;

        public Dictionary<int, Dictionary<int, ArmDataDefinition>> velralorDataTypeDef = new Dictionary<int, Dictionary<int, ArmDataDefinition>>();
        public Dictionary<string, RmcDataDefinition> velralorConfigDataTypeDef = new Dictionary<string, RmcDataDefinition>();


        /// <summary>
        /// Device timestamps count seconds from this epoch.
        /// </summary>
        private DateTime StartDate = new DateTime(2000, 1, 1, 0, 0, 0, 0);

        private List<DataTag> TagList = new List<DataTag>();

        public DataCollection armData = new DataCollection();

        public DataRmc RMC = new DataRmc();

        public ARMDecoder()
        {

        }

        public ARMDecoder(string _ArmFile, Dictionary<int, Dictionary<int, ArmDataDefinition>> _velralorDataTypeDef)
        {
            velralorDataTypeDef = _velralorDataTypeDef;
            this.ArmFileName = _ArmFile;
            this.isRMC = false;
        }

        public ARMDecoder(string _ArmFile, Dictionary<string, RmcDataDefinition> _velralorConfigDataTypeDef)
        {
            velralorConfigDataTypeDef = _velralorConfigDataTypeDef;
            this.ArmFileName = _ArmFile;
            this.isRMC = true;
        }

        public void ProcessRawData(Definitions def)
        {
            // The RMC path returns here, so it never groups events and never sets fileType.
            if (isRMC)
            {
                string[] data = ReadStringData(ArmFileName);
                ParseRmcData(data, ArmFileName);
                return;
            }
            else
            {
                byte[] data = ReadBinaryData(ArmFileName);
                ParseData(data);

            }

            ProcessEventList(def);

            // The file type comes from a substring of the path. If both extensions appear, "rml"
            // wins because it is checked last.
            if(ArmFileName.Contains(".rmh"))
            {
                armData.fileType = "rmh";
            }

            if (ArmFileName.Contains(".rml"))
            {
                armData.fileType = "rml";
            }
        }

        private byte[] ReadBinaryData(string _fileName)
        {
            return File.ReadAllBytes(_fileName);
        }

        private string[] ReadStringData(string _fileName)
        {
            return File.ReadAllLines(_fileName);
        }


        /// <summary>
        /// Each record is one header byte followed by a payload. The high 6 bits of the header give
        /// the type, and the low 2 bits give the payload size, where 3 means 4 bytes. For example,
        /// header 0x0B means type 2 with a 4-byte payload, 5 bytes in all.
        /// </summary>
        private void ParseData(byte[] RawData)
        {
            int currentIndex = 0;
            DateTime current_Time = DateTime.MinValue;


            try
            {

                while (currentIndex < RawData.Length)
                {

                    try
                    {

                        bool currentDataExists = false;
                        int dataVersion = 0;

                        //need to know current data type in order to know the size of the variable
                        int dataType = RawData[currentIndex] >> 2;

                        // The current code version is tried first. If it lacks the type, the
                        // search falls back to the other versions.
                        if (this.velralorDataTypeDef.ContainsKey(armCodeVersion) && this.velralorDataTypeDef[armCodeVersion].ContainsKey(dataType))
                        {
                            currentDataExists = true;
                            dataVersion = armCodeVersion;
                        }
                        else
                        {
                            List<int> versions = new List<int>(velralorDataTypeDef.Keys);
                            versions = versions.OrderByDescending(order => order).ToList();
                            // The list is sorted descending but walked from the end, so the lowest
                            // version number that defines the type is used.
                            for (int i = (versions.Count() - 1); i >= 0; i--)
                            {
                                if (versions[i] != armCodeVersion && this.velralorDataTypeDef[versions[i]].ContainsKey(dataType))
                                {
                                    currentDataExists = true;
                                    dataVersion = versions[i];
                                    break;
                                }
                            }

                            if(!currentDataExists)
                            {
                                // For an unknown type only the payload is skipped here. The else
                                // branch below then steps past the header, so the whole record is
                                // passed over.
                                int dataSize = RawData[currentIndex] & 3;
                                if ((dataSize == 0x03))
                                    dataSize = 0x04;

                                currentIndex += dataSize;
                                
                            }

                        }

                        if (currentDataExists)
                        {

                            ArmDataDefinition currentDataType = this.velralorDataTypeDef[dataVersion][dataType];




                            int dataSize = RawData[currentIndex] & 3;
                            if (dataSize == 0x03)
                                dataSize = 0x04;
                            // The copy includes the header at index 0. DecodeDate and
                            // DecodeDecimal start reading at index 1.
                            byte[] data = new byte[dataSize+1];
                            for (int i = 0; i < data.Length; i++)
                            {
                                data[i] = RawData[currentIndex];
                                currentIndex++;
                            }



                            string dataName = currentDataType.historyTagName;
                            // Drops everything up to the first underscore. With no underscore,
                            // IndexOf returns -1 and the full name is kept.
                            int index = dataName.IndexOf("_") + 1;
                            DataTag tag = new DataTag((dataName.Substring(index, dataName.Length - index)), data);

                            switch (currentDataType.dataType)
                            {
                                case ("timestamp"):
                                    tag.SetDateTimeValue(DecodeDate(tag.rawData));
                                    // Later decimal tags are stamped with this time until the next
                                    // timestamp record.
                                    current_Time = tag.GetDateTimeValue();
                                    break;

                                case ("decimal"):
                                    tag.SetDataValue(DecodeDecimal(tag.rawData, data.Length));
                                    tag.SetDateTimeValue(current_Time);
                                    break;

                            }

                            tag.dataType = currentDataType.dataType;



                            if (currentDataType.dataUnit != null || currentDataType.dataUnit != "")
                            {
                                tag.dataUnit = currentDataType.dataUnit;
                            }

                            TagList.Add(tag);

                            // A revision record switches the definitions used for the records that
                            // follow it. A zero value is ignored.
                            if (tag.dataName.Contains("HISTORY_REVISION"))
                            {
                                int newCode = (int)(tag.GetDataValue());
                                if (newCode != 0)
                                    armCodeVersion = newCode;
                            }
                        }
                        else
                        {
                            currentIndex++;
                        }
                    }
                    catch (Exception)
                    {
                        // A failure inside one record moves ahead by one byte and carries on with
                        // the rest of the data.
                        currentIndex++;
                    }

                }

                // Errors are filtered on the flat tag list before they are grouped into events.
                FilterErrors();
            }
            catch (Exception)
            {

                // A failure outside the per-record handler discards every tag decoded so far.
                TagList.Clear();

            }
    }

        private void ParseRmcData(string[] RawData, string ConfigFileName)
        {
            Stack<string> dataStack = new Stack<string>();

            // Lines are pushed in reverse so that Pop returns them in file order.
            for (int i = RawData.Length - 1; i >= 0; i--)
            {
                dataStack.Push(RawData[i]);
            }

            List<string> rawDevice = new List<string>();
            List<string> rawBasic = new List<string>();
            List<string> rawLogSession = new List<string>();
            List<string> rawHistorySession = new List<string>();
            List<string> rawConfigData = new List<string>();
            Dictionary<string, Tuple<string, long>> processedConfigData = new Dictionary<string, Tuple<string, long>>();
            ConfigSection section = ConfigSection.empty;

            while (dataStack.Count > 0)
            {
                // Section header lines are kept in their own section's list. The setters skip them
                // because they contain no '='. Bracketed lines that are not listed here stay in
                // the current section.
                switch (dataStack.Peek())
                {
                    case ("[Device]"):
                        section = ConfigSection.device;
                        break;
                    case ("[Basic]"):
                        section = ConfigSection.basic;
                        break;
                    case ("[Config]"):
                        section = ConfigSection.config;
                        break;
                    case ("[Log]"):
                        section = ConfigSection.log;
                        break;
                    case ("[History]"):
                        section = ConfigSection.history;
                        break;
                    default:
                        break;
                }

                switch (section)
                {
                    case ConfigSection.device:
                        rawDevice.Add(dataStack.Pop());
                        break;
                    case ConfigSection.basic:
                        rawBasic.Add(dataStack.Pop());
                        break;
                    case ConfigSection.config:
                        rawConfigData.Add(dataStack.Pop());
                        break;
                    case ConfigSection.log:
                        rawLogSession.Add(dataStack.Pop());
                        break;
                    case ConfigSection.history:
                        rawHistorySession.Add(dataStack.Pop());
                        break;
                    // Lines before the first known section header are dropped.
                    case ConfigSection.empty:
                        dataStack.Pop();
                        break;
                }

            }

            // RMC has to be built first, because DecodeRawConfigData reads the raw bytes through
            // RMC.GetConfig().
            RMC = new DataRmc(rawDevice.ToArray(), rawBasic.ToArray(), rawConfigData.ToArray(), rawLogSession.ToArray(), rawHistorySession.ToArray(), ConfigFileName);
            processedConfigData = DecodeRawConfigData(rawConfigData);
            RMC.SetConfigData(processedConfigData);
        }

        /// <summary>
        /// Returns the tag name and numeric value per config key. Keys without a matching CTAG_
        /// definition, or whose decoding throws, are left out.
        /// </summary>
        private Dictionary<string, Tuple<string, long>> DecodeRawConfigData(List<string> RawConfigData)
        {
            Dictionary<string, RmcDataDefinition> compressed = new Dictionary<string, RmcDataDefinition>();
            Dictionary<string, RmcDataDefinition> uncompressed = new Dictionary<string, RmcDataDefinition>();
            Dictionary<string, RmcDataDefinition> toProcess = new Dictionary<string, RmcDataDefinition>();
            List<string> toProcessKeys = new List<string>();
            Dictionary<string, Tuple<string, long>> processed = new Dictionary<string, Tuple<string, long>>();


            //Go through ARM config dict and filter out uncompressed values
            foreach (KeyValuePair<string, RmcDataDefinition> currentItem in velralorConfigDataTypeDef)
            {
                if (currentItem.Key.Contains("CTAG_"))
                {
                    try
                    {
                        // CTAG_ definitions are keyed by a two-digit offset, for example offset 3
                        // becomes "Config_03". If two share an offset, the later one is dropped by
                        // the catch.
                        compressed.Add("Config_" + (currentItem.Value.Offset.ToString("00")), currentItem.Value);
                    }
                    catch (Exception)
                    {
                        //doesn't matter, this might not be a crucial value
                    }
                }
                else
                {
                    uncompressed.Add(currentItem.Key, currentItem.Value);
                    // A key containing "-0" marks a packed group, whose base name is the text
                    // before the last "-0".
                    if (currentItem.Key.Contains("-0"))
                        toProcessKeys.Add(currentItem.Key.Substring(0, currentItem.Key.LastIndexOf("-0")));
                }
            }

            //Pull raw config items
            Dictionary<string, byte[]> rawConfig = RMC.GetConfig();
            foreach (KeyValuePair<string, byte[]> currentComp in rawConfig)
            {
                if (compressed.ContainsKey(currentComp.Key))
                {

                    //check dictionary flags to see if a compress flag exists in config section
                    string flagName = compressed[currentComp.Key].DataType;
                    byte[] dataBytes = currentComp.Value;



                    //if compressed flag match was found, pull the sub values into a new list
                    if (toProcessKeys.Contains(flagName))
                    {
                        foreach (KeyValuePair<string, RmcDataDefinition> currentItem in uncompressed)
                        {
                            // Members are matched by substring and unpacked in the dictionary's
                            // enumeration order. Each member takes the next dSize bytes.
                            if (currentItem.Key.Contains(flagName))
                                toProcess.Add(currentItem.Key, currentItem.Value);
                        }

                        int dataOffset = 0;


                        //for all the sub values, pull them from the compressed data in order pulled from the config file and update their value
                        foreach (KeyValuePair<string, RmcDataDefinition> currentUncompressed in toProcess)
                        {
                            try
                            {
                                string tName = currentUncompressed.Value.TagName;
                                int dSize = currentUncompressed.Value.Size;
                                string dType = currentUncompressed.Value.DataType;
                                byte[] subData = new byte[dSize + 1];
                                long value = 0;                         

                                // subData[0] stays 0 as the header slot that DecodeDecimal skips.
                                // Reversing the payload turns little-endian into the big-endian
                                // order DecodeDecimal reads, so bytes 34 12 give 0x1234 = 4660.
                                Array.Copy(dataBytes, dataOffset, subData, 1, dSize);

                                Array.Reverse(subData, 1, subData.Length - 1);

                                dataOffset += dSize;
                                // Members that are not decimal are stored with value 0.
                                if (dType.Contains("decimal"))
                                {
                                    value = DecodeDecimal(subData, dSize);
                                }
                                processed.Add(currentUncompressed.Key, Tuple.Create<string, long>(tName, value));
                            }
                            catch (Exception)
                            {
                                //this is not a crucial value, if it errors out for some reason it is not criticall
                            }
                        }
                        toProcess.Clear();
                    }
                    else
                    {
                        //else this wasnt a compressed data type, so just grab values straight from value
                        try
                        {
                            string tagName = compressed[currentComp.Key].TagName.Replace("CTAG_", "").ToLowerInvariant();
                            // A plain entry is read as a little-endian Int32 from its first four
                            // bytes. Fewer than four bytes throws, and that key is skipped.
                            long value = BitConverter.ToInt32(currentComp.Value, 0);
                            if (tagName.Contains("date"))
                            {
                                // Date values are stored as DateTime ticks rather than as seconds.
                                value = StartDate.AddSeconds(value).Ticks;
                            }
                            processed.Add(currentComp.Key, Tuple.Create<string, long>(tagName, value));
                        }
                        catch (Exception)
                        {
                            //not crucial, most of the keys in config from file arent decoded, so we can just ignore a few only focused mostly on history values
                        }
                    }
                }
            }
            return processed;
        }


        /// <summary>
        /// Reads the payload after the header as big-endian seconds from StartDate. For example, 00
        /// 00 0E 10 is 3600 s, one hour after the epoch. Anything shorter than 4 bytes in total
        /// gives DateTime.MinValue.
        /// </summary>
        private DateTime DecodeDate(byte[] date)
        {

            if (date.Length >= 4)
            {
                long stamp = 0;

                for (int i = 1; i < date.Length; i++)
                {
                    stamp = (stamp << 8) + date[i];
                }


                return this.StartDate.AddSeconds(stamp);


            }
            else
            {
                return DateTime.MinValue;
            }


        }

        /// <summary>
        /// Reads everything after index 0 as a big-endian unsigned number. For example, 01 2C gives
        /// 300. Returns 0 when the array is shorter than length.
        /// </summary>
        private long DecodeDecimal(byte[] number, int length)
        {
            if (number.Length >= length)
            {
                long value = 0;

                for (int i = 1; i < number.Length; i++)
                {
                    value = (value << 8) + number[i];

                }
                return value;
            }
            else
            {
                return 0;
            }

        }



        void DetermineDataEventTypes(DataEvent de)
        {
            //loop through each tag, see what if any strings show up in tags act on type of event
            List<DataTag> tagList = de.TagList;
            DataEventType eventTypes = new DataEventType();
            // EventType is assigned before the empty check, so every event gets one.
            de.EventType = eventTypes;

            if (tagList.Count <= 0)
                return;

            // Flags are matched by substring and are only ever set to true, so one matching tag is
            // enough.
            foreach (DataTag tag in tagList)
            {
                //check for an error event
                if (tag.dataName.Contains("ERROR"))
                {
                    eventTypes.IsError = true;
                }

                //check for a rescue event
                if (tag.dataName.Contains("COMPRESS"))
                {
                    eventTypes.IsRescue = true;
                }

                //check for an charge event
                if (tag.dataName.Contains("CHARGE") || tag.dataName.Contains("AC_PLUGGED"))
                {
                    eventTypes.IsCharge = true;
                }

                //check for a battery plugged or unplugged event
                if (tag.dataName.Contains("BATTERY_PLUGGED") || tag.dataName.Contains("BATTERY_UNPLUGGED"))
                {
                    eventTypes.IsBatteryChange = true;
                }

            }

        }

        



        /// <summary>
        /// Splits the tag list into events at STARTUP tags that come more than 30 s after the last
        /// timestamp already in the current event. The STARTUP tag that causes a split becomes part
        /// of the new event.
        /// </summary>
        public DataCollection ProcessEventList(Definitions def)
        {
            List<DataEvent> eventList = new List<DataEvent>();
            DataEvent currentEvent = new DataEvent();
            bool firsttimestamp = true;
            DateTime previousTimestamp = new DateTime();

            for (int j = 0; j < TagList.Count; j++)
            {
                if (TagList[j].dataName.Contains("STARTUP"))
                {
                    //If this is the first time we see a startup, create a fake startup at the start of the list as a place holder.
                    //This is used because DAD events may not have a startup tagged for the beginning of it so one is created
                    if (firsttimestamp)
                    {
                        firsttimestamp = false;
                        DataTag firstTimestamp = currentEvent.FindFirstTimeStamp();
                        if (firstTimestamp != null)
                        {
                            DataTag dt = new DataTag("STARTUP [CREATED]");
                            dt.SetDataValue(long.MinValue);
                            dt.SetDateTimeValue(firstTimestamp.GetDateTimeValue());
                            dt.dataType = "STARTUP";
                            currentEvent.insert(dt, 0);
                        }

                    }

                    previousTimestamp = TagList[j].GetDateTimeValue();

                    //this try catch is smelly. Need to check if there are any timestamps before checking how long ago the last timestamp was. IF there are none, catch runs
                    try
                    {
                        DataTag lastTimeStamp = currentEvent.FindLastTimeStamp();
                        if (lastTimeStamp != null)
                        {
                            // For example, a last timestamp of 10:00:00 and a startup at 10:00:45
                            // start a new event, while a startup at 10:00:20 stays in the same
                            // event.
                            if (previousTimestamp.Subtract(lastTimeStamp.GetDateTimeValue()) > TimeSpan.FromSeconds(30))
                            {
                                currentEvent.getEventErrors();
                                currentEvent.defineEventTimeSpan();
                                currentEvent.EventCompleteAnalysis(def);
                                DetermineDataEventTypes(currentEvent);
                                eventList.Add(currentEvent);
                                currentEvent = new DataEvent();

                            }

                        }


                    }
                    catch (Exception)
                    {
                        //this happens when there is less than 2 timestamps, in cases like this it would be better
                        //to seperate these two events but somethimes the first timestamp is a string instead of a date type
                        DetermineDataEventTypes(currentEvent);
                        // This path closes the event without the span and analysis calls used on
                        // the normal split.
                        eventList.Add(currentEvent);
                        currentEvent = new DataEvent();
                    }
                }

                //keep track of what the previous timestamp was
                if (TagList[j].dataType == "timestamp")
                {
                    previousTimestamp = TagList[j].GetDateTimeValue();
                }

                //set the time stamp value for errors
                if (TagList[j].dataName == "ERROR")
                {
                    // Only tags named exactly "ERROR" are restamped, with the time of the latest
                    // timestamp or STARTUP before them. This overwrites the time given during
                    // parsing.
                    TagList[j].SetDateTimeValue(previousTimestamp);
                }

                currentEvent.AddToTagList(TagList[j]);



            }

            //if there is tags left in current event put that event back into the list
            if (currentEvent.GetTagList().Count > 0)
            {
                // The last event is closed without getEventErrors.
                currentEvent.defineEventTimeSpan();
                currentEvent.EventCompleteAnalysis(def);
                DetermineDataEventTypes(currentEvent);
                eventList.Add(currentEvent);
            }

            armData.UpdateCollection(eventList);
            return armData;


        }


        /// <summary>
        /// This method seraches through the tag list looking for any errors. If there are errors it checks if they are
        /// before a startup event. If they are immediately before a startup they are removed. If there are any battery unplugged messages
        /// between the error and a battery plugged message the error is ignored.
        /// </summary>
        private void FilterErrors()
        {
            // Removes ERROR tags with fault type 0x07 and level 0x14 while the battery is
            // unplugged, or when they share the time of the previous kept tag.
            bool batteryLess = false;
            List<int> toRemove = new List<int>();
            DateTime previousTimestamp = DateTime.MinValue;

            for (int j = 0; j < TagList.Count; j++)
            {
                //current tag time stamp
                DateTime currentTimestamp = TagList[j].GetDateTimeValue();

                //get the data value
                long value = TagList[j].GetDataValue();

                //take 5 bits above the low byte to get the fault type
                long faultType = (value >> 8) & 0b11111;

                //take the low 8 bits to get the error level
                long errorLevel = (value & 0b11111111);

                //set the preivous time stamp if this is a startup event
                if (TagList[j].dataName == "STARTUP")
                {
                    previousTimestamp = currentTimestamp;
                }

                if (TagList[j].dataName == "BATTERY_UNPLUGGED")
                {
                    // The unplugged state lasts until a tag named exactly "BATTERY_PLUGGED_IN"
                    // arrives.
                    batteryLess = true;
                }

                if (TagList[j].dataName == "BATTERY_PLUGGED_IN")
                {
                    batteryLess = false;
                }

                //if battery less and battery error are flagged
                if (batteryLess && TagList[j].dataName == "ERROR" && faultType == 0x07 && errorLevel == 0x14)
                {
                    toRemove.Add(j);
                }
                else
                {
                    //if previous time stamp equals current timestamp
                    if (TagList[j].dataName == "ERROR")
                    {
                        if (previousTimestamp == currentTimestamp)
                        {
                            //if it did add this error to data cull list as it is the same data as a forwarding startup code
                            if (faultType == 0x07 && errorLevel == 0x14)
                            {
                                toRemove.Add(j);
                            }
                        }

                    }

                    // Every kept tag updates this time, not just STARTUP tags. Removed tags do not
                    // update it.
                    previousTimestamp = currentTimestamp;
                }



            }

            RemoveTags(toRemove);

        }

        /// <summary>
        /// this method takes the index values of tags to remove and culls them from the tag list
        /// </summary>
        /// <param name="toRemove"></param>
        private void RemoveTags(List<int> toRemove)
        {
            // Indices were collected in ascending order. Removing from the end keeps the earlier
            // indices valid.
            for (int i = toRemove.Count - 1; i >= 0; i--)
            {
                //clean out the list
                TagList.RemoveAt(toRemove[i]);

            }
        }
        enum ConfigSection
        {
            empty,
            device,
            basic,
            config,
            history,
            log
        }
    }


}
