/*
 * Downloads an update file over FTP with SSL into a temporary folder, showing progress on a
 * ProgressBar and status text on a control. downloadFile first deletes a local copy whose MD5 does
 * not match. It then tries the server named in the AutoUpdateModel, and if that fails it switches
 * FtpUser and FtpPassWord to the ConstData values and tries the backup server. download resumes a
 * partial file from its current length and deletes the file on failure. Both credentials go
 * through Base64Decode before use, so the properties must hold the encoded form, set before the
 * first attempt.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using vs.com.dalbero.gardenor.fdr.auto_update.controller;
using vs.com.dalbero.gardenor.fdr.config;
using vs.com.dalbero.gardenor.fdr.auto_update;
using vs.com.dalbero.quabenex.telrerel.dci.ped.itf;
using System.Net;
using System.ServiceModel;
using Spring.Context.Support;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace vs.com.dalbero.gardenor.fdr.util
{
    class FTPHelper
    {
        #region 變量

        /// <summary>
        /// ftp密碼
        /// </summary>
        private string m_sFtpPassWord;

        /// <summary>
        /// ftp用戶名
        /// </summary>
        private string m_sFtpUser; 
        #endregion

        #region 屬性

        /// <summary>
        /// 存取ftp密碼
        /// </summary>
        public string FtpPassWord
        {
            get
            {
                return m_sFtpPassWord;
            }
            set
            {
                m_sFtpPassWord = value;
            }
        }

        /// <summary>
        /// 存取ftp用戶名
        /// </summary>
        public string FtpUser
        {
            get
            {
                return m_sFtpUser;
            }
            set
            {
                m_sFtpUser = value;
            }
        }
        #endregion

        #region 方法

        /// <summary>
        /// 下載文件到臨時文件夾 
        /// </summary>
        public bool downloadFile(String sDownloadTempDir, AutoUpdateModel aum, 
            ProgressBar pbDownFile, Control lbState)
        {
            try
            {
                // Progress restarts at zero for each call.
                pbDownFile.Value = 0;

                string sFile = aum.fileName;//檔名

                // The file name is appended after a slash to whatever host and path aum.strFtp
                // holds.
                string sFtp1 = "ftp://" + aum.strFtp + "/" + sFile;//更新服務器ftp主路徑

                //檔案儲存路徑
                string saveFile = sDownloadTempDir + "\\" + sFile;

                #region 优化
                //檔案存在但MD5檢查不符時，在此刪除檔案
                if (!ZipFileDAL.IsFileExistedAndMD5CodeMatched(aum.md5, saveFile) && File.Exists(saveFile))
                {
                    // Only a file that exists and fails the MD5 check is removed here. A matching
                    // file stays in place, and download() then appends from its current length.
                    FileDirectoryDAL.DeleteFile(saveFile);//刪除檔案
                }
                #endregion

                //下載更新檔
                //1. 先用GG FTP server logic
                if( download(saveFile, sFtp1, pbDownFile, lbState) ) {
                    // The backup server is tried only when the first download returns false.
                    return true;
                }
                //2. 用LH backup FTP server logic
                //網域問題,抓LH需靠設定
                string sFtp2 = "ftp://" + ConstData.LONGHUAFTP + "/" + sFile;

                // These overwrite this instance's credentials, so later calls on the same
                // FTPHelper also use the backup values.
                FtpUser = ConstData.LONGHUAFTPUSER;

                FtpPassWord = ConstData.LONGHUAFTPPASSWORD;

                if (download(saveFile, sFtp2, pbDownFile, lbState)) {
                    return true;
                }
            } catch (Exception ex) {
                // Exceptions from the steps above, such as the MD5 check or a null model, are
                // logged and end in false.
                DDSHelper.Log(DCILogLevel.ERROR, "下載完整失敗：" + ex.Message + ex.TargetSite);
            }
            return false;
        }

        /// <summary>
        ///下載更新檔
        /// </summary>
        public bool download(String sDownloadFilepath, String sDownloadURL, ProgressBar pbDownFile, Control lbState) {
            FileStream outputStream = null;
            WebResponse response = null;
            Stream ftpStream = null;
            bool bDownloaded = false;
            try
            {
                Uri sourceUri = new Uri(sDownloadURL);
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(sourceUri);
                request.UseBinary = true;
                // With EnableSsl, FtpWebRequest asks the server for TLS before logging in, so the
                // server must support it.
                request.EnableSsl = true;
                // Both stored values are decoded on every request, not when they are set.
                request.Credentials = new NetworkCredential(Base64Decode(FtpUser), Base64Decode(FtpPassWord));
                // The empty proxy sends the request directly and bypasses any configured proxy.
                request.Proxy = GlobalProxySelection.GetEmptyWebProxy();
                request.Method = WebRequestMethods.Ftp.DownloadFile;
                if (File.Exists(sDownloadFilepath))
                {
                    //已存在則從檔尾續傳
                    request.ContentOffset = new FileInfo(sDownloadFilepath).Length;
                    // Append mode puts the bytes sent from ContentOffset onward after the bytes
                    // already on disk.
                    outputStream = new FileStream(sDownloadFilepath, FileMode.Append, FileAccess.Write);
                }//若不存在創文件
                else
                {
                    outputStream = new FileStream(sDownloadFilepath, FileMode.Create, FileAccess.Write);
                }

                // += adds this handler to the process-wide static callback, so it applies to every
                // ServicePointManager-based TLS connection in the process.
                ServicePointManager.ServerCertificateValidationCallback += AcceptValidCertificatePolicy;
                lbState.Text = AutoUpdateResource.DownloadComplete;
                response = request.GetResponse();
                // The bar's maximum comes from the reported length, and the loop below stops once
                // Value reaches it.
                pbDownFile.Maximum = (int)(response.ContentLength);
                ftpStream = response.GetResponseStream();

                //單次讀取緩存大小
                int buffSize = 1024;
                byte[] buffer = new byte[buffSize];
                    // The loop ends when the counted bytes equal the maximum or when Read returns
                    // 0. For example, if each read fills the buffer, a 2500-byte file is read as
                    // 1024, 1024 and 452 bytes and reaches Maximum without a zero-length read.
                    while (pbDownFile.Maximum != pbDownFile.Value)
                    {
                        int readSize = ftpStream.Read(buffer, 0, buffer.Length);
                        // Only readSize bytes are written, because a read may return fewer than
                        // 1024.
                        outputStream.Write(buffer, 0, readSize);
                        pbDownFile.Value += readSize;
                        if (readSize == 0)
                        {
                            break;
                        }
                    }
                    // Set before returning so that the finally block keeps the file.
                    bDownloaded = true;
                    return true;
            }
            catch (Exception ex)
            {
                // On any failure the status control shows the link-failure text, and the method
                // falls through to return false.
                lbState.Text = AutoUpdateResource.LinkRemoteFTPFailure;

                DDSHelper.Log(DCILogLevel.ERROR, "FTP文件下载方法失败：" + ex.Message + ex.StackTrace);
            }
            finally
            {
                //释放資源
                if (outputStream != null)
                {
                    outputStream.Dispose();
                }
                if (response != null)
                {
                    response.Close();
                }
                if (ftpStream != null)
                {
                    ftpStream.Dispose();
                }
                //下載失敗時刪除下載過檔案
                if (!bDownloaded)
                {
                    // This also removes a resumed partial file, so when the first server fails,
                    // the backup server in downloadFile starts again from an empty file.
                    FileDirectoryDAL.DeleteFile(sDownloadFilepath);
                }
            }
            return false;//失败返回false
        }

        /// <summary>
        /// Returning true only when there are no SSL policy errors keeps the normal check: a name
        /// mismatch or an untrusted chain makes the connection fail.
        /// </summary>
        public static bool AcceptValidCertificatePolicy(object sender, X509Certificate certificate, X509Chain chain,
             SslPolicyErrors sslPolicyErrors)
        {
            //只接受驗證無誤的服務器證書
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// 解密成明文，以mode=64加密鎖的Base64Decode算法
        /// </summary>
        /// <param name="source">密文</param>
        /// <returns></returns>
        private string Base64Decode(string source)
        {
            // Encoding.Default is the system's ANSI code page on the .NET Framework, so characters
            // outside ASCII depend on the machine's settings.
            byte[] bInput = Encoding.Default.GetBytes(source);
            // Every 4 input characters give 3 output bytes, rounded down; for example, 10
            // characters give 7 bytes.
            byte[] bOut = new byte[bInput.Length * 3 / 4];
            for (int i = 0; i < bInput.Length; i++)
            {
                // Each character code is lowered by 60, and the shifts below then treat each value
                // as a 6-bit group.
                bInput[i] = (byte)(bInput[i] - 60);
            }
            // Each full group of 4 values packs into 3 bytes: 6+2 bits, then 4+4 bits, then 2+6
            // bits.
            for (int i = 0; i < bInput.Length / 4; i++)
            {
                bOut[i * 3] = (byte)((byte)(bInput[i * 4] << 2) + (byte)(bInput[i * 4 + 1] >> 4));
                bOut[i * 3 + 1] = (byte)((byte)(bInput[i * 4 + 1] << 4) + (byte)(bInput[i * 4 + 2] >> 2));
                bOut[i * 3 + 2] = (byte)((byte)(bInput[i * 4 + 2] << 6) + bInput[i * 4 + 3]);
            }

            // Handles a short final group. With 10 characters, bOut has 7 bytes and 7 % 3 == 1, so
            // the last byte comes from values 8 and 9. With 11 characters, bOut has 8 bytes and 8
            // % 3 == 2, so the last two bytes come from values 8, 9 and 10.
            if (bOut.Length % 3 == 2)
            {
                bOut[bOut.Length - 2] = (byte)((byte)(bInput[bInput.Length - 3] << 2) + (byte)(bInput[bInput.Length - 2] >> 4));
                bOut[bOut.Length - 1] = (byte)((byte)(bInput[bInput.Length - 2] << 4) + (byte)(bInput[bInput.Length - 1] >> 2));
            }
            else if (bOut.Length % 3 == 1)
            {
                bOut[bOut.Length - 1] = (byte)((byte)(bInput[bInput.Length - 2] << 2) + (byte)(bInput[bInput.Length - 1] >> 4));
            }

            // The bytes are turned back into text with the same Encoding.Default used on the
            // input.
            return Encoding.Default.GetString(bOut);
        }
        #endregion
    }
}
