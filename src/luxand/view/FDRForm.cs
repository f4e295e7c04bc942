/*
 * Runs a card-and-face entry kiosk. A 500 ms timer starts a serial card-reader thread, and the
 * card number is looked up in local and remote data. Depending on settings, the card then passes
 * at once, as a whitelisted card or in swipe-only mode, or it opens a face check against the
 * employee's stored templates. While the form is visible, Application.Idle grabs camera frames on
 * the UI thread, tracks faces with FaceSDK, draws them and hands one single-face frame at a time
 * to a recognition worker thread. A QR decode also runs on its own thread. Shared flags
 * (m_IsFDRDone, m_IsFREnabled, the frame and failure counters and the static similarity extremes)
 * link the threads. Results reach the labels only through BeginInvoke or Invoke. A pass drives the
 * entry serial port and the door port, and tmrClear resets the screen after ClearAfterSec seconds.
 */
using Luxand;
using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using ZXing;
using System.Threading;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.ServiceModel;
using vs.com.dalbero.gardenor.fdr.luxand.controller;
using vs.com.dalbero.gardenor.fdr.util;
using vs.com.dalbero.gardenor.fdr.luxand.model;
using vs.com.dalbero.gardenor.fdr.config;
using vs.com.dalbero.gardenor.fdr.luxand.view;
using vs.com.dalbero.quabenex.telrerel.dci.ped.itf;
using vs.com.dalbero.gardenor.helper;
using vs.com.dalbero.gardenor.fdr.auto_update.controller;
using System.Net.NetworkInformation;
using System.Media;
using System.IO.Ports;
using System.Linq;
using System.Text;
namespace vs.com.dalbero.gardenor.fdr.luxand.view
{
    public partial class FDRForm : Form
    {
        /// <summary>
        /// Length of the worker arrays, so at most this many recognition threads are alive at once.
        /// It also scales the failure threshold: 1 * (4 + 1) = 5 failed feature comparisons.
        /// </summary>
        private static readonly int sr_FRThreadCount = 1;
        /// <summary>
        /// Number of recognition rounds per attempt. Application_Idle stops dispatching once
        /// m_FrameTimes reaches it, and the worker gives up after it.
        /// </summary>
        private static readonly int sr_MaxFrameTimes = 4;
        /// <summary>
        /// Consecutive face-free frames allowed while an attempt is open; reaching 50 drops the
        /// attempt and clears the display.
        /// </summary>
        private static readonly int sr_MaxMissingRetryFRTimes = 50;
        /// <summary>
        /// Best and worst similarity seen in the current attempt, reset in RFIDfire. The starting
        /// values 0 and 1 let the first comparison replace both.
        /// </summary>
        private static float s_MaxLocalSimilarity = 0.0f;
        private static float s_MinLocalSimilarity = 1.0f;
        /// <summary>
        /// Positions in m_fmLast.faceFeatures of the current best and worst match; -1 until a
        /// comparison has run.
        /// </summary>
        private static int s_SimilarityGlobalMaxIndex = -1, s_SimilarityGlobalMinIndex = -1;
        private string m_sFDStartTime, m_sFDEndTime, m_FDEndTime,m_sFRStartTime, m_sFREndTime, m_sCameraName;
        /// <summary>
        /// FaceSDK tracker and camera handles, created when the form is shown and released when it
        /// is hidden.
        /// </summary>
        private int m_FSDKTracker = 0, m_FSDKCameraHandle = 0;

        private Thread m_thdCardReader = null;
        private DateTime m_dtFDStart;
        private DateTime m_dtFRStart;
        private string m_sUserCardNo;
        /// <summary>
        /// Thread-start delegates and threads share a slot index; a slot is reused once its thread
        /// is no longer alive.
        /// </summary>
        private ThreadStart[] m_atsFR = new ThreadStart[sr_FRThreadCount];
        private Thread[] m_athdFR = new Thread[sr_FRThreadCount];
        private int m_MissingFaceTimes = 0;
        /// <summary>
        /// True only while a camera opened in VisibleChanged is in use, so hiding frees the tracker
        /// and camera only if showing created them.
        /// </summary>
        private volatile bool m_IsFaceDetectionEnabled = false;
        /// <summary>
        /// Played on a failed or empty attempt; stopped whenever exactly one face is seen.
        /// </summary>
        private SoundPlayer m_spAlert = new SoundPlayer(Application.StartupPath + "/conf/FaceDetectionRecognition/alert1.wav");
        private int m_IFrameCount = 0;
        private string m_RFIDStartTime;
        private string m_RFIDEndTime;
        private string m_sTempEmpName;
        /// <summary>
        /// Last similarity per stored feature position, written by the worker at the feature's list
        /// index.
        /// </summary>
        private float[] m_afSimilarity = new float[10];

