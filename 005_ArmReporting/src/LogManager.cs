/*
 * Decodes one device's config (.rmc), history (.rmh) and log (.rml) files with ARMDecoder and
 * turns the decoded events into LogInfoItem rows. LoadAllFiles needs the config to load, then
 * tries the history and log files named after it, and remembers all three paths in the lastLoaded
 * fields that every row later copies. GetEventHeaderInfo and GetEventsInfo read the log collection
 * when it loaded and the history collection otherwise; the first one also fills UniqueDates.
 * GetEvents runs over LogFiles for one serial number. Where a saved summary file exists it reads
 * that; otherwise it decodes the files and saves a new summary. It then merges the rows, keeping
 * one per event date and applying the SetFilter flags when asked to sort.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ARMCommonUtils;
using ARMReporting;

namespace ArmReporting
{
    public class LogManager
    {
        /// <summary>
        /// Kept from the last successful load of each kind. A failed load only clears its flag, so
        /// the Loaded flags, not null checks, tell whether these match the current file.
        /// </summary>
        DataCollection datacollLogData;
        DataCollection datacollHistoryData;

        Definitions definitions = new Definitions();
        /// <summary>
        /// Replaced by every load that gets past its name and existence checks, so LoadedDecoder
        /// returns the decoder of the last such file, which is not necessarily the config one.
        /// </summary>
        ARMDecoder decoder = new ARMDecoder();

        DataRmc dataConfig;

        private string lastLoadedConfigFile;
        private string lastLoadedHistoryFile;
        private string lastLoadedLogFile;

        /// <summary>
        /// An event counts as rescue only with more than this many compressions; exactly 200 does
        /// not.
        /// </summary>
        int compressionsFor2Minutes = 200; //two minutes of 100 CPR

        /// <summary>
        /// Read only by SortUniqueAndUpdateEventList, and only when GetEvents is called with sort
        /// true.
        /// </summary>
        bool showRescue;
        bool showError;

        public LogManager()
        {
            Initialize();
        }

        /// <summary>
        /// LogFiles and UniqueDates stay null here. GetEvents returns an empty list while LogFiles
        /// is null, and UniqueDates is set by GetEventHeaderInfo.
        /// </summary>
        void Initialize()
        {
            LogSerialNumbers = new List<string>();
            LogLoaded = false;
            HistoryLoaded = false;

            ConfigLoaded = false;
            ForceEventSummaryCreation = false;
        }

        public bool ForceEventSummaryCreation { get; set; } = false;

        public DataRmc ConfigData
        {
            get
            {
                return dataConfig;
            }
        }

        public ARMDecoder LoadedDecoder
        {
            get
            {
                return decoder;
            }
        }

        public DataCollection LogData
        {
            get { return datacollLogData; }
        }

        public DataCollection HistoryData
        {
            get { return datacollHistoryData; }
        }

        public List<string> LogSerialNumbers { get; set; }

        public List<string> LogFiles { get; set; }

        public List<DateTime> UniqueDates { get; set; }

        public bool LogLoaded { get; set; }
        public bool HistoryLoaded { get; set; }
        public bool ConfigLoaded { get; set; }

        /// <summary>
        /// Takes the value of the second config entry; a config with fewer entries gives an empty
        /// string.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                if (ConfigData != null && ConfigData.GetConfigData().Count > 1)
                {
                    return ConfigData.GetConfigData().ElementAt(1).Value.Item2.ToString();
                }

                return "";
            }
        }

        /// <summary>
        /// Returns true once the config loads, even when the history or log file is missing or
        /// fails, so callers check HistoryLoaded and LogLoaded. All three flags are cleared first,
        /// so a rejected name leaves nothing marked loaded.
        /// </summary>
        public bool LoadAllFiles(string rmcfilename)
        {
            LogLoaded = false;
            HistoryLoaded = false;
            ConfigLoaded = false;


            if (rmcfilename.Contains(".rmc") == false)
            {
                return false;
            }

            // Recorded before the load is tried, so a config that fails still becomes the name
            // copied into later rows.
            lastLoadedConfigFile = rmcfilename;

            if (LoadConfigFile(rmcfilename) == false)
            {
                return false;
            }

            string histfilename = rmcfilename.Replace(".rmc", ".rmh");
            lastLoadedHistoryFile = histfilename;

            // The boolean results of these two loads are not checked; their flags carry the
            // outcome.
            LoadHistoryFile(histfilename);

            string logfilename = rmcfilename.Replace(".rmc", ".rml");
            lastLoadedLogFile = logfilename;

            LoadLogFile(logfilename);
            
            return true;
        }

        /// <summary>
        /// Unlike the history and log loaders, there is no File.Exists check, so a missing file
        /// goes straight to the ARMDecoder constructor. Any exception from decoding yields false,
        /// with ConfigLoaded false and dataConfig unchanged.
        /// </summary>
        public bool LoadConfigFile(string filename)
        {
            ConfigLoaded = false;

            if (filename.Contains(".rmc") == false)
            {
                return false;
            }

            try
            {
                decoder = new ARMDecoder(filename, definitions.velralorConfigDataTypeDef);
                decoder.ProcessRawData(definitions);
                dataConfig = decoder.RMC;
                ConfigLoaded = true;
                lastLoadedConfigFile = filename;
            }
            catch
            {
                return false;
            }

            return true;
        }

        public bool LoadHistoryFile(string filename)
        {
            HistoryLoaded = false;

            // Both the extension text and the file's presence are checked before decoding; if
            // either fails, the method returns false without touching the stored history
            // collection.
            if(filename.Contains(".rmh") == false || File.Exists(filename) == false)
            {
                return false;
            }

            try
            {
                decoder = new ARMDecoder(filename, definitions.velralorDataTypeDef);
                decoder.ProcessRawData(definitions);

                datacollHistoryData = decoder.armData;

                HistoryLoaded = true;

            }
            catch
            {
                return false;
            }

            return true;
        }

        public bool LoadLogFile(string filename)
        {
            LogLoaded = false;

            // Same checks as the history loader, and the log collection is kept unchanged on
            // failure.
            if (filename.Contains(".rml") == false || File.Exists(filename) == false)
            {
                return false;
            }

            try
            {
                decoder = new ARMDecoder(filename, definitions.velralorDataTypeDef);
                decoder.ProcessRawData(definitions);

                datacollLogData = decoder.armData;

                LogLoaded = true;
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns null when no log is loaded, otherwise the log's errors that need service.
        /// </summary>
        public List<DeviceError> CheckErrorsForService()
        {
            if(datacollLogData == null || LogLoaded == false)
            {
                return null;
            }

            // Flattens the errors of every event and keeps those marked requiresService; an empty
            // list means a log loaded with no such errors.
            List<DeviceError> returnlist = datacollLogData.dataCollection.SelectMany(d => d.errors).Where(err => err.requiresService).ToList();

            return returnlist;
        }

        /// <summary>
        /// Builds one summary row per unique event date, newest first, and sets UniqueDates as a
        /// side effect. Counts are summed over the date's events and reset after each row. A date
        /// is flagged rescue if any event exceeds the compression threshold, and error if any event
        /// has a severity 1 error. Example: events with 150 and 250 compressions on one date give
        /// CompressionsCount 400 and HasRescueEvent true. Returns null when neither log nor history
        /// is loaded.
        /// </summary>
        public List<LogInfoItem> GetEventHeaderInfo()
        {
            DataCollection datacoll;

            if (LogLoaded)
            {
                datacoll = LogData;
            }
            else if (HistoryLoaded)
            {
                datacoll = HistoryData;
            }
            else
            {
                return null;
            }

            

            List<LogInfoItem> returnlist = new List<LogInfoItem>();
            List<DataEvent> events = new List<DataEvent>();

            UniqueDates = datacoll.UniqueEventDates();

            LogInfoItem newitem;
            int nEvents = 0;
            int nInserts = 0;
            int nWallAdap = 0;
            int nErrors = 0;
            long nCompressions = 0;
            long nTotalCompressions = 0;


            bool bRescueEvent;
            bool bError;

            for (int i = UniqueDates.Count - 1; i >= 0; i--) //start from the latest date
            {
                bRescueEvent = false;
                bError = false;

                foreach (DataEvent d in datacoll.GetEventsOnDate(UniqueDates[i]))
                {
                    if (d.compressionsCt > compressionsFor2Minutes)
                    {
                        bRescueEvent = true;
                    }

                    if(d.errors.Count(err => err.severity == 1) > 0)
                    {
                        bError = true;
                    }

                    nEvents += d.eventCt;
                    nInserts += d.batteryInsertionsCt;
                    nCompressions += d.compressionsCt;
                    nTotalCompressions += d.totalCompressionsCt;
                    nWallAdap += d.wallAdapterCt;
                    nErrors += d.errorCt;

                }

                newitem = new LogInfoItem();
                newitem.LogFilename = lastLoadedLogFile;
                newitem.HistoryFilename = lastLoadedHistoryFile;
                newitem.ConfigFilename = lastLoadedConfigFile;
                // The creation time of the config file is the file date for every row, and
                // SortUniqueAndUpdateEventList compares it between files.
                newitem.FileDate = File.GetCreationTime(lastLoadedConfigFile);

                // Every row gets the serial number read from the loaded config, not from the file
                // name.
                newitem.SerialNumber = SerialNumber;
                newitem.EventCount = nEvents;
                newitem.BattInsertionsCount = nInserts;
                newitem.CompressionsCount = nCompressions;
                newitem.TotalCompressionsCount = nTotalCompressions;
                newitem.WallAdapterCount = nWallAdap;
                newitem.ErrorCount = nErrors;
                newitem.EventDate = UniqueDates[i];
                newitem.HasError = bError;
                newitem.HasRescueEvent = bRescueEvent;

                returnlist.Add(newitem);

                nEvents = 0;
                nInserts = 0;
                nCompressions = 0;
                nTotalCompressions = 0;
                nWallAdap = 0;
                nErrors = 0;
            }

            return returnlist;

        }

        /// <summary>
        /// Fills a list with evet objects.
        /// </summary>
        /// <param name="dates">A representive time your event occured. (used to retrieve the entire event file)</param>
        /// <returns></returns>
        public List<LogInfoItem> GetEventsInfo(List<DateTime> dates)
        {
            List<LogInfoItem> newList = new List<LogInfoItem>();
            DataCollection datacoll;

            if (LogLoaded)
            {
                datacoll = LogData;
            }
            else if (HistoryLoaded)
            {
                datacoll = HistoryData;
            }
            else
            {
                return null;
            }

            foreach (DateTime date in dates)
            {
                foreach (DataEvent d in datacoll.GetEventsOnDate(date))
                {
                    bool rescue = false;
                    bool error = false;
                    if (d.compressionsCt > compressionsFor2Minutes)
                    {
                        rescue = true;
                    }

                    if (d.errors.Count(err => err.severity == 1 && err.persistent != 0) > 0)
                    {
                        error = true;
                    }

                    LogInfoItem curLog = new LogInfoItem();
                    curLog.EventSource = d;
                    curLog.LogFilename = lastLoadedLogFile;
                    curLog.HistoryFilename = lastLoadedHistoryFile;
                    curLog.ConfigFilename = lastLoadedConfigFile;
                    curLog.FileDate = File.GetCreationTime(lastLoadedConfigFile);

                    curLog.EventDate = d.startEventDate;
                    // Minutes are rounded to one decimal and not made absolute: 12.34 minutes
                    // gives "12.3", while any positive span under a minute becomes "< 1".
                    string duration = Math.Round(d.eventTimeSpan.TotalMinutes, 1).ToString();
                    if (d.eventTimeSpan.TotalMinutes < 1 && d.eventTimeSpan.TotalMinutes > 0)
                    {
                        duration = "< 1";
                    }
                    curLog.EventDuration = duration;
                    curLog.HasRescueEvent = rescue;
                    curLog.HasError = error;
                    curLog.SourceType = d.SourceType;
                    newList.Add(curLog);

                }
            }

            return newList;

        }

        /// <summary>
        /// The flags take effect only in GetEvents calls with sort true.
        /// </summary>
        public void SetFilter(bool showrescue, bool showerror)
        {
            showRescue = showrescue;
            showError = showerror;
        }

        /// <summary>
        /// Only entries of LogFiles whose path contains ".rmc" and the serial number text are used.
        /// A saved summary file is read unless ForceEventSummaryCreation is set; otherwise all
        /// three device files are decoded and a summary is written for next time. Files that fail
        /// to load are skipped, and each file's rows are merged into the result one by one.
        /// </summary>
        public List<LogInfoItem> GetEvents(string serialnum, bool sort = false)
        {
            List<LogInfoItem> returnlist = new List<LogInfoItem>();
            List<LogInfoItem> aux = new List<LogInfoItem>();
            LogSummary logSum = new LogSummary();


            if (LogFiles == null || LogFiles.Count == 0)
            {
                return returnlist;
            }

            foreach (string logfile in LogFiles)
            {
                // Load the file 
                // Extract the data 
                if (logfile.Contains(".rmc") && logfile.Contains(serialnum)) 
                {
                    if (!ForceEventSummaryCreation && logSum.CheckForSummaryFile(logfile))
                    {
                        logSum.LoadFile(logfile);

                        aux = new List<LogInfoItem>();
                        foreach (EventSummary evSum in logSum.Summaries)
                        {
                            // Rows from a summary have no EventSource and carry the summary's
                            // collection date as FileDate.
                            LogInfoItem logInfo = new LogInfoItem(evSum, logfile, logSum.FileCollectionDate);
                            aux.Add(logInfo);
                        }
                    }
                    else if(LoadAllFiles(logfile))
                    {
                        // Called for its side effect of filling UniqueDates, which are taken below
                        // newest first as it does. Null means neither log nor history loaded (an
                        // empty config left by a stopped download), so no dates were filled and
                        // no summary file is written for this device file.
                        if (GetEventHeaderInfo() == null)
                        {
                            continue;
                        }

                        // Enumerable.Reverse returns a reversed copy and leaves UniqueDates itself
                        // in its stored order.
                        aux = GetEventsInfo(Enumerable.Reverse(UniqueDates).ToList());

                        // Saving from the per-event rows lets a later call take the summary branch
                        // for this file.
                        logSum = new LogSummary(aux, logfile);
                        logSum.SaveFile();
                    }
                    else
                    {
                        continue;
                    }

                    if (aux != null && aux.Count > 0)
                    {
                        foreach (LogInfoItem curitem in aux)
                        {
                            SortUniqueAndUpdateEventList(returnlist, curitem, sort);
                        }
                    }
                }
            }

            return returnlist;
        }

        /// <summary>
        /// Adds the item unless it is filtered out or duplicates an event already listed, and
        /// returns true only when it was appended.
        /// </summary>
        private bool SortUniqueAndUpdateEventList(List<LogInfoItem> list, LogInfoItem itemToTest, bool sort)
        {
            // The first item needs no duplicate search; with sort it still goes through the
            // filter below.
            if (list.Count == 0 && !sort)
            {
                list.Add(itemToTest);
                return true;
            }

            if (sort)
            {
                // With either filter on, an item stays only if it has an error while errors are
                // shown, or a rescue while rescues are shown. Example: with showError true and
                // showRescue false, an item with only a rescue is rejected. With both filters off,
                // nothing is filtered.
                if (showError || showRescue)
                {
                    if (itemToTest.HasError == false || showError == false)
                    {
                        if (itemToTest.HasRescueEvent == false || showRescue == false)
                        {
                            return false;
                        }
                    }
                }
            }

            // Rows from the same config file are never compared, so all events of one file are
            // kept. A row from another file with the same EventDate is a duplicate and is never
            // appended. It replaces the stored row only when its file date is earlier, so the
            // oldest file's copy wins.
            for (int i = 0; i < list.Count; i++)
            {
                LogInfoItem logstored = list[i];

                if (logstored.ConfigFilename == itemToTest.ConfigFilename)
                {
                    continue;
                }

                if (logstored.EventDate == itemToTest.EventDate)
                {
                    if (itemToTest.FileDate < logstored.FileDate)
                    {
                        list[i] = itemToTest;
                    }
                    return false;
                }
            }

            list.Add(itemToTest);
            return true;
        }
    }
}
