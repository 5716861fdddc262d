using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ValleTor.PCGauger.Source.GaugerEventArgs;
using ValleTor.PCGauger.Source.Tools;
using Xunit;

// The tests share one serial port, one stand-in and the program's static ping.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValleTor.PCGauger.Tests
{
    /// <summary>
    /// Runs stubs/gauger_device.py on /dev/ttyUSB0 for one test; the tests run under stubs/run.
    /// </summary>
    internal sealed class GaugeStandIn : IDisposable
    {
        public const string Link = "/dev/ttyUSB0";
        private readonly Process process;

        public GaugeStandIn(string options = "")
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));

            FlashImage = Path.GetTempFileName();
            process = Process.Start(new ProcessStartInfo("python3",
                Path.Combine(root, "stubs", "gauger_device.py") + " " + FlashImage + " " + options)
            { UseShellExecute = false });
            for (int wait = 0; wait < 100 && !File.Exists(Link); wait++)
                Thread.Sleep(50);
            Assert.True(File.Exists(Link), "the gauge stand-in did not start");
        }

        public string FlashImage { get; }

        /// <summary>
        /// Runs one ping round as the main window starts it, and stops the ping again.
        /// </summary>
        public static PingResultEventArgs Ping()
        {
            PingResultEventArgs result = null;
            using (var received = new ManualResetEvent(false))
            {
                EventHandler<PingResultEventArgs> handler = (sender, e) => { result = e; received.Set(); };
                GaugerTools.PingResult += handler;
                GaugerTools.StartPing();
                bool answered = received.WaitOne(TimeSpan.FromSeconds(30));
                GaugerTools.PingResult -= handler;
                StopPing();
                Assert.True(answered, "no ping result");
            }
            return result;
        }

        /// <summary>
        /// A reply resumes the ping; a round that is running starts the timer again when it ends.
        /// </summary>
        public static void StopPing()
        {
            GaugerTools.PausePing();
            Thread.Sleep(300);
            GaugerTools.PausePing();
        }

        public void Dispose()
        {
            StopPing();
            Process.Start("kill", "-TERM " + process.Id).WaitForExit();
            process.WaitForExit();
            File.Delete(FlashImage);
        }
    }
}
