/*
 * Each property reads its named entry from the platform configuration's GlobalParamMap on every
 * access and returns it as text through ToString. Nothing is cached, so each read reflects the map
 * as it is at that moment.
 */
using vs.com.dalbero.gardenor.fdr.util;

namespace vs.com.dalbero.gardenor.fdr.config
{
    /// <summary>
    /// 常量(讀自配置的GlobalParamMap)
    /// </summary>
    class ConstData
    {
        private static string getParam(string sName)
        {
            // A missing name makes the dictionary indexer throw KeyNotFoundException, and a null
            // value throws NullReferenceException. Neither is caught, so every property fails in
            // the same way.
            return DDSHelper.IDCIConfiguration.GlobalParamMap[sName].ToString();
        }

        /// <summary>
        /// Kiosk主程序目錄
        /// </summary>
        public static string TargetProgramPath { get { return getParam("TargetProgramPath"); } }

        /// <summary>
        /// Kiosk主程序名稱(帶exe后缀)
        /// </summary>
        public static string TargetProgramName { get { return getParam("TargetProgramName"); } }

        /// <summary>
        /// 自動更新程序目錄
        /// </summary>
        public static string AutoUpdateProgramPath { get { return getParam("AutoUpdateProgramPath"); } }

        /// <summary>
        /// 壓縮程序在自動更新程序目錄下的子目錄
        /// </summary>
        public static string ZipSubFolderUnderAutoUpdate { get { return getParam("ZipSubFolderUnderAutoUpdate"); } }

        /// <summary>
        /// 壓縮程序名稱
        /// </summary>
        public static string ZipProgramName { get { return getParam("ZipProgramName"); } }

        /// <summary>
        /// 遠程版本文件的URL
        /// </summary>
        public static string AutoUpdateRemoteURL { get { return getParam("AutoUpdateRemoteURL"); } }

        /// <summary>
        /// 備用(LH) FTP服務器
        /// </summary>
        public static string LONGHUAFTP { get { return getParam("LONGHUAFTP"); } }

        /// <summary>
        /// 備用FTP用戶名(Base64Decode密文)
        /// </summary>
        public static string LONGHUAFTPUSER { get { return getParam("LONGHUAFTPUSER"); } }

        /// <summary>
        /// 備用FTP密碼(Base64Decode密文)
        /// </summary>
        public static string LONGHUAFTPPASSWORD { get { return getParam("LONGHUAFTPPASSWORD"); } }

        /// <summary>
        /// FaceSDK授權(CryptionHelper密文)
        /// </summary>
        public static string FaceSDKKey { get { return getParam("FaceSDKKey"); } }
    }
}
