/*
 * Both version records are read from the same XML shape, a NewDataSet, and only its first item is
 * returned. The local record comes from conf/AutoUpdate.xml under the target program's folder, and
 * the remote one from the body of an HTTP GET to the configured URL.
 */
using System;
using System.IO;
using System.Net;
using System.Xml.Serialization;
using vs.com.dalbero.gardenor.fdr.config;
using vs.com.dalbero.gardenor.fdr.util;

namespace vs.com.dalbero.gardenor.fdr.auto_update.controller
{
    /// <summary>
    /// 版本文件(NewDataSet XML)讀取
    /// </summary>
    class AutoUpdateDAL
    {
        /// <summary>
        /// 讀取Kiosk主程序目錄下的本地版本文件
        /// </summary>
        public AutoUpdateModel GetLocalModAuto()
        {
            // A missing file throws FileNotFoundException, which is not caught here.
            return readModel(File.OpenRead(Path.Combine(ConstData.TargetProgramPath, "conf", "AutoUpdate.xml")));
        }

        /// <summary>
        /// 讀取更新服務器上的版本文件
        /// </summary>
        public AutoUpdateModel GetRemoteModAuto()
        {
            HttpWebResponse response = new WebServiceHelper(new Uri(ConstData.AutoUpdateRemoteURL)).WebServiceGet();
            using (response)
            {
                return readModel(response.GetResponseStream());
            }
        }

        private static AutoUpdateModel readModel(Stream stream)
        {
            using (stream)
            {
                // An empty Items throws on the [0] index; the using block disposes the stream
                // either way.
                return ((NewDataSet)new XmlSerializer(typeof(NewDataSet)).Deserialize(stream)).Items[0];
            }
        }
    }
}
