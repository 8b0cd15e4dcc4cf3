using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

// The tests share the current folder, where METC writes its log, and WinForms' message loop.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace METCMonitor.Tests
{
    /// <summary>
    /// A socat pseudo-terminal pair; with a unit file, the ETC unit stand-in listens on its far end.
    /// Host is the end that METC opens.
    /// </summary>
    sealed class UnitLine : IDisposable
    {
        public const string SampleUnit = "0123456789ABCDEF\nA1B2\nETC-1000\n20140611\n" +
            "02 201 01 101 20140612183005 1 1850\n01 101 01 110 20140611072123 4 1020\n";

        readonly string dir = Path.Combine(Path.GetTempPath(), "etc-line-" + Guid.NewGuid().ToString("N"));
        readonly Process socat;
        readonly Process unit;
        readonly List<string> output = new List<string>();

        public string Host { get { return Path.Combine(dir, "host"); } }

        /// <summary>The pseudo-terminal that Host links to, as the port list names it.</summary>
        public string Device
        {
            get { return Start("readlink", "-f " + Host).StandardOutput.ReadToEnd().Trim(); }
        }

        public UnitLine(string unitFile = null)
        {
            Directory.CreateDirectory(dir);
            socat = Start("socat", "pty,raw,echo=0,link=" + Host + " pty,raw,echo=0,link=" + Path.Combine(dir, "unit"));
            Wait(() => File.Exists(Host) && File.Exists(Path.Combine(dir, "unit")));
            if (unitFile == null) return;
            File.WriteAllText(Path.Combine(dir, "unit.txt"), unitFile);
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ETCUnit.exe");
            unit = Start("mono", "\"" + exe + "\" " + Path.Combine(dir, "unit") + " " + Path.Combine(dir, "unit.txt"));
            unit.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.Add(e.Data); };
            unit.BeginOutputReadLine();
            Wait(() => Received("ETC unit on") == 1);
        }

        static Process Start(string file, string args)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            return Process.Start(info);
        }

        /// <summary>Types a line on the unit's standard input.</summary>
        public void Type(string line)
        {
            unit.StandardInput.WriteLine(line);
            unit.StandardInput.Flush();
        }

        /// <summary>How many lines the unit has printed that start with the text.</summary>
        public int Received(string start)
        {
            lock (output) return output.Count(line => line.StartsWith(start));
        }

        /// <summary>Pumps the UI thread's messages until the condition holds, five seconds at most.</summary>
        public static void Wait(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(5);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            foreach (Process p in new[] { unit, socat })
                if (p != null && !p.HasExited) p.Kill();
            Directory.Delete(dir, true);
        }
    }
}
