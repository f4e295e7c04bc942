/*
 * Gives the tests one shared platform and the helpers around it. Context loads the host program's
 * Spring context once and wires DDSHelper to it. Configuration, Execute, Query and ResetStores all
 * go through Context, so whichever of them runs first also moves the current directory to the
 * program's folder. WaitFor polls conditions that other threads make true, and Face, Blank,
 * ShowCamera and Template make frames and templates for the camera folders. OnUIThread and NewForm
 * run everything that touches controls on one background thread with a running message loop, and
 * SerialDevice gives each serial port a pseudo-terminal whose incoming bytes collect in a file.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Luxand;
using Spring.Context;
using vs.com.dalbero.evdalor.telrerel.dci.ped.itf;
using vs.com.dalbero.gardenor.fdr.util;
using vs.com.dalbero.quabenex.telrerel.dci.ped.itf;

namespace FDR.Tests
{
    /// <summary>The platform as the host program loads it, the stores and the devices of the tests.</summary>
    static class Harness
    {
        private static IApplicationContext s_context;

        public static IApplicationContext Context
        {
            get
            {
                if (s_context == null)
                {
                    // The current directory becomes the program's folder, so the relative conf
                    // path here and the relative FDR_Local.db in ResetStores resolve there.
                    Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
                    // s_context is assigned before the next line reads Configuration.
                    // Configuration goes back through Context, which finds s_context already set
                    // and does not load again.
                    s_context = DCIHost.Program.LoadContext(Path.Combine("conf", "DCIConfig.xml"));
                    DDSHelper.IDCIConfiguration = Configuration;
                    DDSHelper.IDCILog = (IDCILog)s_context["DCILog"];
                }
                return s_context;
            }
        }

        public static IDCIConfiguration Configuration
        {
            get { return (IDCIConfiguration)Context["DCIConfiguration"]; }
        }

        /// <summary>
        /// Environment variables can move the two server roots; without them the fixed folders are
        /// used.
        /// </summary>
        public static string FtpRoot { get { return Environment.GetEnvironmentVariable("FDR_FTP_ROOT") ?? "/srv/fdr-ftp"; } }
        public static string HttpRoot { get { return Environment.GetEnvironmentVariable("FDR_HTTP_ROOT") ?? "/srv/fdr-http"; } }

        public static string NewFolder()
        {
            // Every call gives a new GUID-named folder under the system temp folder's fdr-tests;
            // nothing here deletes it.
            string sFolder = Path.Combine(Path.GetTempPath(), "fdr-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sFolder);
            return sFolder;
        }

        private static IDCIDBAccess open(string sDBID, string sSql, object[] nameValues)
        {
            // The connection info is passed as a constructor argument, so the object is built with
            // it rather than from the definition's configured arguments.
            IDCIDBAccess db = (IDCIDBAccess)Context.GetObject("IDCIDBAccess", new object[] { Configuration.DBConnInfoMap[sDBID] });
            db.clearParameters();
            // nameValues alternates names and values, so ("emp", "T100", "t", DateTime.Now) gives
            // :emp as String and :t as DateTime. Types other than byte[], DateTime, int and bool
            // fall back to String, and an odd count throws at nameValues[i + 1].
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                object value = nameValues[i + 1];
                db.addParameter((string)nameValues[i], value is byte[] ? DbType.Binary : value is DateTime ? DbType.DateTime
                    : value is int ? DbType.Int32 : value is bool ? DbType.Boolean : DbType.String, value);
            }
            return db;
        }

        public static int Execute(string sDBID, string sSql, params object[] nameValues)
        {
            IDCIDBAccess db = open(sDBID, sSql, nameValues);
            // release runs in finally, so the connection is given back even when the statement
            // throws.
            try { return db.executeUpdate(sSql, null); }
            finally { db.release(); }
        }

        public static DataTable Query(string sDBID, string sSql, params object[] nameValues)
        {
            IDCIDBAccess db = open(sDBID, sSql, nameValues);
            // Only the first table of the result is returned.
            try { return db.executeQuery(sSql, null).Tables[0]; }
            finally { db.release(); }
        }

        /// <summary>
        /// Keys into Configuration.DBConnInfoMap.
        /// </summary>
        public const string Remote = "Default_Remote_MyTest";
        public const string Local = "Default_Local";

        /// <summary>A new local store and empty remote tables; EMPCARD_GG_RLSB keeps what the mirror file gives.</summary>
        public static void ResetStores()
        {
            // The call only forces Context to load, which also moves the current directory, so the
            // relative FDR_Local.db below is deleted from the program's folder.
            Context.ToString();
            File.Delete("FDR_Local.db");
            foreach (string sTable in new[] { "face_picture", "face_white_list", "face_recognize_log", "errorlog" })
                Execute(Remote, "DELETE FROM " + sTable);
            // Only card rows whose EMPNO starts with T, the ones the tests insert, are removed;
            // the rest of the table stays.
            Execute(Remote, "DELETE FROM EMPCARD_GG_RLSB WHERE EMPNO LIKE :made", "made", "T%");
        }

        public static bool WaitFor(Func<bool> condition, int iSeconds = 20)
        {
            Stopwatch sw = Stopwatch.StartNew();
            // Polls every 100 ms. After the time runs out the condition is checked once more, so
            // one that turns true at the very end still counts; the result is a bool and nothing
            // throws.
            while (sw.Elapsed.TotalSeconds < iSeconds)
            {
                if (condition()) return true;
                Thread.Sleep(100);
            }
            return condition();
        }

        /// <summary>A made-up face: a 16x16 pattern of grey blocks that the seed picks.</summary>
        public static Bitmap Face(int iSeed)
        {
            // A fixed seed gives the same image every time, so Face(42) here matches Face(42) made
            // for a template.
            Random random = new Random(iSeed);
            Bitmap bitmap = new Bitmap(160, 160);
            using (Graphics g = Graphics.FromImage(bitmap))
                for (int y = 0; y < 16; y++)
                    for (int x = 0; x < 16; x++)
                    {
                        // 16 by 16 blocks of 10 pixels fill the 160 by 160 bitmap, each block one
                        // random grey from 0 to 255.
                        int grey = random.Next(256);
                        using (Brush brush = new SolidBrush(Color.FromArgb(grey, grey, grey)))
                            g.FillRectangle(brush, x * 10, y * 10, 10, 10);
                    }
            return bitmap;
        }

        public static Bitmap Blank()
        {
            Bitmap bitmap = new Bitmap(160, 160);
            using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(Color.Gray);
            return bitmap;
        }

        /// <summary>The camera's folder now shows only this frame.</summary>
        public static void ShowCamera(string sFolder, Bitmap frame)
        {
            // Every older file is removed first, so the folder only ever holds the newest frame.
            foreach (string f in Directory.GetFiles(sFolder)) File.Delete(f);
            string sFrame = Path.Combine(sFolder, Guid.NewGuid().ToString("N"));
            frame.Save(sFrame, System.Drawing.Imaging.ImageFormat.Png);
            // The frame is written under a name without an extension and renamed afterwards, so
            // the .png name appears only once the file is complete.
            File.Move(sFrame, sFrame + ".png");
        }

        /// <summary>The template that the FaceSDK stand-in makes of a frame, as enrolment would store it.</summary>
        public static byte[] Template(Bitmap face)
        {
            string sFolder = NewFolder();
            // The camera variable is pointed at a private folder for this one frame; the finally
            // block restores the old value, and when that value is null the variable is removed.
            string sOld = Environment.GetEnvironmentVariable("FSDK_CAMERA_DIR");
            Environment.SetEnvironmentVariable("FSDK_CAMERA_DIR", sFolder);
            try
            {
                ShowCamera(sFolder, face);
                string sName = sFolder;
                int camera = 0, image = 0;
                // The camera is opened by the folder's path, one frame is grabbed and the camera
                // is closed before the template is taken from that frame.
                FSDKCam.OpenVideoCamera(ref sName, ref camera);
                FSDKCam.GrabFrame(camera, ref image);
                FSDKCam.CloseVideoCamera(camera);
                FSDK.TPoint[] eyes = null;
                using (FSDK.CImage cimage = new FSDK.CImage(image))
                    return cimage.GetFaceTemplateUsingEyes(ref eyes);
            }
            finally
            {
                Environment.SetEnvironmentVariable("FSDK_CAMERA_DIR", sOld);
            }
        }

        public static object Field(object o, string sName)
        {
            // Reads a private or public-to-nothing field, instance or static, declared on the
            // object's runtime type. Private fields of base classes are not found, and a missing
            // name throws NullReferenceException at GetValue.
            return o.GetType().GetField(sName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(o);
        }

        public static void SetField(Type type, object o, string sName, object value)
        {
            // The type is given explicitly so that a static field can be set with o null, as
            // FdrTests does.
            type.GetField(sName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).SetValue(o, value);
        }

        private static Control s_uiThread;

        /// <summary>
        /// Runs on the one UI thread of the tests, whose message loop runs all along as the host's UI threads do
        /// (Mono's WinForms serves one message loop a process well).
        /// </summary>
        public static T OnUIThread<T>(Func<T> function)
        {
            // The first call starts the UI thread and waits on ready until the thread has its
            // control with a window; every later call just invokes on that thread.
            if (s_uiThread == null)
            {
                ManualResetEvent ready = new ManualResetEvent(false);
                Thread thread = new Thread(() =>
                {
                    s_uiThread = new Control();
                    // Creating the control's window binds Invoke to this thread before ready
                    // releases the caller.
                    s_uiThread.CreateControl();
                    ready.Set();
                    // Application.Run with no form keeps this thread's message loop going for as
                    // long as the process runs.
                    Application.Run();
                });
                thread.SetApartmentState(ApartmentState.STA);
                // A background thread does not keep the test process alive once the tests end.
                thread.IsBackground = true;
                thread.Start();
                ready.WaitOne();
            }
            // Invoke blocks until the function has run on the UI thread and returns its result; an
            // exception thrown there comes back out of Invoke.
            return (T)s_uiThread.Invoke(function);
        }

        /// <summary>A form made on the UI thread, with its window.</summary>
        public static T NewForm<T>(Func<T> create) where T : Form
        {
            return OnUIThread(() =>
            {
                T form = create();
                // Reading Handle makes the form's window on the UI thread, so later Invoke calls
                // on a form that is never shown still work.
                form.Handle.ToString();
                return form;
            });
        }
    }

    /// <summary>A serial device: a pseudo-terminal from socat whose received bytes gather in a file.</summary>
    sealed class SerialDevice : IDisposable
    {
        private readonly Process m_socat;
        private readonly string m_sReceived;
        private FileStream m_hold;

        public SerialDevice(string sFolder, string sName)
        {
            Port = Path.Combine(sFolder, sName);
            m_sReceived = Port + ".bin";
            // socat -u copies one way only, from a raw pseudo-terminal whose link is Port into
            // m_sReceived, creating that file and appending to it.
            m_socat = Process.Start(new ProcessStartInfo("socat", string.Format("-u pty,raw,echo=0,link={0} OPEN:{1},creat,append", Port, m_sReceived)) { UseShellExecute = false });
            // Waits up to 5 seconds for socat to create the link; the next line opens it whether
            // or not it appeared.
            Harness.WaitFor(() => File.Exists(Port), 5);
            // kept open so that the device stays there when the program closes its port
            m_hold = new FileStream(Port, FileMode.Open, FileAccess.ReadWrite);
        }

        public string Port { get; private set; }

        public byte[] Received
        {
            // Reads the whole file again on every call; before socat has created the file, the
            // result is an empty array.
            get { return File.Exists(m_sReceived) ? File.ReadAllBytes(m_sReceived) : new byte[0]; }
        }

        public void Dispose()
        {
            // The held terminal is closed first, then socat is killed if it is still running.
            m_hold.Dispose();
            if (!m_socat.HasExited) m_socat.Kill();
        }
    }
}
