/*
 * Holds the ordered tags of one device event and derives counts, compression history, time totals
 * and chart points from them. Tags arrive through AddToTagList or insert. EventCompleteAnalysis
 * then fills the public count fields, replaces errors through the Definitions object and calls
 * CompressionTime, which picks out the state tags and rebuilds historyDataPoints from them. The
 * errors list is shared by TagList2StringList and both CalculateCompressionTime overloads, which
 * match ERROR tags against it by timestamp and raw value, so those matches can only succeed once
 * errors has been filled. FormatGraphData groups tags between TIMESTAMP markers into GraphData
 * points once and keeps them for later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ARMCommonUtils
{
    /// <summary>
    /// A list of DataTag entries in recorded order, plus figures computed from it. Most public
    /// fields keep their initial values until EventCompleteAnalysis, defineEventTimeSpan or
    /// FormatGraphData has run, so reading them earlier gives zeros, empty lists or
    /// DateTime.MinValue.
    /// </summary>
    public class DataEvent
    {
        /// <summary>
        /// Starts as "rml" and changes only through the SourceType setter.
        /// </summary>
        private string sourcetype = "rml";
        public DataEvent()
        {
            // Marks the graph points as not yet built, so the first FormatGraphData call does the
            // grouping work.
            this.graphDataFormatted = false;
        }
        /// <summary>
        /// The event's tags in recorded order. Every analysis method scans this list, and position
        /// matters because the first and last matching tags are read as start and end values for
        /// timestamps and tallies.
        /// </summary>
        public List<DataTag> TagList = new List<DataTag>();
        /// <summary>
        /// Replaced as a whole in EventCompleteAnalysis. Entries are tied to ERROR tags by equal
        /// timestamp and equal raw error value, not by position.
        /// </summary>
        public List<DeviceError> errors = new List<DeviceError>();
        public int batteryInsertionsCt;
        /// <summary>
        /// Counts AC_PLUGGED_IN tags, which TagList2StringList hides from its display rows.
        /// </summary>
        public int wallAdapterCt;
        /// <summary>
        /// Set by CompressionsCount to either the sum of the COMPRESSIONS tags or the
        /// COMPRESSIONS_TALLY difference, whichever that method picks.
        /// </summary>
        public long compressionsCt;
        /// <summary>
        /// The last COMPRESSIONS_TALLY value in the event, or 0 when there is none.
        /// </summary>
        public long totalCompressionsCt;
        /// <summary>
        /// Counted from tags named exactly ERROR, not from the errors list.
        /// </summary>
        public int errorCt;
        /// <summary>
        /// Set from TagCount, so it holds the number of all tags, whatever their kind.
        /// </summary>
        public int eventCt;
        /// <summary>
        /// Written only by the two-argument CalculateCompressionTime, together with timePaused.
        /// </summary>
        public TimeSpan timeCompressing;
        public TimeSpan timePaused;
        public List<GraphData> dataPoints = new List<GraphData>();
        public List<DataTag> nonGraphTags = new List<DataTag>();
        /// <summary>
        /// Only FormatGraphData sets this to true, and nothing in the class sets it back to false,
        /// so tags added after the first call never reach the cached graph points.
        /// </summary>
        public bool graphDataFormatted { get; private set; }
        public DataEventType EventType { get; set; }
        public string SourceType { get { return sourcetype; } set { this.sourcetype = value; } }

        /// <summary>
        /// Rows of (time, label, compression count), rebuilt as a new list by the one-argument
        /// CalculateCompressionTime.
        /// </summary>
        public List<Tuple<DateTime, string, double>> historyDataPoints = new List<Tuple<DateTime, string, double>>();
        /// <summary>
        /// DateTime.MinValue here means defineEventTimeSpan has not set the date. That method
        /// leaves both dates untouched when the event has no timestamp tag.
        /// </summary>
        public DateTime startEventDate = DateTime.MinValue;
        public DateTime endEventDate = DateTime.MinValue;
        public TimeSpan eventTimeSpan;

        /// <summary>
        /// Starts at the opposite extremes so the first value seen in FormatGraphData replaces it.
        /// Double.MinValue is the most negative double, so any real value is larger than
        /// maxValueY's start.
        /// </summary>
        public double minValueY = Double.MaxValue;
        public double maxValueY = Double.MinValue;

        public List<DataTag> getEventErrors()
        {
            // Matches the exact name ERROR. TagList2StringList instead takes any name that
            // contains ERROR.
            List<DataTag> errorEvents = TagList.FindAll(dP => dP.dataName == "ERROR");
            return errorEvents;
        } 

        public void defineEventTimeSpan()
        {
            // Zeroed first so an event without timestamp tags reports a zero span instead of a
            // value left over from an earlier call.
            eventTimeSpan = TimeSpan.Zero;
            DataTag first = FindFirstTimeStamp();
            DataTag last = FindLastTimeStamp();
            if (first == null || last == null)
            { return; }

            startEventDate = first.GetDateTimeValue();
            endEventDate = last.GetDateTimeValue();
            // Example: a first timestamp of 10:00:00 and a last of 10:12:30 give 00:12:30. The
            // span is negative when the later tag in the list carries the earlier time.
            eventTimeSpan = endEventDate.Subtract(startEventDate);
        }

        public List<DataTag> GetTagList()
        {
            // Returns the live list, not a copy, so a caller's additions or removals change the
            // event itself.
            return this.TagList;
        }

        public void AddToTagList(DataTag _dataPacket)
        {
            this.TagList.Add(_dataPacket);
        }

        public void insert(DataTag _dataPacket, int location)
        {
            // location may run from 0 to Count, where Count appends. Any other value makes
            // List.Insert throw ArgumentOutOfRangeException.
            TagList.Insert(location, _dataPacket);
        }

        #region Analysis
        /// <summary>
        /// Number of tags in the dataset
        /// </summary>
        /// <returns>tag count</returns>
        private int TagCount()
        {
            return TagList.Count;
        }

        /// <summary>
        /// Number of battery insertions in the dataset
        /// </summary>
        /// <returns>count</returns>
        private int BatteryInsertCount()
        {
            List<DataTag> dPs = new List<DataTag>();
            DataTag tDp = new DataTag("BATTERY_PLUGGED_IN");
            tDp.dataType = "timestamp";
            // Only the name is compared. The dataType set on the probe tag takes no part in the
            // match.
            dPs = TagList.FindAll(dP => dP.dataName == tDp.dataName);
            return dPs.Count();
        }

        /// <summary>
        /// Number of wall adapter insertions in the dataset
        /// </summary>
        /// <returns>count</returns>
        private int WallAdapterCount()
        {
            List<DataTag> dPs = new List<DataTag>();
            DataTag tDp = new DataTag("AC_PLUGGED_IN");
            tDp.dataType = "timestamp";
            dPs = TagList.FindAll(dP => dP.dataName == tDp.dataName);
            return dPs.Count();
        }

        /// <summary>
        /// Number of compressions in the dataset. This compares COMPRESSIONS 
        /// and the beginning and end COMPRESSIONS_TALLY, returning the tally
        /// when they differ
        /// </summary>
        /// <returns>count</returns>
        private long CompressionsCount()
        {
            List<DataTag> dPs = new List<DataTag>();
            DataTag tDp = new DataTag("COMPRESSIONS");
            tDp.dataType = "decimal";
            long CompressionsDecCt = 0;
            // Each source is read only when present. Without COMPRESSIONS tags the sum stays 0,
            // and without COMPRESSIONS_TALLY tags the tally stays 0.
            if (TagList.Exists(dP => dP.dataName == tDp.dataName))
            {
                dPs = TagList.FindAll(dP => dP.dataName == tDp.dataName);
                CompressionsDecCt = dPs.Sum(dp => dp.GetDataValue());
            }
            tDp = new DataTag("COMPRESSIONS_TALLY");
            tDp.dataType = "decimal";
            long CompressionsTallyCt = 0;
            if (TagList.Exists(dP => dP.dataName == tDp.dataName))
            {
                // The last COMPRESSIONS_TALLY value minus the first. With a single tally tag the
                // difference is 0.
                CompressionsTallyCt = 
                    TagList.FindLast(dP => dP.dataName == tDp.dataName).GetDataValue() - 
                    TagList.Find(dP => dP.dataName == tDp.dataName).GetDataValue();
            }
            
            // Example: COMPRESSIONS tags 10, 20 and 5 sum to 35, and tallies of 100 then 140 give
            // 40. These differ, so 40 is returned. When the event has no tally tags the tally is
            // 0, so any nonzero sum also differs and 0 is returned.
            if (CompressionsDecCt != CompressionsTallyCt)
            {
                return CompressionsTallyCt;
            }
            return CompressionsDecCt;

        }

        /// <summary>
        /// Numerical representation of the COMPRESSIONS_TALLY tag at the end of
        /// an event. This can be smaller than the sum of the compressions owing 
        /// to COMPRESSIONS_TALLY being reset as a result of a device shutdown.
        /// </summary>
        /// <returns>count</returns>
        private long TotalCompressionsCount()
        {
            DataTag tDp = new DataTag("COMPRESSIONS_TALLY");
            tDp.dataType = "decimal";
            long CompressionsTallyCt = 0;
            if (TagList.Exists(tD => tD.dataName == tDp.dataName))
            {
                // Only the last tally is read, with no subtraction of the first, unlike
                // CompressionsCount.
                CompressionsTallyCt = TagList.FindLast(dP => dP.dataName == tDp.dataName).GetDataValue();
            }
            return CompressionsTallyCt;
        }

        /// <summary>
        /// Returns the number of error tags in the event
        /// </summary>
        /// <returns>count</returns>
        private int ErrorCount()
        {
            // Counts tags in TagList, so it does not depend on whether errors has been filled yet.
            return getEventErrors().Count;
        }

        /// <summary>
        /// Return the first timestamp found in the session dataset
        /// </summary>
        /// <returns>DataPacket</returns>
        public DataTag FindFirstTimeStamp()
        {
            // List.Find returns null when no tag has dataType "timestamp"; defineEventTimeSpan
            // checks for this before reading the value.
            return TagList.Find(temp => temp.dataType == "timestamp");
        }

        /// <summary>
        /// Return the last timestamp found in the session dataset
        /// </summary>
        /// <returns>DataPacket</returns>
        public DataTag FindLastTimeStamp()
        {
            return TagList.FindLast(temp => temp.dataType == "timestamp");
        }
        #endregion

        #region Tools
        /// <summary>
        /// Works on a copy of TagList when called without an argument. When an argument is given it
        /// must be a List&lt;DataTag&gt;, or the cast throws InvalidCastException. Returns one
        /// display row per remaining tag, in list order.
        /// </summary>
        public List<TagHeaders> TagList2StringList(object _dataTag = null)
        {
            //
            // Remove wall adapter tags from the overview window tags list.
            //
            List<TagHeaders> tagHeaders = new List<TagHeaders>();
            TagHeaders temp = new TagHeaders();
            List<DataTag> TempTagList = new List<DataTag>();
            if (_dataTag == null)
            {
                TempTagList = new List<DataTag>(TagList);
            }
            else
            {
                // This is the caller's own list object, so the RemoveAll below also strips
                // AC_PLUGGED_IN tags from it.
                TempTagList = (List<DataTag>)_dataTag;
            }
            // RemoveAll changes the list it is given. With no argument this is a copy of TagList,
            // so the event keeps its AC_PLUGGED_IN tags for WallAdapterCount.
            TempTagList.RemoveAll(tag => tag.dataName == "AC_PLUGGED_IN");

            #region Reviews header and data values from list
            foreach (DataTag tag in TempTagList)
            {
                // Any name that contains ERROR takes this branch before the dataType checks, so
                // such tags never appear as timestamp, number or EVENT rows.
                if (tag.dataName.Contains("ERROR"))
                {
                    // Needs both an equal timestamp and an equal raw value. An ERROR tag with no
                    // matching entry, or whose entry has a severity other than 1, produces no row
                    // at all.
                    DeviceError err = errors.Find(delegate (DeviceError dR)
                    {
                        return (dR.timestamp.Equals(tag.GetDateTimeValue()) &&
                            dR.rawErrorValue == tag.GetDataValue());
                    });
                    if (err != null && err.severity == 1)
                    {
                        temp = new TagHeaders();
                        temp.dataType = err.error;
                        // The escaped slashes give a literal / whatever the culture's date
                        // separator is, with a 24-hour clock.
                        temp.data = err.timestamp.ToString(@"yyyy\/MM\/dd HH:mm:ss");
                        tagHeaders.Add(temp);
                    }
                }
                else if (tag.dataType.Contains("timestamp"))
                {
                    temp = new TagHeaders();
                    temp.dataType = tag.dataName;
                    temp.data = tag.GetDateTimeValue().ToString(@"yyyy\/MM\/dd HH:mm:ss");
                    tagHeaders.Add(temp);
                }
                else if (tag.dataType.Contains("decimal"))
                {
                    temp = new TagHeaders();
                    temp.dataType = tag.dataName;
                    temp.data = tag.GetDataValue().ToString();
                    tagHeaders.Add(temp);
                }
                else
                {
                    temp = new TagHeaders();
                    temp.dataType = tag.dataName;
                    // Tags that are neither timestamp nor decimal show the fixed text EVENT
                    // instead of a value.
                    temp.data = "EVENT";
                    tagHeaders.Add(temp);
                }
            }
            #endregion
            return tagHeaders;
        }

        /// <summary>
        /// A series of tests which gather basic information about the event, packaging
        /// it into local memory for reuse.
        /// </summary>
        /// <param name="def"></param>
        public void EventCompleteAnalysis(Definitions def)
        {
            //
            //Complete event data metric analysis
            //
            this.eventCt = this.TagCount();
            // Each count is a separate scan of TagList, so the order of these counting calls does
            // not matter.
            this.batteryInsertionsCt = this.BatteryInsertCount();
            this.wallAdapterCt = this.WallAdapterCount();
            this.compressionsCt = this.CompressionsCount();
            this.totalCompressionsCt = this.TotalCompressionsCount();
            this.errorCt = this.ErrorCount();
            // errorCt has already been counted from tags, so this replacement does not affect it.
            // CompressionTime must come after it, because its ERROR cases look entries up in
            // this.errors.
            this.errors = def.GetDataSetErrors(this);
            //Stores compression history
            CompressionTime();
        }

        /// <summary>
        /// Collect the tags relevant to compression and pause states, 
        /// then build the object's compression history
        /// </summary>
        public void CompressionTime()
        {
            // Selects the tags that change or report compression state and passes them on in their
            // original order.
            List<DataTag> compressionTags = new List<DataTag>();

            // Keeps TagList order, which the calculation depends on because each tag is read as
            // following the one before it.
            foreach (DataTag tag in this.TagList)
            {
                switch (tag.dataName)
                {
                    case "STARTUP":
                        compressionTags.Add(tag);
                        break;
                    case "RUN_CONTINUOUS":
                        compressionTags.Add(tag);
                        break;
                    case "RUN_PROTOCOL":
                        compressionTags.Add(tag);
                        break;
                    case "ERROR":
                        compressionTags.Add(tag);
                        break;
                    case "PAUSE_BUTTON":
                        compressionTags.Add(tag);
                        break;
                    case "RESTART":
                        compressionTags.Add(tag);
                        break;
                    case "HIBERNATION":
                        compressionTags.Add(tag);
                        break;
                    case "UNIT_SHUT_DOWN":
                        compressionTags.Add(tag);
                        break;
                    case "COMPRESSIONS":
                        compressionTags.Add(tag);
                        break;
                    case "BATTERY_UNPLUGGED":
                        compressionTags.Add(tag);
                        break;
                    case "BATTERY_PLUGGED_IN":
                        compressionTags.Add(tag);
                        break;
                }
            }

            // With zero or one state tag there is no sequence to walk, so historyDataPoints keeps
            // whatever it held before.
            if(compressionTags.Count > 1)
            {
                // Overload resolution picks the one-argument version, which rebuilds
                // historyDataPoints. timeCompressing and timePaused are not changed by this call.
                CalculateCompressionTime(compressionTags);
            }    
        }
        /// <summary>
        /// Calculate time APD is in compression and pause modes.
        /// </summary>
        private void CalculateCompressionTime(List<DataTag> tDT, bool stuff)
        {
            // Works as a state machine. For each tag, the gap since the previous tag goes to
            // compressing or paused time according to the state before this tag, and then the tag
            // sets the new state.
            bool IsActiveCompression = false;
            bool IsPaused = false;
            TimeSpan compressingTime = new TimeSpan();
            TimeSpan pausedTime = new TimeSpan();
            DateTime tempDateTime = new DateTime();
            // Starts at the default DateTime, so the first gap is measured from that value and is
            // discarded by the reset below.
            DateTime tempDateTimePre = new DateTime();

            for (int i = 0; i < tDT.Count; i++)
            {
                tempDateTime = tDT[i].GetDateTimeValue();
                // Measured before the switch, so the state in force during the gap decides which
                // total receives it.
                TimeSpan interval = tempDateTime - tempDateTimePre;
                string localDataName = tDT[i].dataName;

                switch (localDataName)
                {
                    case "STARTUP":
                        if (IsActiveCompression)
                        {
                            compressingTime += interval;
                        }
                        else
                        {
                            pausedTime += interval;
                        }

                        IsActiveCompression = false;
                        break;
                    case "RUN_CONTINUOUS":
                        if (IsActiveCompression == true)
                        {
                            compressingTime += interval;
                        }
                        else
                        {
                            pausedTime += interval;
                        }
                        IsActiveCompression = true;
                        break;
                    case "RUN_PROTOCOL":
                        if (IsActiveCompression == true)
                        {
                            compressingTime += interval;
                        }
                        else
                        {
                            pausedTime += interval;
                        }
                        IsActiveCompression = true;
                        break;
                    case "ERROR":
                        DeviceError errTemp = this.errors.Find(delegate (DeviceError Err)
                        {
                            return (Err.timestamp.Equals(tDT[i].GetDateTimeValue()) &&
                            Err.rawErrorValue == tDT[i].GetDataValue());
                        });

                        if (IsActiveCompression == true)
                        {
                            compressingTime += interval;
                        }
                        else
                        {
                            pausedTime += interval;
                        }

                        // Only severity-1 errors stop active compression; other severities leave
                        // the state as it was.
                        if (errTemp.severity == 1)
                        {
                            IsActiveCompression = false;
                        }
                        break;
                    // Pause works as a toggle. While compressing it pauses; while not compressing
                    // it resumes only if the stop came from a pause, so a press after an error or
                    // shutdown keeps compression stopped. Trace: RUN_CONTINUOUS at 10:00,
                    // PAUSE_BUTTON at 10:05 adds 5 minutes compressing, PAUSE_BUTTON at 10:07 adds
                    // 2 minutes paused and resumes.
                    case "PAUSE_BUTTON":
                        if (IsActiveCompression == true)
                        {
                            compressingTime += interval;
                            IsActiveCompression = false;
                            IsPaused = true;
                        }
                        else
                        {
                            pausedTime += interval;
                            if(IsPaused == true)
                            {
                                IsActiveCompression = true;
                            }
                            IsPaused = false;
                        }
                        break;
                    case "RESTART":
                        if (IsActiveCompression == true)
                        {
                            compressingTime += interval;
                        }
                        else
                        {
                            pausedTime += interval;
                        }
                        // RESTART resumes compression whatever the state was, unlike STARTUP,
                        // which stops it.
                        IsActiveCompression = true;
                        break;
                    case "HIBERNATION":
                        if (IsActiveCompression == true)
                        {
                            compressingTime += interval;
                        }
                        else
                        {
                            pausedTime += interval;
                        }
                        IsActiveCompression = false;
                        break;
                    case "UNIT_SHUT_DOWN":
                        if (IsActiveCompression == true)
                        {
                            compressingTime += interval;
                        }
                        else
                        {
                            pausedTime += interval;
                        }
                        IsActiveCompression = false;
                        break;
                }
                // The first tag's gap is measured from the default DateTime, so both totals are
                // zeroed after it; counting really starts at the second tag.
                if (i == 0)
                {
                    compressingTime = TimeSpan.Zero;
                    pausedTime = TimeSpan.Zero;
                }
                // Moves forward on every tag, names with no case included, so the next gap always
                // starts at this tag.
                tempDateTimePre = tempDateTime;
            }

            timeCompressing = compressingTime;
            timePaused = pausedTime;
        }

        /// <summary>
        /// Turns the state tags into history rows. RUN tags open a segment by setting its label and
        /// start time. COMPRESSIONS, PAUSE_BUTTON, severity-1 ERROR, HIBERNATION, UNIT_SHUT_DOWN
        /// and the two battery tags each add a row. STARTUP and RESTART add nothing.
        /// </summary>
        private void CalculateCompressionTime(List<DataTag> tDT)
        {
            List<Tuple<DateTime, string, double>> Retval = new List<Tuple<DateTime, string, double>>();
            DateTime timeStamp;
            // Stays DateTime.MinValue as the row time for any COMPRESSIONS tag seen before a RUN
            // or PAUSE_BUTTON tag.
            DateTime startTime = DateTime.MinValue;
            string tempString = "";
            // Holds a value only inside the COMPRESSIONS case and is reset right after, so every
            // row except a COMPRESSIONS row carries a count of 0.
            double Cpms = 0;
            bool isActiveCompression = false;

            for (int i = 0; i < tDT.Count; i++)
            {
                timeStamp = tDT[i].GetDateTimeValue();
                string localDataName = tDT[i].dataName;
                switch (localDataName)
                {
                    case "RUN_CONTINUOUS":
                        tempString = tDT[i].dataName;
                        startTime = timeStamp;
                        isActiveCompression = true;
                        break;
                    case "RUN_PROTOCOL":
                        tempString = tDT[i].dataName;
                        startTime = timeStamp;
                        isActiveCompression = true;
                        break;
                    case "COMPRESSIONS":
                        Cpms = tDT[i].GetDataValue();
                        // The row takes the segment's start time, not the COMPRESSIONS tag's own
                        // time. Example: RUN_CONTINUOUS at 10:00 followed by COMPRESSIONS of 30
                        // gives (10:00, RUN_CONTINUOUS, 30).
                        Retval.Add(Tuple.Create(startTime, tempString, Cpms));
                        timeStamp = DateTime.MinValue;
                        Cpms = 0;
                        break;
                    case "PAUSE_BUTTON":
                        Retval.Add(Tuple.Create(timeStamp, "PAUSED", Cpms));
                        Cpms = 0;
                        isActiveCompression = !isActiveCompression;
                        // Later COMPRESSIONS rows are dated from the pause and keep the label of
                        // the last RUN tag. Example: a pause at 10:05 and then COMPRESSIONS of 12
                        // give (10:05, PAUSED, 0) followed by (10:05, RUN_CONTINUOUS, 12).
                        startTime = timeStamp;
                        break;
                    case "ERROR":
                        DeviceError errTemp = this.errors.Find(delegate (DeviceError Err)
                        {
                            return (Err.timestamp.Equals(tDT[i].GetDateTimeValue()) &&
                            Err.rawErrorValue == tDT[i].GetDataValue());
                        });
                        // An unknown error, or one with a severity other than 1, adds no row. It
                        // still replaces the label, so following COMPRESSIONS rows carry the error
                        // text until the next RUN tag.
                        if(errTemp == null)
                        { tempString = "ERROR - Unknown"; break; }
                        tempString = "ERROR - " + errTemp.error;
                        if (errTemp.severity != 1)
                        {
                            break;
                        }
                        Retval.Add(Tuple.Create(timeStamp, tempString, Cpms));
                        timeStamp = DateTime.MinValue;
                        // Clearing the label makes COMPRESSIONS rows after a severity-1 error
                        // carry an empty label until a new RUN tag.
                        tempString = "";
                        Cpms = 0;
                        isActiveCompression = false;
                        break;
                    case "HIBERNATION":
                        Retval.Add(Tuple.Create(timeStamp, "HIBERNATE", Cpms));
                        timeStamp = DateTime.MinValue;
                        tempString = "";
                        Cpms = 0;
                        break;
                    case "UNIT_SHUT_DOWN":
                        Retval.Add(Tuple.Create(timeStamp, "UNIT_SHUT_DOWN", Cpms));
                        timeStamp = DateTime.MinValue;
                        tempString = "";
                        Cpms = 0;
                        break;
                    case "BATTERY_UNPLUGGED":
                        Retval.Add(Tuple.Create(timeStamp, "BATTERY_UNPLUGGED", Cpms));
                        timeStamp = DateTime.MinValue;
                        tempString = "";
                        Cpms = 0;
                        break;
                    case "BATTERY_PLUGGED_IN":
                        Retval.Add(Tuple.Create(timeStamp, "BATTERY_PLUGGED_IN", Cpms));
                        timeStamp = DateTime.MinValue;
                        tempString = "";
                        Cpms = 0;
                        break;
                }
            }
            // Replaces the whole history each time, so no rows from an earlier call remain.
            this.historyDataPoints = Retval;
        }

        /// <summary>
        /// Copies history rows, folding each RUN row that shares its time with the last PAUSED row
        /// kept so far. Example: kept rows (10:00, RUN_CONTINUOUS, 30) and (10:05, PAUSED, 0) meet
        /// (10:05, RUN_CONTINUOUS, 12), and the PAUSED row is replaced by the new RUN row.
        /// </summary>
        private List<Tuple<DateTime, string, double>> filterHistoryCompressions(List<Tuple<DateTime, string, double>> compression)
        {
            List<Tuple<DateTime, string, double>> Retval = new List<Tuple<DateTime, string, double>>();
            int tempIndex = 0;
            int tempRun = 0;

            for (int i = 0; i < compression.Count; i++)
            {
                tempIndex = 0;
                tempRun = 0;
                // Matched by substring, so both RUN_CONTINUOUS and RUN_PROTOCOL rows take this
                // path.
                if (compression[i].Item2.Contains("RUN"))
                {
                    tempIndex = Retval.FindLastIndex(P => P.Item2.Contains("PAUSED"));
                    tempRun = Retval.FindLastIndex(P => P.Item2.Contains("RUN"));

                    if (Retval[tempIndex].Item1 == compression[i].Item1)
                    {
                        // A count of exactly 1 is added to the last RUN row kept, keeping that
                        // row's start and label. In the example above the 30 would become 31 and
                        // the PAUSED row would stay.
                        if (compression[i].Item3 == 1)
                        {
                            string runLabel = Retval[tempRun].Item2;
                            double runCount = Retval[tempRun].Item3;
                            DateTime runStart = Retval[tempRun].Item1;
                            Retval[tempRun] = Tuple.Create(runStart, runLabel, runCount + compression[i].Item3);
                        }
                        else
                        {
                            Retval[tempIndex] = Tuple.Create(compression[i].Item1, compression[i].Item2, compression[i].Item3);
                        }
                    }
                    else
                    {
                        // A RUN row at a different time from the last PAUSED row is kept as its
                        // own row.
                        Retval.Add(compression[i]);
                    }
                }
                else
                {
                    Retval.Add(compression[i]);
                }
            }

            return Retval;
        }

        /// <summary>
        /// Determines if a data packet exists in the dataset, allows for
        /// both a simple existance test or a comprehensive test
        /// </summary>
        /// <param name="_dataPacket">The packet to search with</param>
        /// <param name="contentMatch">if false, only the data NAME for a match, true for match time also</param>
        /// <returns></returns>
        public bool DataPacketExists(DataTag _dataPacket, bool contentMatch = false)
        {
            // A linear scan that returns at the first match. With contentMatch set, the name and
            // GetDateTimeValue must both agree; otherwise the name alone decides.
            DataTag tDp = _dataPacket;
            if (contentMatch)
            {
                foreach (DataTag dp in TagList)
                {
                    if (dp.dataName == tDp.dataName && dp.GetDateTimeValue() == tDp.GetDateTimeValue())
                    {
                        return true;
                    }
                }
                return false;

            }
            else
            {
                foreach (DataTag dp in TagList)
                {
                    if (dp.dataName == tDp.dataName)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Return all dataTags in the event by a specific name (Used for counting)
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public List<DataTag> FindAllDataTagsByName(string Name)
        {
            List<DataTag> dT = new List<DataTag>();
            // Equals is an ordinal, case-sensitive comparison. The result is a new list, so adding
            // to or removing from it leaves TagList as it was, though the tags themselves are the
            // same objects.
            dT.AddRange(TagList.FindAll(delegate
            (DataTag tstTag)
            {return tstTag.dataName.Equals(Name) ;
            }));
            return dT;
        }
        #endregion

        #region Graph
        /// <summary>
        /// Builds one GraphData per group that starts at a tag whose name contains TIMESTAMP. The
        /// tags after it fill that group's fields until the next such tag. The grouping runs only
        /// on the first call; later calls go straight to the filter.
        /// </summary>
        public List<GraphData> FormatGraphData()
        {
            if (!graphDataFormatted)
            {
                dataPoints.Clear();
                nonGraphTags.Clear();
                // Set before the loop, so the cached points stay in place even if TagList changes
                // later.
                this.graphDataFormatted = true;
                
                GraphData raw = new GraphData();

                for (int i = 0; i < TagList.Count; i++)
                {
                    if (TagList[i].dataName.Contains("TIMESTAMP"))
                    {
                        // The group being closed is stored only if its timestamp differs from
                        // DateTime.MinValue.
                        if (raw.timestamp != DateTime.MinValue)
                        { dataPoints.Add(raw); }
                        
                        // The new group takes its time from the TIMESTAMP tag. Fields filled
                        // before any TIMESTAMP tag belong to the starting group.
                        raw = new GraphData(TagList[i].GetDateTimeValue());
                    }
                    // The TIMESTAMP tag itself matches no case, so it goes to nonGraphTags along
                    // with every other unlisted name.
                    switch (TagList[i].dataName)
                    {
                        case "STROKE_START":
                            raw.Stroke_start = TagList[i].GetDataValue();
                            // ContainsNumericalData decides whether the group is returned.
                            // ContainsCompressionData is set only by the STROKE_ and _MILS cases,
                            // and not by PVDD, temperature, STROKE_HOLD_CURRENT, STROKE_HOLD_PVDD,
                            // STROKE_DATA_ or battery cases.
                            raw.ContainsNumericalData = true;
                            raw.ContainsCompressionData = true;
                            // minValueY follows only STROKE_START and STROKE_INITIAL_POS, and
                            // maxValueY only STROKE_DOWN_POSITION. Example: STROKE_START values of
                            // 120 and then 95 leave minValueY at 95.
                            if (raw.Stroke_start < this.minValueY)
                            {
                                this.minValueY = raw.Stroke_start;
                            }
                            break;

                        case "STROKE_DEPTH":
                            raw.Stroke_depth = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            raw.ContainsCompressionData = true;
                            break;

                        case "STROKE_INITIAL_POS":
                            raw.Stroke_initial_pos = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            raw.ContainsCompressionData = true;
                            if (raw.Stroke_initial_pos < this.minValueY)
                            {
                                this.minValueY = raw.Stroke_initial_pos;
                            }
                            break;

                        case "STROKE_DOWN_PWM":
                            raw.Stroke_down_pwm = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            raw.ContainsCompressionData = true;
                            break;

                        case "STROKE_DEC_DOWN":
                            raw.Stroke_dec_down = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            raw.ContainsCompressionData = true;
                            break;

                        case "STROKE_DOWN_DURATION":
                            raw.Stroke_down_duration = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            raw.ContainsCompressionData = true;
                            break;

                        case "STROKE_DOWN_POSITION":
                            raw.Stroke_down_position = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            raw.ContainsCompressionData = true;
                            if (raw.Stroke_down_position > this.maxValueY)
                            {
                                this.maxValueY = raw.Stroke_down_position;
                            }
                            break;

                        case "STROKE_HOLD_PWM":
                            raw.Stroke_hold_pwm = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            raw.ContainsCompressionData = true;
                            break;

                        case "STROKE_HOLD_DURATION":
                            raw.Stroke_hold_duration = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            raw.ContainsCompressionData = true;
                            break;

                        case "STROKE_HOLD_POS":
                            raw.Stroke_hold_pos = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            raw.ContainsCompressionData = true;
                            break;

                        case "STROKE_ACC_UP":
                            raw.Stroke_acc_up = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            raw.ContainsCompressionData = true;
                            break;

                        case "STROKE_DEC_UP":
                            raw.Stroke_dec_up = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            raw.ContainsCompressionData = true;
                            break;

                        case "STROKE_UP_PWM":
                            raw.Stroke_up_pwm = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            raw.ContainsCompressionData = true;
                            break;

                        case "STROKE_UP_DURATION":
                            raw.Stroke_up_duration = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            raw.ContainsCompressionData = true;
                            break;

                        case "STROKE_END_POS":
                            raw.Stroke_end_pos = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            raw.ContainsCompressionData = true;
                            break;

                        case "PVDD":
                            raw.Pvdd = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            break;

                        case "STROKE_DECOMP_MILS":
                            raw.Stroke_decomp_mils = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            raw.ContainsCompressionData = true;
                            break;

                        case "STROKE_FLEX_MILS":
                            raw.Stroke_flex_mils = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            raw.ContainsCompressionData = true;
                            break;

                        case "PREST_MILS":
                            raw.Prest_mils = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            raw.ContainsCompressionData = true;
                            break;

                        case "PSTALL_MILS":
                            raw.Pstall_mils = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            raw.ContainsCompressionData = true;
                            break;

                        case "STROKE_HOLD_CURRENT":
                            raw.Stroke_hold_current = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            break;

                        case "STROKE_HOLD_PVDD":
                            raw.Stroke_hold_pvdd = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            break;

                        case "TEMPERATURE_1":
                            raw.Temperature_1 = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            break;

                        case "TEMPERATURE_2":
                            raw.Temperature_2 = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            break;

                        case "TEMPERATURE_3":
                            raw.Temperature_3 = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            break;

                        case "STROKE_DATA_1":
                            raw.Stroke_data_1 = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            break;

                        case "STROKE_DATA_2":
                            raw.Stroke_data_2 = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            break;

                        case "STROKE_DATA_3":
                            raw.Stroke_data_3 = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            break;

                        case "STROKE_DATA_4":
                            raw.Stroke_data_4 = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            break;

                        case "BATTID":
                            raw.Battid = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            break;

                        case "BATTERY_CHARGE":
                            raw.Battery_charge = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            break;
                        case "BATTERY_TEMPERATURE":
                            raw.Battery_temperature = TagList[i].GetDataValue();
                            raw.ContainsNumericalData = true;
                            break;
                        case "BATTERY_DATA":
                            raw.addBatteryData(TagList[i].GetDataValue());
                            raw.ContainsNumericalData = true;
                            break;
                        case "RUN_CONTINUOUS":
                            // Run tags set only the type and not ContainsNumericalData, so a group
                            // holding nothing but a run type is left out of the result.
                            raw.compressionType = "RUN_CONTINUOUS";
                            break;
                        case "RUN_PROTOCOL":
                            raw.compressionType = "RUN_PROTOCOL";
                            break;
                        default:
                            nonGraphTags.Add(TagList[i]);
                            break;
                    }
                }
                // The last group has no TIMESTAMP tag after it to close it, so it is added here.
                if (raw.timestamp != DateTime.MinValue)
                { dataPoints.Add(raw); }
            }

            // Filters on every call. dataPoints itself keeps all groups, including those without
            // numerical data.
            return dataPoints.Where(z => z.ContainsNumericalData).ToList();
        }
        #endregion

    }

    /// <summary>
    /// A tag's name and its value formatted as text for display.
    /// </summary>
    public class TagHeaders
    {
        /// <summary>
        /// Despite its name, this holds the tag's name or an error's text, which TagList2StringList
        /// writes here.
        /// </summary>
        public string dataType { get; set; }
        public string data { get; set; }
    }
}
