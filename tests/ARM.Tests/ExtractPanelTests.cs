/*
 * Drives the main window's extract panel end to end against StandInUnit devices bound to named COM
 * ports. Each test saves settings with a fresh working folder, builds FormMain and finds its
 * single extract panel. Meanwhile a WinForms timer from Answer hands every other visible form to a
 * callback that fills it in and presses a button, so modal dialogs opened by a click are answered
 * while the click is still running. WaitFor pumps messages until the panel's lists or status text
 * reach the expected state. The tests cover finding and downloading a unit with its service
 * errors, renaming and clock sync, a new working folder, Bluetooth pairing and removal, an update
 * offered by a local HTTP listener, and a unit that stops while another waits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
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
        /// <summary>
        /// The serial the sample files are named after; the panel's Serial Number row and the Logs
        /// subfolder are expected to carry it.
        /// </summary>
        const string Serial = "500104217";

        /// <summary>
        /// Builds the arguments a StandInUnit is started with, so that it serves the sample's
        /// configuration, log and history files, passed after the --rmc, --rml and --rmh switches.
        /// </summary>
        static string[] SampleUnit()
        {
            // The three files share one stem, the serial followed by a timestamp, and differ only
            // in extension.
            string data = Path.Combine(StandInUnit.Root, "tests", "ARM.Tests", "Data", Serial + "_20261203_141500");
            return new[] { "--rmc", data + ".rmc", "--rml", data + ".rml", "--rmh", data + ".rmh" };
        }

        /// <summary>Opens the main window over a fresh working folder; returns its extract panel.</summary>
        static FormMain OpenMainWindow(out CtlExtractCustom extract, Action<ARMAppConfig> settings = null)
        {
            // The folders the build makes beside the program.
            Directory.CreateDirectory("c:/ACC/Config");
            Directory.CreateDirectory("c:/ACC/Reports");
            // The working folder comes from NewFolder, so files downloaded by earlier tests are
            // never in it; the splitter distances fix the layout of the window's panels.
            var config = new ARMAppConfig { SplitterMainDistance = 480, SplitterEventsDistance = 420,
                SplitterViewerDistance = 480, WorkingDirectory = NewFolder() };
            // The optional callback edits the settings before they are saved, so a test's
            // overrides, such as the update links, are in the file when the window is built.
            settings?.Invoke(config);
            ARMAppConfigFile.SaveConfig(config);
            // Built after the settings file is saved, so the window starts from these settings.
            var form = new FormMain();
            form.Show();
            // Single fails the test when the window holds no extract panel or more than one.
            extract = All<CtlExtractCustom>(form).Single();
            return form;
        }

        /// <summary>A fresh folder in the units' registry folder, which goes when the tests end.</summary>
        static string NewFolder()
        {
            // A GUID in "N" form (32 hex digits, no hyphens) keeps every folder distinct even
            // across tests in one process.
            string dir = Path.Combine(StandInUnit.Registry, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Depth-first walk that yields each control before its children, at every depth, so
        /// controls nested in panels and splitters are found.
        /// </summary>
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
            // Controls.Find with searchAllChildren set searches the whole subtree; Single throws
            // when the name is missing or used twice.
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>Pumps the window's messages until the condition holds.</summary>
        static void WaitFor(Func<bool> condition)
        {
            // Polls every 20 ms and gives up with a failed assertion after 40 seconds.
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 40000, "timed out");
                // DoEvents lets the window's timers, invokes and the Answer timer run on this
                // thread while the test waits.
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>Each tick, hands every open dialog to the answer.</summary>
        static System.Windows.Forms.Timer Answer(Action<Form> answer)
        {
            // A WinForms timer ticks on the UI thread, including inside a dialog's modal loop, so
            // it can answer a dialog while the click that opened it has not yet returned; it ticks
            // every 100 ms.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // ToList takes a snapshot, because answering can close a form and change OpenForms
                // during the loop. FormMain and hidden forms are skipped, so a dialog is handed
                // over again on each tick until it closes.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => !(f is FormMain) && f.Visible).ToList())
                    answer(f);
            };
            timer.Start();
            // Returned so the caller's using disposes it, which stops the answers when the test's
            // block ends.
            return timer;
        }

        /// <summary>Clicks the dialog's button for the result (a message box's by its text).</summary>
        static void Press(Form dialog, DialogResult result)
        {
            // A button matches on its DialogResult or on its text with the mnemonic ampersand
            // removed. For example, "&Yes" becomes "Yes", which equals
            // DialogResult.Yes.ToString(). First throws when no button matches.
            All<Button>(dialog).First(b => b.DialogResult == result || b.Text.Replace("&", "") == result.ToString()).PerformClick();
        }

        /// <summary>A click on the panel's tool-strip item or menu item of that name.</summary>
        static void Click(CtlExtractCustom extract, string item)
        {
            // Single requires the panel to hold exactly one tool strip.
            ToolStrips.Click(All<ToolStrip>(extract).Single(), item);
        }

        /// <summary>The common dialog (folder, save file) whose form this is; null for other forms.</summary>
        static CommonDialog Owner(Form f)
        {
            // Climbs from the form's own type toward Form, excluding Form itself, looking for a
            // private instance field named "owner". The first such field decides the result: its
            // value when that is a CommonDialog, otherwise null. Forms with no such field give
            // null.
            for (Type t = f.GetType(); t != typeof(Form); t = t.BaseType)
            {
                var owner = t.GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance);
                if (owner != null)
                    return owner.GetValue(f) as CommonDialog;
            }
            return null;
        }

        /// <summary>The unit's information as the panel lists it, value by name.</summary>
        static Dictionary<string, string> Rows(CtlExtractCustom extract)
        {
            // The first sub-item is the row's name and the second its value; ToDictionary throws
            // if a name appears twice.
            return Find<ListView>(extract, "objLV").Items.Cast<ListViewItem>().ToDictionary(i => i.SubItems[0].Text, i => i.SubItems[1].Text);
        }

        /// <summary>A user's click on a picture box.</summary>
        static void Click(Control c)
        {
            // OnClick is protected, so it is reached by reflection; raising it fires the Click
            // event without moving a mouse.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void AUnitIsFoundShownAndDownloadedIntoTheEventsWithItsServiceErrors()
        {
            // On a PC whose culture writes decimals with a comma (every thread's); the unit's
            // version is "1.4".
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            // The unit lives for the whole using block and is disposed only after the window has
            // been closed in the inner finally.
            using (new StandInUnit("usb", "COM51", SampleUnit()))
            {
                // Filled by the timer callback with "module error" pairs read from the device
                // error dialog.
                var errors = new List<string>();
                using (Answer(f =>
                {
                    // Any dialog other than the device error list is dismissed with OK.
                    if (!(f is FormDeviceError))
                    {
                        Press(f, DialogResult.OK);
                        return;
                    }
                    // The second and third columns are joined with a space. For example, "MOTOR"
                    // and "MOTOR OVERCURRENT" give the expected "MOTOR MOTOR OVERCURRENT".
                    errors.AddRange(Find<ListView>(f, "listErrors").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text + " " + i.SubItems[2].Text));
                    Press(f, DialogResult.OK);
                }))
                {
                    var form = OpenMainWindow(out var extract);
                    try
                    {
                        var info = Find<ListView>(extract, "objLV");
                        // The information list fills only once the collector has found and read
                        // the unit, so the rows are read after this wait.
                        WaitFor(() => info.Items.Count > 0);
                        var rows = Rows(extract);
                        Assert.Equal(Serial, rows["Serial Number"]);
                        // Under de-DE a number formatted with the culture would show a comma, so
                        // this checks that the version keeps its point.
                        Assert.Equal("V1.4", rows["Version"]);
                        Assert.Equal("81 %", rows["Battery Charge"]);

                        // The event table's list also has the name objLV, so the search is limited
                        // to the CtlEventTable.
                        var events = Find<ListView>(All<CtlEventTable>(form).Single(), "objLV");
                        WaitFor(() => errors.Count > 0 && events.Items.Count > 0);
                        Assert.Equal(new[] { "MOTOR MOTOR OVERCURRENT" }, errors);
                        // Two rows: the sample's rescue event and its error event.
                        Assert.Equal(2, events.Items.Count);
                        Assert.Equal("All Files Collected", Find<TextBox>(extract, "textStatus").Text);
                    }
                    finally
                    {
                        form.Close();
                        // Setting the default to null gives new threads the system culture again,
                        // so later tests do not run under de-DE.
                        CultureInfo.DefaultThreadCurrentCulture = null;
                    }
                }
            }
        }

        [Fact]
        public void RenameAndClockSyncReachTheUnit()
        {
            // Set inside the dialog callback and checked only after the click that opened the
            // dialog has returned.
            bool emptyRefused = false;
            using (new StandInUnit("usb", "COM52", SampleUnit()))
            using (Answer(f =>
            {
                if (f is FormDeviceName)
                {
                    // A blank name first: OK does nothing and the dialog stays.
                    Find<TextBox>(f, "textName").Text = "  ";
                    Press(f, DialogResult.OK);
                    // A refusal means the dialog is still visible and has no result, after OK was
                    // pressed with a name of spaces only.
                    emptyRefused = f.Visible && f.DialogResult == DialogResult.None;
                    Find<TextBox>(f, "textName").Text = "MEDIC 7";
                }
                // The rename and error dialogs take OK; any other dialog, such as a confirmation,
                // takes Yes.
                Press(f, f is FormDeviceName || f is FormDeviceError ? DialogResult.OK : DialogResult.Yes);
            }))
            {
                var form = OpenMainWindow(out var extract);
                try
                {
                    var status = Find<TextBox>(extract, "textStatus");
                    // Renaming waits until the download is done.
                    WaitFor(() => status.Text == "All Files Collected");

                    // The click opens the rename dialog modally; it returns after the timer has
                    // answered and closed it.
                    Click(Find<PictureBox>(extract, "pictureEditDeviceName"));
                    Assert.True(emptyRefused);
                    Assert.Equal("MEDIC 7", Find<Label>(extract, "lblDeviceName").Text);
                    // The name is read back from the unit itself through the collector, not just
                    // from the label.
                    Assert.True(extract.Collector.Device.GetDeviceName(out string name));
                    Assert.Equal("MEDIC 7", name);

                    // The unit's clock is moved far from the PC's, so a sync that did nothing
                    // would fail the check below.
                    Assert.True(extract.Collector.Device.SetDateTime(new DateTime(2020, 1, 1)));
                    Click(Find<PictureBox>(extract, "pictureSynchClocks"));
                    Assert.True(extract.Collector.Device.GetDateTime(out string unitTime));
                    // After the sync, the unit's time must be within 30 seconds of the PC's. On
                    // failure the message shows the unit's own string.
                    Assert.True(Math.Abs((DateTime.Parse(unitTime) - DateTime.Now).TotalSeconds) < 30, unitTime);
                    // The label must show exactly the string the unit reports.
                    Assert.Equal(unitTime, Find<Label>(extract, "lblDateTime").Text);
                }
                finally
                {
                    form.Close();
                }
            }
        }

        [Fact]
        public void TheChosenWorkingFolderTakesTheNextDownloadAndBothTables()
        {
            // The folder that the folder browser is made to return.
            string chosen = NewFolder();
            using (Answer(f =>
            {
                // Only a folder browser gets the path; every dialog, that one included, is then
                // confirmed with OK.
                if (Owner(f) is FolderBrowserDialog folders)
                    folders.SelectedPath = chosen;
                Press(f, DialogResult.OK);
            }))
            {
                var form = OpenMainWindow(out var extract);
                try
                {
                    // The menu item opens the folder browser. The chosen folder must then reach
                    // the panel's text box, the report table and the event table.
                    Click(extract, "tsmiWorkingFolder");
                    Assert.Equal(chosen, Find<TextBox>(extract, "textWorkingDir").Text);
                    Assert.Equal(chosen, All<CtlReportTable>(form).Single().WorkingDirectory);
                    var eventTable = All<CtlEventTable>(form).Single();
                    Assert.Equal(chosen, eventTable.WorkingDirectory);

                    // The unit appears only after the folder change, so its download has to land
                    // in the chosen folder.
                    using (new StandInUnit("usb", "COM53", SampleUnit()))
                    {
                        var events = Find<ListView>(eventTable, "objLV");
                        WaitFor(() => Find<TextBox>(extract, "textStatus").Text == "All Files Collected" && events.Items.Count > 0);
                    }
                    // A download writes under ACC/Logs/<serial> of the working folder; exactly one
                    // configuration file is expected there.
                    Assert.Single(Directory.GetFiles(Path.Combine(chosen, "ACC", "Logs", Serial), "*.rmc"));
                }
                finally
                {
                    form.Close();
                }
            }
            // Read after the window has closed: the settings file must hold the chosen folder and
            // list it among the previous folders.
            var saved = ARMAppConfigFile.LoadConfig();
            Assert.Equal(chosen, saved.WorkingDirectory);
            Assert.Contains(chosen, saved.PreviousDirs);
        }

        [Fact]
        public void ABluetoothUnitInRangeIsPairedThenConnectedAndRemoveUnpairsIt()
        {
            // The serial and radio address the Bluetooth unit is started with, and that the
            // pairing dialog is expected to list.
            const string BtSerial = "500104218", Address = "0080E1000054";
            using (new StandInUnit("bt", "COM54", "--serial", BtSerial))
            {
                // The unit joins the radio's pairings as it starts; here the user pairs it.
                string pairings = Path.Combine(StandInUnit.Registry, "paired");
                // Deleting the pairings file drops the pairing the unit made when it started, so
                // the dialog has to pair it again.
                File.Delete(pairings);
                // removing switches between the pairing round and the removal round. done lets
                // each round act once, because the timer keeps ticking while the dialog is open.
                bool removing = false, done = false;
                var lists = new List<string>();
                using (Answer(f =>
                {
                    if (!(f is FormUserBTConfig))
                    {
                        Press(f, DialogResult.OK);
                        return;
                    }
                    // The lists are filled once the dialog is shown.
                    if (done || !Find<Label>(f, "lblStatus").Text.EndsWith("paired"))
                        return;
                    // Once set, the callback ignores this dialog on later ticks.
                    done = true;
                    var inRange = Find<ListView>(f, "listInRange");
                    var paired = Find<ListView>(f, "listPaired");
                    // Renders a list as its rows joined by commas, each row's sub-items joined by
                    // spaces, as in "RMU Data <serial> <address>".
                    Func<ListView, string> text = l => string.Join(",", l.Items.Cast<ListViewItem>().Select(i => string.Join(" ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text))));
                    // A snapshot taken before the button, written as "in range|paired"; another is
                    // taken after it.
                    lists.Add(text(inRange) + "|" + text(paired));
                    (removing ? paired : inRange).Items[0].Selected = true;
                    // The pairing round selects the first in-range row and clicks Pair; the
                    // removal round selects the first paired row and clicks Remove.
                    Find<Button>(f, removing ? "btnRemove" : "btnPair").PerformClick();
                    lists.Add(text(inRange) + "|" + text(paired));
                    Press(f, DialogResult.OK);
                }))
                {
                    var form = OpenMainWindow(out var extract);
                    try
                    {
                        // The click returns after the modal dialog closes. Before pairing, the
                        // unit is only in range; after it, the unit is also paired, on port COM54.
                        Click(extract, "tsmiBTCfg");
                        Assert.Equal(new[] { "RMU Data " + BtSerial + " " + Address + "|",
                            "RMU Data " + BtSerial + " " + Address + "|RMU Data " + BtSerial + " " + Address + " COM54" }, lists);

                        // Found on the next search and connected over Bluetooth.
                        WaitFor(() => Rows(extract).TryGetValue("Serial Number", out string sn) && sn == BtSerial
                            && Find<TextBox>(extract, "textStatus").Text == "All Files Collected");

                        // The second round removes the pairing; the flags and snapshots are reset
                        // so that the callback acts again.
                        removing = true;
                        done = false;
                        lists.Clear();
                        Click(extract, "tsmiBTCfg");
                        // After removal the paired list is empty, so the second snapshot ends with
                        // "|".
                        Assert.EndsWith("|", lists[1]);
                        // Removal must also take the address out of the pairings file.
                        Assert.DoesNotContain(Address, File.ReadAllLines(pairings));
                    }
                    finally
                    {
                        form.Close();
                    }
                }
            }
        }

        [Fact]
        public void ANewerVersionIsOfferedAndItsDownloadSaved()
        {
            // The update site: a loopback listener on a free port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the system pick a free port. The listener is stopped straight away so
            // that the HTTP listener can bind that port.
            probe.Start();
            string site = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            using (var http = new HttpListener())
            {
                http.Prefixes.Add(site);
                http.Start();
                // Serves every request on a background thread: the version file answers "99.1" and
                // a newline, and any other path answers "new build" as the download's body.
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            // GetContext blocks until a request arrives; it throws once the
                            // listener is stopped, which ends the loop.
                            var c = http.GetContext();
                            byte[] body = Encoding.ASCII.GetBytes(c.Request.Url.AbsolutePath == "/version.txt" ? "99.1\n" : "new build");
                            c.Response.OutputStream.Write(body, 0, body.Length);
                            c.Response.Close();
                        }
                    }
                    catch (Exception)
                    {
                        // The listener was stopped.
                    }
                }) { IsBackground = true }.Start();

                // The path typed into the save dialog; the file name carries the offered version.
                string saveAs = Path.Combine(NewFolder(), "ARM-99.1.zip");
                // fromMenu separates the check the window makes at start from the one the test
                // starts. downloading keeps the download button to a single click.
                bool fromMenu = false, downloading = false;
                string offered = null, saved = null;
                using (Answer(f =>
                {
                    if (Owner(f) is SaveFileDialog save)
                    {
                        // The save dialog is filled through FileDialog's private file name box and
                        // save button, found by reflection, as a user would type and click.
                        FieldInfo field(string name) => typeof(FileDialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                        ((ComboBox)field("fileNameComboBox").GetValue(save)).Text = saveAs;
                        ((Button)field("openSaveButton").GetValue(save)).PerformClick();
                        return;
                    }
                    // The update dialog's status label decides which step comes next.
                    var status = Find<Label>(f, "lblStatus");
                    // The check at start is closed; the one from the menu offers and saves.
                    if (!fromMenu)
                        Press(f, DialogResult.Cancel);
                    else if (status.Text.StartsWith("Saved"))
                    {
                        // The "Saved <path>" text is kept for the assertions, then the dialog is
                        // closed.
                        saved = status.Text;
                        Press(f, DialogResult.Cancel);
                    }
                    else if (Find<Button>(f, "btnDownload").Visible && !downloading)
                    {
                        // Set before the click is queued, so later ticks do not queue it again.
                        downloading = true;
                        offered = status.Text;
                        // Clicked after this tick: the save dialog it opens needs the next ticks.
                        f.BeginInvoke(new Action(Find<Button>(f, "btnDownload").PerformClick));
                    }
                }))
                {
                    // Points the version check and the download at the local listener.
                    var form = OpenMainWindow(out var extract, c =>
                    {
                        c.VersionCheckLink = site + "version.txt";
                        c.FileDownloadLink = site + "ARM-99.1.zip";
                    });
                    try
                    {
                        // Set before the click, so the dialog this check opens is handled as the
                        // menu's.
                        fromMenu = true;
                        Click(extract, "tsmiCheckUpdates");
                        // The offer names the newer version and then the running one.
                        Assert.StartsWith("Version 99.1 is available (running ", offered);
                        Assert.Equal("Saved " + saveAs, saved);
                        // The saved file holds the body the listener served.
                        Assert.Equal("new build", File.ReadAllText(saveAs));
                    }
                    finally
                    {
                        form.Close();
                        // Stopping the listener makes the serving thread's GetContext throw, so
                        // the thread ends.
                        http.Stop();
                    }
                }
            }
        }

        [Fact]
        public void AUnitThatStopsIsShownDisconnectedAndTheNextFoundIsConnected()
        {
            // Not in a using block, because the test disposes it midway; the outer finally
            // disposes it again so that it also ends when an assertion fails first.
            var first = new StandInUnit("usb", "COM55", "--serial", "500000055");
            try
            {
                using (new StandInUnit("usb", "COM56", "--serial", "500000056"))
                using (Answer(f => Press(f, DialogResult.OK)))
                {
                    var form = OpenMainWindow(out var extract);
                    try
                    {
                        var status = Find<TextBox>(extract, "textStatus");
                        // The unit on COM55 is expected to be the first one found and fully
                        // downloaded.
                        WaitFor(() => Rows(extract).TryGetValue("Serial Number", out string sn) && sn == "500000055"
                            && status.Text == "All Files Collected");

                        // Stopping the first unit must show the disconnected status and empty both
                        // the information list and the name label.
                        first.Dispose();
                        WaitFor(() => status.Text == "Device disconnected");
                        Assert.Empty(Rows(extract));
                        Assert.Equal("", Find<Label>(extract, "lblDeviceName").Text);

                        // The collector then finds the second unit and connects to it.
                        WaitFor(() => Rows(extract).TryGetValue("Serial Number", out string sn) && sn == "500000056"
                            && status.Text == "All Files Collected");
                        Assert.True(extract.Collector.IsConnected);
                    }
                    finally
                    {
                        form.Close();
                    }
                }
            }
            finally
            {
                first.Dispose();
            }
        }
    }
}
