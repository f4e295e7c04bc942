/*
 * Runs the auto-update module inside the DCI application framework. The constructor passes the
 * configuration and log to the shared DDSHelper. It then starts a separate thread that runs the
 * update window with its own message loop. When that loop ends, the thread calls
 * DDSHelper.terminateDDSSystem, so closing the form shuts the whole system down. Meanwhile start()
 * blocks in a heartbeat loop until IsStopped becomes true.
 */
using System;
using System.Reflection;
using System.Globalization;
using System.Windows.Forms;
using System.Threading;
using vs.com.dalbero.evdalor.telrerel.dci.ped.itf;
using vs.com.dalbero.evdalor.telrerel.dci.ped.impl;
using vs.com.dalbero.quabenex.telrerel.dci.ped.itf;
using vs.com.dalbero.gardenor.fdr.auto_update.view;
using vs.com.dalbero.gardenor.fdr.util;
using vs.com.dalbero.gardenor.fdr.itf;
namespace vs.com.dalbero.gardenor.fdr.auto_update
{
    public class EntryPoint : DCIApplicationBase, IFDR_AutoUpdate
    {
        public EntryPoint(IDCIConfiguration idcic, IDCILog idcil)
            : base(idcic, idcil)
        {
            // DDSHelper is set up before the thread starts, because the thread's first step logs
            // through it.
            DDSHelper.IDCIConfiguration = idcic;
            DDSHelper.IDCILog = idcil;

            m_thdAutoUpdateForm = new Thread(delegate(object o)
            {
                DDSHelper.Log(DCILogLevel.info, "AutoUpd啟動");
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-TW");

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                AutoUpdateForm auForm = new AutoUpdateForm(delegate(object sender, FormClosedEventArgs e)
                {
                    DDSHelper.Log(DCILogLevel.operational, "AutoUpdateForm 已關閉");
                });
                // Application.Run blocks this thread until the form closes; only then does the
                // shutdown call below run.
                Application.Run(auForm);

                //Updating模組結束後,同步關閉DDSSystem
                DDSHelper.terminateDDSSystem(this);
            });

            m_thdAutoUpdateForm.Name = "AutoUpdateForm";
            m_thdAutoUpdateForm.Start(this);
        }

        public override bool init()
        {
            base.init();
            Console.Out.WriteLine(Assembly.GetExecutingAssembly().FullName + ": init() is called.");
            return true;
        }

        public override bool start()
        {
            base.start();
            Console.Out.WriteLine(Assembly.GetExecutingAssembly().FullName + ": start() is called.");
            Spring.Context.IApplicationContext dac = Spring.Context.Support.ContextRegistry.GetContext();

            //1.Heart-Beating
            while (!IsStopped)
            {
                try
                {
                    this.DCIProcessLife.onHeartBeating();
                }
                catch (Exception ex)
                {
                    log(DCILogLevel.ERROR, "Intertimer_Tick(): DCIProcessLife.onHeartBeating(): is failed.\n" + ex);
                }

                // Each pass sleeps 3000 ms, so a heartbeat goes out about every three seconds and
                // a stop request is noticed within that delay. A failed heartbeat is logged and
                // the loop continues.
                Thread.Sleep(3000);
            }
            Console.Out.WriteLine("EntryPoint.Intertimer_Tick(): down.");
            return true;
        }

        public override void stop()
        {
            base.stop();
        }

        private Thread m_thdAutoUpdateForm;
    }
}
