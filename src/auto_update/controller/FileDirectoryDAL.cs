/*
 * Paths and cleanup for the update package: a fixed FDR_AutoUpdate folder under the user's temp
 * path, and a delete that skips absent files.
 */
using System.IO;

namespace vs.com.dalbero.gardenor.fdr.auto_update.controller
{
    class FileDirectoryDAL
    {
        /// <summary>
        /// 更新包的臨時目錄
        /// </summary>
        public static string TempPath()
        {
            string sTempPath = Path.Combine(Path.GetTempPath(), "FDR_AutoUpdate");
            // CreateDirectory does nothing for an existing folder, so TempPath can be called on
            // every use.
            Directory.CreateDirectory(sTempPath);
            return sTempPath;
        }

        /// <summary>
        /// 刪除檔案(存在時)
        /// </summary>
        public static void DeleteFile(string sPath)
        {
            if (File.Exists(sPath))
            {
                File.Delete(sPath);
            }
        }
    }
}
