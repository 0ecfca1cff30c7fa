namespace WcfLanlanixCart.srf_inventory {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="srf_inventory.IInventario")]
    public interface IInventario {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceBase/NewMessage", ReplyAction="http://tempuri.org/IServiceBase/NewMessageResponse")]
        Message NewMessage();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceBase/NewMessage", ReplyAction="http://tempuri.org/IServiceBase/NewMessageResponse")]
        System.Threading.Tasks.Task<Message> NewMessageAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IInventario/NewInventarioPrd", ReplyAction="http://tempuri.org/IInventario/NewInventarioPrdResponse")]
        InventarioPrd NewInventarioPrd();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IInventario/NewInventarioPrd", ReplyAction="http://tempuri.org/IInventario/NewInventarioPrdResponse")]
        System.Threading.Tasks.Task<InventarioPrd> NewInventarioPrdAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IInventario/NewCriterio", ReplyAction="http://tempuri.org/IInventario/NewCriterioResponse")]
        Criterio NewCriterio();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IInventario/NewCriterio", ReplyAction="http://tempuri.org/IInventario/NewCriterioResponse")]
        System.Threading.Tasks.Task<Criterio> NewCriterioAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IInventario/ConsultarDisponibilidadSku", ReplyAction="http://tempuri.org/IInventario/ConsultarDisponibilidadSkuResponse")]
        ResponseObject ConsultarDisponibilidadSku(string json);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IInventario/ConsultarDisponibilidadSku", ReplyAction="http://tempuri.org/IInventario/ConsultarDisponibilidadSkuResponse")]
        System.Threading.Tasks.Task<ResponseObject> ConsultarDisponibilidadSkuAsync(string json);
    }
}
