namespace WcfLanlanixCart {
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Web;
    
    
    [ServiceContractAttribute()]
    public interface IAPPFACPayment {
        
        [OperationContractAttribute()]
        [WebGetAttribute(UriTemplate="GetAPPFACResponse/{pOrderId}/{pUser}/{pPassword}")]
        void GetAPPFACResponse(string pOrderId, string pUser, string pPassword);
        
        [OperationContractAttribute()]
        [WebGetAttribute(UriTemplate="GetAPPFACResponseSwagger/{pOrderId}")]
        void GetAPPFACResponseSwagger(string pOrderId);
    }
}
