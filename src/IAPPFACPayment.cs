/*
 * WCF service contract exposing two HTTP GET operations, each taking an order id from the URL path
 * and returning no data.
 */
namespace WcfLanlanixCart {
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Web;
    
    
    [ServiceContractAttribute()]
    public interface IAPPFACPayment {
        
        [OperationContractAttribute()]
        [WebGetAttribute(UriTemplate="GetAPPFACResponse/{pOrderId}")]
        void GetAPPFACResponse(string pOrderId);
        
        /// <summary>
        /// Same signature as the operation above; only the URI template differs.
        /// </summary>
        [OperationContractAttribute()]
        [WebGetAttribute(UriTemplate="GetAPPFACResponseSwagger/{pOrderId}")]
        void GetAPPFACResponseSwagger(string pOrderId);
    }
}
