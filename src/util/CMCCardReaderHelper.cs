/*
 * Reads an employee card number through native calls in lib/IReadInfo.dll. DEV_ReadEMPCard takes
 * the entry or exit COM port from user settings and opens the reader at the configured baud rate.
 * It then reads into a 10-byte buffer and stores the decoded number in the static Result. Once the
 * port has opened, CloseComm runs after the read, whether it worked or not.
 */
using System;
using System.Text;

namespace vs.com.dalbero.gardenor.fdr.util
{
    /// <summary>
    /// 資策提供的讀卡機類庫
    /// 讀卡號碼
    /// </summary>
    class CMCCardReaderHelper
    {
        public const string strDLL = "lib/IReadInfo.dll";

        [System.Runtime.InteropServices.DllImport(strDLL, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern void CloseComm();
        [System.Runtime.InteropServices.DllImport(strDLL, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern bool OpenComm(uint port, uint baudrate);
        [System.Runtime.InteropServices.DllImport(strDLL, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern int ReadCard(byte[] sn);

        /// <summary>
        /// 執行結果
        /// </summary>
        private static string m_strResult;
        /// <summary>
        /// Result keeps the last successful read and is not cleared when a read fails, so check the
        /// return value before using it.
        /// </summary>
        public static string Result { get { return m_strResult; } set { m_strResult = value; } }

        /// <summary>
        /// 初始化讀卡機
        /// 開啟指定的端口和波特率的讀卡機並讀取卡號
        /// 讀取成功時，卡號存入Result
        /// </summary>
        /// <param name="IsInDirection">是否为 入館掃描，true為入館掃描卡號通過,false為出館掃描卡號通過</param>
        /// <returns>讀取卡號成功：true;讀取卡號失敗：false</returns>
        public static bool DEV_ReadEMPCard(bool IsInDirection = true)
        {
            try
            {
                // A setting such as "COM3" becomes 3 once "COM" is removed. A value that is not a
                // number makes Convert throw, and the outer catch turns that into false.
                uint uiCardReaderEnterPort = Convert.ToUInt32(Properties.DDSUserSettings.Default.CardReaderEnterPort.Replace("COM", ""));
                uint uiCardReaderExitPort = Convert.ToUInt32(Properties.DDSUserSettings.Default.CardReaderExitPort.Replace("COM", ""));

                if (OpenComm(IsInDirection ? uiCardReaderEnterPort : uiCardReaderExitPort, Properties.DDSUserSettings.Default.CardReaderBaudRate))
                {
                    try
                    {
                        byte[] Sn = new byte[10];
                        int i = ReadCard(Sn);
                        // Only a return value of 1 from ReadCard counts as a successful read.
                        if (i == 1)
                        {
                            // The bytes are decoded as UTF-8 and NUL characters are removed, so a
                            // number shorter than 10 bytes loses its zero padding.
                            Result = System.Text.Encoding.UTF8.GetString(Sn).Replace("\0", "");
                            return true;
                        }
                        else
                            return false;
                    }
                    finally
                    {
                        //尝试关闭卡机
                        CloseComm();
                    }
                }
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
