using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ARMCustGUI;
using ARMFormsCtlLibrary;
using ARMFormsCtlLibrary.Forms;
using Xunit;

// The main window's settings file and the stand-in units' registry belong to the whole test
// process: a window's collector probes every unit registered, so test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ARM.Tests
{
    /// <summary>
    /// The extract panel as the main window joins it, with a stand-in unit holding the sample
    /// files; the dialogs it opens are answered from a timer, as a user would answer them.
    /// </summary>
    [Collection("serial lines")]
    public class ExtractPanelTests
    {
        const string Serial = "500104217";

        static string[] SampleUnit()
        {
            string data = Path.Combine(StandInUnit.Root, "tests", "ARM.Tests", "Data", Serial + "_20261203_141500");
            return new[] { "--rmc", data + ".rmc", "--rml", data + ".rml", "--rmh", data + ".rmh" };
        }

        /// <summary>Opens the main window over a fresh working folder; returns its extract panel.</summary>
        static FormMain OpenMainWindow(out CtlExtractCustom extract)
        {
            string work = Path.Combine(StandInUnit.Registry, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            // The folders the build makes beside the program.
            Directory.CreateDirectory("c:/ACC/Config");
            Directory.CreateDirectory("c:/ACC/Reports");
            ARMAppConfigFile.SaveConfig(new ARMAppConfig { SplitterMainDistance = 480, SplitterEventsDistance = 420,
                SplitterViewerDistance = 480, WorkingDirectory = work });
            var form = new FormMain();
            form.Show();
            extract = All<CtlExtractCustom>(form).Single();
            return form;
        }

        static IEnumerable<T> All<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T t)
                    yield return t;
                foreach (T inner in All<T>(c))
                    yield return inner;
            }
        }

        static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>Pumps the window's messages until the condition holds.</summary>
        static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 40000, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>Each tick, hands every open dialog to the answer.</summary>
        static System.Windows.Forms.Timer Answer(Action<Form> answer)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => !(f is FormMain) && f.Visible).ToList())
                    answer(f);
            };
            timer.Start();
            return timer;
        }

        /// <summary>Clicks the dialog's button for the result (a message box's by its text).</summary>
        static void Press(Form dialog, DialogResult result)
        {
            All<Button>(dialog).First(b => b.DialogResult == result || b.Text.Replace("&", "") == result.ToString()).PerformClick();
        }

        /// <summary>A user's click on a picture box.</summary>
        static void Click(Control c)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void AUnitIsFoundShownAndDownloadedIntoTheEventsWithItsServiceErrors()
        {
            using (new StandInUnit("usb", "COM51", SampleUnit()))
            {
                var errors = new List<string>();
                using (Answer(f =>
                {
                    if (!(f is FormDeviceError))
                        return;
                    errors.AddRange(Find<ListView>(f, "listErrors").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text + " " + i.SubItems[2].Text));
                    Press(f, DialogResult.OK);
                }))
                {
                    var form = OpenMainWindow(out var extract);
                    try
                    {
                        var info = Find<ListView>(extract, "objLV");
                        WaitFor(() => info.Items.Count > 0);
                        var rows = info.Items.Cast<ListViewItem>().ToDictionary(i => i.SubItems[0].Text, i => i.SubItems[1].Text);
                        Assert.Equal(Serial, rows["Serial Number"]);
                        Assert.Equal("V1.4", rows["Version"]);
                        Assert.Equal("81 %", rows["Battery Charge"]);

                        var events = Find<ListView>(All<CtlEventTable>(form).Single(), "objLV");
                        WaitFor(() => errors.Count > 0 && events.Items.Count > 0);
                        Assert.Equal(new[] { "MOTOR MOTOR OVERCURRENT" }, errors);
                        Assert.Equal(2, events.Items.Count);
                        Assert.Equal("All Files Collected", Find<TextBox>(extract, "textStatus").Text);
                    }
                    finally
                    {
                        form.Close();
                    }
                }
            }
        }

        [Fact]
        public void RenameAndClockSyncReachTheUnit()
        {
            using (new StandInUnit("usb", "COM52", SampleUnit()))
            using (Answer(f =>
            {
                if (f is FormDeviceName)
                    Find<TextBox>(f, "textName").Text = "MEDIC 7";
                Press(f, f is FormDeviceName || f is FormDeviceError ? DialogResult.OK : DialogResult.Yes);
            }))
            {
                var form = OpenMainWindow(out var extract);
                try
                {
                    var status = Find<TextBox>(extract, "textStatus");
                    WaitFor(() => status.Text == "All Files Collected");

                    Click(Find<PictureBox>(extract, "pictureEditDeviceName"));
                    Assert.Equal("MEDIC 7", Find<Label>(extract, "lblDeviceName").Text);
                    Assert.True(extract.Collector.Device.GetDeviceName(out string name));
                    Assert.Equal("MEDIC 7", name);

                    Assert.True(extract.Collector.Device.SetDateTime(new DateTime(2020, 1, 1)));
                    Click(Find<PictureBox>(extract, "pictureSynchClocks"));
                    Assert.True(extract.Collector.Device.GetDateTime(out string unitTime));
                    Assert.True(Math.Abs((DateTime.Parse(unitTime) - DateTime.Now).TotalSeconds) < 30, unitTime);
                    Assert.Equal(unitTime, Find<Label>(extract, "lblDateTime").Text);
                }
                finally
                {
                    form.Close();
                }
            }
        }
    }
}
