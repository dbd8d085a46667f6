/*
 * Finds stored PDF reports and device config files under the ACC folders of the configured root
 * directories, and builds new PDF reports from selected events. Initialize must come first: it
 * stores the roots and translation file, marks the manager initialized, and rescans both folder
 * trees, collecting serial-number folder names along the way. CreateNewReport reads a config
 * through ConfigManager and decodes the history and log files it names, merging them when both
 * exist. It then picks the events at the selected start times, hands a log or history processor to
 * ViewModelReport, and keeps the resulting document and PDF. The collections are instance fields
 * shared between these steps, and each report call reloads them before use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ARMCommonUtils;
using ArmReporting.Helpers.DataProcessors;
using ArmReporting.ViewModels;
using MigraDoc.DocumentObjectModel;

namespace ArmReporting
{
    public class ReportManager
    {
        bool initialized;

        readonly Definitions defibDefinitions;

        /// <summary>
        /// Holds the date, rescue flag and error flag for each event date, newest first; refilled
        /// only when both the history and log files were loaded.
        /// </summary>
        readonly List<Tuple<DateTime, bool, bool>> eventHeaders = new List<Tuple<DateTime, bool, bool>>();

        /// <summary>
        /// collectionCurrent points at the collection loaded last, or at the merged one after
        /// CombineRmhAndRml.
        /// </summary>
        DataCollection collectionRmh;
        DataCollection collectionRml;
        DataCollection collectionCurrent;

        /// <summary>
        /// Upper bound on the length of a custom report ID accepted by IsValidReportID.
        /// </summary>
        public int reportIDCharLimit = 32;

        public ReportManager()
        {
            initialized = false;
            HistoricalRootDirs = new List<string>();
            CurrentReports = new List<string>();
            CurrentDataFiles = new List<string>();
            ReportSerialNumbers = new List<string>();
            LogSerialNumbers = new List<string>();
            defibDefinitions = new Definitions();
            cfgManager = new ConfigManager();
            engineeringUse = false;
        }

        ViewModelReport reportCurrent;

        /// <summary>
        /// Not set in the constructor, so it stays 0 until a caller assigns it. At 0, any event
        /// with at least one compression is flagged as rescue in GetEventHeaders.
        /// </summary>
        public int CompressionsFor2Minutes { get; set; }

        string reportXlateFile;

        readonly ConfigManager cfgManager;

        public bool engineeringUse;

        /// <summary>
        /// Returns false and leaves the manager uninitialized when the directory list is null or
        /// the translation file name is empty.
        /// </summary>
        public bool Initialize(string xlationfile, List<string> reportDirs)
        {
            initialized = false;
            if (reportDirs == null || xlationfile == "")
            {
                return false;
            }

            reportXlateFile = xlationfile;

            HistoricalRootDirs.Clear();
            foreach (string s in reportDirs)
            {
                HistoricalRootDirs.Add(s);
            }

            // Must be set before the scans below, because LoadExistingFiles returns an empty list
            // while uninitialized. The serial lists are cleared first because the scans only add
            // to them.
            initialized = true;

            ReportSerialNumbers.Clear();
            LogSerialNumbers.Clear();

            LoadExistingReports();
            LoadExistingLogs();

            return true;

        }

        public List<string> HistoricalRootDirs { get; }

        public List<string> CurrentReports { get; }

        public List<string> CurrentDataFiles { get; }

        public bool IsInitialized
        {
            get { return initialized; }
        }

        public List<string> ReportSerialNumbers { get; set; }

        public List<string> LogSerialNumbers { get; set; }

        public Document LastDocument { get; internal set; }

        public string LastPDF { get; internal set; }

        public bool MetricConversion { get; set; }

        public bool UseLocalTime { get; set; }

        public string CustomReportID { get; set; }

        private bool LoadExistingLogs()
        {
            CurrentDataFiles.Clear(); //Log Files
            CurrentDataFiles.AddRange(LoadExistingFiles(false));

            return CurrentDataFiles.Count > 0;
        }

        private bool LoadExistingReports()
        {
            CurrentReports.Clear(); //Report Files
            CurrentReports.AddRange(LoadExistingFiles(true));

            return CurrentReports.Count > 0;
        }

        /// <summary>
        /// Scans the Reports folder under ACC in each root for *.pdf, or the Logs folder for *.rmc
        /// when reports is false. It looks exactly one level down, in each subfolder, so files
        /// directly in that folder or deeper are not collected. Example: a Logs subfolder named
        /// 5001234 adds "5001234" to LogSerialNumbers and its .rmc files to the result.
        /// </summary>
        private List<string> LoadExistingFiles(bool reports)
        {
            List<string> filenames = new List<string>();

            if (initialized == false)
            {
                return filenames;
            }

            if(HistoricalRootDirs.Count <= 0)
            {
                return filenames;
            }

            string subdir = Path.Combine("ACC", "Reports");
            string filesearch = "*.pdf";
            List<string> serList = ReportSerialNumbers;

            if (reports == false) //load only logs
            {
                subdir = Path.Combine("ACC", "Logs");
                filesearch = "*.rmc";
                serList = LogSerialNumbers;
            }

            foreach (string rootfolder in HistoricalRootDirs)
            {
                string path = Path.Combine(rootfolder, subdir);

                if (Directory.Exists(path))
                {
                    //Serial Number List
                    foreach (string dir in Directory.EnumerateDirectories(path).ToList())
                    {
                        DirectoryInfo info = new DirectoryInfo(dir);
                        string foldername = info.Name;

                        // A folder name shorter than three characters is taken whole. Files are
                        // collected from every subfolder, but only names starting "500" or "502"
                        // are added as serial numbers.
                        string firstchars = foldername.Length < 3 ? foldername : foldername.Substring(0, 3);

                        // Duplicates are skipped because several roots can hold the same serial
                        // folder.
                        if (firstchars == "500" || firstchars == "502")
                        {
                            if (!serList.Contains(foldername))
                            {
                                serList.Add(foldername);
                            }
                        }



                        filenames.AddRange(EnumerateFiles(dir, filesearch));
                    }
                }
            }

            return filenames;
        }

        /// <summary>
        /// Returns a list of full file names of the PDF reports in the selected directory.
        /// </summary>
        /// <returns></returns>
        public List<string> EnumerateReportFiles(string path)
        {
            List<string> retList = new List<string>();

            if (Directory.Exists(path) == false)
            {
                return retList;
            }

            DirectoryInfo info = new DirectoryInfo(path);
            string foldername = info.Name;

            List<string> aux = new List<string>();

            aux.AddRange(Directory.EnumerateFiles(path));

            foreach (string filename in aux)
            {
                if (filename.Contains(".pdf"))
                {
                    retList.Add(filename);
                }
            }

            return retList;
        }

        /// <summary>
        /// Reads an event date from one of two name layouts and returns false when neither fits.
        /// Layout one is ten characters ending in '_' followed by the date, as in
        /// "ABCDEFGHI_2017-01-02T100102.pdf". Layout two starts with the date and has '_' right
        /// after it, as in "2017-01-02T100102_x.pdf". True means only that a layout matched: a date
        /// that fails to parse still leaves eventdate at DateTime.MinValue. The creation date is
        /// read only when a full path is given.
        /// </summary>
        public bool DecipherReportFilename(string filename, out DateTime eventdate, out DateTime creationdate)
        {
            eventdate = DateTime.MinValue;
            creationdate = DateTime.MinValue;

            //check if this is a full path instead of a filename
            if (filename.IndexOfAny(new[] { '\\', Path.DirectorySeparatorChar }) >= 0)
            {
                creationdate = File.GetCreationTime(filename);
                filename = Path.GetFileName(filename);
            }

            if (filename.Length >= 27 && filename[20] == 'T' && filename[9] == '_')
            {
                string reportdate = filename.Substring(10, 17);
                eventdate = CreateDateTimeFromFilenameString(reportdate);
            }
            else if (filename.Length >= 20 && filename[10] == 'T' && filename[17] == '_')
            {
                if (filename.Length < 17)
                {
                    creationdate = DateTime.MinValue;
                    return false;
                }

                string reportdate = filename.Substring(0, 17);
                eventdate = CreateDateTimeFromFilenameString(reportdate);

            }
            else
            {
                creationdate = DateTime.MinValue;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads fixed positions without checking the separators: "2017-01-02T100102" gives 2
        /// January 2017, 10:01:02. A string not 17 characters long, digits that fail to convert, or
        /// an impossible date such as month 13 all return DateTime.MinValue.
        /// </summary>
        private DateTime CreateDateTimeFromFilenameString(string str)
        {
            DateTime retdate = DateTime.MinValue;

            //2017-01-02T100102
            if (str.Length != 17)
            {
                return retdate;
            }

            try
            {
                int year = Convert.ToInt32(str.Substring(0, 4));
                int month = Convert.ToInt32(str.Substring(5, 2));
                int day = Convert.ToInt32(str.Substring(8, 2));
                int hour = Convert.ToInt32(str.Substring(11, 2));
                int minute = Convert.ToInt32(str.Substring(13, 2));
                int second = Convert.ToInt32(str.Substring(15, 2));

                retdate = new DateTime(year, month, day, hour, minute, second);

            }
            catch
            {
                //do nothing
            }

            return retdate;
        }



        /// <summary>
        /// Any exception, such as a folder that cannot be read, yields an empty list, so one bad
        /// folder does not stop the scan.
        /// </summary>
        private List<string> EnumerateFiles(string path, string search)
        {
            try
            {
                List<string> files = new List<string>();

                if (Directory.Exists(path) == false)
                {
                    return files;
                }

                files = Directory.EnumerateFiles(path, search).ToList();

                return files;
            }
            catch
            {
                return new List<string>();
            }


        }

        /// <summary>
        /// Decodes one history or log file, stores its collection in the matching field and makes
        /// it current. It then tags every event with "rmh" or "rml" so CombineRmhAndRml can find
        /// the log event after merging.
        /// </summary>
        private void LoadARMData(string filename, Dictionary<int, Dictionary<int, ArmDataDefinition>> dict)
        {
            ARMDecoder decoder;

            decoder = new ARMDecoder(filename, dict);
            decoder.ProcessRawData(defibDefinitions);

            DataCollection collection = decoder.armData;

            string src = "";

            if (filename.Contains(".rmh"))
            {
                collectionRmh = collection;
                collectionCurrent = collectionRmh;
                src = "rmh";
            }

            if (filename.Contains(".rml"))
            {
                collectionRml = collection;
                collectionCurrent = collectionRml;
                src = "rml";
            }

            for (int i = 0; i < collectionCurrent.dataCollection.Count; i++)
            {
                collectionCurrent.dataCollection[i].SourceType = src;
            }
        }

        /// <summary>
        /// Provides a list of event headers that shows the DateTime, bool hasCompressions and bool hasErrors for the
        /// respective event description.
        /// </summary>
        /// <returns></returns>
        private Tuple<DateTime, bool, bool>[] GetEventHeaders()
        {
            List<DateTime> uniqueDates = collectionCurrent.UniqueEventDates();

            List<DataEvent> events = new List<DataEvent>();
            List<Tuple<DateTime, bool, bool>> newList = new List<Tuple<DateTime, bool, bool>>();


            int nEvents = 0;
            int nInserts = 0;
            int nWallAdap = 0;
            int nErrors = 0;
            long nCompressions = 0;
            long nTotalCompressions = 0;



            for (int i = uniqueDates.Count - 1; i >= 0; i--) //start from the latest date
            {
                bool rescue = false;
                bool error = false;
                foreach (DataEvent d in collectionCurrent.GetEventsOnDate(uniqueDates[i]))
                {
                    if (d.compressionsCt > CompressionsFor2Minutes)
                    {
                        rescue = true;
                    }

                    if (d.errors.Count(err => err.severity == 1) > 0)
                    {
                        error = true;
                    }

                    nEvents += d.eventCt;
                    nInserts += d.batteryInsertionsCt;
                    nCompressions += d.compressionsCt;
                    nTotalCompressions += d.totalCompressionsCt;
                    nWallAdap += d.wallAdapterCt;
                    nErrors += d.errorCt;

                }

                newList.Add(Tuple.Create(uniqueDates[i], rescue, error));

                nEvents = 0;
                nInserts = 0;
                nCompressions = 0;
                nTotalCompressions = 0;
                nWallAdap = 0;
                nErrors = 0;
            }


            return newList.ToArray();
        }

        /// <summary>
        /// Does nothing when neither file loaded. With only one file, collectionCurrent is already
        /// that file's collection and eventHeaders is left as it was. With both, the two are merged
        /// and the headers are rebuilt from the merged collection.
        /// </summary>
        private void ProcessLogAndHistory()
        {
            if (collectionRml == null && collectionRmh == null)
            {
                return;
            }
            
            bool single = false;

            if (collectionRmh == null || collectionRml == null)
            {
                single = true;
            }

            if (!single)
            {
                if (single == false)
                {
                    CombineRmhAndRml();
                }

                eventHeaders.Clear();
                eventHeaders.AddRange(GetEventHeaders());
            }
        }

        /// <summary>
        /// Starts from every log event and adds the history events whose start time is not already
        /// in the log. When the history collection is empty, nothing changes and collectionCurrent
        /// stays the log collection.
        /// </summary>
        private void CombineRmhAndRml()
        {
            DataCollection datacollconcat = new DataCollection();

            DateTime rmldate = collectionRml.GetStartDateTime(true);
            DateTime lastRmlDate = collectionRml.GetEndDateTime(true);

            if (collectionRmh.dataCollection.Count > 0)
            {
                datacollconcat.AddRangeToCollection(collectionRml.dataCollection);

                int removed = 0;

                int rmlBefore = datacollconcat.dataCollection.Count();

                foreach (DataEvent item in collectionRmh.dataCollection)
                {
                    //remove any redundant data
                    if (collectionRml.dataCollection.Exists(time => time.startEventDate.Equals(item.startEventDate)))
                    {
                        removed++;
                        // Example: take history events H1 to H10, where H2, H4, H6 and H8 share a
                        // start time with log events. H8 raises removed to 4 and ends the loop, so
                        // H9 and H10 are not added.
                        if (removed > 3)     // After 3 events, confirm the other DataCollection was added
                        {
                            break;
                        }
                        continue;
                    }

                    datacollconcat.AddToCollection(item);
                }



                // Sorting first makes the event at currentindex - 1 the one ordered just before
                // the current event.
                datacollconcat.OrderCollectionByDate();

                //Find the RML is in the dataCollection. This is the current Event, which should have been there already.
                DataEvent current = datacollconcat.dataCollection.Find(rml => rml.SourceType.Contains("rml"));
                int currentindex = datacollconcat.dataCollection.IndexOf(current);

                // if the previous event has the same end time as the current, the shorter one is removed.
                if (currentindex > 0)
                {
                    DataEvent before = datacollconcat.dataCollection[currentindex - 1];

                    // The longer of the two events is kept, and equal spans remove the current
                    // one. Example: sorting puts a 9:50 to 10:30 event just before a 10:05 to
                    // 10:30 current event; the current event is not longer, so it is removed.
                    if (current.endEventDate == before.endEventDate)
                    {
                        if (current.eventTimeSpan > before.eventTimeSpan)
                        {
                            datacollconcat.RemoveFromCollection(before);
                        }
                        else
                        {
                            datacollconcat.RemoveFromCollection(current);
                        }
                    }
                }

                collectionCurrent = datacollconcat;
            }
        }

        /// <summary>
        /// Returns the path unchanged when the file exists and an empty string otherwise, which
        /// LoadARMDataRMC takes as a file to skip.
        /// </summary>
        private string ProcessArmFile(string _file)
        {
            string infile = _file;
            string parentPath = Path.GetDirectoryName(infile);
            if (File.Exists(infile) == false)
            {
                infile = "";
            }

            return infile;
        }

        /// <summary>
        /// Both collections are cleared before loading so that a file missing now cannot leave data
        /// from an earlier report. The log collection is used when present, else the history one.
        /// Returns false for an empty config name, no dates, neither file found, or no processor;
        /// returns true after LastDocument and LastPDF are set.
        /// </summary>
        public bool CreateNewReport(List<DateTime> selDates, bool uselocal, string configFile, string ReportID, string reportDir = "c:\\ACC\\Reports")
        {
            if (configFile == "" || selDates == null || selDates.Count <= 0)
            {
                return false;
            }

            collectionRmh = collectionRml = null;

            LoadARMDataRMC(configFile);

            DataCollection datacoll = null;

            if (collectionRml != null)
            {
                datacoll = collectionRml;
            }
            else if (collectionRmh != null)
            {
                datacoll = collectionRmh;
            }
            else
            {
                return false;
            }

            ArmDataReportProcessor processor = LoadARMDataRmx(ReportID, selDates, uselocal, datacoll);

            if (processor == null)
            {
                return false;
            }

            ViewModelReportParams reportParams = new ViewModelReportParams
            {
                CfgMgr = cfgManager,
                ReportProcessor = processor,
                ReportID = ReportID,
                MetricConvert = MetricConversion,
                UseLocalTime = uselocal,
                ReportDirectory = reportDir,
                HistoricWorkingDirs = HistoricalRootDirs,
                ReportTranslationFile = reportXlateFile
            };

            reportCurrent = new ViewModelReport(reportParams);

            LastDocument = reportCurrent.GetLastDocument();
            LastPDF = reportCurrent.GetLastPDF();

            return true;
        }

        /// <summary>
        /// True only for a non-empty ID of at most reportIDCharLimit characters with no character
        /// that is invalid in file names; "Unit 7/A" fails on the slash.
        /// </summary>
        private bool IsValidReportID(string ReportID)
        {
            if (!string.IsNullOrEmpty(ReportID)
                && ReportID.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && ReportID.Length <= reportIDCharLimit)
            {
                return true;
            }

            return false;
        }

        //Does not work for DMCs
        private ArmDataReportProcessor LoadARMDataRmx(string ReportID, List<DateTime> lookupTimes, bool uselocaltime, DataCollection coll)
        {
            try
            {
                DataCollection datacollconcat = new DataCollection();
                List<DataEvent> aux = new List<DataEvent>();



                if (ReportID != null && ReportID != "" && ReportID.Trim() != "" && !IsValidReportID(ReportID)) return null;

                for (int i = 0; i < lookupTimes.Count; i++)
                {
                    DataEvent findEvent = coll.FindDataEventDateTime(lookupTimes[i]);

                    if (findEvent != null)
                    {
                        aux.Add(findEvent);
                    }
                }

                if (aux.Count <= 0)
                {
                    return null;
                }

                aux.Sort((a, b) => a.startEventDate.CompareTo(b.startEventDate));

                datacollconcat.AddRangeToCollection(aux);

                datacollconcat.ProcessCollection();

                TimeSpan diff = TimeSpan.Parse(cfgManager.TimeDifference);

                datacollconcat.DeviceVersion = new Version(cfgManager.DeviceSoftwareVersion);

                if (datacollconcat.fileType == "rml")
                {
                    return new RmlDataReportProcessor(datacollconcat, uselocaltime, diff, this);
                }
                else if (datacollconcat.fileType == "rmh")
                {
                    return new RmhDataReportProcessor(datacollconcat, uselocaltime, diff, this);
                }


            }
            catch (Exception)
            {

            }

            return null;
        }

        /// <summary>
        /// Reads the config, then builds the history and log paths in the config file's folder from
        /// the names it holds, adding the extension when a name lacks it. The history file is
        /// decoded before the log file, so with both present the log is current when
        /// ProcessLogAndHistory merges them.
        /// </summary>
        private void LoadARMDataRMC(string rmcFilename)
        {
            cfgManager.Initialize(rmcFilename);

            string tmprmh = cfgManager.RmhFileName;
            string tmprml = cfgManager.RmlFileName;
            string tmprmc = cfgManager.RmcFileName;
            string serialnum = cfgManager.DeviceSerialNumber;

            string parentPath = Path.GetDirectoryName(rmcFilename);

            string rmhpath = Path.Combine(parentPath, tmprmh);
            if (!rmhpath.Contains(".rmh"))
            {
                rmhpath += ".rmh";
            }
            rmhpath = ProcessArmFile(rmhpath);

            string rmlpath = Path.Combine(parentPath, tmprml);
            if (!rmlpath.Contains(".rml"))
            {
                rmlpath += ".rml";
            }
            rmlpath = ProcessArmFile(rmlpath);


            if (rmhpath != "")
            {
                Dictionary<int, Dictionary<int, ArmDataDefinition>> rmhdict =
                    defibDefinitions.velralorDataTypeDef;

                LoadARMData(rmhpath, rmhdict);
            }
            if (rmlpath != "")
            {

                Dictionary<int, Dictionary<int, ArmDataDefinition>> rmldict =
                    defibDefinitions.velralorDataTypeDef;

                LoadARMData(rmlpath, rmldict);
            }



            ProcessLogAndHistory();
        }
    }
}
