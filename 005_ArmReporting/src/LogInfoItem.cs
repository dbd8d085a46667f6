/*
 * Holds one row of device event information: the related file names, the file date, the event date
 * and duration text, rescue and error flags, and per-date counts. LogManager fills rows property
 * by property through the empty constructor. The second constructor builds a row from a stored
 * EventSummary and the path of its .rmc config file.
 */
using System;
using System.IO;
using ARMCommonUtils;
using ARMReporting;

namespace ArmReporting
{
    [Serializable]
    public class LogInfoItem
    {
        public LogInfoItem()
        {

        }
        /// <summary>
        /// The history and log names come from replacing ".rmc" with ".rmh" and ".rml" in the given
        /// path, so they are only computed here and never checked to exist.
        /// </summary>
        public LogInfoItem(EventSummary summary, string rmcfile, DateTime filedate)
        {
            this.EventSource = null;
            this.EventType = summary.EventType;
            this.ConfigFilename = rmcfile;
            this.HistoryFilename = rmcfile.Replace(".rmc", ".rmh");
            this.LogFilename = rmcfile.Replace(".rmc", ".rml");
            this.FileDate = filedate;
            this.SourceType = "";

            TimeSpan span = summary.EndEventDate - summary.StartEventDate;
            // Whole minutes, made absolute: a span of 2 min 40 s gives "3", and an end before the
            // start still gives a positive count. Spans strictly between 0 and 1 minute become "<
            // 1" below, so 30 s does not show as "0".
            string duration = Math.Round(Math.Abs(span.TotalMinutes)).ToString();
            if (span.TotalMinutes < 1 && span.TotalMinutes > 0)
            {
                duration = "< 1";
            }
            this.EventDuration = duration;
            this.EventDate = summary.StartEventDate;
            // With no event type, both flags stay false.
            if (summary.EventType != null)
            {
                this.HasRescueEvent = summary.EventType.IsRescue;
                this.HasError = summary.EventType.IsError;
            }

            //The serial number is the first segment of ConfigFilename.

            string filename = Path.GetFileName(rmcfile);
            // A file name without "_" is taken whole, less its extension.
            int index = filename.IndexOf("_");
            // For "5001234_ab.rmc" the serial is "5001234"; for "unit.rmc" it is "unit".
            this.SerialNumber = index < 0 ? Path.GetFileNameWithoutExtension(filename) : filename.Substring(0, index);

            // The event table marks a reported event by its LastReportedDate in the summary.
            this.Reported = summary.IsReported || summary.LastReportedDate > DateTime.MinValue;
        }

        public DataEvent EventSource { get; set; }

        public DataEventType EventType { get; set; }

        public string ConfigFilename { get; set; }

        public string LogFilename { get; set; }

        public string HistoryFilename { get; set; }

        public DateTime FileDate { get; set; }

        public string SourceType { get; set; }

        public string EventDuration { get; set; }

        public string SerialNumber { get; set; }

        public DateTime EventDate { get; set; }
        
        public bool HasRescueEvent { get; set; }
 
        public bool HasError { get; set; }
        
        public int EventCount { get; set; }
        
        public int BattInsertionsCount { get; set; }
        
        public long CompressionsCount { get; set; }
        
        public long TotalCompressionsCount { get; set; }
        
        public int WallAdapterCount { get; set; }
        
        public int ErrorCount { get; set; }

        public bool Reported { get; set; }
    }
}
