/*
 * Xunit tests that drive the face-recognition kiosk end to end against a local and a remote store
 * through Harness. Most tests first call Harness.ResetStores, seed rows with SQL or the
 * data-access classes, start a form or the application, and then assert on both stores, the
 * windows and captured console output. Windows are created and touched through Harness.NewForm and
 * Invoke, so their code runs on the thread that owns them. The tests share static state such as
 * FDRConfigForm.s_FDRConfigForm, DDSUserSettings.Default and Console.Out, and each test puts back
 * what it changes.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using vs.com.dalbero.gardenor.fdr.luxand.controller;
using vs.com.dalbero.gardenor.fdr.luxand.view;
using vs.com.dalbero.evdalor.telrerel.dci.ped.impl;
using vs.Properties;
using Xunit;

namespace FDR.Tests
{
    public class KioskTests
    {
        [Fact]
        public void KioskSyncsTheLocalStoreCountsDownToTheSettingsAndEndsWhenTheyClose()
        {
            Harness.ResetStores();
            DateTime dtNow = DateTime.Now;
            // Ten feature templates are built from faces 1 to 10. features[9] is used again later
            // as the pending replacement feature, so its remote value can be compared byte for
            // byte.
            byte[][] features = Enumerable.Range(1, 10).Select(i => Harness.Template(Harness.Face(i))).ToArray();
            // T001 fills all ten feature columns, so the later count of 10 local features checks
            // that every column was carried over.
            Harness.Execute(Harness.Remote, "INSERT INTO face_picture (empno, card_id, empname, feature1, feature2, feature3, feature4, feature5, feature6, feature7, feature8, feature9, feature10, update_time, create_time) VALUES (:emp, :card, :name, :f1, :f2, :f3, :f4, :f5, :f6, :f7, :f8, :f9, :f10, :t, :t)", "emp", "T001", "card", "C001", "name", "Ten",
                "f1", features[0], "f2", features[1], "f3", features[2], "f4", features[3], "f5", features[4], "f6", features[5], "f7", features[6], "f8", features[7], "f9", features[8], "f10", features[9], "t", dtNow);
            Harness.Execute(Harness.Remote, "INSERT INTO face_picture (empno, card_id, empname, feature1, update_time, create_time) VALUES (:emp, :card, :name, :f1, :t, :t)", "emp", "T002", "card", "C002", "name", "One", "f1", features[0], "t", dtNow);
            Harness.Execute(Harness.Remote, "INSERT INTO face_white_list (id, cardid, cardno, updatetime, flag) VALUES (:id1, :card1, :no1, :t, :on), (:id2, :card2, :card2, :t, :off)",
                "id1", 7, "card1", "W007", "no1", "w007", "id2", 8, "card2", "W008", "t", dtNow, "on", 1, "off", 0);

            LocalDataAccessDAL local = new LocalDataAccessDAL();
            // The local store starts with one older face, T000. After the sync it holds three
            // cards: T000 plus the two remote faces.
            local.saveFacePicture("C000", "T000", "Old", dtNow.AddDays(-1), null, features.Take(1).ToList());
            local.SaveLog("kiosk", "T000", "C000", "Old", "1", "", "人臉驗證成功", "0.95", "0.1");
            // The seeded log gets id 40000 and the error row gets id 40001. After the sync both
            // must be gone locally and present remotely.
            Harness.Execute(Harness.Local, "UPDATE recognizeLog SET id = :id", "id", 40000);
            Harness.Execute(Harness.Local, "INSERT INTO errorlog (id, errormsg, deviceip, createtime) VALUES (:id, :msg, :ip, :t)", "id", 40001, "msg", "camera lost", "ip", "kiosk", "t", dtNow);
            // Two pending updates for T001 are queued, at positions "2" and "0". After startup
            // only the "0" record is still local, and remote feature2 holds features[9].
            local.SaveFeatureToUpdate("2", features[9], "T001");
            local.SaveFeatureToUpdate("0", features[9], "T001");

            StringWriter console = new StringWriter();
            TextWriter stdout = Console.Out;
            // The output is wrapped in TextWriter.Synchronized so that writes from any thread are
            // serialized into the captured text.
            Console.SetOut(TextWriter.Synchronized(console));
            string sMirror = Path.Combine("conf", "FaceDetectionRecognition", "sql", "EMPCARD_GG_RLSB.sql");
            string sScript = File.ReadAllText(sMirror);
            // A comment header is prepended to the script. The finally block puts the original
            // text back even if the wait fails, so later tests read the script unchanged.
            File.WriteAllText(sMirror, "/* DB Mirror */\n" + sScript);
            DCIApplicationBase kiosk;
            try
            {
                // Resolving FDR_App from the context starts the kiosk. The countdown must end with
                // the settings window visible within the wait limit of 40.
                kiosk = (DCIApplicationBase)Harness.Context.GetObject("FDR_App");
                Assert.True(Harness.WaitFor(() => FDRConfigForm.s_FDRConfigForm != null && FDRConfigForm.s_FDRConfigForm.Visible, 40), "the countdown opens the settings");
            }
            finally
            {
                // Console.Out is put back before the assertions, so the captured text covers
                // startup only.
                Console.SetOut(stdout);
                File.WriteAllText(sMirror, sScript);
            }

            EntryMenu menu = EntryMenu.s_EntryMenu;
            Assert.Equal(EntryMenu.STEP_CODE.FDRCONFIG, EntryMenu.s_STEP_CODE);
            // Text is read through Invoke because the menu belongs to the UI thread.
            Assert.Equal("模式選擇 1.0.0", (string)menu.Invoke(new Func<string>(() => menu.Text)));
            Assert.StartsWith("目前本地錄製數量:1位", ((Label)Harness.Field(menu, "lblVersionSpec")).Text);
            // The count of 2 matches the two remote face_picture rows, T001 and T002.
            Assert.Contains("Total Record Count = 2", console.ToString());

            Assert.Equal(3, local.getCardNoTotal());
            Assert.Equal(10, local.getFace(null, "T001").faceFeatures.Count);
            Assert.True(local.FindWhiteList("W007", null).flag);
            Assert.False(local.FindWhiteList(null, "W008").flag);
            Assert.Empty(local.getRecognitionLogRecords());
            Assert.Equal("T000", Harness.Query(Harness.Remote, "SELECT * FROM face_recognize_log").Rows.Cast<DataRow>().Single()["empNo"]);
            Assert.Empty(local.getErrorLogRecords());
            Assert.Equal("camera lost", Harness.Query(Harness.Remote, "SELECT * FROM errorlog").Rows.Cast<DataRow>().Single()["errormsg"]);
            Assert.Equal(features[9], (byte[])Harness.Query(Harness.Remote, "SELECT feature2 FROM face_picture WHERE empno = :emp", "emp", "T001").Rows[0][0]);
            Assert.Equal("0", local.getFaceFeatureRecords().Single().position);

            FDRConfigForm settings = FDRConfigForm.s_FDRConfigForm;
            // Close is marshalled onto the form's thread. The kiosk must then report IsStopped.
            settings.Invoke(new Action(settings.Close));
            Assert.True(Harness.WaitFor(() => kiosk.IsStopped), "closing the settings ends the kiosk");
        }

        [Fact]
        public void WithNothingNewTheFaceSyncSucceedsAndItsWindowClosesItself()
        {
            Harness.ResetStores();

            StoreSyncForm sync = Harness.NewForm(() =>
            {
                StoreSyncForm f = new StoreSyncForm();
                f.Visible = true;
                return f;
            });

            // Showing the form runs the sync, and its outcome is read from static flags rather
            // than from the form.
            Assert.True(StoreSyncForm.SyncResult);
            Assert.True(StoreSyncForm.WhiteListSyncResult);
            Assert.True(Harness.WaitFor(() => sync.IsDisposed, 30), "the window closes itself");
        }

        [Fact]
        public void ARemoteFaceTableOfOver32767RowsIsCountedAndPaged()
        {
            Harness.ResetStores();
            // 32770 rows is just past 32767, the largest Int16 value, so the count and paging must
            // handle values beyond that range.
            Harness.Execute(Harness.Remote, "INSERT INTO face_picture (empno, card_id, empname, update_time, create_time) SELECT CONCAT('T', seq), CONCAT('C', seq), 'Many', :t, :t FROM seq_1_to_32770", "t", DateTime.Now);

            RemoteDataAccessDAL remote = new RemoteDataAccessDAL();

            Assert.Equal(32770, remote.getFacePictureCount(DateTime.MinValue));
            // Skipping 32768 rows leaves 32770 − 32768 = 2, even though a page of 50 is requested.
            Assert.Equal(2, remote.getFacePicture(DateTime.MinValue, 32768, 50).Count);
        }

        [Fact]
        public void SavedSettingsAreReadBackAndTheOthersKeepTheirDefaults()
        {
            Harness.Context.ToString();
            FDRConfigForm settings = Harness.NewForm(() => new FDRConfigForm());
            // A unique port value means a match on read-back can only come from this save.
            string sPort = "/dev/led-" + Guid.NewGuid().ToString("N");
            settings.Invoke(new Action(() =>
            {
                DDSUserSettings.Default.LEDPort = sPort;
                // btnSave_Click is private, so it is called through reflection with a null sender,
                // on the form's thread.
                typeof(FDRConfigForm).GetMethod("btnSave_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(settings, new object[] { null, EventArgs.Empty });
            }));

            // A fresh instance is read, so the assertions check stored values and not the
            // in-memory Default that was just set.
            DDSUserSettings saved = new DDSUserSettings();
            Assert.Equal(sPort, saved.LEDPort);
            Assert.Equal("A0 01 01 A2", saved.LEDOpenCommand);
            Assert.Equal("A0 01 00 A1", saved.LEDCloseCommand);
            Assert.Equal(0.9f, saved.FDRThrehold);
            settings.Invoke(new Action(settings.Dispose));
        }

        [Fact]
        public void AnOldLocalStoreIsBroughtUpToDate()
        {
            Harness.ResetStores();
            // The tables use an older schema that lacks the similarity columns, and dbnumber 2
            // marks the store as that version.
            Harness.Execute(Harness.Local, "CREATE TABLE faces (cardNo text NOT NULL, empNo text PRIMARY KEY NOT NULL, empName text NOT NULL, faceImage1 blob NOT NULL, faceFeature1 blob NOT NULL, createTime DATETIME NOT NULL)");
            Harness.Execute(Harness.Local, "CREATE TABLE recognizeLog (id integer PRIMARY KEY NOT NULL, kioskNo text NOT NULL, empNo text NOT NULL, cardNo text NOT NULL, empName text NOT NULL, result text NOT NULL, direction text NOT NULL, description text NOT NULL, createTime DATETIME NOT NULL)");
            DDSUserSettings.Default.dbnumber = 2;

            LocalDataAccessDAL local = new LocalDataAccessDAL();

            // Constructing LocalDataAccessDAL upgrades the store, and the stored dbnumber becomes
            // 3. After that, minSimilarity and feature-update positions can be saved and read
            // back.
            Assert.Equal(3, new DDSUserSettings().dbnumber);
            local.SaveLog("kiosk", "T000", "C000", "Old", "0", "", "人臉驗證失敗", "0.2", "0.1");
            Assert.Equal("0.1", local.getRecognitionLogRecords().Single().minSimilarity);
            local.SaveFeatureToUpdate("1", new byte[] { 1 }, "T000");
            Assert.Equal("1", local.getFaceFeatureRecords().Single().position);
        }
    }
}
