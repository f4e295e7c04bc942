/*
 * Static steps of the auto-update flow, each passing straight to a helper. Process checks and
 * termination go through ProcessHelper, the local and remote version records through
 * AutoUpdateDAL, and the package check and FTP download through ZipFileDAL and FTPHelper. The
 * remote record drives the rest: its version is compared with the local one, and its MD5, file
 * name and FTP credentials feed the package check and the download into the temporary folder.
 */
using System;
using System.Windows.Forms;
using vs.com.dalbero.quabenex.telrerel.dci.ped.itf;
using vs.com.dalbero.gardenor.fdr.util;

namespace vs.com.dalbero.gardenor.fdr.auto_update.controller
{
    /// <summary>
    /// 自動更新流程
    /// </summary>
    class AutoUpdateBLL
    {
        public static bool IsProcessExisted(string sProcessName)
        {
            return ProcessHelper.IsProcessExisted(sProcessName);
        }

        public static bool QuitProcess(string sProcessName)
        {
            return ProcessHelper.QuitProcess(sProcessName);
        }

        public static AutoUpdateModel getLocalAutoUpdateModel()
        {
            return new AutoUpdateDAL().GetLocalModAuto();
        }

        /// <summary>
        /// 獲取遠程版本，失敗時返回null
        /// </summary>
        public static AutoUpdateModel getRemoteAutoUpdateModel()
        {
            try
            {
                return new AutoUpdateDAL().GetRemoteModAuto();
            }
            catch (Exception ex)
            {
                // Any failure, whether network or XML, is logged at failure level and turned into
                // null, which IsVersionChanged then treats as no change.
                DDSHelper.Log(DCILogLevel.failure, "獲取遠程版本失敗：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 遠程版本與本地版本不同時為true
        /// </summary>
        public static bool IsVersionChanged(AutoUpdateModel auLocal, AutoUpdateModel auRemote)
        {
            // Any inequality counts, not only a higher remote version, so a remote rollback also
            // reports a change. Example: local 1.0 with remote 1.1 gives true, a null remote gives
            // false even with no local record, and a null local with a remote record gives true.
            return auRemote != null && (auLocal == null || auLocal.version != auRemote.version);
        }

        /// <summary>
        /// 臨時目錄中已有MD5相符的最新版本更新包
        /// </summary>
        public static bool IsUpdateDownloaded(AutoUpdateModel auRemote)
        {
            // auRemote is dereferenced at once, so passing the null that getRemoteAutoUpdateModel
            // returns on failure throws NullReferenceException.
            return ZipFileDAL.IsFileExistedAndMD5CodeMatched(auRemote.md5, auRemote.fileName);
        }

        /// <summary>
        /// 以遠程版本文件的FTP用戶下載最新版本更新包到臨時目錄
        /// </summary>
        public static bool downloadLatestVersion(AutoUpdateModel auRemote, ProgressBar pbDownFile, Control lbState)
        {
            // The FTP credentials come from the remote version record itself, not from ConstData's
            // LONGHUAFTP settings.
            FTPHelper ftpHelper = new FTPHelper
            {
                FtpUser = auRemote.strFtpUsr,
                FtpPassWord = auRemote.strFtpPass
            };
            // TempPath creates the folder if it is missing; the progress bar and state control are
            // passed on to FTPHelper unchanged.
            return ftpHelper.downloadFile(FileDirectoryDAL.TempPath(), auRemote, pbDownFile, lbState);
        }
    }
}