        /// <summary>
        /// 0 or 1, swapped with Interlocked so that only one QR decode runs at a time.
        /// </summary>
        private volatile int m_IsQRCodeDecoding = 0;
        private Thread m_thdQRcode;

        /// <summary>
        /// The local IP address, read once at construction and written as the kiosk number into
        /// every log entry.
        /// </summary>
        private string m_KioskNo = NetworkHelper.GetLocalIPAddress();
        private LocalDataAccessDAL m_ldad = null;
        private RemoteDataAccessDAL m_rdadal = null;
        /// <summary>
        /// Set by tmrFREnable every 200 ms and cleared when a worker is dispatched. This limits
        /// dispatches to at most one per tick.
        /// </summary>
        private volatile bool m_IsFREnabled = false;
        /// <summary>
        /// Feature comparisons below the threshold in the current attempt; reset in RFIDfire.
        /// </summary>
        private int m_FrameMatchFeatureFailedTimes = 0;
        /// <summary>
        /// Recognition rounds finished in this attempt. While it is 0, Application_Idle keeps
        /// re-stamping the detection start time.
        /// </summary>
        private int m_FrameTimes = 0;
        /// <summary>
        /// True when no face attempt is open. RFIDfire sets it false for a carded employee, and a
        /// pass, a failure or the missing-face timeout sets it true.
        /// </summary>
        private bool m_IsFDRDone = true;
        /// <summary>
        /// Face model of the last carded employee, loaded in beforeFDR; null means no stored face
        /// data.
        /// </summary>
        private FaceModel m_fmLast = null;

        /// <summary>
        /// Delegate types used with BeginInvoke so that worker threads update controls on the UI
        /// thread.
        /// </summary>
        private delegate void PassFRExam();
        private delegate void ReadUserInfo(string cardNo, string empNo, string EmpName);
        private delegate void RefreshResultShow(string sMsg, Color colMsg);
        private delegate void RefreshServerUserInfo(string cardNo, string empNo);
        private delegate void RefreshUserInfoShow(string CardNO, string EmpNo, string EmpName);

        /// <summary>
        /// The data-access objects are created after InitializeComponent, and getVersion appends
        /// the local version to the caption.
        /// </summary>
        public FDRForm()
        {
            InitializeComponent();
            m_rdadal = new RemoteDataAccessDAL();
            m_ldad = new LocalDataAccessDAL();
            getVersion();
        }

        /// <summary>
        /// 获取本地配置文件Version
        /// </summary>

        private void getVersion()
        {
            // Appends the version from the local auto-update model to the caption, separated by a
            // space.
            this.Text = this.Text+" "+AutoUpdateBLL.getLocalAutoUpdateModel().version;
        }

        private void FDRForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is cancelled and the form only hidden, so the instance survives and
            // VisibleChanged does the camera teardown. The step code sends the menu back to
            // configuration.
            e.Cancel = true;
            EntryMenu.s_STEP_CODE = EntryMenu.STEP_CODE.FDRCONFIG;
            this.Hide();
        }

