/*
 * Starts the host program under mono with FDR_CardReaderApp as its argument and waits for its
 * heartbeat line in log/dci.log. It then sends SIGINT and checks that the host exits within ten
 * seconds with its stop message on standard output.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace FDR.Tests
{
    public class CardReaderTests
    {
        [Fact]
        public void TheCardReaderProgramHeartbeatsAndStopsOnCtrlC()
        {
            string sProgram = AppDomain.CurrentDomain.BaseDirectory;
            string sLog = Path.Combine(sProgram, "log", "dci.log");
            // Only log text written after this offset counts, so lines left in the same log by
            // earlier runs cannot satisfy the wait.
            long lStart = File.Exists(sLog) ? new FileInfo(sLog).Length : 0;
            Process host = Process.Start(new ProcessStartInfo("mono", "DCIHost.exe FDR_CardReaderApp")
            {
                WorkingDirectory = sProgram,
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            Func<string> newLog = () =>
            {
                // FileShare.ReadWrite lets the log be read while the running host still holds it
                // open for writing.
                using (FileStream fs = new FileStream(sLog, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    fs.Seek(lStart, SeekOrigin.Begin);
                    return new StreamReader(fs).ReadToEnd();
                }
            };
            Assert.True(Harness.WaitFor(() => File.Exists(sLog) && newLog().Contains("heartbeat vs.com.dalbero.gardenor.fdr.cmc103.EntryPoint")));

            Process.Start("kill", "-INT " + host.Id).WaitForExit();

            Assert.True(host.WaitForExit(10000), "stopped");
            // Standard output is read only after the exit, so ReadToEnd returns everything the
            // host wrote.
            Assert.Contains("EntryPoint.Intertimer_Tick(): down.", host.StandardOutput.ReadToEnd());
        }
    }
}
