/*
 * Builds, saves and reloads an XML record of which logged events already have a report. The
 * constructors turn each DataEvent or LogInfoItem into an EventSummary and tie the set to an .rmc
 * path. The .rmh, .rml and _Summary.xml names are all derived from that path by text replacement.
 * Each new EventSummary looks through the folders under c:/ACC/Reports/ for a file whose name
 * carries its start date and time. LogSummaryFile does the XmlSerializer work and turns every
 * failure into null or false, so callers only see a result flag.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ARMCommonUtils;
using ArmReporting;
using System.IO;


namespace ARMReporting
{
    /// <summary>
    /// Holds one summary per event plus the paths of the matching .rmc, .rmh and .rml files. It is
    /// the root object written to and read from the _Summary.xml file.
    /// </summary>
    public class LogSummary
    {
        /// <summary>
        /// Parsed as 1.0.0, so SummaryVersionString becomes "1.0.0" rather than the padded text
        /// given here.
        /// </summary>
        Version currentVersion = new Version("1.00.00");

        public LogSummary()
        {
            Summaries = new List<EventSummary>();
            SummaryVersion = currentVersion;
            SummaryVersionString = SummaryVersion.ToString();
        }

        /// <summary>
        /// The Summaries list keeps the input order, and each entry runs its own report-folder scan
        /// while it is built.
        /// </summary>
        public LogSummary(List<DataEvent> lst, string rmcfile)
        {
            Summaries = new List<EventSummary>();
            foreach (DataEvent item in lst)
            {
                EventSummary e = new EventSummary(item);
                Summaries.Add(e);
            }

            // This is the creation time of the .rmc file on disk, not any time stored inside it.
            FileCollectionDate = File.GetCreationTime(rmcfile);
            RMCFile = rmcfile;
            // Replace changes every ".rmc" in the path, not only the extension, so "x.rmc" gives
            // "x.rmh".
            RMHFile = rmcfile.Replace(".rmc", ".rmh");
            RMLFile = rmcfile.Replace(".rmc", ".rml"); 
            SummaryVersion = currentVersion;
            SummaryVersionString = SummaryVersion.ToString();
        }


        public LogSummary(List<LogInfoItem> lst, string rmcfile)
        {
            Summaries = new List<EventSummary>();
            FileCollectionDate = File.GetCreationTime(rmcfile);
            RMCFile = rmcfile;
            RMHFile = rmcfile.Replace(".rmc", ".rmh");
            RMLFile = rmcfile.Replace(".rmc", ".rml");
            foreach (LogInfoItem item in lst)
            {
                EventSummary e = new EventSummary(item);
                Summaries.Add(e);
            }
            SummaryVersion = currentVersion;
            SummaryVersionString = SummaryVersion.ToString();
        }

        /// <summary>
        /// System.Version is kept out of the XML. SummaryVersionString carries the saved form, and
        /// LoadFile rebuilds the Version from it.
        /// </summary>
        [XmlIgnore]
        public Version SummaryVersion { get; set; }

        public string SummaryVersionString { get; set; }

        public List<EventSummary> Summaries { get; set; }

        // Set to true after a Report is Generated
        public bool Reported {get; set;}

        // files used to generate the reports
        public string LastReportedFile {get; set;}

        public DateTime FileCollectionDate { get; set;}

        String rmcfile;
        public string RMCFile 
        {
            get { return rmcfile; }
            set { rmcfile = value; }
        }

        String rmlfile;
        public string RMLFile
        {
            get { return rmlfile; }
            set { rmlfile = value; }
        }

        String rmhfile;
        public string RMHFile
        {
            get { return rmhfile; }
            set { rmhfile = value; }
        }

        String serialNumber;
        public string SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }

        /// <summary>
        /// Points this summary at a new .rmc file without touching Summaries or
        /// SummaryVersionString.
        /// </summary>
        public bool SetConfigFile(string rmcfile)
        {
            // The names are cleared first, so a rejected path leaves all three empty instead of
            // pointing at the old file.
            RMHFile = RMLFile = RMCFile = "";
            if (!rmcfile.Contains(".rmc"))
            {
                return false;
            }
                FileCollectionDate = File.GetCreationTime(rmcfile);
                RMCFile = rmcfile;
                RMHFile = rmcfile.Replace(".rmc", ".rmh");
                RMLFile = rmcfile.Replace(".rmc", ".rml");

            SummaryVersion = currentVersion;
            return true;
        }
        
        // Check if there is a summary file
        public bool CheckForSummaryFile(string rmcfile)
        {
            // ".rmc" only has to appear somewhere in the path. Both the .rmc file and its sibling
            // summary must exist for the result to be true.
            if (!rmcfile.Contains(".rmc")) { return false;}
            if (!File.Exists(rmcfile)) { return false; }
            return File.Exists(rmcfile.Replace(".rmc", "_Summary.xml"));
        }

        public bool SaveFile()
        {
            if (RMCFile == null) { return false; }
            if (!RMCFile.Contains(".rmc")) { return false; }
            // For example, "log.rmc" is saved as "log_Summary.xml" in the same folder.
            return SaveFile(RMCFile.Replace(".rmc", "_Summary.xml"));
        }

        public bool SaveFile(string filename)
        {

            bool rval = false;
            try
            {
                rval = LogSummaryFile.Save(filename, this);
                if(!rval)
                    return false;
            }
            catch
            {
                return false;
            }
            return true;
        }

        public bool LoadFile(string filename)
        {
            try
            {
                string myFilename = "";
                // A path that already names the summary is used as is. An .rmc path is mapped to
                // its summary, and anything else is refused without touching this object.
                if (filename.Contains("_Summary.xml")) { myFilename = filename; }
                else if (filename.Contains(".rmc")) { myFilename = filename.Replace(".rmc", "_Summary.xml"); }
                else { return false; }


                LogSummary c = LogSummaryFile.Load(myFilename);

                // A missing or unreadable file returns false and leaves the file names here as
                // they were.
                if(c == null)
                {
                    return false;

                }
                // Summaries saved without a version string are treated as version 1.0.0.
                if (c.SummaryVersionString == null || c.SummaryVersionString == "")
                {
                    c.SummaryVersion = new Version("1.0.0");
                }
                else
                {
                    c.SummaryVersion = new Version(c.SummaryVersionString);
                }
                // Only the file names, version and Summaries are taken from the loaded copy.
                // Reported, LastReportedFile, SerialNumber and SummaryVersionString keep their
                // current values.
                RMCFile = c.RMCFile;
                RMHFile = c.RMHFile;
                RMLFile = c.RMLFile;
                SummaryVersion = c.SummaryVersion;
                // The collection date is read again from the .rmc file on disk, not taken from the
                // saved XML.
                FileCollectionDate = File.GetCreationTime(RMCFile);
                Summaries = c.Summaries;
            }
            catch
            {
                return false;
            }
            return true;
        }
    }


    [Serializable]
    public class EventSummary
    {
        /// <summary>
        /// Used by XmlSerializer. It runs no report scan, so IsReported and LastReportedDate come
        /// from the saved XML.
        /// </summary>
        public EventSummary() { }

        public EventSummary(DataEvent de)
        {
            StartEventDate = de.startEventDate;
            EndEventDate = de.endEventDate;
            LastReportedDate = DateTime.MinValue;
            EventType = de.EventType;
            // When no report is found, LastReportedDate stays at DateTime.MinValue.
            IsReported = IsReportedCheck();
        }

        public EventSummary(LogInfoItem item)
        {
            // Without EventSource, EndEventDate keeps default(DateTime).
            if(item.EventSource != null)
            {
                /* Only RescueEvents have source data */
                EndEventDate = item.EventSource.endEventDate;
            }
            StartEventDate = item.EventDate;
            LastReportedDate = DateTime.MinValue;

            // When the item has no type, one is built from its rescue and error flags, and the
            // other three flags are set to false.
            if(item.EventType == null)
            {
                /* Events will not have IsTest, IsBatteryChange or IsCharge */
                EventType = new DataEventType();
                EventType.IsRescue = item.HasRescueEvent ? true : false;
                EventType.IsError = item.HasError ? true : false;
                EventType.IsBatteryChange = EventType.IsTest = EventType.IsCharge = false;
            }
            else
            {
                EventType = item.EventType;
            }

            IsReported = IsReportedCheck();
        }


        // 1 - Is an Event Reported - Yes or NO
        public bool IsReported {set; get;}


        // Serialized starts
        public DateTime StartEventDate { get; set; }

        // Serilaized End Date
        public DateTime EndEventDate { get; set; }

        // Serilaized
        public DateTime LastReportedDate { get; set; }

        // Serilaized
        public DataEventType EventType { get; set; }

        // Serialized end


        // 2 - if Reported. ID the last Report
        public bool IsReportedCheck()
        {
            // Only files directly inside each first-level subfolder are checked. Files in the
            // Reports folder itself and deeper folders are not searched. The scan stops at the
            // first match.
            string[] dirs = Directory.GetDirectories("c:/ACC/Reports/");
            foreach (string dir in dirs)
            {
                if (System.IO.Directory.Exists(dir))
                {
                    if (ProcessDirectory(dir))
                    {
                        return true;
                    }
                }
                else
                {
                    Console.WriteLine("{0} is not a valid directory.", dir);
                }
            }
            return false;
        }

        private bool ProcessDirectory(string targetDirectory)
        {
            // Process the list of files found in the directory. 
            string[] fileEntries = Directory.GetFiles(targetDirectory);
            foreach (string fileName in fileEntries) 
            {
                if (ProcessFile(fileName))
                    return true;
            }
                return false;
        }

        private bool ProcessFile(string path) 
        {
            // Reports based on rmcFiles - Naming should be ok
            // Also the system time stamp should be ok - as the download created with
            // Move file as opposed to create file 
            string targetDate = StartEventDate.ToString("yyyy-MM-dd");
            // For a start at 14:05:09 this gives "140509". The date part uses hyphens, as in
            // yyyy-MM-dd.
            string targetTime = StartEventDate.ToString("HHmmss");

            // A match needs both strings somewhere in the full path, in any order.
            if (path.Contains(targetDate) && path.Contains(targetTime))
            {
                // Records when the matching report file was created, not when the event happened.
                LastReportedDate = File.GetCreationTime(path);
                return true;
            }
            return false;
        }
    }


    public class LogSummaryFile
    {
        public LogSummaryFile()
        {
        }

        static public LogSummary LoadFromRMCFile(string filename)
        {
            if (!filename.Contains(".rmc")) { return null; }
            return LogSummaryFile.Load(filename.Replace(".rmc", "_Summary.xml"));
        }

        /// <summary>
        /// Returns null for a missing, locked or malformed file, because every exception is
        /// swallowed.
        /// </summary>
        static public LogSummary Load(string filename)
        {
            LogSummary cfg = null;

            try
            {
                XmlSerializer x = new XmlSerializer(typeof(LogSummary));
                using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
                {
                    cfg = (LogSummary)x.Deserialize(fs);
                }
            }
            catch
            {
            }
            return cfg;
        }

        static public bool Save(string filename, LogSummary cfg)
        {
            try
            {
                XmlSerializer x = new XmlSerializer(typeof(LogSummary));
                // The false argument overwrites any existing summary file rather than appending to
                // it.
                using (TextWriter writer = new StreamWriter(filename, false))
                {
                    x.Serialize(writer, cfg);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
