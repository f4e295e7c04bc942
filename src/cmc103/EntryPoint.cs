/*
 * Runs the card-reader application inside the DCI base lifecycle. The constructor hands the
 * configuration and log objects to the static DDSHelper. init() and start() call their base
 * versions and print a console line. start() then blocks in a heartbeat loop that runs every three
 * seconds until IsStopped becomes true, while stop() only calls the base version.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using vs.com.dalbero.evdalor.telrerel.dci.ped.impl;
using vs.com.dalbero.evdalor.telrerel.dci.ped.itf;
using vs.com.dalbero.quabenex.telrerel.dci.ped.itf;
using vs.com.dalbero.gardenor.fdr.itf;
using vs.com.dalbero.gardenor.fdr.util;
using Spring.Context;
using Spring.Context.Support;

namespace vs.com.dalbero.gardenor.fdr.cmc103
{
    /// <summary>
    /// DCI基線 FDR 讀卡機功能
    /// </summary>
    public class EntryPoint : DCIApplicationBase, IFDR_CardReader
    {
        public EntryPoint(IDCIConfiguration idcic, IDCILog idcil)
            : base(idcic, idcil)
        {
            // DDSHelper keeps these as static members, so the entry point constructed last decides
            // which configuration and log every helper call uses.
            vs.com.dalbero.gardenor.fdr.util.DDSHelper.IDCIConfiguration = idcic;
            vs.com.dalbero.gardenor.fdr.util.DDSHelper.IDCILog = idcil;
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

            IApplicationContext springContext = ContextRegistry.GetContext();//讀Spring.net宣告文件

            // This blocks the calling thread. IsStopped is checked once per pass, so a stop can
            // take up to about three seconds to be noticed.
            while (!IsStopped)
            {
                try
                {
                    // A failed heartbeat is logged and the loop carries on, so one error does not
                    // end start().
                    this.DCIProcessLife.onHeartBeating();//向心跳表回寫程序在線信號
                }
                catch (Exception ex) { log(DCILogLevel.ERROR, "Intertimer_Tick(): DCIProcessLife.onHeartBeating(): is failed.\n" + ex); }

                System.Threading.Thread.Sleep(3000);//3000=毫秒,3秒
            }

            Console.Out.WriteLine("EntryPoint.Intertimer_Tick(): down.");//系統停止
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

        private delegate void TickHandler(DateTime tick);
    }
}
