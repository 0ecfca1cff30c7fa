namespace WcfLanlanixCart.svc_App {
    using System.ServiceModel;
    using System;
    using System.Threading.Tasks;
    using System.CodeDom.Compiler;
    using System.ServiceModel.Description;
    
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(ConfigurationName="svc_App.IApp")]
    public interface IApp {
        
        [OperationContractAttribute(Action="http://tempuri.org/IApp/GetSettings", ReplyAction="http://tempuri.org/IApp/GetSettingsResponse")]
        SettingsModel GetSettings();
        
        [OperationContractAttribute(Action="http://tempuri.org/IApp/GetSettings", ReplyAction="http://tempuri.org/IApp/GetSettingsResponse")]
        Task<SettingsModel> GetSettingsAsync();
        
        [OperationContractAttribute(Action="http://tempuri.org/IApp/GetDeliveryStatus", ReplyAction="http://tempuri.org/IApp/GetDeliveryStatusResponse")]
        [ServiceKnownTypeAttribute(typeof(SettingsModel))]
        [ServiceKnownTypeAttribute(typeof(SettingsModel.Setting[]))]
        [ServiceKnownTypeAttribute(typeof(SettingsModel.Setting))]
        [ServiceKnownTypeAttribute(typeof(string[]))]
        Lanlanix.Shared.Request.ResponseObject GetDeliveryStatus();
        
        [OperationContractAttribute(Action="http://tempuri.org/IApp/GetDeliveryStatus", ReplyAction="http://tempuri.org/IApp/GetDeliveryStatusResponse")]
        Task<Lanlanix.Shared.Request.ResponseObject> GetDeliveryStatusAsync();
        
        [OperationContractAttribute(Action="http://tempuri.org/IApp/GetAssignedPurchases", ReplyAction="http://tempuri.org/IApp/GetAssignedPurchasesResponse")]
        [ServiceKnownTypeAttribute(typeof(SettingsModel))]
        [ServiceKnownTypeAttribute(typeof(SettingsModel.Setting[]))]
        [ServiceKnownTypeAttribute(typeof(SettingsModel.Setting))]
        [ServiceKnownTypeAttribute(typeof(string[]))]
        Lanlanix.Shared.Request.ResponseObject GetAssignedPurchases(string UserId);
        
        [OperationContractAttribute(Action="http://tempuri.org/IApp/GetAssignedPurchases", ReplyAction="http://tempuri.org/IApp/GetAssignedPurchasesResponse")]
        Task<Lanlanix.Shared.Request.ResponseObject> GetAssignedPurchasesAsync(string UserId);
        
        [OperationContractAttribute(Action="http://tempuri.org/IApp/AddAssignedPurchaseByUser", ReplyAction="http://tempuri.org/IApp/AddAssignedPurchaseByUserResponse")]
        [ServiceKnownTypeAttribute(typeof(SettingsModel))]
        [ServiceKnownTypeAttribute(typeof(SettingsModel.Setting[]))]
        [ServiceKnownTypeAttribute(typeof(SettingsModel.Setting))]
        [ServiceKnownTypeAttribute(typeof(string[]))]
        Lanlanix.Shared.Request.ResponseObject AddAssignedPurchaseByUser(int UserId, string InvoiceNumber);
        
        [OperationContractAttribute(Action="http://tempuri.org/IApp/AddAssignedPurchaseByUser", ReplyAction="http://tempuri.org/IApp/AddAssignedPurchaseByUserResponse")]
        Task<Lanlanix.Shared.Request.ResponseObject> AddAssignedPurchaseByUserAsync(int UserId, string InvoiceNumber);
        
        [OperationContractAttribute(Action="http://tempuri.org/IApp/UpdatePurchaseDeliverStatus", ReplyAction="http://tempuri.org/IApp/UpdatePurchaseDeliverStatusResponse")]
        [ServiceKnownTypeAttribute(typeof(SettingsModel))]
        [ServiceKnownTypeAttribute(typeof(SettingsModel.Setting[]))]
        [ServiceKnownTypeAttribute(typeof(SettingsModel.Setting))]
        [ServiceKnownTypeAttribute(typeof(string[]))]
        Lanlanix.Shared.Request.ResponseObject UpdatePurchaseDeliverStatus(long IdPurchase, int IdUser, short IdDeliveryStatus);
        
        [OperationContractAttribute(Action="http://tempuri.org/IApp/UpdatePurchaseDeliverStatus", ReplyAction="http://tempuri.org/IApp/UpdatePurchaseDeliverStatusResponse")]
        Task<Lanlanix.Shared.Request.ResponseObject> UpdatePurchaseDeliverStatusAsync(long IdPurchase, int IdUser, short IdDeliveryStatus);
        
        [OperationContractAttribute(Action="http://tempuri.org/IApp/DeleteAssignedPurchaseByUser", ReplyAction="http://tempuri.org/IApp/DeleteAssignedPurchaseByUserResponse")]
        [ServiceKnownTypeAttribute(typeof(SettingsModel))]
        [ServiceKnownTypeAttribute(typeof(SettingsModel.Setting[]))]
        [ServiceKnownTypeAttribute(typeof(SettingsModel.Setting))]
        [ServiceKnownTypeAttribute(typeof(string[]))]
        Lanlanix.Shared.Request.ResponseObject DeleteAssignedPurchaseByUser(int UserId, long IdPurchase);
        
        [OperationContractAttribute(Action="http://tempuri.org/IApp/DeleteAssignedPurchaseByUser", ReplyAction="http://tempuri.org/IApp/DeleteAssignedPurchaseByUserResponse")]
        Task<Lanlanix.Shared.Request.ResponseObject> DeleteAssignedPurchaseByUserAsync(int UserId, long IdPurchase);
        
        [OperationContractAttribute(Action="http://tempuri.org/IApp/AddUpdateAddressGeopoint", ReplyAction="http://tempuri.org/IApp/AddUpdateAddressGeopointResponse")]
        [ServiceKnownTypeAttribute(typeof(SettingsModel))]
        [ServiceKnownTypeAttribute(typeof(SettingsModel.Setting[]))]
        [ServiceKnownTypeAttribute(typeof(SettingsModel.Setting))]
        [ServiceKnownTypeAttribute(typeof(string[]))]
        Lanlanix.Shared.Request.ResponseObject AddUpdateAddressGeopoint(int IdUser, int IdClientAddress, decimal Lat, decimal Lon);
        
        [OperationContractAttribute(Action="http://tempuri.org/IApp/AddUpdateAddressGeopoint", ReplyAction="http://tempuri.org/IApp/AddUpdateAddressGeopointResponse")]
        Task<Lanlanix.Shared.Request.ResponseObject> AddUpdateAddressGeopointAsync(int IdUser, int IdClientAddress, decimal Lat, decimal Lon);
    }
}
