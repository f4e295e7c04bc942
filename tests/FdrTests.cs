/*
 * Drives the face-recognition screen with files and pseudo-terminals in place of hardware. Frames
 * are PNG files that ShowCamera puts in the folder named by FSDK_CAMERA_DIR, and a card is a file
 * named after the reader's port in the folder named by CARD_READER_DIR. The LED, door and the two
 * ESD ports are SerialDevices whose received bytes the tests read. The constructor resets the
 * stores, points the user settings at these devices and seeds the remote tables with employee T100
 * holding card C100. start builds FDRForm on the shared UI thread without showing it and does by
 * hand the setup the form's own events would do. Each test then puts a card and waits for a
 * recognition log or device output, and Dispose undoes what start did.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Luxand;
using vs.com.dalbero.gardenor.fdr.luxand.controller;
using vs.com.dalbero.gardenor.fdr.luxand.model;
using vs.com.dalbero.gardenor.fdr.luxand.view;
using vs.Properties;
using Xunit;
using ZXing;

namespace FDR.Tests
{
    /// <summary>
    /// The FDR screen behind the FaceSDK licence check (which refuses here): the form is made, and the card
    /// reader's timer and the camera are started as FDRForm_VisibleChanged starts them once the form shows,
    /// and the clear timer's handler is added as FDRForm_Load adds it.
    /// </summary>
    public sealed class FdrTests : IDisposable
    {
        /// <summary>
        /// The byte sequence the tests look for at the start of the LED port's input and as the
        /// door port's entire input.
        /// </summary>
        private static readonly byte[] s_LEDOpen = { 0xA0, 0x01, 0x01, 0xA2 };
        private readonly string m_sFolder = Harness.NewFolder();
        private readonly string m_sCamera;
        private readonly string m_sCardReader;
        private readonly SerialDevice m_led, m_door, m_esdEnter, m_esdExit;
        private FDRForm m_form;
        /// <summary>
        /// A WinForms timer with no Tick handler. It is created on the UI thread so that its ticks
        /// arrive as messages in that thread's loop.
        /// </summary>
        private System.Windows.Forms.Timer m_keepAlive;

        public FdrTests()
        {
            // Each test starts from a fresh local store and emptied remote tables.
            Harness.ResetStores();
            m_sCamera = Directory.CreateDirectory(Path.Combine(m_sFolder, "camera")).FullName;
            m_sCardReader = Directory.CreateDirectory(Path.Combine(m_sFolder, "cardreader")).FullName;
            // These are process-wide variables. Harness.Template changes FSDK_CAMERA_DIR only for
            // the length of its own call and then puts this value back.
            Environment.SetEnvironmentVariable("FSDK_CAMERA_DIR", m_sCamera);
            Environment.SetEnvironmentVariable("CARD_READER_DIR", m_sCardReader);
            m_led = new SerialDevice(m_sFolder, "led");
            m_door = new SerialDevice(m_sFolder, "door");
            m_esdEnter = new SerialDevice(m_sFolder, "esd-enter");
            m_esdExit = new SerialDevice(m_sFolder, "esd-exit");

            DDSUserSettings settings = DDSUserSettings.Default;
            settings.IsFDREnabled = 1;
            settings.CardFreqMode = "";
            // COM7 and COM8 are only names here: putCard writes the card into a file of that name
            // in the card-reader folder. COM7 is the entry reader and COM8 the exit reader, as the
            // exit test shows.
            settings.CardReaderEnterPort = "COM7";
            settings.CardReaderExitPort = "COM8";
            settings.LEDPort = m_led.Port;
            settings.EnterDoorPort = m_door.Port;
            settings.ESDEnterPort = m_esdEnter.Port;
            settings.ESDExitPort = m_esdExit.Port;
            // Static fields keep their values from one test to the next, so each test sets them
            // again: s_MaxLocalSimilarity to 0.0 and s_MinLocalSimilarity to 1.0.
            Harness.SetField(typeof(FDRForm), null, "s_MaxLocalSimilarity", 0.0f);
            Harness.SetField(typeof(FDRForm), null, "s_MinLocalSimilarity", 1.0f);

            // Employee T100 with card C100 goes into the remote card table and the remote face
            // table. ResetStores removes EMPCARD_GG_RLSB rows whose EMPNO starts with T, so the
            // next test starts without this row.
            Harness.Execute(Harness.Remote, "INSERT INTO EMPCARD_GG_RLSB (EMPNO, EMPNAME, CARDID) VALUES (:emp, :name, :card)", "emp", "T100", "name", "Amy", "card", "C100");
            Harness.Execute(Harness.Remote, "INSERT INTO face_picture (empno, card_id, empname, update_time, create_time) VALUES (:emp, :card, :name, :t, :t)",
                "emp", "T100", "card", "C100", "name", "Amy", "t", DateTime.Now);
        }

        private void start(bool bCamera)
        {
            // A blank frame is in the camera folder before the form exists, so the first frames
            // grabbed hold no face.
            Harness.ShowCamera(m_sCamera, Harness.Blank());
            m_form = Harness.NewForm(() =>
            {
                m_keepAlive = new System.Windows.Forms.Timer { Interval = 20 };
                return new FDRForm();
            });
            // The form gets a window but is never shown, so FDRForm_Load and
            // FDRForm_VisibleChanged never run. This call does their setup by hand on the form's
            // thread, binding the private tmrClear_Tick by name.
            m_form.Invoke(new Action(() =>
            {
                ((System.Windows.Forms.Timer)Harness.Field(m_form, "tmrCardReader")).Start();
                ((System.Windows.Forms.Timer)Harness.Field(m_form, "tmrClear")).Tick += (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), m_form, "tmrClear_Tick");
                // Without the camera only the card reader runs: no camera, no tracker, no idle
                // handler, and the keep-alive timer stays stopped.
                if (!bCamera) return;
                string sCamera = m_sCamera;
                int camera = 0, tracker = 0;
                // The camera is opened by the folder's path, and the handles that FaceSDK returns
                // are written into the form's private fields.
                FSDKCam.OpenVideoCamera(ref sCamera, ref camera);
                FSDK.CreateTracker(ref tracker);
                Harness.SetField(typeof(FDRForm), m_form, "m_FSDKCameraHandle", camera);
                Harness.SetField(typeof(FDRForm), m_form, "m_FSDKTracker", tracker);
                // Application_Idle is bound to the form and called at each Idle event of the UI
                // thread.
                Application.Idle += idleHandler();
                // keeps messages coming, so that the loop goes idle again and again
                m_keepAlive.Start();
            }));
        }

        /// <summary>
        /// Each call builds a new delegate, yet removing one in Dispose still takes off the one
        /// added in start, because delegates with the same target and method compare equal.
        /// </summary>
        private EventHandler idleHandler()
        {
            return (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), m_form, "Application_Idle");
        }

        /// <summary>
        /// The card number becomes the whole content of a file named after the reader's port.
        /// </summary>
        private void putCard(string sPort, string sCardNo)
        {
            File.WriteAllText(Path.Combine(m_sCardReader, sPort), sCardNo);
        }

        /// <summary>
        /// Polls the local recognition log for up to 20 seconds for a record with this description,
        /// and fails the test, naming the description, if none appears.
        /// </summary>
        private LocalRecognitionLogModel waitForLog(string sDescription)
        {
            LocalDataAccessDAL local = new LocalDataAccessDAL();
            LocalRecognitionLogModel found = null;
            Harness.WaitFor(() => (found = local.getRecognitionLogRecords().FirstOrDefault(l => l.description == sDescription)) != null);
            Assert.True(found != null, "no log " + sDescription);
            return found;
        }

        /// <summary>
        /// True when received begins with expected; a shorter array gives false without comparing.
        /// </summary>
        private static bool startsWith(byte[] received, byte[] expected)
        {
            return received.Length >= expected.Length && received.Take(expected.Length).SequenceEqual(expected);
        }

        [Fact]
        public void TheCardholdersFacePassesAtItsSixthFeatureAndTheWeakestFeatureIsKeptForUpload()
        {
            // Six stored templates, faces 1 to 5 and then face 42, so the shown face 42 matches
            // only the sixth.
            byte[] face = Harness.Template(Harness.Face(42));
            new LocalDataAccessDAL().saveFacePicture("C100", "T100", "Amy", DateTime.Now, null,
                Enumerable.Range(1, 5).Select(i => Harness.Template(Harness.Face(i))).Concat(new[] { face }).ToList());
            start(true);
            Harness.ShowCamera(m_sCamera, Harness.Face(42));
            putCard("COM7", "C100");

            LocalRecognitionLogModel log = waitForLog("人臉驗證成功");
            Assert.Equal("T100", log.empNo);
            Assert.True(log.result);
            Assert.True(Harness.WaitFor(() => Encoding.ASCII.GetString(m_esdEnter.Received) == "C100\r\n"), "the card reaches the ESD");
            Assert.True(Harness.WaitFor(() => startsWith(m_led.Received, s_LEDOpen)), "the LED is switched on: " + BitConverter.ToString(m_led.Received) + " port=" + DDSUserSettings.Default.LEDPort + " dev=" + m_led.Port + " door=" + BitConverter.ToString(m_door.Received));
            Assert.True(Harness.WaitFor(() => m_door.Received.SequenceEqual(s_LEDOpen)), "the door's relay is switched on");
            // Exactly one face-feature record is waiting. It holds face 42's template, aimed at a
            // position in 1 to 5.
            Assert.True(Harness.WaitFor(() => new LocalDataAccessDAL().getFaceFeatureRecords().Count == 1));
            LocalFaceFeatureModel update = new LocalDataAccessDAL().getFaceFeatureRecords().Single();
            Assert.InRange(int.Parse(update.position), 1, 5);
            Assert.Equal(face, update.faceFeature);
        }

        [Fact]
        public void AFaceMatchedOnALaterFrameReplacesTheWeakestFeatureAndTheNextCardIsMeasuredAfresh()
        {
            byte[] face = Harness.Template(Harness.Face(42));
            new LocalDataAccessDAL().saveFacePicture("C100", "T100", "Amy", DateTime.Now, null,
                Enumerable.Range(1, 5).Select(i => Harness.Template(Harness.Face(i))).Concat(new[] { face }).ToList());
            start(true);
            // Face 7 matches none of the six templates, so the first frames fail. m_FrameTimes
            // counts them, and once it reaches 1 the camera switches to face 42 while the card is
            // still being checked.
            Harness.ShowCamera(m_sCamera, Harness.Face(7));
            putCard("COM7", "C100");
            Assert.True(Harness.WaitFor(() => (int)Harness.Field(m_form, "m_FrameTimes") >= 1), "a first frame fails");
            Harness.ShowCamera(m_sCamera, Harness.Face(42));

            waitForLog("人臉驗證成功");
            Assert.True(Harness.WaitFor(() => new LocalDataAccessDAL().getFaceFeatureRecords().Count == 1));
            LocalFaceFeatureModel update = new LocalDataAccessDAL().getFaceFeatureRecords().Single();
            Assert.InRange(int.Parse(update.position), 1, 5);
            Assert.Equal(face, update.faceFeature);

            // The clear timer empties lbEmpNo after the pass, and only then does a second swipe of
            // C100 with face 7 start a new check.
            Assert.True(Harness.WaitFor(() => ((Label)Harness.Field(m_form, "lbEmpNo")).Text == ""), "cleared");
            Harness.ShowCamera(m_sCamera, Harness.Face(7));
            putCard("COM7", "C100");
            LocalRecognitionLogModel log = waitForLog("人臉驗證失敗");
            // The failed attempt's logged best similarity is below the threshold, so the face 42
            // match from the first swipe was not carried into it.
            Assert.True(float.Parse(log.maxSimilarity) < DDSUserSettings.Default.FDRThrehold, "the failed card's own best similarity: " + log.maxSimilarity);
        }

        [Fact]
        public void AnotherFaceFailsOnceTheFramesRunOut()
        {
            // Two templates, faces 42 and 43, while the camera shows face 7.
            new LocalDataAccessDAL().saveFacePicture("C100", "T100", "Amy", DateTime.Now, null, new[] { Harness.Template(Harness.Face(42)), Harness.Template(Harness.Face(43)) }.ToList());
            start(true);
            Harness.ShowCamera(m_sCamera, Harness.Face(7));
            putCard("COM7", "C100");

            LocalRecognitionLogModel log = waitForLog("人臉驗證失敗");
            Assert.False(log.result);
            // The failure sends nothing to the entry ESD or to the door.
            Assert.Empty(m_esdEnter.Received);
            Assert.Empty(m_door.Received);
        }

        [Fact]
        public void WithoutAFaceForFiftyFramesTheScreenIsCleared()
        {
            new LocalDataAccessDAL().saveFacePicture("C100", "T100", "Amy", DateTime.Now, null, new[] { Harness.Template(Harness.Face(42)) }.ToList());
            start(true);
            // The camera keeps the blank frame that start put there. The card shows T100, and
            // then, with no face found, the screen clears without any recognition log.
            putCard("COM7", "C100");
            Assert.True(Harness.WaitFor(() => ((Label)Harness.Field(m_form, "lbEmpNo")).Text == "T100"), "shown");
            Assert.True(Harness.WaitFor(() => ((Label)Harness.Field(m_form, "lbEmpNo")).Text == ""), "cleared");
            Assert.Empty(new LocalDataAccessDAL().getRecognitionLogRecords());
        }

        [Fact]
        public void AWhiteListedCardPassesAsVip()
        {
            // V001 has no face data and no employee row, so only the white list can let it
            // through.
            new LocalDataAccessDAL().saveWhiteList(1, "V001", "v001", DateTime.Now, true);
            start(false);
            putCard("COM7", "V001");

            Assert.Equal("V001", waitForLog("白名單通過進入").cardNo);
            Assert.True(Harness.WaitFor(() => Encoding.ASCII.GetString(m_esdEnter.Received) == "V001\r\n"));
        }

        [Fact]
        public void WithFaceRecognitionOffTheCardAlonePassesAndTheRemoteCardNumberIsCorrected()
        {
            // With recognition off, the card decides alone. Dispose sets the flag back to 1 for
            // later tests.
            DDSUserSettings.Default.IsFDREnabled = 0;
            // The local face record carries OLD1 for T100 and the remote face_picture row is
            // changed to OLD1 as well. Only the remote card table still ties T100 to C100.
            new LocalDataAccessDAL().saveFacePicture("OLD1", "T100", "Amy", DateTime.Now, null, new[] { Harness.Template(Harness.Face(42)) }.ToList());
            Harness.Execute(Harness.Remote, "UPDATE face_picture SET card_id = :card WHERE empno = :emp", "card", "OLD1", "emp", "T100");
            start(false);
            putCard("COM7", "C100");

            Assert.Equal("T100", waitForLog("刷卡模式").empNo);
            // The remote face_picture row must end up with the swiped card C100. Both sides of ==
            // are strings, so this compares text, not references.
            Assert.True(Harness.WaitFor(() => (string)Harness.Query(Harness.Remote, "SELECT card_id FROM face_picture WHERE empno = :emp", "emp", "T100").Rows[0][0] == "C100"));
        }

        [Fact]
        public void AnExitCardReachesTheExitEsd()
        {
            // C100 on the exit reader COM8 must reach only the exit ESD.
            start(false);
            putCard("COM8", "C100");

            Assert.True(Harness.WaitFor(() => Encoding.ASCII.GetString(m_esdExit.Received) == "C100\r\n"));
            Assert.Empty(m_esdEnter.Received);
        }

        [Fact]
        public void AQrCodeInTheCameraFrameIsDecoded()
        {
            start(true);
            // A 200 by 200 QR code image replaces the blank frame. Decoding it must put an image
            // into pbFaceCapture and switch the LED on.
            BarcodeWriter writer = new BarcodeWriter { Format = BarcodeFormat.QR_CODE, Options = { Width = 200, Height = 200 } };
            Harness.ShowCamera(m_sCamera, writer.Write("https://kiosk.example/entry?card=C100"));

            Assert.True(Harness.WaitFor(() => ((PictureBox)Harness.Field(m_form, "pbFaceCapture")).Image != null), "decoded");
            Assert.True(Harness.WaitFor(() => startsWith(m_led.Received, s_LEDOpen)), "the LED is switched on");
        }

        public void Dispose()
        {
            // as FDRForm_VisibleChanged does when the form hides
            if (m_form != null) m_form.Invoke(new Action(() =>
            {
                // This is the same delegate that start added, so this line removes it. When
                // bCamera was false nothing was added, and the removal does nothing.
                Application.Idle -= idleHandler();
                m_keepAlive.Stop();
                // Stopping a timer that was never started has no effect, so all three are stopped
                // whatever the test did.
                foreach (string sTimer in new[] { "tmrCardReader", "tmrFREnable", "tmrClear" })
                    ((System.Windows.Forms.Timer)Harness.Field(m_form, sTimer)).Stop();
                m_form.Dispose();
            }));
            Thread.Sleep(300);
            // The pseudo-terminals are closed only after the form and its timers are gone from the
            // UI thread.
            foreach (SerialDevice device in new[] { m_led, m_door, m_esdEnter, m_esdExit }) device.Dispose();
            DDSUserSettings.Default.IsFDREnabled = 1;
        }
    }
}
