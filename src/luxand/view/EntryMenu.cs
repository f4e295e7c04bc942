/*
 * Implements the kiosk's start menu form. The constructor stores the form in a static field, sets
 * the step to ENTRY, creates the window handle, and fills the title and the record-count label. On
 * Load, a worker thread calls back onto the UI thread to show and dispose a StoreSyncForm, then
 * starts a countdown from 5 that ticks once a second. When the countdown reaches zero, or the
 * recognize button is clicked, a single FDRConfigForm is shown, the step becomes FDRCONFIG, and
 * this menu hides. Clicking the count label pauses or resumes the countdown.
 */
using System;
using System.Timers;
using System.Windows.Forms;
using vs.com.dalbero.gardenor.fdr.config;
using vs.com.dalbero.gardenor.fdr.util;
using vs.com.dalbero.gardenor.fdr.auto_update.controller;
using vs.com.dalbero.gardenor.fdr.luxand.controller;
using vs.com.dalbero.gardenor.fdr.auto_update;
using System.Threading;
using vs.com.dalbero.gardenor.fdr.luxand.wcf;

namespace vs.com.dalbero.gardenor.fdr.luxand.view
{
    public partial class EntryMenu : Form
    {
        #region 變量
        Thread m_thdLocalStoreSync;
        FDRConfigForm m_fdrConfigForm;//FDR功能
        #endregion
        #region 屬性

        /// <summary>
        /// The form sets only ENTRY and FDRCONFIG itself.
        /// </summary>
        public enum STEP_CODE
        { 
            ENTRY,
            FDRCONFIG,
            FDR
        }


        /// <summary>
        /// 目前流程位置
        /// </summary>
        private static STEP_CODE m_CurrentStepCode;
        /// <summary>
        /// 獲取或設定目前流程位置
        /// </summary>
        public static STEP_CODE s_STEP_CODE { get { return m_CurrentStepCode; } set { m_CurrentStepCode = value; } }
        /// <summary>
        /// 獲取或設定EntryMenu的實例
        /// </summary>
        private static EntryMenu m_EntryMenu;     
        #endregion
        /// <summary>
        /// 獲取或設定EntryMenu的實例
        /// </summary>
        public static EntryMenu s_EntryMenu { get { return m_EntryMenu; } set { m_EntryMenu = value; } }

        #region 首頁初始畫面
        public EntryMenu()
        {
            // Assigned first, so s_EntryMenu refers to this form even while construction is still
            // running.
            s_EntryMenu = this;
            s_STEP_CODE = STEP_CODE.ENTRY;
            InitializeComponent();
            //先建立窗口句柄: Mono在建立句柄時觸發Load, 之前Invoke不會回到UI線程
            CreateHandle();
            // This runs after the handle exists. Any failure inside it is swallowed, which leaves
            // the designer text in place.
            versionDisplay();
        }

        /// <summary>
        /// 顯示此系統版本號
        /// </summary>
        private void versionDisplay()
        {
            try
            {
                // Each lookup has its own try block, so a failed version read still lets the
                // record-count label be filled, and the other way round.
                AutoUpdateDAL autoUpdateDAL = new AutoUpdateDAL();

                // 獲得ConfigModel
                AutoUpdateModel localConfigModel = autoUpdateDAL.GetLocalModAuto();
                this.Text = "模式選擇 " + localConfigModel.version;
            }
            catch (Exception)
            {
            }

            try {
                LocalDataAccessDAL localDataAccessDAL = new LocalDataAccessDAL();
                // The \r\n splits the label into two lines: the record count, then the latest
                // update time.
                this.lblVersionSpec.Text = "目前本地錄製數量:" + localDataAccessDAL.getCardNoTotal() + "位  \r\n最後本地更新:" +   localDataAccessDAL.getLatestUpdateTime();


            }catch(Exception)
            {
            }
        }
        #endregion

        #region 事件
        private void EntryMenu_Load(object sender, EventArgs e)
        {
            //建立打開StoreSyncForm窗體的子線程
            m_thdLocalStoreSync = new Thread(openDataSyn);
            // The thread does all its work through Invoke, which needs the form's handle; that
            // handle already exists when Load runs.
            m_thdLocalStoreSync.Start();
        }
        /// <summary>
        /// 建立打開StoreSyncForm窗體的子線程
        /// </summary>
        private void openDataSyn()
        {
            try
            {
                // The whole body runs on the UI thread through Invoke, and the worker waits until
                // it finishes.
                MethodInvoker invoker = delegate
                {
                    StoreSyncForm f = new StoreSyncForm();
              
                    f.Visible = true;
                    f.Dispose();
                    f.Close();
                    // Starting from 5, ticks one to five show 5, 4, 3, 2 and 1. The sixth tick,
                    // after about six seconds, opens recognition.
                    CountPlus = 5;  //進入人臉辨識  倒數5秒
                    timerCount.Enabled = true;
                    timerCount.Start();
                };
                this.Invoke(invoker);
            }
            catch(Exception ex)
            {
                // Invoke passes on exceptions thrown inside the delegate, so those are also shown
                // here, from the worker thread.
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 倒數計數
        /// </summary>
        public int CountPlus { get; set; }
        /// <summary>
        /// 關閉此窗體 判斷終止子線程
        /// </summary>
        private void EntryMenu_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Acts only if the sync thread is still running when the form closes.
            if (m_thdLocalStoreSync != null && m_thdLocalStoreSync.IsAlive)
            {
                m_thdLocalStoreSync.Abort();
                m_thdLocalStoreSync = null;
            }

        }
        #endregion
        /// <summary>
        /// 主畫面整體資料更新事件
        /// </summary>
        private void _TimersTimer_RefreshData(object sender, ElapsedEventArgs e)
        {
        }   

        private void timerCount_Tick(object sender, EventArgs e)
        {
            if (CountPlus == 0)
            {
                //進入主  選擇頁面
                timerCount.Dispose();
                lblcount.Text = "";
                // Skips opening if the recognize button already created the config form during the
                // countdown.
                if (m_fdrConfigForm == null)
                {
                    btnRecognize_Click(null, null);

                }
            }
            else
            {
                this.lblcount.Text = this.CountPlus.ToString() + " 秒後,執行人臉辨識作業";
                CountPlus--;
            }

        }

        private void lblcount_Click(object sender, EventArgs e)
        {
            // This toggles the countdown without resetting CountPlus, so resuming continues from
            // the remaining seconds.
            if (timerCount.Enabled)
            {
                timerCount.Stop();
            }
            else
            {
                timerCount.Start();
                
            }
        }

        private void btnRecognize_Click(object sender, EventArgs e)
        {
            // The config form is created once and reused on later clicks.
            if (this.m_fdrConfigForm == null)
            {
                this.m_fdrConfigForm = new FDRConfigForm();
            }


            EntryMenu.s_STEP_CODE = STEP_CODE.FDRCONFIG;
            this.m_fdrConfigForm.Show();
            // The menu is hidden rather than closed, because closing the main form would end the
            // Application.Run loop that owns the UI thread.
            this.Hide();
        }
    }
}