        private void FDRForm_VisibleChanged(object sender, EventArgs e)
        {
            // Showing starts card polling and, when face checking is on, the camera, the tracker
            // and the frame loop. Hiding reverses each step.
            if (this.Visible)   // 顯示人臉攝影裝置畫面
            {
                // In the 超高頻 card mode the polling timer is left stopped; otherwise the reader is
                // polled every 500 ms.
                if (Properties.DDSUserSettings.Default.CardFreqMode=="超高頻")
                {
                }
                else
                {
                    tmrCardReader.Start();
                }

                if (Properties.DDSUserSettings.Default.IsFDREnabled==1)
                {
                    // Capturing is initialized again here because the hide branch finalizes it.
                    FSDKCam.InitializeCapturing();  // 隱藏時已結束擷取
                    if (FSDK.FSDKE_OK != FSDKCam.OpenVideoCamera(ref m_sCameraName, ref m_FSDKCameraHandle))
                    {
                        MessageBox.Show("抓取相機失敗, 將關閉應用程式", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // Environment.Exit ends the process at once, without running the form's
                        // closing handlers.
                        Environment.Exit(0);
                    }
                    m_IsFaceDetectionEnabled = true;
                    FSDK.CreateTracker(ref m_FSDKTracker);
                    int err = 0; // set realtime face detection parameters
                    FSDK.SetTrackerMultipleParameters(m_FSDKTracker, "HandleArbitraryRotations=false; " +
                        "DetermineFaceRotationAngle=false; " +
                        "InternalResizeWidth=100; " +
                        "FaceDetectionThreshold=5;", ref err);
                    // The frame loop runs on the UI thread each time the message queue goes idle.
                    Application.Idle += new EventHandler(Application_Idle);
                }
            } else  // 隱藏人臉攝影裝置畫面
            {
                // The configuration form is shown again before the camera is torn down.
                FDRConfigForm.s_FDRConfigForm.Show();
                if (m_thdQRcode != null && m_thdQRcode.IsAlive)
                {
                    m_thdQRcode.Abort();
                    m_thdQRcode = null;
                }
                // Removing with a new delegate instance works because delegate equality compares
                // target and method.
                Application.Idle -= new EventHandler(Application_Idle);
                if (m_IsFaceDetectionEnabled)   // 只釋放顯示時開啟的相機
                {
                    m_IsFaceDetectionEnabled = false;
                    FSDK.FreeTracker(m_FSDKTracker);
                    if (FSDK.FSDKE_OK != FSDKCam.CloseVideoCamera(m_FSDKCameraHandle))
                    {
                        MessageBox.Show("關閉相機失敗, 將關閉應用程式", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Environment.Exit(0);
                    }
                }
                // Finalized even when no camera was opened, matching the InitializeCapturing done
                // in Load.
                FSDKCam.FinalizeCapturing();  // finalize capturing after closing all cameras
                if (tmrCardReader != null) tmrCardReader.Stop();
                if (tmrFREnable != null) tmrFREnable.Stop();
                if (tmrClear != null) tmrClear.Stop();
            }
        }

        /// <summary>
        /// This attribute lets the .NET Framework deliver corrupted-state exceptions raised by
        /// native SDK calls to managed handlers.
        /// </summary>
        [HandleProcessCorruptedStateExceptions, System.Security.SecurityCritical]
        private void Application_Idle(object sender, EventArgs e)
        {
            int imageHandle = 0;
            // A failed grab skips the frame; the next idle event tries again.
            if (FSDK.FSDKE_OK != FSDKCam.GrabFrame(m_FSDKCameraHandle, ref imageHandle)) return;  // grab frame normally
            // While no round has finished, each frame re-stamps the detection start time.
            if (m_FrameTimes == 0)
            {
                m_sFDStartTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff");
            }
            FSDK.CImage fsdkci;
            try
            {
                fsdkci = new FSDK.CImage(imageHandle);  // wrap the image handle
            }
            catch (Exception ex)
            {
                // If the handle cannot be wrapped, the frame is dropped.
                return;
            }
            // The grabbed image is disposed after Resize returns a new 0.6-scale copy; for
            // example, 640x480 becomes 384x288.
            using (FSDK.CImage fsdkciGrabbed = fsdkci)
                fsdkci = fsdkciGrabbed.Resize(0.6);
            Bitmap bitmap = (Bitmap)fsdkci.ToCLRImage(); // get the bitmap of the grabbed frame
            // A new decode starts only after the previous one has finished. It works on its own
            // clone, because the bitmap is drawn on and displayed here.
            if (m_thdQRcode == null || !m_thdQRcode.IsAlive)
            {
                Image imgQRCode = (Image)bitmap.Clone();
                m_thdQRcode = new Thread(() => decodeQRCode(imgQRCode));
                m_thdQRcode.Start();
            }
            long faceCount = 0;
            FSDK.FeedFrame(m_FSDKTracker, 0, fsdkci.ImageHandle, ref faceCount, out long[] IDs, sizeof(long));
            // The ID array is cut to faceCount so the drawing loop and the IDs.Length checks see
            // only detected faces.
            Array.Resize(ref IDs, (int)faceCount);
            // Draw the frame and rectangles over detected faces
            Graphics gra = Graphics.FromImage(bitmap);
            for (int i = 0; i < IDs.Length; i++)
            {
                FSDK.TFacePosition facePosition = new FSDK.TFacePosition();
                FSDK.GetTrackerFacePosition(m_FSDKTracker, 0, IDs[i], ref facePosition);
                // A square 1.2 face-widths wide, centred on xc and starting half a width above yc.
                // For example, xc 200, yc 150, w 100 gives left 140, top 100, size 120.
                int left = facePosition.xc - (int)(facePosition.w * 0.6);
                int top = facePosition.yc - (int)(facePosition.w * 0.5);
                int size = (int)(facePosition.w * 1.2);
                using (Pen pen = new Pen(Color.Green, 10))
                    gra.DrawRectangle(pen, left, top, size, size);
                if (m_FrameTimes == 0)
                {
                    m_sFDEndTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff");
                }
                // A face is visible but no employee number is shown, so the status asks for a
                // badge.
                if (lbEmpNo.Text == "")
                {
                    this.BeginInvoke(new RefreshResultShow(changeRFStatus), new object[] { "未讀到廠牌", Color.Red });
                }
            }
            gra.Dispose();
            // display the frame
            if (m_IsFDRDone)
            {
                pbCameraView.Image = bitmap;
                GC.Collect();
            }
            else
            {
                pbCameraView.Image = bitmap;
                if (m_IsFREnabled)
                {
                    // Only exactly one face dispatches. Zero faces counts toward the missing
                    // limit, and two or more faces does neither.
                    if (IDs.Length == 1) // if a face is detected, we send it to identification
                    {
                        m_spAlert.Stop();
                        m_MissingFaceTimes = 0;
                        // Dispatching stops once four rounds are done; after that the attempt is
                        // ended by the worker or by the missing-face timeout.
                        if (m_FrameTimes < sr_MaxFrameTimes)
                        {
                            for (int i = 0; i < m_athdFR.Length; i++)
                            {
                                if (m_athdFR[i] == null || !m_athdFR[i].IsAlive)
                                {
                                    // Eyes and template are computed here on the UI thread; the
                                    // worker receives the finished template.
                                    FSDK.TPoint[] eyes = fsdkci.DetectEyes();
                                    byte[] faceTemplateUsingEyes = fsdkci.GetFaceTemplateUsingEyes(ref eyes);
                                    m_atsFR[i] = () => recognizeFace(fsdkci, bitmap, faceTemplateUsingEyes);
                                    m_athdFR[i] = new Thread(m_atsFR[i]);
                                    m_athdFR[i].Name = DateTime.Now.ToString("yyyyMMddhhmmssfff");
                                    m_athdFR[i].Start();
                                    // Cleared so the next dispatch waits for the next tmrFREnable
                                    // tick.
                                    m_IsFREnabled = false;
                                    break;
                                }
                            }
                        }
                        this.BeginInvoke(new RefreshResultShow(changeRFStatus), new object[] { "辨識中...", Color.Blue });
                    }else if (IDs.Length == 0)
                    {
                        // After 50 consecutive face-free frames, RFIDfire with all nulls takes its
                        // clear branch.
                        if (++m_MissingFaceTimes == sr_MaxMissingRetryFRTimes)
                        {
                            m_MissingFaceTimes = 0;
                            m_IsFREnabled = false;
                            m_IsFDRDone = true;
                            RFIDfire(null, null, null);
                        }
                    }
                }
                GC.Collect();
            }
            fsdkci.Dispose();
        }

        [HandleProcessCorruptedStateExceptions, System.Security.SecurityCritical]
        private void recognizeFace(FSDK.CImage fsdkci, Image bitmap, byte[] faceTemplateUsingEyes)
        {
            if (checkCardInput())
            {
                if (m_fmLast != null)
                {
                    m_sFRStartTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff");
                    this.BeginInvoke(new Action(() => { this.pbFaceCapture.Image = null; }));
                    float similarityThreshold = Properties.DDSUserSettings.Default.FDRThrehold;  // 越高越準會卡門
                    foreach (byte[] faceFeature in m_fmLast.faceFeatures)
                    {
                        // IndexOf finds the first element with this reference. The position
                        // indexes m_afSimilarity and names the feature saved for update.
                        int iIndexCount = m_fmLast.faceFeatures.IndexOf(faceFeature);
                        float fSimilarity = 0.0f;
                        byte[] faceFeatureMatch = faceFeature;
                        FSDK.MatchFaces(ref faceTemplateUsingEyes, ref faceFeatureMatch, ref fSimilarity);

                        m_afSimilarity[iIndexCount] = fSimilarity;
                        // Queues a DoEvents call on the UI thread.
                        this.BeginInvoke(new MethodInvoker(Application.DoEvents));

                        //增量训练
                        if (fSimilarity > s_MaxLocalSimilarity)                        //  max
                        {
                            s_MaxLocalSimilarity = fSimilarity;
                            s_SimilarityGlobalMaxIndex = iIndexCount;
                        }
                        if (fSimilarity < s_MinLocalSimilarity)                        //  min
                        {
                            s_MinLocalSimilarity = fSimilarity;
                            s_SimilarityGlobalMinIndex = iIndexCount;
                        }
                        if (fSimilarity >= similarityThreshold && !m_IsFDRDone)
                        {
                            // Receives the running maximum, which already includes this passing
                            // similarity.
                            userCorrected(bitmap, s_MaxLocalSimilarity);
                            m_IsFREnabled = false;
                            m_IsFDRDone = true;
                            // The current template replaces the worst-matching feature only when
                            // the extremes sit at different positions and lie on opposite sides of
                            // 0.5. It is saved with a 1-based number: scores 0.3 and 0.8 at
                            // positions 0 and 1 with threshold 0.7 save feature "1".
                            if (s_SimilarityGlobalMaxIndex != s_SimilarityGlobalMinIndex
                                 && s_MinLocalSimilarity < 0.5
                                 && s_MaxLocalSimilarity > 0.5)
                            {
                                m_ldad.SaveFeatureToUpdate((s_SimilarityGlobalMinIndex + 1).ToString(), faceTemplateUsingEyes, m_fmLast.empNo);
                            }
                            break;
                        }
                        else
                        {
                            m_FrameMatchFeatureFailedTimes++;
                        }
                    }

                    if (!m_IsFDRDone)
                    {
                        m_FrameTimes++;
                        // Failure needs four rounds and at least five failed comparisons. With two
                        // stored features, each failed round adds 2, so the fourth round reaches 8
                        // and fails.
                        if (m_FrameTimes >= sr_MaxFrameTimes
                            && m_FrameMatchFeatureFailedTimes >= sr_FRThreadCount * (sr_MaxFrameTimes + 1)
                            && !m_IsFDRDone
                            )
                        {
                            m_IsFDRDone = true;
                            this.BeginInvoke(new RefreshResultShow(changeRFStatus), new object[] { "未通過", Color.Red });
                            // Logged with pass flag "0". The maximum similarity has its own field;
                            // the minimum and the card, round-start and end times are joined with
                            // semicolons.
                            m_ldad.SaveLog(m_KioskNo, readLabel(lbEmpNo), readLabel(lbCardID), readLabel(lbEmpName), "0", "", "人臉驗證失敗", s_MaxLocalSimilarity.ToString(), s_MinLocalSimilarity.ToString() + ";" + m_dtFDStart.ToString("yyyy/MM/dd HH:mm:ss.fff") + ";" + m_dtFRStart.ToString("yyyy/MM/dd HH:mm:ss.fff") + ";" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff"));
                            this.BeginInvoke(new Action(() => { tmrFREnable.Stop(); }));  // 人臉核對失敗
                            m_sFREndTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff");

                            double dtDiffms = DateDiff(m_sFDStartTime,m_sFREndTime);

                            m_spAlert.Play();
                            this.BeginInvoke(new Action(clearDataAfterFR));
                        }
                    }
                }
                else  // no face data in local data..
                {
                    // The employee has a card but no stored face; after four rounds the attempt
                    // ends with a no-data message.
                    m_FrameTimes++;
                    if (m_FrameTimes >= sr_MaxFrameTimes && !m_IsFDRDone)
                    {
                        m_IsFDRDone = true;
                        this.BeginInvoke(new RefreshResultShow(changeRFStatus), new object[] { "沒有資料(", Color.Red });
                        m_spAlert.Play();
                        this.BeginInvoke(new Action(clearDataAfterFR));
                    }
                }
            }
            else  // no card input...
            {
                // No card labels are filled: after four rounds the attempt ends and the shown name
                // and number are displayed in purple.
                m_FrameTimes++;
                if (m_FrameTimes >= sr_MaxFrameTimes)
                {
                    m_IsFDRDone = true;
                    this.BeginInvoke(new RefreshResultShow(changeRFStatus), new object[] { readLabel(lbEmpName)+"---"+readLabel(lbEmpNo), Color.Purple});
                    m_sFREndTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff");
                    m_spAlert.Play();
                }
            }
        }

        private void userCorrected(Image userimage, float similarityHigh)
        {
            // Logs pass flag "1" with the maximum similarity, then queues the gate opening before
            // the green status and the timer stop.
            m_IsFDRDone = true;
            m_ldad.SaveLog(m_KioskNo, readLabel(lbEmpNo), readLabel(lbCardID), readLabel(lbEmpName), "1", "", "人臉驗證成功", similarityHigh.ToString(),  ";" + m_dtFDStart.ToString("yyyy/MM/dd HH:mm:ss.fff") + ";" + m_dtFRStart.ToString("yyyy/MM/dd HH:mm:ss.fff") + ";" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff"));
            this.BeginInvoke(new PassFRExam(passToCheck));
            this.BeginInvoke(new RefreshResultShow(changeRFStatus), new object[] { "驗證通過", Color.Green });
            this.BeginInvoke(new Action(() => { tmrFREnable.Stop(); }));
            m_sFREndTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff");
            double dtDiffms = DateDiff(m_sFRStartTime, m_sFREndTime);
        }

        double DateDiff(string sStartTime, string sEndTime)
        {
            // Returns milliseconds between two parsable time strings, or 0 if either fails to
            // parse. For example, 10:00:00.000 to 10:00:01.250 gives 1250.
            if (DateTime.TryParse(sStartTime, out DateTime dtStartTime) && DateTime.TryParse(sEndTime, out DateTime dtEndTime))
            {
                return (dtEndTime - dtStartTime).TotalMilliseconds;
            }
            else
                return 0.0;
        }
        /// <summary>
        /// 检查卡号是空或不为空
        /// </summary>
        /// <returns></returns>

        private bool checkCardInput()
        {
            // True when either label has text; after clearinput both are empty and this returns
            // false.
            if (readLabel(lbEmpName) == "" && readLabel(lbEmpNo) == "")
            {
                return false;
            }
            else
             return true;
        }

        /// <summary>
        /// 在UI線程讀取標籤文字(辨識線程用)
        /// </summary>
        private string readLabel(Label lb)
        {
            // Invoke blocks the worker until the UI thread returns the text.
            return (string)this.Invoke(new Func<string>(() => lb.Text));
        }

        private void decodeQRCode(Image image)
        {
            // Exchange returns the previous value, so a nonzero result means another decode is
            // running.
            if (0 != Interlocked.Exchange(ref m_IsQRCodeDecoding, 1)) return;
            try
            {
                BarcodeReader reader = new BarcodeReader();
                Result result = reader.Decode((Bitmap)image);
                // On no result, finally still resets the flag.
                if (result == null) return;
                string sRawQRCode = result.Text;
                Console.WriteLine("sRawQRCode = {0}", sRawQRCode);
                // A '?' after the first character lights the LED. Text after the first '=' is
                // taken, so "a?id=XYZ" gives startIndex 5 and "XYZ".
                if (sRawQRCode.LastIndexOf('?') > 0)
                {
                    openLEDandWakeUpMonitor();
                    int startIndex = sRawQRCode.IndexOf('=') + 1;
                    string sEncryptCardNo = result.Text.Substring(startIndex, sRawQRCode.Length - startIndex);
                }
                // Every decoded image is shown in the capture box.
                this.BeginInvoke(new Action(() =>
                    {
                        pbFaceCapture.Image = image;
                        GC.Collect();
                    }));
            }
            finally
            {
                GC.Collect();
                Interlocked.Exchange(ref m_IsQRCodeDecoding, 0);
            }
        }

        private void FDRForm_Load(object sender, EventArgs e)
        {
            // The SDK key is decrypted before activation; failure shows the wizard hint and
            // requests exit.
            if (FSDK.FSDKE_OK != FSDK.ActivateLibrary(CryptionHelper.Decrypt(ConstData.FaceSDKKey)))
            {
                MessageBox.Show("Please run the License Key Wizard (Start - Luxand - FaceSDK - License Key Wizard)", "Error activating FaceSDK", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }
            FSDK.InitializeLibrary();
            FSDKCam.InitializeCapturing();

            // get cameras list
            FSDKCam.GetCameraList(out string[] cameraList, out int count);
            // With face checking on, no camera ends the process; otherwise the first camera listed
            // is used.
            if (Properties.DDSUserSettings.Default.IsFDREnabled==1)
            {
                if (count == 0)
                {
                    MessageBox.Show("抓取相機失敗將關閉應用程式", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Environment.Exit(0);
                }
                m_sCameraName = cameraList[0];
                // get video formats list for the 1st camera
                FSDKCam.GetVideoFormatList(ref m_sCameraName, out FSDKCam.VideoFormatInfo[] formatList, out count);
            }
            //-----------------------------------
            Rectangle primaryScreen = Screen.PrimaryScreen.WorkingArea;
            // Centres the title over the primary screen's working width and moves the camera view
            // to the top left.
            lbTitleMsg.Location = new Point(primaryScreen.Width / 2 - lbTitleMsg.Width / 2, 9);
            pbCameraView.BorderStyle = BorderStyle.None;
            pbCameraView.Location = new Point(20, 0);
            // Seconds to milliseconds: a setting of 5 gives 5000.
            tmrClear.Interval = Properties.DDSUserSettings.Default.ClearAfterSec*1000;
            tmrClear.Tick += new EventHandler(tmrClear_Tick);   
        }

        private void tmrFREnable_Tick(object sender, EventArgs e)
        {
            // Permits one more worker dispatch on the next single-face frame.
            m_IsFREnabled = true;
        }

        private void tmrCardReader_Tick(object sender, EventArgs e)
        {
            // A reader thread starts only after the previous one has finished, so reads never
            // overlap.
            if (m_thdCardReader == null || !m_thdCardReader.IsAlive)
            {
                m_thdCardReader = new Thread(new ThreadStart(readCMC100));
                m_thdCardReader.Start();
            }
        }

        [HandleProcessCorruptedStateExceptions, System.Security.SecurityCritical]
        private void readCMC100()
        {
            if (CMCCardReaderHelper.DEV_ReadEMPCard(true))
            {
                string sCardId = CMCCardReaderHelper.Result;
                DDSHelper.Log(DCILogLevel.LOG_DEBUG, string.Format("卡片感應> 卡號 = {0}", sCardId));
                DDSHelper.Log(DCILogLevel.LOG_DEBUG, string.Format("處理> 卡號 = {0}", sCardId));
                m_sUserCardNo = sCardId.Trim();
                m_dtFDStart = DateTime.Now;
                m_dtFRStart = DateTime.MinValue;
                openLEDandWakeUpMonitor();
                uint types = 0;
                // Offline, the raw card number goes to the entry port and no lookup is done.
                if (!Win32_NetHelper.InternetGetConnectedState(ref types, 0))
                {
                    this.BeginInvoke(new RefreshResultShow(changeRFStatus), new object[] { "傳輸流水號", Color.Blue });
                    sendToOpenESD(m_sUserCardNo);
                    return;
                }

                WhiteListModel fmCheckWhite = m_ldad.FindWhiteList(m_sUserCardNo, null);
                // Whitelisted cards skip the face check; the LED is turned off and the gate path
                // runs at once.
                if (fmCheckWhite != null && fmCheckWhite.flag)
                {
                    //内网端无人脸直接过
                    m_ldad.SaveLog(m_KioskNo, fmCheckWhite.cardno, fmCheckWhite.cardid, fmCheckWhite.cardno, "1", "", "白名單通過進入", "", "");
                    this.BeginInvoke(new RefreshResultShow(changeRFStatus), new object[] { "VIP驗證通過", Color.Green });
                    controlLED(false, Properties.DDSUserSettings.Default.LEDPort);
                    this.BeginInvoke(new PassFRExam(passToCheck));
                    return;
                }

                // The lookup array is used as [0] card number, [1] name and [2] employee number.
                string[] asEmpData = m_rdadal.FindEMPData(m_sUserCardNo);
                if (asEmpData != null)
                {
                    // With face checking off, the swipe is logged with flag "0" and the employee
                    // shown as passed.
                    if (Properties.DDSUserSettings.Default.IsFDREnabled != 1)
                    {
                        m_ldad.SaveLog(m_KioskNo, asEmpData[2], asEmpData[0], asEmpData[1], "0", "", "刷卡模式", "", "");
                        this.BeginInvoke(new RefreshUserInfoShow(showUserMessage), new object[] { asEmpData[0], asEmpData[2], asEmpData[1] });
                        this.BeginInvoke(new RefreshResultShow(changeRFStatus), new object[] { "員工刷卡通過", Color.Green });
                    }
                    else
                    {
                        // A null cardID makes RFIDfire open a face attempt for this employee
                        // number.
                        RFIDfire(null, asEmpData[2], asEmpData[1]);
                    }
                    //卡号正确，检查卡号
                    this.BeginInvoke(new RefreshServerUserInfo(checkServerEmpno), new object[] { asEmpData[0], asEmpData[2] });
                }
            }

            if (CMCCardReaderHelper.DEV_ReadEMPCard(false))
            {
                openLEDandWakeUpMonitor();
                m_sUserCardNo = CMCCardReaderHelper.Result;
                uint types = 0;
                // Offline, the raw card number goes to the exit port; online, only a card found
                // remotely is sent.
                if (!Win32_NetHelper.InternetGetConnectedState(ref types, 0))
                {
                    this.BeginInvoke(new RefreshResultShow(changeRFStatus), new object[] { "無網路", Color.Red });
                    sendToOpenExitESD(m_sUserCardNo);
                    return;
                }
                string[] asEmpData = m_rdadal.FindEMPData(m_sUserCardNo);
                if (asEmpData != null)
                {
                    sendToOpenExitESD(asEmpData[0]);
                }
            }
        }

        private void checkServerEmpno(string strCardNumRemote, string strEmpNo)
        {
            // When the stored card number differs ignoring case, the remote record is updated with
            // the remote card number.
            FaceModel faceModel = m_ldad.getFace(null, strEmpNo);
            if (faceModel!=null)
            {
                if (faceModel.cardNo.ToLower() != strCardNumRemote.ToLower())
                {
                    m_rdadal.updateFaceCardNum(strCardNumRemote, strEmpNo);
                }
            }
        }

        private void RFIDfire(string cardID, string empNo, string EmpName )
        {
            m_RFIDStartTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff");
            // A non-empty cardID only records times. An employee number opens a face attempt. All
            // empty clears the display.
            if (!string.IsNullOrEmpty(cardID))
            {
            }
            else if (!string.IsNullOrEmpty(empNo))
            {

                // These resets happen on the calling thread before beforeFDR and the timer start
                // are queued.
                m_IsFDRDone = false;
                m_FrameTimes = 0;
                m_FrameMatchFeatureFailedTimes = 0;
                s_MaxLocalSimilarity = 0.0f;
                s_MinLocalSimilarity = 1.0f;
                s_SimilarityGlobalMaxIndex = s_SimilarityGlobalMinIndex = -1;
                this.BeginInvoke(new ReadUserInfo(beforeFDR), new object[] { cardID, empNo, EmpName });
                this.BeginInvoke(new Action(() => { tmrFREnable.Start(); }));
            }
            else
            {
                this.BeginInvoke(new Action(() => { clearinput(); }));
            }
            m_RFIDEndTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff");

        }

        private void clearinput()
        {
            lbCardID.Text = "";
            lbEmpNo.Text = "";
            lbEmpName.Text = "";
            pbFaceCapture.Image = null;
            lbMsg.ForeColor = Color.Black;
            lbMsg.Text = "(message...)";
        }

        /// <summary>
        /// Runs on the UI thread and loads the face model synchronously. RFIDfire calls it only
        /// with a non-empty employee number, so the throw branch is not reached from there.
        /// </summary>
        private void beforeFDR(string cardNo, string empNo, string EmpName)
        {
            this.BeginInvoke(new RefreshResultShow(changeRFStatus), new object[] { "等待中", Color.Black });
            if (!String.IsNullOrEmpty(cardNo))
            {
            }
            else if (!String.IsNullOrEmpty(empNo))   // first msg is where we fire rfid with cardinfo
            {
                // The number and name are shown at once, then overwritten with the model's values
                // if a model is found.
                this.BeginInvoke(new RefreshUserInfoShow(showUserMessage), new object[] { null, empNo, EmpName });
                m_fmLast = m_ldad.getFace(null, empNo);
            }
            else
            {
                throw new ArgumentException("one of arguments of cardNo and empNo SHOULD not empty !");
            }
            if (m_fmLast == null)
            {
                this.BeginInvoke(new RefreshResultShow(changeRFStatus), new object[] { "沒有資料", Color.Red });
            }
            else  // face data retrieved from DB
            {
                this.BeginInvoke(new RefreshUserInfoShow(showUserMessage), new object[] { m_fmLast.cardNo, m_fmLast.empNo, m_fmLast.empName });
            }
        }

        private void showUserMessage(string CardNo, string EmpNo, string EmpName)
        {
            // Only non-empty values overwrite a label, so null keeps what is already shown.
            if (!String.IsNullOrEmpty(CardNo))   lbCardID.Text = CardNo;
            if (!String.IsNullOrEmpty(EmpNo))    lbEmpNo.Text = EmpNo;
            if (!String.IsNullOrEmpty(EmpName))  lbEmpName.Text = EmpName;
        }

        private void openLEDandWakeUpMonitor()
        {
            // The LED is turned on, then a key-down and a key-up event are sent.
            controlLED(true, Properties.DDSUserSettings.Default.LEDPort);
            NativeMethods.keybd_event(0xA2, 0, 0, IntPtr.Zero);
            NativeMethods.keybd_event(0xA2, 0, 2, IntPtr.Zero);
        }

        private void controlLED(bool isopen, string COMPORT)
        {
            string sCommand = isopen ? Properties.DDSUserSettings.Default.LEDOpenCommand : Properties.DDSUserSettings.Default.LEDCloseCommand;
            // Commands are space-separated hex bytes, so "0A FF" becomes {0x0A, 0xFF}.
            writeSerialPort(COMPORT, sCommand.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => Convert.ToByte(s, 16)).ToArray());
        }

        private void writeSerialPort(string sPortName, byte[] abData)
        {
            try
            {
                // The port is opened for each write with default settings and closed by using.
                // Errors are logged rather than thrown, so a missing port does not stop the pass
                // flow.
                using (SerialPort sp = new SerialPort(sPortName))
                {
                    sp.Open();
                    sp.Write(abData, 0, abData.Length);
                }
            }
            catch (Exception ex)
            {
                DDSHelper.Log(DCILogLevel.failure, string.Format("串口{0}寫入失敗：{1}", sPortName, ex.Message));
            }
        }

        private void changeRFStatus(string sMsg, Color colMsg)
        {
            uint types = 0;
            //网络没链接用单机方式
            if (!Win32_NetHelper.InternetGetConnectedState(ref types, 0))
            {
                lbMsg.ForeColor = Color.Green;
                lbMsg.Text = "無網路狀態";
            }
            else
            {
                lbMsg.ForeColor = colMsg;
                lbMsg.Text = sMsg;
            }
        }


        private void sendToOpenExitESD(string input)
        {
            // Both gate ports receive ASCII text ending in CRLF.
            writeSerialPort(Properties.DDSUserSettings.Default.ESDExitPort, Encoding.ASCII.GetBytes(input + "\r\n"));
        }

        private void sendToOpenESD(string input)
        {
            writeSerialPort(Properties.DDSUserSettings.Default.ESDEnterPort, Encoding.ASCII.GetBytes(input + "\r\n"));
        }

        private void passToCheck()
        {
            //full barrier control
            sendToOpenESD(m_sUserCardNo);

            //other control
            openDoor();
            clearDataAfterFR();
        }


        private void openDoor()
        {
            //control door/gate....
            controlLED(true, Properties.DDSUserSettings.Default.EnterDoorPort);
        }

        private void clearDataAfterFR()
        {
            // Remembers the shown name, so the tick clears only if nobody new has been displayed
            // meanwhile.
            m_sTempEmpName = lbEmpName.Text;
            tmrClear.Start();
        }

        private void tmrClear_Tick(object sender, EventArgs e)
        {
            // Single-shot: the timer stops after the first tick. If an attempt is still open,
            // nothing is cleared.
            if (m_IsFDRDone)
            {
                m_sUserCardNo = "";
                controlLED(false, Properties.DDSUserSettings.Default.LEDPort);

                if (lbEmpName.Text == m_sTempEmpName)
                {
                    RFIDfire(null, null, null);
                }
            }
            tmrClear.Stop();
        }
    }
}
