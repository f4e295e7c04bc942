/*
 * Builds HTTP requests against one base address. GET sends the request and returns the response.
 * PUT appends a suffix to the base address and returns the prepared request, and the caller writes
 * the body and sends it. Both methods install a process-wide certificate callback, bypass any
 * proxy and use HTTP/1.0. The most recent request is kept and exposed through HWRequest.
 */
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Web.Services;

namespace vs.com.dalbero.gardenor.fdr.util
{
    class WebServiceHelper
    {
        /// <summary>
        /// Holds the request built by the latest GET or PUT call and is overwritten on each call.
        /// </summary>
        private HttpWebRequest httpWebRequest;
        public Uri webUrl;

        public WebServiceHelper()
        {
            webUrl = null;
        }

        /// <summary>
        /// WebServiceHelper的构造函数
        /// </summary>
        /// <param name="url">需要连接的远程web地址</param>
        public WebServiceHelper(Uri url)
        {
            webUrl = url;
        }

        /// <summary>
        /// 验证SSL证书的回调函数
        /// </summary>
        /// <param name="sender">发送方</param>
        /// <param name="certificate">待验证的证书</param>
        /// <param name="chain">通过验证的证书链</param>
        /// <param name="errors">错误信息列表</param>
        /// <returns>证书无错误时返回true</returns>
        public bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            return errors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// 对制定的web地址发起GET请求
        /// </summary>
        /// <returns>返回HttpWebResponse对象</returns>
        public HttpWebResponse WebServiceGet()
        {
            // webUrl must be set first; the parameterless constructor leaves it null, and calling
            // this method then throws.
            Uri tempUri = new Uri(webUrl.ToString());

            // ServicePointManager's callback is global, so it governs certificate checks for every
            // HTTPS connection in the process.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
            httpWebRequest = WebRequest.Create(tempUri) as HttpWebRequest;
            // An empty proxy makes the request connect directly, whatever the system proxy
            // settings are.
            httpWebRequest.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            httpWebRequest.ProtocolVersion = HttpVersion.Version10;
            httpWebRequest.Method = "get";
            // GetResponse throws WebException for error status codes, so failures reach the caller
            // as exceptions rather than as a response.
            return httpWebRequest.GetResponse() as HttpWebResponse;
        }

        /// <summary>
        /// 发起PUT方法的远程请求
        /// </summary>
        /// <param name="account">准备好的PUT参数，需要将参数信息URL编码</param>
        /// <returns>PUT请求对象</returns>
        public HttpWebRequest WebServicePut(string account)
        {
            Uri tempUri = new Uri(webUrl + account);
            System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
            httpWebRequest = WebRequest.Create(tempUri) as HttpWebRequest;
            httpWebRequest.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            httpWebRequest.ProtocolVersion = HttpVersion.Version10;
            httpWebRequest.Method = "put";
            httpWebRequest.Accept = "text/xml, application/xhtml+xml, */*";
            httpWebRequest.ContentType = "application/x-www-form-urlencoded";
            // Nothing is sent here; the caller writes the form-encoded body and then requests the
            // response.
            return httpWebRequest;
        }

        /// <summary>
        /// Returns null until GET or PUT has run at least once.
        /// </summary>
        public HttpWebRequest HWRequest
        {
            get
            {
                return this.httpWebRequest;
            }
        }
    }
}
