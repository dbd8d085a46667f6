using System;
using System.Collections.Generic;
using System.IO;
using ARMCommonUtils;
using ArmReporting;
using PdfSharp.Pdf.IO;
using Xunit;

namespace ARM.Tests
{
    [Collection("serial lines")]
    public class ReportManagerTests
    {
        static readonly List<DateTime> RescueEvent = new List<DateTime> { new DateTime(2026, 12, 2, 14, 3, 0) };

        [Fact]
        public void ADownloadsReportIsWrittenUnderReportsSerialAndListed()
        {
            // Downloaded into the program's default working folder, c:\acc, which the program
            // hands on with the system's separator; Mono makes it below the current folder.
            string work = @"c:\acc".Replace('\\', Path.DirectorySeparatorChar);
            if (Directory.Exists(work))
                Directory.Delete(work, true);
            Directory.CreateDirectory("c:/ACC/Reports");
            CollectorTests.DownloadSample(work, "COM57", 1);
            var rm = SampleUnit.Reports(work);
            string reports = Path.Combine(work, "ACC", "Reports");
            Assert.True(rm.CreateNewReport(RescueEvent, false, rm.CurrentDataFiles[0], "", reports));

            string pdf = Path.Combine(reports, SampleUnit.Serial, SampleUnit.Serial + "_2026-12-02T140300.pdf");
            Assert.Equal(pdf, rm.LastPDF);
            // Unit and event tables with the charts, the compression graph, the event log.
            Assert.Equal(3, PdfReader.Open(pdf, PdfDocumentOpenMode.Import).PageCount);

            rm = SampleUnit.Reports(work);
            Assert.Equal(new[] { pdf }, rm.CurrentReports);
            Assert.Equal(new[] { SampleUnit.Serial }, rm.ReportSerialNumbers);
            Assert.Equal(new[] { pdf }, rm.EnumerateReportFiles(Path.GetDirectoryName(pdf)));
        }

        [Fact]
        public void ReportIdTooLongOrNotAFileNameIsRefused()
        {
            string work = SampleUnit.MakeWorkingDir("reportid");
            var rm = SampleUnit.Reports(work);
            string reports = Path.Combine(work, "ACC", "Reports");
            Assert.False(rm.CreateNewReport(RescueEvent, false, rm.CurrentDataFiles[0], new string('A', 33), reports));
            Assert.False(rm.CreateNewReport(RescueEvent, false, rm.CurrentDataFiles[0], "bad/id", reports));
            Assert.False(Directory.Exists(reports));
        }

        [Fact]
        public void DecipherReportFilenameReadsBothNameForms()
        {
            var rm = new ReportManager();
            var when = new DateTime(2026, 12, 2, 14, 3, 0);
            Assert.True(rm.DecipherReportFilename("500104217_2026-12-02T140300_ID7.pdf", out DateTime date, out DateTime made));
            Assert.Equal(when, date);
            Assert.Equal(DateTime.MinValue, made);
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
            Assert.Equal(100, back.CompressionsRate);
            Assert.Equal(2100, back.CompressionDepth);
            Assert.Equal(2000000u, back.StrokesLimit);
            Assert.Equal(1000, back.CurrentConfig.ModelNumber);
            // Saved again after the load, the file keeps every value.
            Assert.True(back.SaveConfigXML(xml + ".again"));
            Assert.Equal(File.ReadAllText(xml), File.ReadAllText(xml + ".again"));

            // A unit name outside ASCII is written back as the unit gave it.
            byte[] name = System.Text.Encoding.UTF8.GetBytes("SAUVETAGE Nº2");
            cfg.SetConfig(ConfigCTAG.CTAG_UNIT_NAME, name);
            Assert.Equal(name, cfg.GetConfig(ConfigCTAG.CTAG_UNIT_NAME));

            // A version 2 unit's file, loaded before any unit's version is known.
            var arm2 = new ConfigManager();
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
