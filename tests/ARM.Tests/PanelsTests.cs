/*
 * Drives FormMain's event and report panels on the sample unit's files. Start builds a folder of
 * its own under "panels" with the sample files and empty report PDFs, saves settings that point at
 * it, opens the window and waits for the event table to fill. Dispose closes the window and any
 * report configuration forms. Dialogs opened by modal calls are answered by one-shot timers set up
 * beforehand through Answer, and clicks are made through ToolStrips.Click or by calling a
 * control's protected On* methods. The tests cover listing, filtering, row checks, report
 * generation, report listing and deletion, file import, opening folders, and the report viewer's
 * zoom, printing and About box.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using ArmReporting;
using ARMCustGUI;
using ARMFormsCtlLibrary;
using ARMFormsCtlLibrary.Forms;
using BrightIdeasSoftware;
using PdfSharp.Pdf;
using Xunit;
using static ARM.Tests.ToolStrips;

namespace ARM.Tests
{
    /// <summary>
    /// The events and reports panels as the main window joins them, on the sample unit's files
    /// copied under a working folder of their own.
    /// </summary>
    [Collection("serial lines")]
    public class PanelsTests : IDisposable
    {
        const string Serial = "500104217";
        /// <summary>
        /// The stem of the sample files; the extension is added wherever a file is named.
        /// </summary>
        const string Rmc = Serial + "_20261203_141500";
        /// <summary>
        /// Set by Start and read by the tests and by Dispose.
        /// </summary>
        string work;
        FormMain form;
        ObjectListView events, reports;
        ToolStrip eventTools, reportTools;

        /// <summary>
        /// Starts with the sample files copied under Logs.
        /// </summary>
        void Start(string name, params string[] reportSerials) => Start(name, true, reportSerials);

        void Start(string name, bool withLogs, params string[] reportSerials)
        {
            // Relative to the current folder; a folder left over under the same name is deleted,
            // so each test starts empty.
            work = Path.GetFullPath(Path.Combine("panels", name));
            if (Directory.Exists(work))
                Directory.Delete(work, true);
            Directory.CreateDirectory(work);
            string logs = Path.Combine(work, "ACC", "Logs", Serial);
            if (withLogs)
            {
                Directory.CreateDirectory(logs);
                // Copies every sample file into ACC/Logs/<serial>, where the event table looks for
                // them.
                foreach (string f in Directory.GetFiles("Data"))
                    File.Copy(f, Path.Combine(logs, Path.GetFileName(f)));
            }
            foreach (string sn in reportSerials)
            {
                string dir = Path.Combine(work, "ACC", "Reports", sn);
                Directory.CreateDirectory(dir);
                // An empty file with the name of the report the sample's rescue event produces, so
                // that the report table lists one report per serial given.
                File.WriteAllText(Path.Combine(dir, sn + "_2026-12-02T140300.pdf"), "");
            }

            // Made by the program's build beside it: the settings, and the folder the event summaries
            // look for reports in.
            Directory.CreateDirectory("c:/ACC/Config");
            Directory.CreateDirectory("c:/ACC/Reports");
            ARMAppConfigFile.SaveConfig(new ARMAppConfig { SplitterMainDistance = 300, SplitterEventsDistance = 300,
                SplitterViewerDistance = 600, WorkingDirectory = work });
            // A fixed size, so the panels and the viewer are laid out the same way on every run.
            form = new FormMain { Width = 1400, Height = 900 };
            form.Show();
            // Each panel is taken as the first match of a depth-first search, and its list and
            // tool strip are searched for within that panel only.
            var evt = Find<CtlEventTable>(form);
            var rpt = Find<CtlReportTable>(form);
            events = Find<ObjectListView>(evt);
            reports = Find<ObjectListView>(rpt);
            eventTools = Find<ToolStrip>(evt);
            reportTools = Find<ToolStrip>(rpt);
            // The event table fills itself a second after it loads.
            if (withLogs)
                Pump(() => events.Items.Count > 0);
        }

        public void Dispose()
        {
            form?.Close();
            // ToList takes a snapshot, since disposing changes OpenForms; no report configuration
            // form is carried into the next test.
            foreach (var cfg in Application.OpenForms.OfType<FormReportCfg>().ToList())
                cfg.Dispose();
        }

        /// <summary>
        /// Depth-first, returning the first control of the type, or null when there is none.
        /// </summary>
        static T Find<T>(Control root) where T : Control
        {
            foreach (Control c in root.Controls)
            {
                if (c is T t)
                    return t;
                var inner = Find<T>(c);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        static void Pump(Func<bool> done)
        {
            // Up to 500 rounds of pumping and a 20 ms sleep, about ten seconds in all, then a
            // final check that fails the test if the condition still does not hold.
            for (int i = 0; i < 500 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(done());
        }

        /// <summary>
        /// Answers the first visible form that <paramref name="which"/> picks, once a modal call
        /// has shown it.
        /// </summary>
        static void Answer(Func<Form, bool> which, Action<Form> answer)
        {
            // Ticks every 100 ms on the UI thread, so it runs inside a dialog's modal loop; it
            // keeps ticking until a form matches.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && which(x));
                if (f == null)
                    return;
                // Stopped before answering, so that a later tick cannot hand the same form over a
                // second time.
                timer.Stop();
                answer(f);
            };
            timer.Start();
        }

        /// <summary>
        /// A click on the event row, as the mouse makes it: the row selected, then Click.
        /// </summary>
        void ClickEventRow(string day)
        {
            // The first row of that day; First throws when the day is not listed.
            var row = events.Objects.Cast<EventItem>().First(i => i.Day == day);
            events.SelectObject(row);
            // A mouse click selects first and then fires Click; the same order is kept here.
            Invoke(events, "OnClick");
        }

        /// <summary>
        /// Reflection reaches protected On* handlers that take an EventArgs, such as OnClick and
        /// OnDoubleClick.
        /// </summary>
        static void Invoke(Control c, string method) =>
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(c, new object[] { EventArgs.Empty });

        /// <summary>
        /// The listed report of the serial, rewritten as a real report of two landscape pages and
        /// selected.
        /// </summary>
        string SelectReport()
        {
            // Single fails unless exactly one report is listed.
            var item = (PublishedReportItem)reports.Objects.Cast<object>().Single();
            // Writes a real two-page landscape PDF over the listed empty file, so that the viewer
            // can open it.
            var pdf = new PdfDocument();
            for (int i = 0; i < 2; i++)
                pdf.AddPage().Orientation = PdfSharp.PageOrientation.Landscape;
            pdf.Save(item.ReportName);
            reports.SelectObject(item);
            return item.ReportName;
        }

        List<string> Days() => events.Objects.Cast<EventItem>().Select(i => i.Day).ToList();

        [Fact]
        public void EventsOfTheSerialAreListed()
        {
            Start("list");
            Assert.Equal(Serial, eventTools.Items["tscomboSerNum"].Text);
            // Sorted by day, so the check does not depend on the list's own order.
            var rows = events.Objects.Cast<EventItem>().OrderBy(i => i.Day).ToList();
            Assert.Equal(new[] { "2026-11-28", "2026-12-02" }, rows.Select(i => i.Day));
            Assert.True(rows[0].Error);
            Assert.True(rows[1].Rescue);
            // Listing the events wrote the summary beside the configuration file.
            Assert.True(File.Exists(Path.Combine(work, "ACC", "Logs", Serial, Rmc + "_Summary.xml")));
        }

        [Fact]
        public void TypeFilterAndDateRangeNarrowTheEvents()
        {
            Start("filter");
            // The rescue type filter leaves only the rescue day; choosing All brings both days
            // back.
            Click(eventTools, "tsmiEventTypeRescue");
            Assert.Equal(new[] { "2026-12-02" }, Days());
            Click(eventTools, "tsmiEventTypeAll");
            Assert.Equal(2, Days().Count);

            // Set up before the click, because the click blocks while the date dialog is open.
            Answer(f => f is FormDateSelect, f =>
            {
                ((FormDateSelect)f).StartDate = new DateTime(2026, 11, 29);
                // Setting DialogResult closes the modal dialog and returns OK to the caller.
                f.DialogResult = DialogResult.OK;
            });
            Click(eventTools, "tsmiDateRange");
            Assert.Equal(new[] { "2026-12-02" }, Days());
        }

        [Fact]
        public void CheckingARowOfAnotherDayClearsTheFirstDaysChecks()
        {
            Start("check");
            ClickEventRow("2026-11-28");
            // Checking a row of another day must clear the first day's check.
            ClickEventRow("2026-12-02");
            Assert.Equal(new[] { "2026-12-02" },
                events.Objects.Cast<EventItem>().Where(i => i.ReportSel).Select(i => i.Day));
        }

        [Fact]
        public void ReportOfTheCheckedRowsIsWrittenShownAndMarkedReported()
        {
            Start("report");
            ClickEventRow("2026-12-02");
            Click(eventTools, "tsbtnGenReport");
            // Found right after the click returns, so the configuration form is shown without
            // blocking.
            var cfg = Application.OpenForms.OfType<FormReportCfg>().Single(f => f.Visible);
            cfg.Controls.OfType<Button>().Single(b => b.Text == "Generate").PerformClick();

            // The report file is named after the serial and the event's start time.
            string pdf = Path.Combine(work, "ACC", "Reports", Serial, Serial + "_2026-12-02T140300.pdf");
            Assert.True(File.Exists(pdf));
            Assert.True(events.Objects.Cast<EventItem>().Single(i => i.Day == "2026-12-02").Reported);
            var summary = XDocument.Load(Path.Combine(work, "ACC", "Logs", Serial, Rmc + "_Summary.xml"));
            var reported = summary.Descendants("EventSummary")
                .Single(e => (string)e.Element("StartEventDate") == "2026-12-02T14:03:00");
            // The summary XML records when the event was reported.
            Assert.NotEqual(DateTime.MinValue, (DateTime)reported.Element("LastReportedDate"));
            // A fresh LogManager that reads the same summary must also see the event as reported.
            var relisted = new LogManager { LogFiles = new List<string> { Path.Combine(work, "ACC", "Logs", Serial, Rmc + ".rmc") } };
            Assert.True(relisted.GetEvents(Serial).Single(e => e.EventDate.Day == 2).Reported);

            // The new report is listed, selected and shown: three pages in the viewer.
            Assert.Equal(pdf, ((PublishedReportItem)reports.SelectedObject).ReportName);
            Assert.Equal(3, Find<ReportViewer>(form).PageCount);
            // The working folder had no reports: the serial comes after "ALL".
            Assert.Equal(new[] { "ALL", Serial }, ((ToolStripComboBox)reportTools.Items["tscomboSerNums"]).Items.Cast<string>());
        }

        [Fact]
        public void ReportsAreListedBySerial()
        {
            // One empty report for each of two serials.
            Start("reports", Serial, "500999999");
            Assert.Equal(2, reports.Items.Count);
            var combo = (ToolStripComboBox)reportTools.Items["tscomboSerNums"];
            // Choosing a serial narrows the list to that serial's reports.
            combo.SelectedItem = "500999999";
            Assert.Equal(new[] { "500999999" }, reports.Objects.Cast<PublishedReportItem>().Select(r => r.SN));
        }

        [Fact]
        public void SelectedReportIsDeleted()
        {
            Start("delete", Serial);
            var item = (PublishedReportItem)reports.Objects.Cast<object>().Single();
            reports.SelectObject(item);
            // The message box is matched by its type's name; Yes confirms the deletion.
            Answer(f => f.GetType().Name == "MessageBoxForm",
                f => f.Controls.OfType<Button>().Single(b => b.Text == "Yes").PerformClick());
            Click(reportTools, "tsbtnTrash");
            // The file is gone from disk and from the list.
            Assert.False(File.Exists(item.ReportName));
            Assert.Equal(0, reports.Items.Count);

            // Nor is it listed again under its serial.
            ((ToolStripComboBox)reportTools.Items["tscomboSerNums"]).SelectedItem = Serial;
            Assert.Equal(0, reports.Items.Count);
        }

        [Fact]
        public void AnRmcFileFromAnotherFolderIsImportedUnderLogsSerialAndListed()
        {
            // Without logs there are no events, so Start does not wait for the event table.
            Start("import", false);
            string elsewhere = Path.Combine(work, "elsewhere");
            Directory.CreateDirectory(elsewhere);
            foreach (string f in Directory.GetFiles("Data"))
                File.Copy(f, Path.Combine(elsewhere, Path.GetFileName(f)));

            // The file dialog answered as a user types a full path into its file name box.
            Answer(f => f.Text == "Open", f =>
            {
                // The file name box is the combo box whose style is DropDown.
                f.Controls.OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text =
                    Path.Combine(elsewhere, Rmc + ".rmc");
                f.Controls.OfType<Button>().Single(b => b.Text == "Open").PerformClick();
            });
            Click(eventTools, "tsmiOpenFile");

            string logs = Path.Combine(work, "ACC", "Logs", Serial);
            // The configuration file's log and history files are imported with it into
            // Logs/<serial>.
            foreach (string ext in new[] { ".rmc", ".rml", ".rmh" })
                Assert.True(File.Exists(Path.Combine(logs, Rmc + ext)));
            Assert.Equal(Serial, eventTools.Items["tscomboSerNum"].Text);
            // The imported files' two events are listed.
            Pump(() => events.Items.Count == 2);
        }

        [Fact]
        public void TheFoldersOfAnEventAndOfAReportAreOpenedInExplorer()
        {
            Start("folders", Serial);
            // An explorer.exe of the test's own, first on the PATH, notes the folder it is given.
            string bin = Path.Combine(work, "bin"), opened = Path.Combine(work, "opened.txt");
            Directory.CreateDirectory(bin);
            // A shell script named explorer.exe that appends its first argument, the folder, as a
            // line in opened.txt.
            File.WriteAllText(Path.Combine(bin, "explorer.exe"), "#!/bin/sh\necho \"$1\" >> '" + opened + "'\n");
            // chmod marks the script executable, so that it can be started by name.
            Process.Start("chmod", "+x " + Path.Combine(bin, "explorer.exe")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            // Prepended, so this directory is searched before any other on PATH.
            Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + path);
            try
            {
                ClickEventRow("2026-12-02");
                Click(eventTools, "tsmiOpenFolder");
                // The first line written must be the event's folder.
                Pump(() => File.Exists(opened) && File.ReadAllLines(opened).Length == 1);
                reports.SelectObject(reports.Objects.Cast<object>().Single());
                Click(reportTools, "tsbtnOpenFolder");
                Pump(() => File.ReadAllLines(opened).Length == 2);
            }
            finally
            {
                // The original PATH is restored even when a wait fails.
                Environment.SetEnvironmentVariable("PATH", path);
            }
            // The event's folder is Logs/<serial> and the report's is Reports/<serial>, in the
            // order they were opened.
            Assert.Equal(new[] { Path.Combine(work, "ACC", "Logs", Serial), Path.Combine(work, "ACC", "Reports", Serial) },
                File.ReadAllLines(opened));
        }

        [Fact]
        public void AListedReportIsOpenedInTheViewerByDoubleClick()
        {
            Start("open", Serial);
            string pdf = SelectReport();
            // A double click on the selected report opens it in the viewer.
            Invoke(reports, "OnDoubleClick");
            var viewer = Find<ReportViewer>(form);
            Assert.Equal(pdf, viewer.ReportFile);
            Assert.Equal(2, viewer.PageCount);
            // The print button is shown once the viewer holds a report.
            Assert.True(reportTools.Items["tsbtnPrint"].Visible);
        }

        [Fact]
        public void TheViewerZoomsPrintsItsPagesAndShowsTheAbout()
        {
            Start("viewer", Serial);
            string pdf = SelectReport();
            Click(reportTools, "tsbtnOpenFile");
            var viewer = Find<ReportViewer>(form);
            // The width of the viewer's first child, read again after each zoom.
            Func<int> width = () => viewer.Controls[0].Width;
            int shown = width();
            Click(reportTools, "tsbtnZoomIn");
            // One zoom-in step enlarges by about a quarter, for example from 800 to 1000. Two
            // zoom-out steps from there end near 640, which is 800 divided by 1.25.
            Assert.InRange(width(), shown * 1.24, shown * 1.26);
            Click(reportTools, "tsbtnZoomOut");
            Click(reportTools, "tsbtnZoomOut");
            Assert.InRange(width(), shown / 1.26, shown / 1.24);

            // The print dialog's OK on the printer (stubs/printer.sh) prints through a preview
            // controller, recording the page settings each page is printed with.
            Assert.True(PrinterSettings.InstalledPrinters.Count > 0, "no printer: run stubs/printer.sh");
            PrintDocument doc = null;
            var papers = new List<PageSettings>();
            Answer(f => f.Text == "Print", f =>
            {
                // The PrintDialog is found by reflection among the print form's fields, and its
                // Document is taken.
                doc = ((PrintDialog)f.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                    .Select(x => x.GetValue(f)).First(v => v is PrintDialog)).Document;
                // A preview controller renders the pages instead of sending them on, while
                // PrintPage still fires for every page.
                doc.PrintController = new PreviewPrintController();
                doc.PrintPage += (s, e) => papers.Add(e.PageSettings);
                f.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            });
            Click(reportTools, "tsbtnPrint");
            // The document is named after the PDF's file name.
            Assert.Equal(Path.GetFileName(pdf), doc.DocumentName);
            // Every page on landscape paper, which CUPS is not asked to turn a second time.
            Assert.Equal(2, papers.Count);
            // Landscape is carried by the paper's size, wider than tall, while the Landscape flag
            // stays false.
            Assert.All(papers, p => Assert.True(p.PaperSize.Width > p.PaperSize.Height && !p.Landscape));

            string about = null;
            Answer(f => f.Text.StartsWith("About"), f =>
            {
                about = f.Controls.OfType<Label>().Single().Text;
                f.Controls.OfType<Button>().Single().PerformClick();
            });
            Click(reportTools, "tsbtnAbout");
            // The About text is the assembly name, a line break, then "Version" and FormMain's
            // assembly version.
            Assert.Equal("ARMCustGUI" + Environment.NewLine + "Version " + typeof(FormMain).Assembly.GetName().Version, about);
        }
    }
}
