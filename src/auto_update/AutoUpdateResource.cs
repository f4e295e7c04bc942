/*
 * Fixed Chinese status texts for the update steps: checking and downloading, download failure,
 * download completion, and failure to connect to the remote FTP server.
 */
namespace vs.com.dalbero.gardenor.fdr.auto_update
{
    /// <summary>
    /// 自動更新狀態文字
    /// </summary>
    class AutoUpdateResource
    {
        public const string DownloadUpdateFile = "正在檢查並下載更新檔...";
        public const string DownloadFailed = "更新檔下載失敗";
        public const string DownloadComplete = "更新檔下載完成";
        public const string LinkRemoteFTPFailure = "連接遠程FTP服務器失敗";
    }
}
