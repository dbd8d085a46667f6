/*
 * Tests ReportManager and LogManager on copies of the sample unit's .rmc, .rml and .rmh files.
 * SampleUnit lays the files out in a temporary working folder as a download leaves them;
 * ReportManager lists the serials and data files there, and LogManager turns those files into
 * events, per-day headers and errors. The checks cover rescue and error flags, the summary XML
 * written beside a configuration file and later reused, service errors, type filtering, unusual
 * file and folder names, an empty configuration file, graph and history detail, how an error's
 * module is named, and the same event found in two files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ARMCommonUtils;
using ArmReporting;
using Xunit;

namespace ARM.Tests
{
    /// <summary>
    /// A working folder per test holding the sample unit's files in ACC/Logs/&lt;serial&gt;, as a
    /// download leaves them.
    /// </summary>
    static class SampleUnit
    {
        public const string Serial = "500104217";
        /// <summary>
        /// The shared stem of the sample's three files: the serial, an underscore, then a
        /// timestamp.
        /// </summary>
        public const string Name = Serial + "_20261203_141500";

        /// <summary>
        /// Each call makes a new temporary folder named from the test's label and a GUID, so tests
        /// never see each other's files or summaries.
        /// </summary>
        public static string MakeWorkingDir(string test)
        {
            // EventSummary looks for earlier reports in c:\ACC\Reports, below the current folder under Mono.
            Directory.CreateDirectory("c:/ACC/Reports");
            string work = Path.Combine(Path.GetTempPath(), "arm-" + test + "-" + Guid.NewGuid().ToString("N"));
            string logs = Path.Combine(work, "ACC", "Logs", Serial);
            Directory.CreateDirectory(logs);
            // "Data" is resolved against the current folder; every file in it is copied flat into
            // the serial's Logs folder.
            foreach (string f in Directory.GetFiles("Data"))
                File.Copy(f, Path.Combine(logs, Path.GetFileName(f)));
            return work;
        }

        public static string Rmc(string work) => Path.Combine(work, "ACC", "Logs", Serial, Name + ".rmc");

        public static ReportManager Reports(string work)
        {
            var rm = new ReportManager();
            // Initialised with the ReportXlate.json translation file and the single working folder
            // to scan.
            rm.Initialize("ReportXlate.json", new List<string> { work });
            return rm;
        }
    }

    public class LogManagerTests
    {
        /// <summary>
        /// The start times of the sample's error event and rescue event; listings are expected to
        /// put RescueDay first, newest first.
        /// </summary>
        static readonly DateTime ErrorDay = new DateTime(2026, 11, 28, 9, 10, 0);
        static readonly DateTime RescueDay = new DateTime(2026, 12, 2, 14, 3, 0);

        [Fact]
        public void EventsOfASerialAreListedWithRescueAndErrorFlags()
        {
            string work = SampleUnit.MakeWorkingDir("events");
            var rm = SampleUnit.Reports(work);
            // Only the sample serial's folder exists under Logs, so exactly one serial is listed.
            Assert.Equal(new[] { SampleUnit.Serial }, rm.LogSerialNumbers);

            var lm = new LogManager { LogFiles = rm.CurrentDataFiles };
            var events = lm.GetEvents(SampleUnit.Serial, true);
            // Newest first: the rescue event comes before the error event.
            Assert.Equal(new[] { RescueDay, ErrorDay }, events.Select(e => e.EventDate));
            Assert.True(events[0].HasRescueEvent && !events[0].HasError);
            Assert.True(events[1].HasError && !events[1].HasRescueEvent);

            // One row per day, newest first, for a single file shown on its own.
            Assert.True(lm.LoadAllFiles(SampleUnit.Rmc(work)));
            var days = lm.GetEventHeaderInfo();
            Assert.Equal(new[] { RescueDay, ErrorDay }, days.Select(d => d.EventDate));
            Assert.Equal(SampleUnit.Serial, days[0].SerialNumber);
            // The rescue day counts 220 compressions, the same number as the stroke timestamps
            // that give the graph points further down.
            Assert.Equal(220, days[0].CompressionsCount);
        }

        [Fact]
        public void SummaryXmlIsWrittenOnceAndReused()
        {
            string work = SampleUnit.MakeWorkingDir("summary");
            string rmc = SampleUnit.Rmc(work);
            // The summary sits beside the configuration file, with "_Summary.xml" in place of
            // ".rmc".
            string summary = rmc.Replace(".rmc", "_Summary.xml");
            // The first listing writes the summary file.
            new LogManager { LogFiles = new List<string> { rmc } }.GetEvents(SampleUnit.Serial);
            Assert.True(File.Exists(summary));
            string written = File.ReadAllText(summary);

            // Without the log and history files the events can only come from the summary.
            File.Delete(rmc.Replace(".rmc", ".rml"));
            File.Delete(rmc.Replace(".rmc", ".rmh"));
            var events = new LogManager { LogFiles = new List<string> { rmc } }.GetEvents(SampleUnit.Serial);
            Assert.Equal(new[] { RescueDay, ErrorDay }, events.Select(e => e.EventDate));
            Assert.True(events[0].HasRescueEvent);
            // The second listing reads the summary without rewriting it, so its text is unchanged.
            Assert.Equal(written, File.ReadAllText(summary));
        }

        [Fact]
        public void ErrorsNeedingServiceAreFound()
        {
            var lm = new LogManager();
            // Null while nothing has been loaded.
            Assert.Null(lm.CheckErrorsForService());
            // Loaded straight from the Data folder by full path; no working folder is needed.
            Assert.True(lm.LoadAllFiles(Path.GetFullPath(Path.Combine("Data", SampleUnit.Name + ".rmc"))));

            // The low battery warning of the same event needs no service.
            var err = Assert.Single(lm.CheckErrorsForService());
            Assert.Equal("MOTOR OVERCURRENT", err.error);
            Assert.True(err.requiresService);
            // The error's own time is nineteen seconds after ErrorDay's event start.
            Assert.Equal(new DateTime(2026, 11, 28, 9, 10, 19), err.timestamp);
        }

        [Fact]
        public void FilteredListingHoldsOnlyTheChosenEventType()
        {
            string work = SampleUnit.MakeWorkingDir("filter");
            var lm = new LogManager { LogFiles = SampleUnit.Reports(work).CurrentDataFiles };
            // With these arguments only the error event is left.
            lm.SetFilter(false, true);
            Assert.Equal(new[] { ErrorDay }, lm.GetEvents(SampleUnit.Serial, true).Select(e => e.EventDate));
        }

        [Fact]
        public void AShortFolderAndAConfigNamedWithoutUnderscoreAreListed()
        {
            string work = SampleUnit.MakeWorkingDir("names");
            string logs = Path.GetDirectoryName(SampleUnit.Rmc(work));
            // Creates ACC/Logs/x beside the serial's folder, an empty folder with a one-letter
            // name, which must not be listed as a serial.
            Directory.CreateDirectory(Path.Combine(logs, "..", "x"));
            foreach (string ext in new[] { ".rmc", ".rml", ".rmh" })
                File.Move(SampleUnit.Rmc(work).Replace(".rmc", ext), Path.Combine(logs, SampleUnit.Serial + ext));
            var rm = SampleUnit.Reports(work);
            Assert.Equal(new[] { SampleUnit.Serial }, rm.LogSerialNumbers);

            // The first listing writes the summary, the second reads it.
            new LogManager { LogFiles = rm.CurrentDataFiles }.GetEvents(SampleUnit.Serial);
            var events = new LogManager { LogFiles = rm.CurrentDataFiles }.GetEvents(SampleUnit.Serial);
            Assert.Equal(new[] { RescueDay, ErrorDay }, events.Select(e => e.EventDate));
            // Every event still carries the serial, although it can no longer be read from the
            // file name.
            Assert.All(events, e => Assert.Equal(SampleUnit.Serial, e.SerialNumber));
        }

        [Fact]
        public void AnEmptyConfigLeftByAStoppedDownloadIsPassedOver()
        {
            string work = SampleUnit.MakeWorkingDir("empty");
            // A zero-length configuration file with a later timestamp sits beside the sample, as a
            // stopped download leaves one.
            File.WriteAllBytes(SampleUnit.Rmc(work).Replace("20261203_141500", "20261214_173825"), new byte[0]);
            var rm = SampleUnit.Reports(work);

            // The second listing reads the sample's summary, so no dates are left from loading it.
            new LogManager { LogFiles = rm.CurrentDataFiles }.GetEvents(SampleUnit.Serial);
            var events = new LogManager { LogFiles = rm.CurrentDataFiles }.GetEvents(SampleUnit.Serial);
            Assert.Equal(new[] { RescueDay, ErrorDay }, events.Select(e => e.EventDate));
        }

        [Fact]
        public void EventsKeepTheirLastGraphPointBatteryInsertionAndWallAdapter()
        {
            var lm = new LogManager();
            Assert.True(lm.LoadAllFiles(Path.GetFullPath(Path.Combine("Data", SampleUnit.Name + ".rmc"))));
            // One graph point for each of the rescue's 220 stroke timestamps, the last one too.
            Assert.Equal(220, lm.LogData.dataCollection[1].FormatGraphData().Count);

            // The history's first event: the battery taken out and put back, then the wall adapter.
            var power = lm.HistoryData.dataCollection[0];
            // Item2 of each history point holds its name; the power event holds exactly these two,
            // in this order.
            Assert.Equal(new[] { "BATTERY_UNPLUGGED", "BATTERY_PLUGGED_IN" }, power.historyDataPoints.Select(h => h.Item2));
            // Called before TagList is checked; the wall adapter's tag is expected in TagList
            // afterwards.
            power.TagList2StringList();
            Assert.Contains(power.TagList, t => t.dataName == "AC_PLUGGED_IN");
        }

        [Fact]
        public void AnErrorIsNamedAfterItsOwnModule()
        {
            // A power error with no text of its own (module 2, error 4).
            var tag = new DataTag("ERROR") { dataType = "decimal" };
            tag.SetDataValue(0x8204);
            var ev = new DataEvent();
            ev.AddToTagList(tag);
            // Analysed against a fresh Definitions, which is expected to name the error after
            // module 2.
            ev.EventCompleteAnalysis(new Definitions());
            Assert.Equal("POWER", Assert.Single(ev.errors).moduleName);
        }

        [Fact]
        public void SameEventInTwoFilesKeepsTheEarlierFile()
        {
            string work = SampleUnit.MakeWorkingDir("twofiles");
            string earlier = SampleUnit.Rmc(work);
            // A second copy with a later timestamp in its name, so both files hold the same
            // events.
            string later = earlier.Replace("20261203_141500", "20261204_090000");
            foreach (string ext in new[] { ".rmc", ".rml", ".rmh" })
                File.Copy(earlier.Replace(".rmc", ext), later.Replace(".rmc", ext));
            // Mono reports a file's last write time as its creation time.
            foreach (var f in new[] { (earlier, new DateTime(2026, 12, 3)), (later, new DateTime(2026, 12, 4)) })
            {
                File.SetCreationTime(f.Item1, f.Item2);
                File.SetLastWriteTime(f.Item1, f.Item2);
            }

            // The later file is listed first, so keeping the earlier one cannot come from list
            // order.
            var lm = new LogManager { LogFiles = new List<string> { later, earlier } };
            var events = lm.GetEvents(SampleUnit.Serial);
            Assert.Equal(2, events.Count);
            // Both events are kept once each, and each is taken from the earlier file.
            Assert.All(events, e => Assert.Equal(earlier, e.ConfigFilename));
        }
    }
}
