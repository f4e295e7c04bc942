/*
 * Runs the face recognition kiosk inside the DCI base lifecycle and starts two worker threads from
 * its constructor. The UI thread registers exception logging, runs EntryMenu as its main form, and
 * calls DDSHelper.terminateDDSSystem once that form's message loop ends. The second thread reads
 * each listed SQL script and skips blank lines and comments. It joins the remaining lines into
 * statements that end with a semicolon, counts the ones that start with INSERT, and prints the
 * total. start() blocks in a three-second heartbeat loop until IsStopped is set.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using vs.com.dalbero.evdalor.telrerel.dci.ped.impl;
using vs.com.dalbero.evdalor.telrerel.dci.ped.itf;
using vs.com.dalbero.quabenex.telrerel.dci.ped.itf;
using vs.com.dalbero.gardenor.fdr.itf;
using vs.com.dalbero.gardenor.fdr.luxand.view;
using vs.com.dalbero.gardenor.fdr.util;
using Spring.Context;
using Spring.Context.Support;
using System.Threading;

namespace vs.com.dalbero.gardenor.fdr.luxand
{
    /// <summary>
    /// DCI基線 FDR 電子錢包人臉辨識功能
    /// </summary>
    public class EntryPoint : DCIApplicationBase, IFDR
    {
        /// <summary>
        /// Holds the Windows Forms message loop. It is created and started in the constructor, so
        /// the UI appears as soon as this object exists.
        /// </summary>
        private Thread m_thdKioskForm = null;    //UI
        private Thread m_thdCloneRemote = null;  //DB Mirror

        public EntryPoint(IDCIConfiguration idcic, IDCILog idcil)
            : base(idcic, idcil)
        {
            // These are set before either thread starts, because the UI thread logs through
            // DDSHelper.
            DDSHelper.IDCIConfiguration = idcic;
            DDSHelper.IDCILog = idcil;

            //建立下載Remote資料的Thread
            this.m_thdCloneRemote = new Thread(delegate(object o) //匿名函數運用
            {
                DCIDBConnInfo cci = idcic.DBConnInfoMap["Default_Remote_MyTest"];

                IApplicationContext springContext = ContextRegistry.GetContext();
                // Spring builds the IDCIDBAccess object and receives cci as its constructor
                // argument.
                IDCIDBAccess dbAccess = springContext.GetObject("IDCIDBAccess", new object[] { cci }) as IDCIDBAccess;

                // cnt is declared outside the file loop, so if more file names are listed, each
                // printed total adds to the counts of the earlier files.
                int cnt = 0;
                string[] allowedFilename = {"EMPCARD_GG_RLSB.sql"};//放可使用的下載文件
                foreach (string f in allowedFilename)
                {
                    Console.WriteLine("+++ NEW FILE +++ ({0})", f);
                    StringBuilder sbSql = new StringBuilder();
                    bool bIsComment = false;
                    // The path is relative, so it is resolved against the process's current
                    // directory.
                    using (StreamReader sr = new StreamReader(File.OpenRead(@"conf\FaceDetectionRecognition\sql\" + f), Encoding.UTF8))//using 後會去呼叫dispose釋放掉物件
                    {
                        while (!sr.EndOfStream)
                        {
                            // Each line is trimmed first, so indented comment markers and the
                            // trailing semicolon check still match.
                            string line = sr.ReadLine().Trim();
                            //只要是空行 或 註解行(--開頭), 就skip:
                            if (String.IsNullOrEmpty(line) || line.StartsWith("--"))
                            {
                            }
                            else if (bIsComment) //正在註解行中
                            {
                                if (-1 != line.IndexOf("*/")) bIsComment = false;
                            }
                            else if (line.StartsWith("/*"))
                            {
                                bIsComment = -1 == line.IndexOf("*/", 2);
                            }
                            else
                            {
                                // Lines are joined with no separator. For example, 'INSERT INTO t'
                                // followed by 'VALUES (1);' becomes 'INSERT INTO tVALUES (1);',
                                // and it still counts because only the leading 'INSERT ' is
                                // checked.
                                sbSql.Append(line);
                                if (line.EndsWith(";"))
                                {
                                    String sb = sbSql.ToString();
                                    // The statement is only tested, never run. The match is
                                    // case-sensitive and needs the trailing space.
                                    if (sb.StartsWith("INSERT ")) cnt++;
                                    sbSql.Clear();
                                }
                            }
                        }
                    }
                    Console.WriteLine("Total Record Count = {0}", cnt);
                 }
             });

            //啟動UI Thread     ParameterizedThreadStart委派的語法，宣告一個委派物件,表示添加到線程中的方法，該方法在線程的Start方法中執行。
            this.m_thdKioskForm = new Thread(delegate(object o) //匿名函數運用
            {
                DDSHelper.Log(DCILogLevel.INFO, "Kiosk啟動");
                // The AppDomain event covers exceptions from any thread in the process, not just
                // this one, and the handler only logs them.
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(GlobalUnhandledExceptionHandler);
                ThreadExceptionHandler handler = new ThreadExceptionHandler();
                // CatchException sends UI-thread exceptions to Application.ThreadException. It
                // must be set before any window is created, which is why the form is only built in
                // the Run call below.
                System.Windows.Forms.Application.SetUnhandledExceptionMode(System.Windows.Forms.UnhandledExceptionMode.CatchException);
                System.Windows.Forms.Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(handler.Application_ThreadException);
                System.Windows.Forms.Application.EnableVisualStyles();
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
                // This blocks the thread until the EntryMenu form closes.
                System.Windows.Forms.Application.Run(new EntryMenu());
                // Reached only after Run returns, so closing the main form leads into this call.
                DDSHelper.terminateDDSSystem(this);
            });
            this.m_thdKioskForm.Name = "KioskForm";
            // The UI thread starts before the SQL thread. Both delegates ignore the argument
            // passed to Start.
            this.m_thdKioskForm.Start(this);
            this.m_thdCloneRemote.Start(this);
        }

        /// <summary>
        /// This handler only logs the exception; on the .NET Framework the process still ends after
        /// an unhandled exception reaches this event.
        /// </summary>
        private static void GlobalUnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
            DDSHelper.Log(DCILogLevel.ERROR, "未處理的異常：" + e.ExceptionObject);
        }

        /// <summary>
        /// An instance class, so that its method can be attached to Application.ThreadException.
        /// Because it only logs, the message loop keeps running after a UI exception.
        /// </summary>
        internal class ThreadExceptionHandler
        {
            public void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
            {
                DDSHelper.Log(DCILogLevel.ERROR, "UI線程異常：" + e.Exception);
            }
        }

        #region DCIApplicationBase中的方法
        public override bool init()
        {
            base.init();
            Console.Out.WriteLine(Assembly.GetExecutingAssembly().FullName + ": init() is called.");
            return true;
        }

        /// <summary>
        /// 啟動本系統,建議private ,需要時改public,
        /// </summary>
        public override bool start()
        {
            base.start();
            Console.Out.WriteLine(Assembly.GetExecutingAssembly().FullName + ": start() is called.");

            IApplicationContext springContext = ContextRegistry.GetContext();
            // A failed heartbeat is logged and retried three seconds later. start() returns only
            // after IsStopped turns true.
            while (!IsStopped)
            {
                try
                {
                    //向心跳表回寫程序在線信號
                    this.DCIProcessLife.onHeartBeating();
                }
                catch (Exception ex) { log(DCILogLevel.ERROR, "Intertimer_Tick(): DCIProcessLife.onHeartBeating(): is failed.\n" + ex); }

                System.Threading.Thread.Sleep(3000);
            }
            Console.Out.WriteLine("EntryPoint.Intertimer_Tick(): down.");
            return true;
        }
        /// <summary>
        /// 停止本系統,建議private ,需要時改public,
        /// </summary>
        public override void stop()
        {
            base.stop();
        }

        #endregion
    }
}
