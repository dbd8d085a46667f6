using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;

namespace ARM.Tests
{
    /// <summary>
    /// Starts stubs/rmu-unit.sh (a stand-in unit on a pty linked as COMn in the test's folder) in
    /// its own process group, and stops the group (script, socat, unit) on Dispose.
    /// </summary>
    public sealed class StandInUnit : IDisposable
    {
        [DllImport("libc")] static extern int kill(int pid, int sig);

        public static readonly string Registry = Path.Combine(Path.GetTempPath(), "rmu-pnp-tests-" + Process.GetCurrentProcess().Id);
        private readonly Process process;
        public string Port { get; }
        /// <summary>The unit's log lines: what it received and sent back.</summary>
        public readonly List<string> Log = new List<string>();

        static StandInUnit()
        {
            // The WMI and radio stand-ins in this process read the same registry as the units.
            Environment.SetEnvironmentVariable("RMU_PNP_DIR", Registry);
            Directory.CreateDirectory(Registry);
        }

        public static string Root
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "ARM.sln")))
                    dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        public StandInUnit(string kind, string port, params string[] options)
        {
            Port = port;
            string entry = Path.Combine(Registry, port + ".pnp");
            var psi = new ProcessStartInfo("setsid", "bash " + Path.Combine(Root, "stubs", "rmu-unit.sh") + " " + kind + " " + port + " . " + string.Join(" ", options))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Directory.GetCurrentDirectory()
            };
            psi.EnvironmentVariables["RMU_PNP_DIR"] = Registry;
            process = Process.Start(psi);
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (Log) Log.Add(e.Data); };
            process.BeginOutputReadLine();
            for (int i = 0; i < 200 && !File.Exists(entry); i++)
                Thread.Sleep(50);
            if (!File.Exists(entry))
                throw new InvalidOperationException("stand-in unit did not start on " + port);
        }

        /// <summary>Sends SIGTERM, so that socat removes its links and the script its entry.</summary>
        public static void Stop(int pid)
        {
            kill(pid, 15);
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                kill(-process.Id, 15);
                process.WaitForExit(5000);
            }
        }
    }

    /// <summary>
    /// The tests on serial lines run one at a time, and with them those of the main window, whose
    /// port search would reach their units; the registry folder goes at the end.
    /// </summary>
    [CollectionDefinition("serial lines")]
    public class SerialLines : ICollectionFixture<SerialLines.Registry>
    {
        public sealed class Registry : IDisposable
        {
            public void Dispose()
            {
                if (Directory.Exists(StandInUnit.Registry))
                    Directory.Delete(StandInUnit.Registry, true);
            }
        }
    }

    /// <summary>
    /// A bare pty line (socat) whose unit end the test answers itself with the bytes it chooses.
    /// </summary>
    public sealed class ScriptedLine : IDisposable
    {
        private readonly Process socat;
        private readonly SerialPort unitEnd;
        public string Port { get; }

        public ScriptedLine(string port)
        {
            Port = port;
            string unit = Path.Combine(Path.GetTempPath(), "unit-" + port + "-" + Process.GetCurrentProcess().Id);
            socat = Process.Start(new ProcessStartInfo("socat", "pty,link=" + port + ",raw,echo=0 pty,link=" + unit + ",raw,echo=0") { UseShellExecute = false });
            for (int i = 0; i < 100 && !(File.Exists(port) && File.Exists(unit)); i++)
                Thread.Sleep(50);
            unitEnd = new SerialPort(unit, 19200);
            try
            {
                unitEnd.Open();
            }
            catch
            {
                StandInUnit.Stop(socat.Id);
                throw;
            }
        }

        /// <summary>On the next bytes from the program, sends this reply.</summary>
        public void AnswerNext(params byte[] reply)
        {
            new Thread(() =>
            {
                for (int i = 0; i < 200 && unitEnd.BytesToRead == 0; i++)
                    Thread.Sleep(10);
                Thread.Sleep(20);
                unitEnd.DiscardInBuffer();
                unitEnd.Write(reply, 0, reply.Length);
            }).Start();
        }

        public void Dispose()
        {
            unitEnd.Close();
            StandInUnit.Stop(socat.Id);
            socat.WaitForExit(2000);
        }
    }
}
