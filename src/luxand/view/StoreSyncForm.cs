/*
 * Syncs the local face store with the server while the form loads, then shows progress lines in a
 * label until a timer closes the form. Face records are downloaded first, then whitelist entries.
 * Each download is a delta starting from the latest update time stored locally. SyncResult records
 * whether the face download succeeded. Only after a successful face download are local recognition
 * logs, error logs and face features uploaded. Each record is deleted locally once the server
 * reports exactly one row saved.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using vs.com.dalbero.quabenex.telrerel.dci.ped.itf;
using vs.com.dalbero.gardenor.fdr.luxand.controller;
using vs.com.dalbero.gardenor.fdr.luxand.itf;
using vs.com.dalbero.gardenor.fdr.luxand.model;
using vs.com.dalbero.gardenor.fdr.util;

namespace vs.com.dalbero.gardenor.fdr.luxand.view
{
    /// <summary>
    /// 啟動時檢測了人臉同步Form
    /// </summary>
    public partial class StoreSyncForm : Form
    {
        /// <summary>
        /// 人臉基礎資料同步是否完成(同步成功True,反之False)
        /// </summary>
        public volatile static bool SyncResult = false;

        /// <summary>
        /// 白名單同步是否完成(同步成功True,反之False)
        /// </summary>
        public volatile static bool WhiteListSyncResult = false;

        /// <summary>
        /// 本地訪問接口
        /// </summary>
        private IFDRDataAccess m_ifdrdaLocal = null;

        /// <summary>
        /// 遠程訪問接口
        /// </summary>
        private RemoteDataAccessDAL m_rdadal = null;

        /// <summary>
        /// 記錄下載下來的人臉的最后更新時間
        /// </summary>
        private DateTime m_dtFinalUpdateTime = DateTime.MinValue;

        /// <summary>
        /// 白名單更新時間(最后一條)
        /// </summary>
        private DateTime m_dtFinalWhiteListUpdateTime = DateTime.MinValue;

        /// <summary>
        /// constructor
        /// </summary>
        public StoreSyncForm()
        {
            InitializeComponent();
        }

        #region 加載時,從服務器獲取數據下來 ---private void StoreSyncForm_Load(object sender, EventArgs e)

        /// <summary>
        /// 加載時,從服務器獲取數據下來
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">参数</param>
        private void StoreSyncForm_Load(object sender, EventArgs e)
        {
            // Both flags are reset first, so readers see false while this load runs or if it stops
            // early.
            SyncResult = false;
            WhiteListSyncResult = false;

            // The data access objects are created at load time, not in the constructor, so they
            // exist only once the form has loaded.
            m_rdadal = new RemoteDataAccessDAL();
            m_ifdrdaLocal = new LocalDataAccessDAL();

            //下載人臉資料
            bool bIsFaceSyncOK = false;

            String strLatestUpdateTime = m_ifdrdaLocal.getLatestUpdateTime();
            // An empty value or "0" means there was no earlier sync, so everything from
            // DateTime.MinValue is requested. Otherwise the stored text is parsed with
            // Convert.ToDateTime, which uses the current culture and throws on text it cannot
            // parse.
            if (!String.IsNullOrEmpty(strLatestUpdateTime) && strLatestUpdateTime != "0")
            {
                DateTime dtLatestUpdateTime = Convert.ToDateTime(strLatestUpdateTime);
                bIsFaceSyncOK = downloadFaces(dtLatestUpdateTime);
            }
            else
            {
                bIsFaceSyncOK = downloadFaces(DateTime.MinValue);
            }
            SyncResult = bIsFaceSyncOK;

            //下載白名單
            String strWhiteListLatestUpdateTime = m_ifdrdaLocal.getLatestWhiteListUpdateTime();
            // The whitelist start time follows the same rule: empty or "0" means a full download
            // from DateTime.MinValue.
            if (!String.IsNullOrEmpty(strWhiteListLatestUpdateTime)
                && strWhiteListLatestUpdateTime != "0")
            {
                downloadWhitelist(Convert.ToDateTime(strWhiteListLatestUpdateTime));
            }
            else
            {
                downloadWhitelist(DateTime.MinValue);
            }

            //同步完成后上传历史记录日志
            if (bIsFaceSyncOK)
            {
                // Uploads depend only on the face result; a failed whitelist download does not
                // stop them.
                uploadRecognitionLog();
                uploadErrorLog();
                uploadFaceFeatureLog();

                DDSHelper.Log(DCILogLevel.info, "IsFaceSyncOK is done.");
            }
        }
        #endregion

        /// <summary>
        /// 向server上傳人臉特徵
        /// </summary>
        private void uploadFaceFeatureLog()
        {
            // Unlike the other two uploads, this one adds no status line to the label.
            List<LocalFaceFeatureModel> lstFeature = m_ifdrdaLocal.getFaceFeatureRecords();

            if (lstFeature != null)
            {
                foreach (LocalFaceFeatureModel item in lstFeature)
                {
                    int count = m_rdadal.updateFaceFeature(item);
                    // A record is deleted locally only when the server reports exactly one row.
                    // Any other count keeps the record, so it is sent again on the next sync.
                    if (count == 1)
                    {
                        m_ifdrdaLocal.deleteFacesFeatureByID(item.id);
                    }
                }
            }
        }

        /// <summary>
        /// 向server上傳錯誤日志
        /// </summary>
        private void uploadErrorLog()
        {
            List<LocalErrorLogModel> lstErr = m_ifdrdaLocal.getErrorLogRecords();
            if (lstErr != null && lstErr.Count > 0)
            {
                foreach (LocalErrorLogModel item in lstErr)
                {
                    int count = m_rdadal.saveSystemErrorLog(item);
                    if (count == 1)
                    {
                        m_ifdrdaLocal.deleteErrorLogByID(item.id);
                    }
                }

                // The status line is added once the list has been walked, even if some records
                // failed to upload.
                lbResult.Text = lbResult.Text + "\nErrorLog同步完成";
            }
        }

        /// <summary>
        /// 向server上傳人臉識別日志
        /// </summary>
        private void uploadRecognitionLog()
        {
            List<LocalRecognitionLogModel> lstLog = m_ifdrdaLocal.getRecognitionLogRecords();
            if (lstLog != null && lstLog.Count > 0)
            {
                foreach (LocalRecognitionLogModel item in lstLog)
                {
                    int count = m_rdadal.saveRecognitionLog(item);
                    if (count == 1)
                    {
                        m_ifdrdaLocal.deleteRecognitionLogByID(item.id);
                    }
                }

                lbResult.Text = lbResult.Text + "\nRecognitionLog同步完成";
            }
        }

        /// <summary>
        /// 獲取白名單
        /// </summary>
        /// <param name="dtSyncStartAt">delta的開始時間（上一秒）</param>
        /// <returns>下載成功：true;下載失败：false</returns>
        private bool downloadWhitelist(DateTime dtSyncStartAt)
        {
            //获取白名單
            List<WhiteListModel> whiteList = m_rdadal.getWhiteList(dtSyncStartAt);

            // An empty delta returns false, so "nothing new" and a failed fetch look the same to
            // the caller.
            if (whiteList == null || whiteList.Count == 0)
            {
                return false;
            }

            foreach (WhiteListModel whiteModel in whiteList)
            {
                if (m_ifdrdaLocal.saveWhiteList(
                       whiteModel.id
                       , whiteModel.cardid
                       , whiteModel.cardno
                       , whiteModel.updateTime
                       , whiteModel.flag) == 1)
                {
                    // Tracks the update time of the last entry saved. The first local save that
                    // does not report one row ends the loop, and later entries stay unsaved.
                    m_dtFinalWhiteListUpdateTime = whiteModel.updateTime;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 開始下載人臉資料
        /// </summary>
        /// <param name="dtSyncStartAt">delta的開始時間（上一秒）</param>
        /// <returns>下載成功：true;下載失败：false</returns>
        private bool downloadFaces(DateTime dtSyncStartAt)
        {
            int iCountAtUpdateTime = 0;

            //因為下載的數據量非常大，所以把遠程下載的內容分批下載50筆（這個量可自行決定）
            int iCountAll = m_rdadal.getFacePictureCount(dtSyncStartAt);
            // Pages of 50 are requested by offset. For example, with iCountAll = 120 the offsets
            // are 0, 50 and 100, and the last page holds 20 records. A null or empty page is
            // skipped, not treated as a failure.
            for (int i = 0; i < iCountAll; i += 50)
            {
                List<FaceModel> lstFace = m_rdadal.getFacePicture(dtSyncStartAt, i, 50);

                if (lstFace == null || lstFace.Count == 0)
                {
                    continue;
                }

                foreach (FaceModel faceModel in lstFace)
                {
                    // iCountAtUpdateTime counts consecutive saved faces that share one update
                    // time. When a face with a different time follows an earlier one, the count so
                    // far is printed and restarted. For example, times T1, T1, T2 print "T1, 2"
                    // before the T2 face is saved.
                    if (m_dtFinalUpdateTime != faceModel.updateTime
                        && m_dtFinalUpdateTime != DateTime.MinValue)
                    {
                        Console.WriteLine("time = {0}, cou = {1}", m_dtFinalUpdateTime, iCountAtUpdateTime);
                        iCountAtUpdateTime = 0;
                    }

                    // No picture data is passed; only the card number, employee number, employee
                    // name, update time and face features are stored.
                    if (m_ifdrdaLocal.saveFacePicture(
                       faceModel.cardNo    //identity
                       , faceModel.empNo   //name
                       , faceModel.empName   //属性
                       , faceModel.updateTime
                       , null //PNGデータ
                       , faceModel.faceFeatures) == 1)
                    {
                        m_dtFinalUpdateTime = faceModel.updateTime;
                        iCountAtUpdateTime++;
                    }
                    else
                    {
                        // The first save that does not report one row ends the sync with false.
                        // SyncResult then stays false and no logs are uploaded.
                        return false;
                    }
                }

                // At the end of each page, prints the running count for the latest update time.
                if (iCountAtUpdateTime != 0)
                {
                    Console.WriteLine("time = {0}, cou = {1}", m_dtFinalUpdateTime, iCountAtUpdateTime);
                }
            }

            // This line is also reached when iCountAll is zero, so an empty delta counts as a
            // successful face sync.
            lbResult.Text = lbResult.Text + "\nFace同步完成";
            return true;
        }

        #region 關閉屏幕倒計時 ---private void tmrClose_Tick(object sender, EventArgs e)

        /// <summary>
        /// 關閉屏幕倒計時
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">参数</param>
        private void tmrClose_Tick(object sender, EventArgs e)
        {
            // The designer enables this timer from the start with a 15000 ms interval, so the form
            // closes itself about 15 seconds after it is created.
            this.Dispose();
            this.Close();
        }
        #endregion

        #region 窗口關閉 ---private void StoreSyncForm_FormClosing(object sender, FormClosingEventArgs e)

        /// <summary>
        /// 窗口關閉
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">参数</param>
        private void StoreSyncForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing the form any other way goes through the same dispose-and-close steps as the
            // timer.
            this.Dispose();
            this.Close();
        }
        #endregion
    }
}
