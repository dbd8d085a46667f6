/*
 * Holds a list of DataEvent objects and derives values across the whole list: summed counters and
 * durations, earliest start and latest end dates, min and max Y values, lookups by date, and
 * flattened tag, graph and history lists. ProcessCollection, FormatGraphData and
 * FormatGraphHistoryData add to public fields and lists that are never reset, so each call adds
 * the same events again. UniqueEventDates relies on the list being ordered by start date, which
 * OrderCollectionByDate provides. TagList2StringList matches error tags against the errors list
 * that ProcessCollection fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ARMCommonUtils
{
    public class DataCollection
    {
        /// <summary>
        /// Public, and replaced outright by UpdateCollection and OrderCollectionByDate, so a
        /// reference held from before those calls no longer points at the live list.
        /// </summary>
        public List<DataEvent> dataCollection = new List<DataEvent>();
        public Version DeviceVersion { get; set; } = new Version("1.0.0");
        public double pistonStartPosition;
        public int batteryInsertionsCt;
        public int wallAdapterCt;
        public long compressionsCt;
        public long totalCompressionsCt;
        public int errorCt;
        public int eventCt;

        public TimeSpan timeCompressing;
        public TimeSpan timePaused;
        public TimeSpan eventTimeSpan;

        //Getters
        private DateTime startDateTime = DateTime.MaxValue;
        /// <summary>
        /// Cached results of GetStartDateTime and GetEndDateTime, returned unchanged when DoQuery
        /// is false; the MaxValue and MinValue sentinels stay until a query runs.
        /// </summary>
        private DateTime endDateTime = DateTime.MinValue;

        //Error Tags
        public List<DeviceError> errors = new List<DeviceError>();

        public DateTime startEventDate = DateTime.MaxValue;
        public DateTime endEventDate = new DateTime(2000, 01, 01, 0, 0, 0);

        //IO
        public string fileType = "";

        //Grouped Data
        public List<GraphData> dataPoints = new List<GraphData>();
        /// <summary>
        /// Grows with each FormatGraphHistoryData call and is only reachable through that method's
        /// return value.
        /// </summary>
        private List<Tuple<DateTime, string, double>> historyDataPoints = new List<Tuple<DateTime, string, double>>();

        public DataCollection()
        {

        }

        public void AddToCollection(DataEvent dataEvent)
        {
            // Null events are dropped here because the other methods dereference every entry
            // without checking.
            if (dataEvent == null) return;
            this.dataCollection.Add(dataEvent);
        }

        public void RemoveFromCollection(DataEvent dataEvent)
        {
            // Removes only the first matching entry and does nothing when the event is absent.
            this.dataCollection.Remove(dataEvent);
        }

        public bool ReplaceFromCollection(DataEvent removeEvent, DataEvent replaceEvent)
        {
            // IndexOf finds the first occurrence, so the replacement keeps that event's position
            // in the list.
            int temp = this.dataCollection.IndexOf(removeEvent);
            if (temp >= 0)
            {
                this.dataCollection[temp] = replaceEvent;
                return true;
            }
            return false;
        }

        public void AddRangeToCollection(List<DataEvent> dataEventList)
        {
            if (dataEventList == null) return;
            this.dataCollection.AddRange(dataEventList);
        }

        public void UpdateCollection(List<DataEvent> dataEventList)
        {
            if (dataEventList == null) return;
            // Takes the caller's list by reference, so later changes to that list show up here
            // too.
            this.dataCollection = dataEventList;
        }

        public void OrderCollectionByDate()
        {
            // OrderBy is stable, so events with equal start dates keep their relative order; the
            // result is a new list.
            dataCollection = dataCollection.OrderBy(ap => ap.startEventDate).ToList();
        }

        public DataEvent FindDataEventDateTime(DataEvent dE)
        {
            DataTag temp = dE.FindFirstTimeStamp();

            foreach (DataEvent events in this.dataCollection)
            {
                // Each event's TagList must hold at least one tag or the index throws; only the
                // first tag is compared against dE's first timestamp.
                if (events.TagList[0].GetDateTimeValue() == temp.GetDateTimeValue()) return events;
            }

            return null;
        }

        public DataEvent FindDataEventDateTime(DateTime date)
        {
            foreach (DataEvent events in this.dataCollection)
            {
                foreach (DataTag tags in events.TagList)
                {
                    // Tags whose date value is MinValue are skipped; only the first tag with a
                    // real date in each event is compared, and the break moves on to the next
                    // event when it does not match.
                    if (tags.GetDateTimeValue() != DateTime.MinValue)
                    {
                        if (tags.GetDateTimeValue() == date)
                        {
                            return events;
                        }
                        else
                        {
                            break;
                        } 
                    }
                }
            }
            return null;
        }

        public List<DateTime> UniqueEventDates()
        {
            List<DateTime> uniqueDates = new List<DateTime>();
            DateTime temp = DateTime.MinValue;

            foreach (DataEvent dE in dataCollection)
            {
               int d = temp.Day;
               int m = temp.Month;
               int y = temp.Year;
               int dDay = dE.startEventDate.Day;
               int dMonth = dE.startEventDate.Month;
               int dYear = dE.startEventDate.Year;

                // Only the previously recorded day is compared, so an unordered list repeats days:
                // start dates on the 3rd, 4th, then 3rd give three entries. Each entry keeps the
                // full time of the first event on that day.
                if ((d != dDay) || (m != dMonth) || (y != dYear))
                {
                    temp = dE.startEventDate;
                    uniqueDates.Add(dE.startEventDate);
                }
            }

            return uniqueDates;
        }

        public List<DataEvent> GetEventsOnDate(DateTime datetime)
        {
            // Compares calendar dates only, so any time of day on the same date matches.
            return dataCollection.FindAll(e => e.startEventDate.Date == datetime.Date);
        }

        public DateTime GetStartDateTime(bool DoQuery = true)
        {
            if (DoQuery == true)
            {
                // An empty collection returns and caches DateTime.MaxValue.
                DateTime temp = DateTime.MaxValue;
                foreach (var events in this.dataCollection)
                {
                    if (events.startEventDate < temp)
                    {
                        temp = events.startEventDate;
                    }
                }
                startDateTime = temp;
                return startDateTime;
            }
            return startDateTime;
        }

        public DateTime GetEndDateTime(bool DoQuery = true)
        {
            if (DoQuery == true)
            {
                // An empty collection returns and caches DateTime.MinValue.
                DateTime temp = DateTime.MinValue;
                foreach (var events in this.dataCollection)
                {
                    if (events.endEventDate > temp)
                    {
                        temp = events.endEventDate;
                    }
                }
                endDateTime = temp;
                return endDateTime;
            }
            return endDateTime;
        }

        public List<DataTag> GetTagList()
        {
            List<DataTag> temp = new List<DataTag>();
            foreach (var events in this.dataCollection)
            {
                temp.AddRange(events.GetTagList());
            }
            return temp;
        }

        public void ProcessCollection()
        {
            foreach (var events in this.dataCollection)
            {
                batteryInsertionsCt += events.batteryInsertionsCt;
                wallAdapterCt += events.wallAdapterCt;
                compressionsCt += events.compressionsCt;
                totalCompressionsCt += events.totalCompressionsCt;
                errorCt += events.errorCt;
                eventCt += events.eventCt;
                errors.AddRange(events.errors);
                timeCompressing += events.timeCompressing;
                timePaused += events.timePaused;
                // Overwritten on each pass, so it ends as the last event's SourceType.
                fileType = events.SourceType;
            }
            
            // Both calls re-query and refresh the cached dates. For an empty collection this is
            // MinValue minus MaxValue, a large negative span.
            eventTimeSpan = this.GetEndDateTime().Subtract(this.GetStartDateTime());
        }

        public List<GraphData> FormatGraphData()
        {
            foreach (var events in this.dataCollection)
            {
                // Events not yet formatted are formatted first; both branches then append that
                // event's points to the shared list.
                if (!events.graphDataFormatted)
                {
                    events.FormatGraphData();
                    dataPoints.AddRange(events.dataPoints);
                }
                else
                {
                    dataPoints.AddRange(events.dataPoints);
                }
            }
            return dataPoints;
        }

        public List<Tuple<DateTime, string, double>> FormatGraphHistoryData()
        {
            foreach (var events in this.dataCollection)
            {
                // Appends each event's history points again on every call, since the list is never
                // cleared.
                historyDataPoints.AddRange(events.historyDataPoints);
            }
            return historyDataPoints;
        }

        public List<DataTag> FindAllDataTagsByName(string Name)
        {
            List<DataTag> temp = new List<DataTag>();

            foreach (DataEvent dE in dataCollection)
            {
                // Equals is an exact, case-sensitive comparison of the tag name.
                temp.AddRange(dE.TagList.FindAll(dt => dt.dataName.Equals(Name)));
            }

            return temp;
        }

        /// <summary>
        /// A non-null argument must be a List&lt;DataTag&gt;, or the cast throws.
        /// </summary>
        public List<TagHeaders> TagList2StringList(object _dataTag = null)
        {
            List<TagHeaders> returnStrList = new List<TagHeaders>();
            TagHeaders strList = new TagHeaders();
            List<DataTag> dataTag = new List<DataTag>();

            if (_dataTag == null)
            {
                dataTag = GetTagList();
            }
            else
            {
                dataTag = (List<DataTag>)_dataTag;
            }

            // RemoveAll changes the list in place, so a list passed in by the caller loses its
            // AC_PLUGGED_IN tags as well; the GetTagList result is a fresh list.
            dataTag.RemoveAll(tag => tag.dataName == "AC_PLUGGED_IN");

            foreach (DataTag tag in dataTag)
            {
                if (tag.dataName.Contains("ERROR"))
                {
                    // An error tag produces a row only when a DeviceError with the same timestamp
                    // and raw value is in errors; otherwise the tag is dropped silently.
                    DeviceError error = errors.Find(
                        err =>
                            err.timestamp.Equals(tag.GetDateTimeValue()) &&
                            err.rawErrorValue == tag.GetDataValue());
                    if (error != null)
                    {
                        strList = new TagHeaders();
                        strList.dataType = error.error;
                        // The escaped slashes keep a literal '/' separator whatever the culture's
                        // date separator is.
                        strList.data = error.timestamp.ToString("yyyy\\/MM\\/dd HH:mm:ss");
                        returnStrList.Add(strList);
                    }
                }
                else if (tag.dataType.Contains("timestamp"))
                {
                    // Name-based error matching runs first, so an ERROR tag with a timestamp type
                    // never reaches this branch.
                    strList = new TagHeaders();
                    strList.dataType = tag.dataName;
                    strList.data = tag.GetDateTimeValue().ToString("yyyy\\/MM\\/dd HH:mm:ss");
                    returnStrList.Add(strList);
                }
                else if (tag.dataType.Contains("decimal"))
                {
                    strList = new TagHeaders();
                    strList.dataType = tag.dataName;
                    strList.data = tag.GetDataValue().ToString();
                    returnStrList.Add(strList);
                }
                else
                {
                    //Assumes Event String - EVENTTAG_
                    strList = new TagHeaders();
                    strList.dataType = tag.dataName;
                    strList.data = "EVENT";
                    returnStrList.Add(strList);
                }
            }

            return returnStrList;
        }

        public double GetMinCompressionValue()
        {
            // Starts at double.MaxValue, which is what an empty collection returns.
            double temp = double.MaxValue;
            foreach (DataEvent dE in dataCollection)
            {
                if(dE.minValueY < temp)
                {
                    temp = dE.minValueY;
                }
            }
            return temp;
        }

        public double GetMaxCompressionValue()
        {
            // Starts at double.MinValue, which is what an empty collection returns.
            double temp = double.MinValue;
            foreach (DataEvent dE in dataCollection)
            {
                if (dE.maxValueY > temp)
                {
                    temp = dE.maxValueY;
                }
            }
            return temp;
        }

    }
}
