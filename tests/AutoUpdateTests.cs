/*
 * Runs the auto-updater against local HTTP and FTP servers, with a kiosk folder copied from the
 * built program as the target. Every test publishes a zip whose conf folder holds a version file
 * of the given version and a DCIConfig.xml switched to FDR_CardReaderApp. The zip goes to FtpRoot,
 * and a version file naming the zip, its MD5 and an FTP host goes to HttpRoot. The tests then
 * drive the updater through the Spring context, AutoUpdateBLL or AutoUpdateForm, and check the
 * kiosk's AutoUpdate.xml, the form's label and buttons and the downloaded file. Dispose ends
 * processes started from the kiosk folder and restores the two global parameters that the
 * constructor changed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using vs.com.dalbero.evdalor.telrerel.dci.ped.impl;
using vs.com.dalbero.gardenor.fdr.auto_update;
using vs.com.dalbero.gardenor.fdr.auto_update.controller;
using vs.com.dalbero.gardenor.fdr.auto_update.view;
using Xunit;

namespace FDR.Tests
{
    /// <summary>
    /// The updater against the stand-in update server: the remote version file over HTTP, the package over FTPS.
    /// The kiosk's folder is a copy of the built program, whose configuration the package turns to the
    /// card-reader application, so that the kiosk it starts runs headless.
    /// </summary>
    public sealed class AutoUpdateTests : IDisposable
    {
        // the FTP account of the stand-in server, in the form that FTPHelper's Base64Decode reads
        private const string FtpUser = "UbMnYS=`";
        private const string FtpPassword = "NrakXrhm";
        /// <summary>
        /// Each test gets its own kiosk folder, since xUnit builds a new instance of this class for
        /// every test and calls Dispose after it.
        /// </summary>
        private readonly string m_sKiosk = Harness.NewFolder();
        /// <summary>
        /// The package name and the version file name carry a fresh GUID because FtpRoot and
        /// HttpRoot are fixed folders that every test writes into. The package name also appears in
        /// the version file's fileName and in downloaded().
        /// </summary>
        private readonly string m_sPackage = "FDR_" + Guid.NewGuid().ToString("N") + ".zip";
        private readonly string m_sVersionFile = Guid.NewGuid().ToString("N") + ".xml";

        public AutoUpdateTests()
        {
            string sProgram = AppDomain.CurrentDomain.BaseDirectory;
            // Only the top-level files of the built program are copied. Of its conf folder, only
            // AutoUpdate.xml and DCIConfig.xml follow, and these are the two files the package
            // replaces.
            foreach (string f in Directory.GetFiles(sProgram))
                File.Copy(f, Path.Combine(m_sKiosk, Path.GetFileName(f)));
            Directory.CreateDirectory(Path.Combine(m_sKiosk, "conf"));
            File.Copy(Path.Combine(sProgram, "conf", "AutoUpdate.xml"), Path.Combine(m_sKiosk, "conf", "AutoUpdate.xml"));
            File.Copy(Path.Combine(sProgram, "conf", "DCIConfig.xml"), Path.Combine(m_sKiosk, "conf", "DCIConfig.xml"));
            // Both values go into the one configuration object that Harness.Context holds. An
            // updater built from that context therefore targets this kiosk and reads this test's
            // version file.
            Harness.Configuration.GlobalParamMap["TargetProgramPath"] = m_sKiosk;
            Harness.Configuration.GlobalParamMap["AutoUpdateRemoteURL"] = "http://localhost:8021/" + m_sVersionFile;
        }

        /// <summary>A package of version 1.0.1 on the FTP server and the remote version file that names it.</summary>
        private void publish(string sVersion, string sFtp, bool bRightMD5 = true)
        {
            string sStage = Harness.NewFolder();
            Directory.CreateDirectory(Path.Combine(sStage, "conf"));
            // The AutoUpdate.xml inside the package is a version file of the published version
            // with no MD5 or FTP details. Once it is unpacked over the kiosk's own, kioskVersion
            // shows the new version.
            File.WriteAllText(Path.Combine(sStage, "conf", "AutoUpdate.xml"), versionFile(sVersion, "", "", "", ""));
            // This is the kiosk's DCIConfig.xml with its application attribute switched, so that a
            // kiosk started from the unpacked folder runs FDR_CardReaderApp.
            File.WriteAllText(Path.Combine(sStage, "conf", "DCIConfig.xml"),
                File.ReadAllText(Path.Combine(m_sKiosk, "conf", "DCIConfig.xml")).Replace("application=\"FDR_App\"", "application=\"FDR_CardReaderApp\""));
            // 7z must be on the PATH. It zips the stage's conf folder into a file named m_sPackage
            // inside the stage folder. Its output is read to the end before waiting, so a full
            // output pipe cannot stall the process.
            Process zip = Process.Start(new ProcessStartInfo("7z", "a -tzip " + m_sPackage + " conf") { WorkingDirectory = sStage, UseShellExecute = false, RedirectStandardOutput = true });
            zip.StandardOutput.ReadToEnd();
            zip.WaitForExit();
            string sZip = Path.Combine(Harness.FtpRoot, m_sPackage);
            File.Copy(Path.Combine(sStage, m_sPackage), sZip);
            // The hash is taken of the copy on the FTP root and written as 16 bytes of two
            // lowercase hex digits each, giving 32 characters. With bRightMD5 false it is 32 zeros
            // instead.
            string sMD5 = bRightMD5 ? string.Concat(MD5.Create().ComputeHash(File.ReadAllBytes(sZip)).Select(b => b.ToString("x2"))) : new string('0', 32);
            // The remote version file is written last, once the package is already on the FTP
            // root, and it names the FTP host that the test passes in.
            File.WriteAllText(Path.Combine(Harness.HttpRoot, m_sVersionFile), versionFile(sVersion, sMD5, sFtp, FtpUser, FtpPassword));
        }

        private string versionFile(string sVersion, string sMD5, string sFtp, string sUser, string sPassword)
        {
            // Placeholder {3} takes the password for strFtpPass and {4} takes the user for
            // strFtpUsr. Both are escaped so that characters such as < or & in them keep the file
            // well-formed XML. fileName is always this test's package.
            return string.Format("<NewDataSet><AutoUpdateModel><fileName>{0}</fileName><md5>{1}</md5><strFtp>{2}</strFtp><strFtpPass>{3}</strFtpPass><strFtpUsr>{4}</strFtpUsr><version>{5}</version></AutoUpdateModel></NewDataSet>",
                m_sPackage, sMD5, sFtp, System.Security.SecurityElement.Escape(sPassword), System.Security.SecurityElement.Escape(sUser), sVersion);
        }

        private string kioskVersion()
        {
            return File.ReadAllText(Path.Combine(m_sKiosk, "conf", "AutoUpdate.xml"));
        }

        private string downloaded()
        {
            // Where the tests look for the downloaded package: FileDirectoryDAL.TempPath() joined
            // with the package name.
            return Path.Combine(FileDirectoryDAL.TempPath(), m_sPackage);
        }

        /// <summary>The updater's form, shown on the tests' UI thread; its Load runs the update.</summary>
        private AutoUpdateForm runUpdate()
        {
            return Harness.NewForm(() =>
            {
                // The form has never been shown, so Show raises its Load on the UI thread before
                // returning. By the time runUpdate returns, Load has finished.
                AutoUpdateForm form = new AutoUpdateForm(null);
                form.Show();
                return form;
            });
        }

        [Fact]
        public void ANewerVersionIsDownloadedUnpackedAndTheKioskStartedAndFinishingEndsTheUpdater()
        {
            // Port 2121 is the FTP server that the MD5 and same-version tests also name.
            publish("1.0.1", "localhost:2121");

            // Getting FDR_AutoUpdateApp from the context is all this test does to start the
            // updater. Everything after it waits, allowing 60 seconds for each of the first two
            // steps.
            DCIApplicationBase updater = (DCIApplicationBase)Harness.Context.GetObject("FDR_AutoUpdateApp");
            Assert.True(Harness.WaitFor(() => kioskVersion().Contains("<version>1.0.1</version>"), 60), "unpacked into the kiosk's folder");
            string sLog = Path.Combine(m_sKiosk, "log", "dci.log");
            // The log is the kiosk copy's own log/dci.log. The heartbeat line is the one the
            // card-reader test waits for, so finding it shows that the kiosk runs the switched
            // configuration.
            Assert.True(Harness.WaitFor(() => File.Exists(sLog) && File.ReadAllText(sLog).Contains("heartbeat vs.com.dalbero.gardenor.fdr.cmc103.EntryPoint"), 60), "the kiosk started");

            AutoUpdateForm form = null;
            // The form is found among the open forms because the updater made it; the assignment
            // inside the condition keeps the form that was found.
            Assert.True(Harness.WaitFor(() => (form = Application.OpenForms.OfType<AutoUpdateForm>().FirstOrDefault()) != null));
            Button finish = (Button)Harness.Field(form, "btnFinish");
            // The button belongs to the UI thread, so its state is read and the click is made
            // through form.Invoke.
            Assert.True((bool)form.Invoke(new Func<bool>(() => finish.Visible && finish.Enabled)));
            form.Invoke(new Action(finish.PerformClick));
            Assert.True(Harness.WaitFor(() => updater.IsStopped), "完成 ends the updater");
        }

        [Fact]
        public void ACorruptPackageIsNotTakenAsUnpacked()
        {
            // Plain text is written where the downloaded package goes. UNZipFileByPro, given only
            // the package name, must report failure for it.
            File.WriteAllText(downloaded(), "not an archive");

            Assert.False(new ZipFileDAL().UNZipFileByPro(m_sPackage));
        }

        [Fact]
        public void WithThePrimaryServerDownThePackageComesFromTheBackup()
        {
            // The version file names port 2122 instead of 2121. The test only asks that the
            // package arrive and be recognised as downloaded, so it passes only if the updater
            // gets the package from another server.
            publish("1.0.1", "localhost:2122");

            AutoUpdateModel remote = AutoUpdateBLL.getRemoteAutoUpdateModel();
            // downloadLatestVersion takes a ProgressBar and a Label, so the controls are made and
            // the call is run on the UI thread, the thread those controls belong to.
            bool bDownloaded = Harness.OnUIThread(() => AutoUpdateBLL.downloadLatestVersion(remote, new ProgressBar(), new Label()));

            Assert.True(bDownloaded);
            Assert.True(AutoUpdateBLL.IsUpdateDownloaded(remote));
        }

        [Fact]
        public void APackageWithAWrongMD5IsNotTaken()
        {
            // Passing false makes the version file's MD5 32 zeros, so it does not match the
            // package.
            publish("1.0.1", "localhost:2121", false);

            AutoUpdateForm form = runUpdate();

            // The state label must read DownloadFailed and the kiosk must keep its 1.0.0 version
            // file, which shows that nothing was unpacked.
            Assert.Equal(AutoUpdateResource.DownloadFailed, ((Label)Harness.Field(form, "lbState")).Text);
            Assert.Contains("<version>1.0.0</version>", kioskVersion());
            form.Invoke(new Action(form.Dispose));
        }

        [Fact]
        public void TheSameVersionLeavesEverythingAsItIs()
        {
            // 1.0.0 is the version held in the kiosk's copied AutoUpdate.xml, the same value the
            // MD5 test checks is still there.
            publish("1.0.0", "localhost:2121");

            AutoUpdateForm form = runUpdate();

            // With equal versions the label stays at DownloadUpdateFile, no package lands in the
            // temp folder and the Finish button stays hidden.
            Assert.Equal(AutoUpdateResource.DownloadUpdateFile, ((Label)Harness.Field(form, "lbState")).Text);
            Assert.False(File.Exists(downloaded()));
            Assert.False((bool)form.Invoke(new Func<bool>(() => ((Button)Harness.Field(form, "btnFinish")).Visible)));
            form.Invoke(new Action(form.Dispose));
        }

        public void Dispose()
        {
            // pkill -f matches whole command lines, so every process whose command line contains
            // this kiosk's folder is ended, including a kiosk started by the first test.
            // WaitForExit holds the cleanup until pkill is done.
            Process.Start("pkill", "-f " + m_sKiosk).WaitForExit();
            // File.Delete does nothing when the file is absent, so this also holds for tests that
            // downloaded nothing.
            File.Delete(downloaded());
            // The shared configuration goes back to these values for the tests that run after this
            // one.
            Harness.Configuration.GlobalParamMap["TargetProgramPath"] = ".";
            Harness.Configuration.GlobalParamMap["AutoUpdateRemoteURL"] = "http://localhost:8021/AutoUpdate.xml";
        }
    }
}
