/*
 * The tests drive the report side from a sample unit's files to finished output: ReportManager
 * builds PDF reports for one fixed event, and the tests check the report's path, page count,
 * listing and tables. Alongside, the report processors' compression figures, report id refusal,
 * report file name parsing and ConfigManager's XML save and load are each tested on their own.
 * Every report test picks the event in RescueEvent, so the expected file names and decoded events
 * all follow from that one time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ARMCommonUtils;
using ArmReporting;
using ArmReporting.Helpers.DataProcessors;
using MigraDoc.DocumentObjectModel;
using MigraDoc.DocumentObjectModel.Tables;
using PdfSharp.Pdf.IO;
using Xunit;

namespace ARM.Tests
{
    /// <summary>
    /// Being in this xUnit collection means these tests never run in parallel with the other tests
    /// in it.
    /// </summary>
    [Collection("serial lines")]
    public class ReportManagerTests
    {
        /// <summary>
        /// The single event time all report tests select; 14:03:00 on 2026-12-02 shows up in the
        /// expected PDF name as 2026-12-02T140300.
        /// </summary>
        static readonly List<DateTime> RescueEvent = new List<DateTime> { new DateTime(2026, 12, 2, 14, 3, 0) };

        [Fact]
        public void ADownloadsReportIsWrittenUnderReportsSerialAndListed()
        {
            // Downloaded into the program's default working folder, c:\acc, which the program
            // hands on with the system's separator; Mono makes it below the current folder.
            string work = @"c:\acc".Replace('\\', Path.DirectorySeparatorChar);
            // Removing earlier runs first matters because the listing below must hold exactly one
            // report.
            if (Directory.Exists(work))
                Directory.Delete(work, true);
            Directory.CreateDirectory("c:/ACC/Reports");
            CollectorTests.DownloadSample(work, "COM57", 1);
            var rm = SampleUnit.Reports(work);
            string reports = Path.Combine(work, "ACC", "Reports");
            // An empty report id leaves no id suffix on the file name.
            Assert.True(rm.CreateNewReport(RescueEvent, false, rm.CurrentDataFiles[0], "", reports));

            // Expected name: serial folder, then serial, underscore and the event time with
            // seconds and no separators.
            string pdf = Path.Combine(reports, SampleUnit.Serial, SampleUnit.Serial + "_2026-12-02T140300.pdf");
            Assert.Equal(pdf, rm.LastPDF);
            // Unit and event tables with the charts, the compression graph, the event log.
            Assert.Equal(3, PdfReader.Open(pdf, PdfDocumentOpenMode.Import).PageCount);

            // A second manager over the same folder must list the report just written: one PDF,
            // one serial, and the serial folder holding only that file.
            rm = SampleUnit.Reports(work);
            Assert.Equal(new[] { pdf }, rm.CurrentReports);
            Assert.Equal(new[] { SampleUnit.Serial }, rm.ReportSerialNumbers);
            Assert.Equal(new[] { pdf }, rm.EnumerateReportFiles(Path.GetDirectoryName(pdf)));
        }

        [Fact]
        public void ReportTablesShowEveryCellAndTheSecondModelsBatteryIdInDecimal()
        {
            string work = SampleUnit.MakeWorkingDir("tables");
            // Rewriting the code version from 1.04.03 to 2.01.05 in the unit's config file makes
            // the report treat it as the second model.
            string rmc = SampleUnit.Rmc(work);
            File.WriteAllText(rmc, File.ReadAllText(rmc).Replace("Code_version=1.04.03", "Code_version=2.01.05"));
            var rm = SampleUnit.Reports(work);
            Assert.True(rm.CreateNewReport(RescueEvent, false, rmc, "", Path.Combine(work, "ACC", "Reports")));

            var tables = rm.LastDocument.Sections.Cast<Section>().SelectMany(s => s.Elements.OfType<Table>()).ToList();
            // No merged cell covers a filled one, such as the ARM version beside the device name.
            foreach (Row row in tables.SelectMany(t => t.Rows.Cast<Row>()))
                for (int c = 0, end = -1; c < row.Cells.Count; end = Math.Max(end, c + row.Cells[c].MergeRight), c++)
                    Assert.True(c > end || row.Cells[c].Elements.Count == 0);
            var texts = tables.SelectMany(t => t.Rows.Cast<Row>()).SelectMany(r => r.Cells.Cast<Cell>())
                .SelectMany(c => c.Elements.OfType<Paragraph>()).SelectMany(p => p.Elements.OfType<Text>()).Select(t => t.Content).ToList();
            // 10815 is the decimal form of hex 2A3F (2×4096 + 10×256 + 3×16 + 15), so the id must
            // appear in decimal and not in hex.
            Assert.Contains("10815", texts);
            Assert.DoesNotContain("2A3F", texts);
        }

        /// <summary>
        /// Decodes a data file, keeps only the event at RescueEvent's time and processes that
        /// collection, the form the report processors take.
        /// </summary>
        static DataCollection RescueEventOf(string file)
        {
            var defs = new Definitions();
            var decoder = new ARMDecoder(file, defs.velralorDataTypeDef);
            decoder.ProcessRawData(defs);
            var coll = new DataCollection();
            coll.AddToCollection(decoder.armData.FindDataEventDateTime(RescueEvent[0]));
            coll.ProcessCollection();
            return coll;
        }

        [Fact]
        public void CompressionFiguresCountEveryStrokeAndOnlyStrokes()
        {
            // A history cut off before the unit shut down (its last five bytes) ends on a run.
            byte[] rmh = File.ReadAllBytes(Path.Combine("Data", SampleUnit.Name + ".rmh"));
            // A unique temporary name keeps parallel or repeated runs from sharing the cut file.
            string cut = Path.Combine(Path.GetTempPath(), "arm-cut-" + Guid.NewGuid().ToString("N") + ".rmh");
            File.WriteAllBytes(cut, rmh.Take(rmh.Length - 5).ToArray());
            // The five dropped bytes are the shutdown record; the 220 strokes must still be
            // counted.
            Assert.Equal(220, new RmhDataReportProcessor(RescueEventOf(cut), false, TimeSpan.Zero, new ReportManager()).totalCompressionCount);

            // A temperature message before the first stroke adds no depth.
            string rml = Path.Combine("Data", SampleUnit.Name + ".rml");
            // The depth from the unchanged log is the reference for the altered copy below.
            double depth = new RmlDataReportProcessor(RescueEventOf(rml), false, TimeSpan.Zero, new ReportManager()).averageCompressionDepth;
            var coll = RescueEventOf(rml);
            var stamp = new DataTag("STROKE_TIMESTAMP") { dataType = "timestamp" };
            stamp.SetDateTimeValue(RescueEvent[0]);
            var temperature = new DataTag("TEMPERATURE_1") { dataType = "decimal" };
            temperature.SetDataValue(250);
            // The stamp and temperature go in at tag index 4 of the first event, so the
            // temperature comes ahead of the first stroke; the average must stay equal to six
            // decimals.
            coll.dataCollection[0].TagList.InsertRange(4, new[] { stamp, temperature });
            Assert.Equal(depth, new RmlDataReportProcessor(coll, false, TimeSpan.Zero, new ReportManager()).averageCompressionDepth, 6);
        }

        [Fact]
        public void ReportIdTooLongOrNotAFileNameIsRefused()
        {
            string work = SampleUnit.MakeWorkingDir("reportid");
            var rm = SampleUnit.Reports(work);
            string reports = Path.Combine(work, "ACC", "Reports");
            // A 33-character id is too long and "bad/id" holds a path separator; both are refused.
            Assert.False(rm.CreateNewReport(RescueEvent, false, rm.CurrentDataFiles[0], new string('A', 33), reports));
            Assert.False(rm.CreateNewReport(RescueEvent, false, rm.CurrentDataFiles[0], "bad/id", reports));
            // Refusal comes before any reports folder is made.
            Assert.False(Directory.Exists(reports));
        }

        [Fact]
        public void DecipherReportFilenameReadsBothNameForms()
        {
            var rm = new ReportManager();
            var when = new DateTime(2026, 12, 2, 14, 3, 0);
            // The serial-first form with an id suffix; for a bare name with no file behind it, the
            // creation date stays MinValue.
            Assert.True(rm.DecipherReportFilename("500104217_2026-12-02T140300_ID7.pdf", out DateTime date, out DateTime made));
            Assert.Equal(when, date);
            Assert.Equal(DateTime.MinValue, made);
            // The date-first form gives the same event time.
            Assert.True(rm.DecipherReportFilename("2026-12-02T140300_500104217.pdf", out date, out made));
            Assert.Equal(when, date);
            Assert.False(rm.DecipherReportFilename("report.pdf", out date, out made));

            // A full path also gives the file's creation date.
            string file = Path.Combine(Path.GetTempPath(), "500104217_2026-12-02T140300.pdf");
            File.WriteAllText(file, "");
            Assert.True(rm.DecipherReportFilename(file, out date, out made));
            Assert.Equal(when, date);
            Assert.Equal(File.GetCreationTime(file), made);
        }

        [Fact]
        public void UnitConfigIsSavedAsXmlAndLoadedBack()
        {
            var cfg = new ConfigManager();
            Assert.True(cfg.Initialize(Path.GetFullPath(Path.Combine("Data", SampleUnit.Name + ".rmc"))));
            Assert.Equal(SampleUnit.Serial, cfg.DeviceSerialNumber);
            Assert.Equal("RESCUE 1", cfg.DeviceName);
            string xml = Path.Combine(Path.GetTempPath(), "arm-config-" + Guid.NewGuid().ToString("N") + ".xml");
            Assert.True(cfg.SaveConfigXML(xml));

            var back = new ConfigManager();
            Assert.True(back.LoadConfig(xml));
            // These values are read from the saved XML, not from the unit's config file.
            Assert.Equal(100, back.CompressionsRate);
            Assert.Equal(2100, back.CompressionDepth);
            Assert.Equal(2000000u, back.StrokesLimit);
            Assert.Equal(1000, back.CurrentConfig.ModelNumber);
            // Saved again after the load, the file keeps every value.
            Assert.True(back.SaveConfigXML(xml + ".again"));
            // Two saves in a row giving identical text shows the load kept every value.
            Assert.Equal(File.ReadAllText(xml), File.ReadAllText(xml + ".again"));

            // A unit name outside ASCII is written back as the unit gave it.
            byte[] name = System.Text.Encoding.UTF8.GetBytes("SAUVETAGE Nº2");
            cfg.SetConfig(ConfigCTAG.CTAG_UNIT_NAME, name);
            Assert.Equal(name, cfg.GetConfig(ConfigCTAG.CTAG_UNIT_NAME));

            // A version 2 unit's file, loaded before any unit's version is known.
            var arm2 = new ConfigManager();
            // The version is set before saving, so the file carries it for a manager that knows no
            // version yet.
            arm2.SetVersion("2.01.00");
            arm2.CompressionsRate = 110;
            arm2.StrokesLimit = 1500000;
            Assert.True(arm2.SaveConfigXML(xml));
            back = new ConfigManager();
            Assert.True(back.LoadConfig(xml));
            Assert.Equal(110, back.CompressionsRate);
            Assert.Equal(1500000u, back.StrokesLimit);
        }
    }
}
