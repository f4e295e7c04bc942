/*
 * Runs the whole update as soon as the window loads. It stops the target program if it is running,
 * reads the local and remote update descriptions, and stops early when the versions match. If the
 * archive named by the remote description is not already downloaded, it downloads it while
 * updating the progress bar and label. It then unpacks the archive over the target folder and
 * starts the target program again. Closing the form is passed on to the handler given to the
 * constructor.
 */
using System;
using System.Windows.Forms;
using vs.com.dalbero.quabenex.telrerel.dci.ped.itf;
using vs.com.dalbero.gardenor.fdr.auto_update.controller;
using vs.com.dalbero.gardenor.fdr.util;
using vs.com.dalbero.gardenor.fdr.config;

namespace vs.com.dalbero.gardenor.fdr.auto_update.view
{
    public partial class AutoUpdateForm : Form
    {
        private FormClosedEventHandler m_fceh = null;
        /// <summary>
        /// Kept so that FinishUpdate can get the archive file name after StartUpdate has read the
        /// remote description.
        /// </summary>
        private AutoUpdateModel m_auRemote = null;
        
        #region 加載窗口時判斷下一步能不能用:不能用
        /// <summary>
        /// 加載窗口時判斷下一步能不能用:不能用
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数集</param>
        private void AutoUpdateForm_Load(object sender, EventArgs e)
        {
            btnFinish.Visible = false;
            btnNext.Enabled = false;

            // StartUpdate runs synchronously inside the Load handler, before the form finishes
            // loading.
            StartUpdate();
        }
        #endregion

        #region 開始運作 ---private void StartUpdate()

        /// <summary>
        /// 開始運作
        /// </summary>
        private void StartUpdate()
        {
            btnFinish.Enabled = false;

            //檢查Kiosk主程序，如果存在則關閉。
            lbState.Text = AutoUpdateResource.DownloadUpdateFile;

            AutoUpdateModel auLocal = null;
            if (AutoUpdateBLL.IsProcessExisted(ConstData.TargetProgramName))
            {
                if (AutoUpdateBLL.QuitProcess(ConstData.TargetProgramName))
                {
                    DDSHelper.Log(DCILogLevel.operational, "停止Kiosk進程成功。");

                    auLocal = AutoUpdateBLL.getLocalAutoUpdateModel();
                }
                else
                {
                    // If the running program cannot be stopped, the update is abandoned. The
                    // buttons stay as Load left them, and the label keeps the download text.
                    return;
                }
            }
            else
            {
                auLocal = AutoUpdateBLL.getLocalAutoUpdateModel();
            }

            AutoUpdateModel auRemote = AutoUpdateBLL.getRemoteAutoUpdateModel();
            // Stored before the version check, so FinishUpdate can always use the remote
            // description.
            m_auRemote = auRemote;

            //檢查是否存在新版本
            if (!AutoUpdateBLL.IsVersionChanged(auLocal, auRemote))
            {
                // When the versions match, nothing more happens and the form stays open with only
                // the disabled Next button.
                return;
            }

            DDSHelper.Log(DCILogLevel.operational, string.Format("Kiosk版本已變更 ({0} -> {1})", auLocal.version, auRemote.version));

            //判斷是否已有最新版本的壓縮包
            if (AutoUpdateBLL.IsUpdateDownloaded(auRemote))
            {
                DDSHelper.Log(DCILogLevel.operational, "已存在最新版本更新包(無須下載)");

                btnFinish.Visible = true;
                btnNext.Visible = false;
                btnFinish.Enabled = true;
                // No download happened here, so the bar is shown full as one of one.
                pbDownFile.Maximum = 1;
                pbDownFile.Value = 1;

                FinishUpdate();
                return;
            }

            //下載最新版本
            if (AutoUpdateBLL.downloadLatestVersion(auRemote, pbDownFile, lbState))
            {
                DDSHelper.Log(DCILogLevel.operational, "完成下載最新版本更新包");

                // The archive is checked again after the download, so a file whose hash does not
                // match is never unpacked.
                if (AutoUpdateBLL.IsUpdateDownloaded(auRemote))
                {
                    DDSHelper.Log(DCILogLevel.operational, "已存在最新版本更新包(下載完成)");

                    btnFinish.Visible = true;
                    btnNext.Visible = false;
                    btnFinish.Enabled = true;

                    FinishUpdate();
                }
                else
                {
                    //下載失敗
                    lbState.Text = AutoUpdateResource.DownloadFailed;
                }
            }
        }

        #endregion
        /// <summary>
        /// 解壓更新包到主程序目錄並重新啟動Kiosk
        /// </summary>
        private void FinishUpdate()
        {
            // The target program is started again only after a successful unpack; a failed unpack
            // is logged inside ZipFileDAL.
            if (new ZipFileDAL().UNZipFileByPro(m_auRemote.fileName))
            {
                DDSHelper.Log(DCILogLevel.operational, "更新包已解壓");
                ProcessHelper.StartProcessByPro(ConstData.TargetProgramName);
            }
        }

        #region 表單初始化方法 ---public AutoUpdateForm(FormClosedEventHandler fceh)

        /// <summary>
        /// 表單初始化方法
        /// </summary>
        /// <param name="fceh">外部訂閱事件</param>
        public AutoUpdateForm(FormClosedEventHandler fceh)
        {
            InitializeComponent();

            // AutoUpdateForm_FormClosed calls this handler; when it is null, no one is notified.
            m_fceh = fceh;
        }
        #endregion

        #region 窗口關閉時 ---private void AutoUpdateForm_FormClosed(object sender, FormClosedEventArgs e)

        /// <summary>
        /// 窗口關閉時
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数集</param>
        private void AutoUpdateForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (m_fceh != null)
                m_fceh(sender, e);
        }
        #endregion

        #region 事件消息 ---private void btnFinish_Click(object sender, EventArgs e)

        /// <summary>
        /// 按下窗口結束按鈕
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数集</param>
        private void btnFinish_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        #endregion
    }
}
