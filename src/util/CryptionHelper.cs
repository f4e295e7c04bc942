/*
 * Provides two pairs of DES string encryption and decryption, keyed from DDSHelper. Encrypt and
 * Decrypt use CryptionHelperKey1 in CBC mode; Encrypt2 and Decrypt2 use CryptionHelperKey2 in ECB
 * mode. Each public method passes its text and key to the private overload of the same name. Plain
 * text goes in and comes out as UTF-8 and cipher text as Base64, so text must be decrypted by the
 * pair that encrypted it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace vs.com.dalbero.gardenor.fdr.util
{
    class CryptionHelper
    {
        #region 方法
        /// <summary>
        /// 解密A
        /// </summary>
        /// <param name="encrypt"></param>
        /// <returns></returns>
        public static string Decrypt(string encrypt)
        {
            string decrypt = string.Empty;
            // Overload resolution picks the private two-argument Decrypt here, so this is not a
            // recursive call.
            decrypt = Decrypt(encrypt, DDSHelper.CryptionHelperKey1);//加密Key需要和加密時用的相同
            return decrypt;
        }
        /// <summary>
        /// 解密B
        /// </summary>
        /// <param name="encrypt"></param>
        /// <returns></returns>
        public static string Decrypt2(string encrypt)
        {
            return Decrypt2(encrypt, DDSHelper.CryptionHelperKey2);//加密Key需要和加密時用的相同
        }
        /// <summary>
        /// 加密A
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static string Encrypt(string src)
        {
            //src=LuxandData表內加密內容, Get字串
            string encrypt = string.Empty;
            encrypt = Encrypt(src, DDSHelper.CryptionHelperKey1);//加密Key需要和加密時用的相同
            return encrypt;//Get密文
        }

        /// <summary>
        /// 加密B
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static string Encrypt2(string src)
        {
            return Encrypt2(src, DDSHelper.CryptionHelperKey2);//加密Key需要和加密時用的相同
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// 解密A
        /// </summary>
        /// <param name="sToDecrypt"></param>
        /// <param name="sKey"></param>
        /// <returns></returns>
        private static string Decrypt(string sToDecrypt, string sKey)
        {
            // DES needs exactly 8 key bytes, so sKey must be 8 ASCII characters; any other length
            // makes the Key setter throw.
            using (DESCryptoServiceProvider DES = new DESCryptoServiceProvider())
            {
                DES.Mode = CipherMode.CBC;
                DES.Key = ASCIIEncoding.ASCII.GetBytes(sKey);
                // The IV comes from the same key bytes, as in Encrypt; CBC needs the same IV on
                // both sides for the first block to come out right.
                DES.IV = ASCIIEncoding.ASCII.GetBytes(sKey);
                MemoryStream ms = new MemoryStream();
                try
                {
                    using (CryptoStream cs = new CryptoStream(ms, DES.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        // Text that is not valid Base64 throws FormatException here. A wrong key
                        // or altered data can throw CryptographicException in FlushFinalBlock when
                        // the padding does not check out.
                        byte[] inData = Convert.FromBase64String(sToDecrypt);
                        cs.Write(inData, 0, inData.Length);
                        cs.FlushFinalBlock();
                        cs.Close();
                    }
                    // Closing the CryptoStream also closes ms, but ToArray still returns the data
                    // of a closed MemoryStream.
                    return Encoding.UTF8.GetString(ms.ToArray());
                }
                finally
                {
                    ms.Close();
                }
            }
        }

        /// <summary>
        /// 解密B
        /// </summary>
        /// <param name="sToDecrypt"></param>
        /// <param name="sKey"></param>
        /// <returns></returns>
        private static string Decrypt2(string sToDecrypt, string sKey)
        {
            using (DESCryptoServiceProvider DES = new DESCryptoServiceProvider())
            {
                DES.Mode = CipherMode.ECB;
                // Encodes the first KeySize/8 = 64/8 = 8 characters of the key. With single-byte
                // characters that gives the 8-byte DES key, and a key shorter than 8 characters
                // throws.
                DES.Key = Encoding.UTF8.GetBytes(sKey.ToCharArray(), 0, DES.KeySize / 8);
                // ECB does not use an IV; the zero array only fills the property.
                DES.IV = new byte[8];
                //Simple Payload
                MemoryStream msEncrypt = new MemoryStream(Convert.FromBase64String(sToDecrypt));
                // In Read mode, bytes are decrypted as the reader pulls them from the
                // Base64-decoded buffer. ReadToEnd then returns the whole plain text as a UTF-8
                // string.
                CryptoStream csDecrypt = new CryptoStream(msEncrypt, DES.CreateDecryptor(DES.Key, DES.IV), CryptoStreamMode.Read);
                StreamReader srDecrypt = new StreamReader(csDecrypt, Encoding.UTF8);
                return srDecrypt.ReadToEnd();
            }
        }
        /// <summary>
        /// 加密A
        /// </summary>
        /// <param name="sToEncrypt"></param>
        /// <param name="sKey"></param>
        /// <returns></returns>
        private static string Encrypt(string sToEncrypt, string sKey)
        {
            using (DESCryptoServiceProvider DES = new DESCryptoServiceProvider())
            {
                // The plain text is encoded as UTF-8, the same encoding Decrypt uses for its
                // output.
                byte[] inputByteArray = Encoding.UTF8.GetBytes(sToEncrypt);
                DES.Mode = CipherMode.CBC;
                DES.Key = ASCIIEncoding.ASCII.GetBytes(sKey);
                DES.IV = ASCIIEncoding.ASCII.GetBytes(sKey);
                MemoryStream ms = new MemoryStream();
                try
                {
                    using (CryptoStream cs = new CryptoStream(ms, DES.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(inputByteArray, 0, inputByteArray.Length);
                        cs.FlushFinalBlock();
                        cs.Close();
                    }
                    // Padding brings the cipher text to a multiple of 8 bytes before Base64
                    // encoding. For example, 5 UTF-8 bytes become 8, and 8 bytes become 16.
                    return Convert.ToBase64String(ms.ToArray());
                }
                finally
                {
                    ms.Close();//釋放對象
                }
            }
        }

        /// <summary>
        /// 加密B
        /// </summary>
        /// <param name="sToEncrypt"></param>
        /// <param name="sKey"></param>
        /// <returns></returns>
        private static string Encrypt2(string sToEncrypt, string sKey)
        {
            using (DESCryptoServiceProvider DES = new DESCryptoServiceProvider())
            {
                DES.Mode = CipherMode.ECB;
                // The key and zero IV are set on a second provider and passed to
                // DES.CreateEncryptor, so the ECB mode set on DES applies with this key. The key
                // is built the same way as in Decrypt2.
                DESCryptoServiceProvider desKey = new DESCryptoServiceProvider
                {
                    Key = Encoding.UTF8.GetBytes(sKey.ToCharArray(), 0, DES.KeySize / 8),
                    IV = new byte[8]
                };
                //Simple Payload
                MemoryStream msEncrypt = new MemoryStream();
                CryptoStream csDecrypt;
                try
                {
                    csDecrypt = new CryptoStream(msEncrypt, DES.CreateEncryptor(desKey.Key, desKey.IV), CryptoStreamMode.Write);
                    byte[] inputByteArray = Encoding.UTF8.GetBytes(sToEncrypt);
                    csDecrypt.Write(inputByteArray, 0, inputByteArray.Length);
                    // FlushFinalBlock writes the last padded block into msEncrypt; without it, the
                    // final bytes would be missing from the result.
                    csDecrypt.FlushFinalBlock();
                    return Convert.ToBase64String(msEncrypt.ToArray());
                }
                finally
                {
                    msEncrypt.Close();//釋放對象
                }
            }
        }
        #endregion
    }
}
