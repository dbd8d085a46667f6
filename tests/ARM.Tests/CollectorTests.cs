using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ArmAPI;
using ArmAPI.ArmCore;
using ArmAPI.CollectEngine;
using ArmReporting;
using Xunit;

namespace ARM.Tests
{
    /// <summary>
    /// The collector's jobs against stand-in units (stubs/rmu-unit.sh) on pseudo-terminals.
    /// </summary>
    [Collection("serial lines")]
    public class CollectorTests
    {
        static string TempDir()
        {
            // Inside the units' registry folder, which goes when the tests end.
            string dir = Path.Combine(StandInUnit.Registry, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Writes size pseudo-random bytes seeded with size itself, so a given size gives the same
        /// contents each run on a given runtime; Bytes(dir, "u.rml", 200000) makes a 200000-byte
        /// log for the unit to serve.
        /// </summary>
        static string Bytes(string dir, string name, int size)
        {
            var data = new byte[size];
            new Random(size).NextBytes(data);
            string file = Path.Combine(dir, name);
            File.WriteAllBytes(file, data);
            return file;
        }

        /// <summary>Starts collecting and waits until the collector has connected a unit by itself.</summary>
        static ARMCollector Collect(string workdir, out ARMConnectionInfo info)
        {
            var collector = new ARMCollector { WorkingDirectory = workdir };
            var connected = new ManualResetEvent(false);
            ARMConnectionInfo got = null;
            // The handler keeps the connection info and signals, and the test thread waits up to
            // 30 s for it.
            collector.OnUpdateDeviceConnected += i => { got = i; connected.Set(); };
            Assert.True(collector.StartCollection());
            Assert.True(connected.WaitOne(30000), "no unit connected");
            // got is copied to the out parameter only after the wait, because a lambda cannot
            // capture an out parameter.
            info = got;
            return collector;
        }

        [Fact]
        public void UsbAndBluetoothUnitsAreFoundAndTheFirstConnected()
        {
            using (new StandInUnit("usb", "COM41"))
            using (new StandInUnit("bt", "COM42", "--serial", "5054321"))
            {
                var collector = Collect(TempDir(), out var info);
                try
                {
                    // Only the USB unit is connected at first, at 576000 baud; the Bluetooth unit
                    // is listed but reads 115200 only after ConnectToDevice picks it by port.
                    Assert.Equal("COM41", info.COMPort);
                    Assert.Equal(576000, info.BaudRate);
                    Assert.True(collector.IsConnected);
                    var bt = collector.Connections.Single(c => c.IsBluetooth);
                    Assert.Equal("COM42", bt.COMPort);
                    Assert.Equal("5054321", bt.SerialNumber);
                    // Here and for COM60 below, the Bluetooth address ends in the port's number.
                    Assert.Equal("0080E1000042", bt.BTIdentification);

                    Assert.True(collector.ConnectToDevice("COM42"));
                    Assert.Equal(115200, bt.BaudRate);
                    Assert.Equal("5054321", collector.Device.ArmSerialNumber);
                }
                finally
                {
                    collector.StopCollection();
                }
            }
        }

        [Fact]
        public void TheConnectedUnitsInformationIsRead()
        {
            using (new StandInUnit("usb", "COM43", "--name", "Ambulance_3"))
            {
                var collector = Collect(TempDir(), out var info);
                try
                {
                    var d = collector.Device;
                    Assert.Equal("5012345", info.SerialNumber);
                    Assert.Equal("1.23", d.UnitSoftwareVersion);
                    Assert.Equal("1.04", d.UnitBootloaderVersion);
                    Assert.Equal(87, d.BatteryCharge);
                    Assert.Equal(4711, d.BatterySerialNumber);
                    Assert.Equal("2029/06", d.BatteryExpiration);
                    Assert.Equal(1200000, d.MotorStrokesLimit);
                    Assert.Equal(12345, d.MotorTally);
                    Assert.Equal(100, d.CompressionsPerMinute);
                    Assert.Equal("Ambulance_3", d.DeviceName);
                    // The unit's time is parsed back and must lie within 5 s of the local clock,
                    // early or late.
                    Assert.True(Math.Abs((DateTime.Parse(d.UnitTime) - DateTime.Now).TotalSeconds) < 5);
                }
                finally
                {
                    collector.StopCollection();
                }
            }
        }

        /// <summary>
        /// Downloads the sample unit's files from a stand-in unit into work, the given number of
        /// times a second apart (the files are named by the second), and gives each .rmc.
        /// </summary>
        internal static List<string> DownloadSample(string work, string port, int times)
        {
            string sample = Path.GetFullPath(Path.Combine("Data", SampleUnit.Name));
            using (new StandInUnit("usb", port, "--rmc", sample + ".rmc", "--rml", sample + ".rml", "--rmh", sample + ".rmh"))
            {
                var collector = Collect(work, out var info);
                try
                {
                    var done = new AutoResetEvent(false);
                    string rmhDone = null;
                    // AutoResetEvent clears itself after each wait, so each loop pass waits for
                    // its own download's history file; rmhDone holds the last .rmh path reported.
                    collector.OnUpdateHistoryFileCompleted += f => { rmhDone = f; done.Set(); };
                    var rmcs = new List<string>();
                    for (int i = 0; i < times; i++)
                    {
                        if (i > 0)
                            Thread.Sleep(1000);
                        Assert.True(collector.RetrieveData());
                        Assert.True(done.WaitOne(30000));
                        // The .rmc is taken to sit beside the .rmh under the same name, giving one
                        // .rmc path per download, in download order.
                        rmcs.Add(Path.ChangeExtension(rmhDone, ".rmc"));
                    }
                    return rmcs;
                }
                finally
                {
                    collector.StopCollection();
                }
            }
        }

        [Fact]
        public void ADownloadWritesTheThreeFilesThatLogManagerLoads()
        {
            string work = TempDir();
            List<string> rmcs = DownloadSample(work, "COM44", 2);
            string rmc = rmcs[0];
            string sample = Path.Combine("Data", SampleUnit.Name);
            // Downloads land in work/ACC/Logs/<unit serial>. The returned list must equal all the
            // .rmc files there sorted by name, so download order and name order agree.
            Assert.Equal(rmcs, Directory.GetFiles(Path.Combine(work, "ACC", "Logs", SampleUnit.Serial), "*.rmc").OrderBy(f => f));
            foreach (string ext in new[] { ".rml", ".rmh" })
                Assert.Equal(File.ReadAllBytes(sample + ext), File.ReadAllBytes(Path.ChangeExtension(rmc, ext)));

            // Each download's .rmc names its own files, with their sizes and CRCs.
            foreach (string each in rmcs)
            {
                string text = File.ReadAllText(each);
                foreach (string ext in new[] { ".rml", ".rmh" })
                {
                    string file = Path.ChangeExtension(each, ext);
                    byte[] got = File.ReadAllBytes(file);
                    // CRC16 gives two bytes, low byte first, and the .rmc writes them as one
                    // decimal number: bytes 0x34, 0x12 would give 0x1234 = 4660.
                    byte[] crc = new CRC().CRC16(got);
                    Assert.Contains("File_name=" + file + Environment.NewLine + "File_size=" + got.Length +
                        Environment.NewLine + "File_CRC=" + (crc[0] + (crc[1] << 8)), text);
                }
            }

            var lm = new LogManager();
            // LoadAllFiles is handed only the .rmc path; the expected dates follow the order
            // GetEventHeaderInfo returns, which here puts the later event first.
            Assert.True(lm.LoadAllFiles(rmc));
            Assert.Equal(new[] { new DateTime(2026, 12, 2, 14, 3, 0), new DateTime(2026, 11, 28, 9, 10, 0) },
                lm.GetEventHeaderInfo().Select(d => d.EventDate));
        }

        [Fact]
        public void ACancelledDownloadLeavesTheAbortNote()
        {
            // mem holds the 200000-byte log that the unit serves, and work receives the download,
            // so the two never mix.
            string mem = TempDir(), work = TempDir();
            using (new StandInUnit("usb", "COM45", "--rml", Bytes(mem, "u.rml", 200000)))
            {
                var collector = Collect(work, out var info);
                try
                {
                    var progress = new ManualResetEvent(false);
                    var logDone = new ManualResetEvent(false);
                    // Progress above zero means bytes have arrived, so the cancel comes during the
                    // transfer and not before it.
                    collector.OnUpdateFileProgress += p => { if (p > 0) progress.Set(); };
                    collector.OnUpdateLogFileCompleted += f => logDone.Set();
                    Assert.True(collector.RetrieveData());
                    Assert.True(progress.WaitOne(30000));
                    Assert.True(collector.CancelDataRetrieval());
                    // The log-completed event still fires after a cancel; the .rmc then carries
                    // the abort note and LogCollected stays false.
                    Assert.True(logDone.WaitOne(10000));

                    string rmc = Directory.GetFiles(Path.Combine(work, "ACC", "Logs", "5012345"), "*.rmc").Single();
                    Assert.Contains("[Log]" + Environment.NewLine + "USER ABORTED OPERATIONS!", File.ReadAllText(rmc));
                    Assert.False(collector.LogCollected);

                    // A file that cannot be written is a failed download too.
                    Assert.False(collector.Device.GetHistory(Path.Combine(work, "gone", "u.rmh")));
                    // The history error is written into the same .rmc as the earlier abort note,
                    // under its own [History] section.
                    Assert.Contains("[History]" + Environment.NewLine + "ERROR DOWNLOADING HISTORY FILE!", File.ReadAllText(rmc));
                }
                finally
                {
                    collector.StopCollection();
                }
            }
        }

        [Fact]
        public void StoppingDuringADownloadReleasesTheUnitStreamingAndTheNextDownloadRuns()
        {
            using (var unit = new StandInUnit("usb", "COM58", "--rml", Bytes(TempDir(), "u.rml", 200000)))
            {
                var collector = Collect(TempDir(), out var info);
                try
                {
                    var progress = new ManualResetEvent(false);
                    collector.OnUpdateFileProgress += p => { if (p > 0) progress.Set(); };
                    Assert.True(collector.RetrieveData());
                    Assert.True(progress.WaitOne(30000));
                    Assert.True(collector.StopCollection());
                    // The unit logs what it got a little later; the last streaming command it gets is the enable.
                    Func<string> streaming = () => { lock (unit.Log) return unit.Log.Last(l => l.Contains("RX 21-13-")); };
                    // Polls up to 200 times at 50 ms, about 10 s, until the last 21-13 frame the
                    // unit logged is the enable, 21-13-02-00-01-00; Log is read under a lock on
                    // itself, as everywhere in these tests.
                    for (int i = 0; i < 200 && !streaming().Contains("RX 21-13-02-00-01-00"); i++)
                        Thread.Sleep(50);
                    Assert.Contains("RX 21-13-02-00-01-00", streaming());

                    // After the stop, reconnecting with the same info and starting a second
                    // download must both succeed.
                    Assert.True(collector.ConnectToDevice(info));
                    Assert.True(collector.RetrieveData());
                }
                finally
                {
                    collector.StopCollection();
                }
            }
        }

        [Fact]
        public void AStopDuringASearchEndsTheSearching()
        {
            using (var unit = new StandInUnit("usb", "COM61"))
            {
                // AutoConnect1stPort is off and no connection is waited for; the test watches only
                // the search traffic in the unit's log.
                var collector = new ARMCollector { WorkingDirectory = TempDir(), AutoConnect1stPort = false };
                var stopped = new ManualResetEvent(false);
                // Told inside the search, once the unit has been probed; the search re-arms its timer after.
                collector.OnUpdateConnectionInfoChanged += () => { collector.StopCollection(); stopped.Set(); };
                Assert.True(collector.StartCollection());
                Assert.True(stopped.WaitOne(30000));
                // The half second lets lines already sent reach the log before the count; six more
                // seconds with no new line show that the re-armed search timer sent nothing
                // further.
                Thread.Sleep(500);
                int heard;
                lock (unit.Log) heard = unit.Log.Count;
                Thread.Sleep(6000);
                lock (unit.Log) Assert.Equal(heard, unit.Log.Count);
            }
        }

        [Fact]
        public void TheUnitsListIsNeverSeenEmptyWhileASearchRebuildsIt()
        {
            using (new StandInUnit("usb", "COM59"))
            {
                var collector = Collect(TempDir(), out var info);
                try
                {
                    // searches is written by the event handler and read by the loop without a
                    // lock; setting it to 500 in the finally ends the search loop after its
                    // current pass.
                    int searches = 0;
                    collector.OnUpdateConnectionInfoChanged += () => searches++;
                    var search = new Thread(() => { while (searches < 500) collector.ManualFindPorts(); });
                    search.Start();
                    try
                    {
                        // While the other thread calls ManualFindPorts over and over, every read
                        // of Connections must hold exactly the one unit on COM59; Single throws on
                        // an empty or longer list.
                        while (search.IsAlive)
                            Assert.Equal("COM59", collector.Connections.Single().COMPort);
                    }
                    finally
                    {
                        searches = 500;
                        search.Join();
                    }
                }
                finally
                {
                    collector.StopCollection();
                }
            }
        }

        [Fact]
        public void OnlyPairedUnitsAreListedAndAnEntryNamingNoPortIsPassedOver()
        {
            // A paired headset, and an entry of the unit's own that names no port.
            string headset = Path.Combine(StandInUnit.Registry, "headset.pnp"), peripheral = Path.Combine(StandInUnit.Registry, "COM60-device.pnp");
            // Both fake entries carry this test process's Pid, because PnPEntities lists only
            // entries whose /proc/<pid> folder exists.
            string paired = Path.Combine(StandInUnit.Registry, "paired"), pid = "Pid=" + System.Diagnostics.Process.GetCurrentProcess().Id;
            File.WriteAllLines(headset, new[] { "Caption=Headset", "BluetoothAddress=001122334455", "BluetoothName=Headset", pid });
            // paired holds one address per line; adding the headset's makes it a paired device
            // that is not a unit, and the finally removes just that line.
            File.AppendAllText(paired, "001122334455\n");
            try
            {
                var bt = new BluetoothManager();
                // With only the headset present, the scan finds no unit and returns false.
                Assert.False(bt.ScanArmInRangeSynch());
                using (new StandInUnit("bt", "COM60"))
                {
                    // The peripheral entry names no COM port; the scan must pass it over and still
                    // map the unit's address to COM60.
                    File.WriteAllLines(peripheral, new[] { "Caption=Bluetooth Peripheral Device", @"DeviceID=BTHENUM\DEV_0080E1000060\7&1A2B3C4D&0&BLUETOOTHDEVICE_0080E1000060", pid });
                    Assert.True(bt.ScanArmInRangeSynch());
                    Assert.Equal("COM60", bt.BluetoothComports["0080E1000060"]);
                }
            }
            finally
            {
                File.Delete(headset);
                File.Delete(peripheral);
                File.WriteAllLines(paired, File.ReadAllLines(paired).Where(a => a != "001122334455"));
            }
        }

        [Fact]
        public void ANewNameAndClockAreReadBackFromTheUnit()
        {
            using (new StandInUnit("usb", "COM46"))
            {
                var collector = Collect(TempDir(), out var info);
                try
                {
                    var d = collector.Device;
                    Assert.True(d.SetDeviceName("Rescue 12"));
                    Assert.True(d.SetDateTime(new DateTime(2031, 2, 3, 4, 5, 6)));
                    Assert.True(d.GetConfig(30, out string name));
                    // Config 30 returns the name just set as space-separated hex bytes, nine of
                    // them for the nine characters of "Rescue 12".
                    Assert.Equal("Config_30=52 65 73 63 75 65 20 31 32", name);
                    Assert.True(d.GetDateTime(out string time));
                    // The seconds digit is left open, so the clock may have moved on from :06 to
                    // anywhere up to :09 before the read.
                    Assert.StartsWith("2031-02-03 04:05:0", time);
                }
                finally
                {
                    collector.StopCollection();
                }
            }
        }

        [Fact]
        public void EveryFrameSentAndReceivedIsLogged()
        {
            using (new StandInUnit("usb", "COM48"))
            {
                string log = Path.Combine(TempDir(), "comm.txt");
                var collector = Collect(TempDir(), out var info);
                try
                {
                    // Debug logging is switched on after connecting, so the log's first line is
                    // the ping's command frame and the second is its reply.
                    collector.EnableDebug(true, log);
                    Assert.True(collector.Ping());
                    string[] lines = File.ReadAllLines(log);
                    Assert.StartsWith("TX -  Cmd:  21-00-00-00-3A-C5", lines[0]);
                    Assert.StartsWith("RX - Resp:  ", lines[1]);
                }
                finally
                {
                    collector.StopCollection();
                }
            }
        }

        [Fact]
        public void AUnitThatStopsIsReportedDisconnected()
        {
            // The unit is made outside a using so the test can stop it halfway; the Dispose in the
            // finally covers a failure before that point.
            var unit = new StandInUnit("usb", "COM47");
            ARMCollector collector = null;
            try
            {
                collector = Collect(TempDir(), out var info);
                var gone = new ManualResetEvent(false);
                collector.OnUpdateDeviceDisconnected += () => gone.Set();
                // Stopping the unit's process must raise OnUpdateDeviceDisconnected within 20 s
                // and leave IsConnected false.
                unit.Dispose();
                Assert.True(gone.WaitOne(20000));
                Assert.False(collector.IsConnected);
            }
            finally
            {
                collector?.StopCollection();
                unit.Dispose();
            }
        }
    }

    /// <summary>The reply rules the jobs rest on, with the unit's end played by the test.</summary>
    [Collection("serial lines")]
    public class ProtocolTests
    {
        static byte[] Reply(params byte[] frame)
        {
            // A reply is the ACK byte 0x06, then the frame, then the CRC16 of the frame alone,
            // without the ACK; Reply(0x21, 0x05, 0x00, 0x00) is seven bytes.
            return new byte[] { 0x06 }.Concat(frame).Concat(new CRC().CRC16(frame)).ToArray();
        }

        static ARMDevice Open(ScriptedLine line)
        {
            var device = new ARMDevice();
            Assert.True(device.InitSerial(line.Port, 19200));
            return device;
        }

        [Fact]
        public void AReplyWithABadCrcIsRefused()
        {
            using (var line = new ScriptedLine("COM48"))
            {
                var device = Open(line);
                byte[] good = Reply(0x21, 0x28, 0x03, 0x00, 0x07, 0x17, 0x04);
                line.AnswerNext(good);
                Assert.True(device.GetSoftwareVersion(out string version));
                Assert.Equal("1.23", version);
                // Flipping every bit of the last CRC byte turns the reply just accepted into one
                // that is refused.
                good[good.Length - 1] ^= 0xFF;
                line.AnswerNext(good);
                Assert.False(device.GetSoftwareVersion(out version));
                device.ClosePort();
            }
        }

        [Fact]
        public void ADeviceOpenedByItsPortNameReadsTheVersionAndStartsAConfigFile()
        {
            using (var line = new ScriptedLine("COM61"))
            {
                var device = new ARMDevice(line.Port);
                line.AnswerNext(Reply(0x21, 0x28, 0x03, 0x00, 0x07, 0x17, 0x04));
                Assert.True(device.GetSoftwareVersion(out string version));
                Assert.Equal("1.23", version);
                string rmc = Path.Combine(StandInUnit.Registry, Guid.NewGuid().ToString("N") + ".rmc");
                // With no answer queued, CreateConfigFile returns false, yet the .rmc file has
                // already been created.
                Assert.False(device.CreateConfigFile(rmc));
                Assert.True(File.Exists(rmc));
                device.ClosePort();
            }
        }

        [Fact]
        public void APingReplyMayCarryTheSerialNumber()
        {
            using (var line = new ScriptedLine("COM49"))
            {
                var device = Open(line);
                // A bare 0x06 followed by an echo of the ping's own frame is accepted and leaves
                // ArmSerialNumber empty. The next reply carries four data bytes, 79 7B 4C 00,
                // which read low byte first give 0x004C7B79 = 5012345.
                line.AnswerNext(0x06, 0x21, 0x00, 0x00, 0x00, 0x3A, 0xC5);
                Assert.True(device.Ping());
                Assert.Equal("", device.ArmSerialNumber);
                line.AnswerNext(Reply(0x21, 0x00, 0x04, 0x00, 0x79, 0x7B, 0x4C, 0x00));
                Assert.True(device.Ping());
                Assert.Equal("5012345", device.ArmSerialNumber);
                device.ClosePort();
            }
        }

        [Fact]
        public void SessionStatusRepliesGiveAvailableConnectedOrBusy()
        {
            using (var line = new ScriptedLine("COM50"))
            {
                var device = Open(line);
                foreach (byte status in new byte[] { 0, 1, 2 })
                {
                    // Each status byte, 0, 1 and 2, passes unchanged into SessionStatus, and
                    // InSession returns true for all three.
                    line.AnswerNext(Reply(0x21, 0x30, 0x01, 0x00, status));
                    Assert.True(device.InSession());
                    Assert.Equal(status, device.SessionStatus);
                }
                device.ClosePort();
            }
        }

        [Fact]
        public void ShortRefusedOrMismatchedRepliesFailTheCommand()
        {
            using (var line = new ScriptedLine("COM51"))
            {
                var device = Open(line);
                // These replies are well formed with valid CRCs, yet each command fails, so the
                // body is checked beyond its CRC: the maintenance-mode and battery commands get
                // one and four data bytes, and the pointer and tally reads get command byte 0x28
                // with one data byte.
                line.AnswerNext(Reply(0x21, 0x10, 0x01, 0x00, 0x00));
                Assert.False(device.SetMaintMode());
                line.AnswerNext(Reply(0x21, 0x18, 0x04, 0x00, 0x01, 0x02, 0x03, 0x04));
                Assert.False(device.GetBatteryInfo(out int serial, out int charge, out string expiry));
                foreach (Func<bool> value in new Func<bool>[] { device.GetReadPointer, device.GetLogWritePointer, device.GetHistoryWritePointer, () => device.GetMotorTally(out int tally) })
                {
                    line.AnswerNext(Reply(0x21, 0x28, 0x01, 0x00, 0x02));
                    Assert.False(value());
                }
                // A refused set is a failure.
                var sets = new Dictionary<byte, Func<bool>> { { 0x30, device.StartSession }, { 0x02, () => device.SetDeviceName("Rescue 12") }, { 0x05, () => device.SetDateTime(DateTime.Now) } };
                foreach (var set in sets)
                {
                    // Each reply starts with 0x3F instead of 0x21 and echoes the set's own command
                    // byte, 0x30, 0x02 or 0x05.
                    line.AnswerNext(Reply(0x3F, set.Key, 0x01, 0x00, 0x01));
                    Assert.False(set.Value());
                }
                // A clock set after a clock read is checked as a set.
                line.AnswerNext(Reply(0x21, 0x05, 0x04, 0x00, 0x00, 0x00, 0x00, 0x00));
                Assert.True(device.GetDateTime(out string time));
                // The set's reply carries no data, length 0, and still succeeds right after a read
                // of the same command 0x05 that carried four data bytes.
                line.AnswerNext(Reply(0x21, 0x05, 0x00, 0x00));
                Assert.True(device.SetDateTime(new DateTime(2031, 2, 3, 4, 5, 6)));
                device.ClosePort();
            }
        }

        [Fact]
        public void OnlyTheCommandThatTimedOutReportsATimeoutAndAPingEchoIsFoundAfterOtherBytes()
        {
            using (var line = new ScriptedLine("COM52"))
            {
                // Comm is driven directly, without ARMDevice, so that each command's own
                // LastFailTimedOut can be checked.
                var comm = new Comm(line.Port, 19200);
                var version = new ARMCmdSWVersion();
                version.SetSerialPort(comm);
                // A lone 0x06 with no frame after it fails the version command as a timeout; the
                // next full reply succeeds and clears LastFailTimedOut.
                line.AnswerNext(0x06);
                Assert.False(version.ProcessCmd());
                Assert.True(version.LastFailTimedOut);
                line.AnswerNext(Reply(0x21, 0x28, 0x03, 0x00, 0x07, 0x17, 0x04));
                Assert.True(version.ProcessCmd());
                Assert.False(version.LastFailTimedOut);

                var ping = new ARMCmdPing();
                ping.SetSerialPort(comm);
                // A stray 0x00 sits between the 0x06 and the echoed ping frame, and the ping still
                // finds the device.
                line.AnswerNext(0x06, 0x00, 0x21, 0x00, 0x00, 0x00, 0x3A, 0xC5);
                Assert.True(ping.ProcessCmd());
                Assert.True(ping.DeviceFound);
                comm.ClosePort();
            }
        }
    }
}
