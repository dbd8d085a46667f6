using System;
using System.Collections.Generic;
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
using Xunit;
using static ARM.Tests.ToolStrips;

namespace ARM.Tests
{
    /// <summary>
    /// The events and reports panels as the main window joins them, on the sample unit's files
    /// copied under a working folder of their own.
    /// </summary>
    [Collection("AppConfig")]
    public class PanelsTests : IDisposable
    {
        const string Serial = "500104217";
        const string Rmc = Serial + "_20261203_141500";
        string work;
        FormMain form;
        ObjectListView events, reports;
        ToolStrip eventTools, reportTools;

        void Start(string name, params string[] reportSerials)
        {
            work = Path.GetFullPath(Path.Combine("panels", name));
            if (Directory.Exists(work))
                Directory.Delete(work, true);
            string logs = Path.Combine(work, "ACC", "Logs", Serial);
            Directory.CreateDirectory(logs);
            foreach (string f in Directory.GetFiles("Data"))
                File.Copy(f, Path.Combine(logs, Path.GetFileName(f)));
            foreach (string sn in reportSerials)
            {
                string dir = Path.Combine(work, "ACC", "Reports", sn);
                Directory.CreateDirectory(dir);
                File.WriteAllText(Path.Combine(dir, sn + "_2026-12-02T140300.pdf"), "");
            }

            // Made by the program's build beside it: the settings, and the folder the event summaries
            // look for reports in.
            Directory.CreateDirectory("c:/ACC/Config");
            Directory.CreateDirectory("c:/ACC/Reports");
            ARMAppConfigFile.SaveConfig(new ARMAppConfig { SplitterMainDistance = 300, SplitterEventsDistance = 300,
                SplitterViewerDistance = 600, WorkingDirectory = work });
            form = new FormMain { Width = 1400, Height = 900 };
            form.Show();
            var evt = Find<CtlEventTable>(form);
            var rpt = Find<CtlReportTable>(form);
            events = Find<ObjectListView>(evt);
            reports = Find<ObjectListView>(rpt);
            eventTools = Find<ToolStrip>(evt);
            reportTools = Find<ToolStrip>(rpt);
            // The event table fills itself a second after it loads.
            Pump(() => events.Items.Count > 0);
        }

        public void Dispose()
        {
            form?.Close();
            foreach (var cfg in Application.OpenForms.OfType<FormReportCfg>().ToList())
                cfg.Dispose();
        }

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
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && which(x));
                if (f == null)
                    return;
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
            var row = events.Objects.Cast<EventItem>().First(i => i.Day == day);
            events.SelectObject(row);
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(events, new object[] { EventArgs.Empty });
        }

        List<string> Days() => events.Objects.Cast<EventItem>().Select(i => i.Day).ToList();

        [Fact]
        public void EventsOfTheSerialAreListed()
        {
            Start("list");
            Assert.Equal(Serial, eventTools.Items["tscomboSerNum"].Text);
            var rows = events.Objects.Cast<EventItem>().OrderBy(i => i.Day).ToList();
            Assert.Equal(new[] { "2026-11-28", "2026-12-02" }, rows.Select(i => i.Day));
            Assert.True(rows[0].Error);
            Assert.True(rows[1].Rescue);
            Assert.True(File.Exists(Path.Combine(work, "ACC", "Logs", Serial, Rmc + "_Summary.xml")));
        }

        [Fact]
        public void TypeFilterAndDateRangeNarrowTheEvents()
        {
            Start("filter");
            Click(eventTools, "tsmiEventTypeRescue");
            Assert.Equal(new[] { "2026-12-02" }, Days());
            Click(eventTools, "tsmiEventTypeAll");
            Assert.Equal(2, Days().Count);

            Answer(f => f is FormDateSelect, f =>
            {
                ((FormDateSelect)f).StartDate = new DateTime(2026, 11, 29);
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
            var cfg = Application.OpenForms.OfType<FormReportCfg>().Single(f => f.Visible);
            cfg.Controls.OfType<Button>().Single(b => b.Text == "Generate").PerformClick();

            string pdf = Path.Combine(work, "ACC", "Reports", Serial, Serial + "_2026-12-02T140300.pdf");
            Assert.True(File.Exists(pdf));
            Assert.True(events.Objects.Cast<EventItem>().Single(i => i.Day == "2026-12-02").Reported);
            var summary = XDocument.Load(Path.Combine(work, "ACC", "Logs", Serial, Rmc + "_Summary.xml"));
            var reported = summary.Descendants("EventSummary")
                .Single(e => (string)e.Element("StartEventDate") == "2026-12-02T14:03:00");
            Assert.NotEqual(DateTime.MinValue, (DateTime)reported.Element("LastReportedDate"));
            var relisted = new LogManager { LogFiles = new List<string> { Path.Combine(work, "ACC", "Logs", Serial, Rmc + ".rmc") } };
            Assert.True(relisted.GetEvents(Serial).Single(e => e.EventDate.Day == 2).Reported);

            // The new report is listed, selected and shown: three pages in the viewer.
            Assert.Equal(pdf, ((PublishedReportItem)reports.SelectedObject).ReportName);
            Assert.Equal(3, Find<ReportViewer>(form).PageCount);
        }

        [Fact]
        public void ReportsAreListedBySerial()
        {
            Start("reports", Serial, "500999999");
            Assert.Equal(2, reports.Items.Count);
            var combo = (ToolStripComboBox)reportTools.Items["tscomboSerNums"];
            combo.SelectedItem = "500999999";
            Assert.Equal(new[] { "500999999" }, reports.Objects.Cast<PublishedReportItem>().Select(r => r.SN));
        }

        [Fact]
        public void SelectedReportIsDeleted()
        {
            Start("delete", Serial);
            var item = (PublishedReportItem)reports.Objects.Cast<object>().Single();
            reports.SelectObject(item);
            Answer(f => f.GetType().Name == "MessageBoxForm",
                f => f.Controls.OfType<Button>().Single(b => b.Text == "Yes").PerformClick());
            Click(reportTools, "tsbtnTrash");
            Assert.False(File.Exists(item.ReportName));
            Assert.Equal(0, reports.Items.Count);
        }
    }
}
