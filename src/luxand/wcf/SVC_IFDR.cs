/*
 * Provides WCF helper properties for the face recognition service. ClientIP gives the caller's IP,
 * IMyApp gives the IFDR application Spring holds under FDR_App, and DCISoapHeaderNode gives the
 * text of the DCISoapHeader SOAP header. The service behavior lets WCF run one call at a time per
 * instance. The IP and header properties depend on OperationContext.Current, so they can only be
 * used inside a running service operation.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Spring.Context;
using Spring.Context.Support;
using System.Linq;
using System.Windows.Forms;
using vs.com.dalbero.gardenor.fdr.itf;


namespace vs.com.dalbero.gardenor.fdr.luxand.wcf
{
    /// <summary>
    /// 登陸系統WCF服務接口實現方法類
    /// </summary>
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Single)]
    public class SVC_IFDR :  IFDR
    {
        #region 屬性


        /// <summary>
        /// 獲取請求IP
        /// </summary>
        public string ClientIP
        {
            get
            {
                OperationContext ctx = OperationContext.Current;
                MessageProperties properties = ctx.IncomingMessageProperties;
                // The remote endpoint property is looked up by its standard name among the
                // incoming message properties.
                RemoteEndpointMessageProperty endpoint = properties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
                var ip = endpoint.Address;
                return ip;
            }
        }

        /// <summary>
        /// 服務中某applicatin的功能代碼唯一實例(文件頭配依)
        /// </summary>
        public IFDR IMyApp
        {
            get
            {
                IApplicationContext springContext = ContextRegistry.GetContext();
                // The object is resolved again on each read, and the result is null when the
                // Spring object does not implement IFDR.
                return springContext.GetObject("FDR_App") as IFDR;
            }
        }
        /// <summary>
        /// DCI MQ Header info
        /// </summary>
        public String DCISoapHeaderNode
        {
            get
            {
                // The header's name and namespace must both match; a result of -1 means the header
                // was not found.
                int hi = OperationContext.Current.IncomingMessageHeaders.FindHeader("DCISoapHeader", "http://skytiger.dalbero.com/ISkyTiger_MACListImporter"); //$NON-NLS-1$//$NON-NLS-2$

                if (hi >= 0)
                {  //check if head. 
                    // GetHeader<String> reads the header body as a string, and ToString returns
                    // that same text.
                    String dCISoapHeader = OperationContext.Current.IncomingMessageHeaders.GetHeader<String>(hi).ToString(); //$NON-NLS-1$
                    return dCISoapHeader;
                }
                else
                {
                    throw new KeyNotFoundException("DCISoapHeader is missing !"); //$NON-NLS-1$
                }
            }
            set
            {
                // Every assignment throws, so callers can only read this property.
                throw new NotImplementedException("DCISoapHeaderNode: there is no set accessor"); //$NON-NLS-1$
            }
        }

        #endregion



    }
}
