/*
 * Checks and unpacks an update archive kept in the temp folder. IsFileExistedAndMD5CodeMatched
 * compares an expected MD5 with the hash that GetFilesMD5Hash computes for the file.
 * UNZipFileByPro runs an external extractor to unpack the archive into the target program folder,
 * then waits for it to finish. The wait uses the static flag m_ZipPCStatus: the process's Exited
 * handler sets it, and WaitProcessClose polls it and then resets it. Because the flag is static,
 * every instance shares it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Security.Permissions;
using System.Security.Cryptography;
using vs.com.dalbero.quabenex.telrerel.dci.ped.itf;
using vs.com.dalbero.gardenor.fdr.config;
using vs.com.dalbero.gardenor.fdr.util;
using System.Globalization;
using System.Text;
namespace vs.com.dalbero.gardenor.fdr.auto_update.controller
{
    class ZipFileDAL
    {
        /// <summary>
        /// This flag is written by ProcessExited on the thread that raises Exited and read by the
        /// polling loop in WaitProcessClose. It is volatile so the loop sees that write.
        /// </summary>
        private volatile static bool m_ZipPCStatus;

        public static bool IsFileExistedAndMD5CodeMatched(String strMD5, String zipFile)
        {
            String strLocalFilePathName = FileDirectoryDAL.TempPath() + @"\" + zipFile;

            if (!File.Exists(strLocalFilePathName))
            {
                return false;
            }

            //比對壓縮包的MD5值
            if (strMD5.ToLower(System.Globalization.CultureInfo.CurrentCulture).Equals(GetFilesMD5Hash(strLocalFilePathName).ToLower(CultureInfo.CurrentCulture)))
            {
                // Both sides are lowercased, so the match ignores case against the uppercase hex
                // that GetFilesMD5Hash returns.
                return true;
            }

            return false;
        }

        /// <summary>
        /// 讀取压缩包的MD5码
        /// </summary>
        /// <param name="file">压缩包路徑</param>
        /// <returns>MD5码(十六進位大寫)</returns>
        public static string GetFilesMD5Hash(string file)
        {
            // sb stays null if opening or hashing throws, so the method then returns an empty
            // string instead of passing the exception on.
            StringBuilder sb = null;
            FileStream fileStream = null;
            try
            {
                using (MD5CryptoServiceProvider MD5 = new MD5CryptoServiceProvider())
                {
                    // The stream is opened read-only with FileShare.Read and an 8192-byte buffer.
                    // It is disposed in the finally block, not by the using block.
                    fileStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read, 8192);
                    MD5.ComputeHash(fileStream);

                    byte[] bHash = MD5.Hash;
                    sb = new StringBuilder();
                    foreach (byte b in bHash)
                    {
                        // Each byte becomes two uppercase hex digits (for example 0x0A gives
                        // "0A"), so a 16-byte MD5 gives a 32-character string.
                        sb.Append(String.Format(CultureInfo.CurrentCulture, "{0:X2}", b));
                    }
                }
            }
            catch (Exception e)
            {
                DDSHelper.Log(DCILogLevel.operational, "取得壓縮包的md5失敗：" + e.Message);
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Dispose();
                }
            }

            return sb != null ? sb.ToString() : String.Empty;
        }

        /// <summary>
        /// 解壓更新包到主程序目錄
        /// </summary>
        /// <param name="strFileName">壓縮包檔名</param>
        /// <returns>成功：true; 失败:false</returns>
        [SecurityCritical(SecurityCriticalScope.Everything), EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public bool UNZipFileByPro(String strFileName)
        {
            bool bResult = false;
            // The path is built the same way as in IsFileExistedAndMD5CodeMatched, so the file
            // checked there is the one extracted here.
            String strLocalFilePathName = FileDirectoryDAL.TempPath() + @"\" + strFileName;
            String strDestPath = ConstData.TargetProgramPath;
            Process p = null;
            ProcessStartInfo pStart = null;

            try
            {
                //路徑中不允許出現引號，避免參數被注入
                if (strLocalFilePathName.IndexOf('"') >= 0)
                {
                    return false;
                }

                p = new Process();
                pStart = new ProcessStartInfo();

                // If the extractor executable is missing, nothing runs and the method returns
                // false.
                if (File.Exists(ZipExePathname))
                {
                    pStart.FileName = ZipExePathname;
                    pStart.UseShellExecute = false;
                    pStart.RedirectStandardInput = true;
                    pStart.RedirectStandardOutput = true;
                    pStart.RedirectStandardError = true;
                    pStart.CreateNoWindow = true;
                    pStart.WindowStyle = ProcessWindowStyle.Hidden;

                    p.EnableRaisingEvents = true;
                    p.Exited += new EventHandler(ProcessExited);
                    // Both paths are wrapped in quotes so spaces in them survive. The quote check
                    // above keeps a path from ending these quotes early.
                    pStart.Arguments = "x \"" + strLocalFilePathName + "\" -y -aoa -o\"" + strDestPath + "\"";
                    p.StartInfo = pStart;
                    bResult = p.Start();
                    // Output and error are redirected and read asynchronously, so the child
                    // process does not stall on full pipes while this thread polls.
                    p.BeginOutputReadLine();
                    p.BeginErrorReadLine();
                    // The result now comes from WaitProcessClose, not from Start. The finally
                    // block still disposes p afterwards.
                    return WaitProcessClose(p);  
                }
            }
            catch (Exception ex)
            {
                DDSHelper.Log(DCILogLevel.failure, "使用Process方式解壓文件失敗：" + ex.Message + ex.StackTrace);
            }
            finally
            {
                if (p != null)
                {
                    p.Dispose();
                }
            }

            return bResult;
        }

        private void ProcessExited(object sender, EventArgs e)
        {
            m_ZipPCStatus = true;
        }

        private static bool WaitProcessClose(Process p)
        {
            bool bResult = false;
            // Checks the flag every 100 ms. The loop ends only after the Exited handler has set
            // it.
            do
            {
                System.Threading.Thread.Sleep(100);
                bResult = m_ZipPCStatus;
            }while(m_ZipPCStatus != true);

            // Clearing the flag means the next extraction waits again instead of returning at
            // once.
            m_ZipPCStatus = false;

            if (p != null && !p.HasExited)
            {
                p.Kill();
            }
            
            // Success needs the exit event and, when a process was given, an exit code of 0.
            return bResult && (p == null || p.ExitCode == 0);
        }

        //压缩程序文件目录
        public String ZipExePathname
        {
            // Builds the extractor path as
            // AutoUpdateProgramPath\ZipSubFolderUnderAutoUpdate\ZipProgramName from configured
            // values.
            get { return ConstData.AutoUpdateProgramPath + String.Format(@"\{0}\{1}", ConstData.ZipSubFolderUnderAutoUpdate, ConstData.ZipProgramName); }
        }
    }
}
