namespace WcfLanlanixCart.srv_Loyalty {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="srv_Loyalty.ILealtad")]
    public interface ILealtad {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceBase/NewMessage", ReplyAction="http://tempuri.org/IServiceBase/NewMessageResponse")]
        Message NewMessage();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceBase/NewMessage", ReplyAction="http://tempuri.org/IServiceBase/NewMessageResponse")]
        System.Threading.Tasks.Task<Message> NewMessageAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILealtad/NewClienteCon", ReplyAction="http://tempuri.org/ILealtad/NewClienteConResponse")]
        ClienteCon NewClienteCon();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILealtad/NewClienteCon", ReplyAction="http://tempuri.org/ILealtad/NewClienteConResponse")]
        System.Threading.Tasks.Task<ClienteCon> NewClienteConAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILealtad/NewClienteReg", ReplyAction="http://tempuri.org/ILealtad/NewClienteRegResponse")]
        ClienteReg NewClienteReg();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILealtad/NewClienteReg", ReplyAction="http://tempuri.org/ILealtad/NewClienteRegResponse")]
        System.Threading.Tasks.Task<ClienteReg> NewClienteRegAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILealtad/NewCriterio", ReplyAction="http://tempuri.org/ILealtad/NewCriterioResponse")]
        Criterio NewCriterio();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILealtad/NewCriterio", ReplyAction="http://tempuri.org/ILealtad/NewCriterioResponse")]
        System.Threading.Tasks.Task<Criterio> NewCriterioAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILealtad/ConsultarCliente", ReplyAction="http://tempuri.org/ILealtad/ConsultarClienteResponse")]
        ResponseObject ConsultarCliente(Criterio cri);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILealtad/ConsultarCliente", ReplyAction="http://tempuri.org/ILealtad/ConsultarClienteResponse")]
        System.Threading.Tasks.Task<ResponseObject> ConsultarClienteAsync(Criterio cri);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILealtad/GuardarCliente", ReplyAction="http://tempuri.org/ILealtad/GuardarClienteResponse")]
        ResponseObject GuardarCliente(ClienteReg obj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILealtad/GuardarCliente", ReplyAction="http://tempuri.org/ILealtad/GuardarClienteResponse")]
        System.Threading.Tasks.Task<ResponseObject> GuardarClienteAsync(ClienteReg obj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILealtad/Regdt", ReplyAction="http://tempuri.org/ILealtad/RegdtResponse")]
        ResponseObject Regdt(string json);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILealtad/Regdt", ReplyAction="http://tempuri.org/ILealtad/RegdtResponse")]
        System.Threading.Tasks.Task<ResponseObject> RegdtAsync(string json);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILealtad/InsertaDatosConsentimientoInformado", ReplyAction="http://tempuri.org/ILealtad/InsertaDatosConsentimientoInformadoResponse")]
        ResponseObject InsertaDatosConsentimientoInformado(ClientCI infoConsentimiento);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILealtad/InsertaDatosConsentimientoInformado", ReplyAction="http://tempuri.org/ILealtad/InsertaDatosConsentimientoInformadoResponse")]
        System.Threading.Tasks.Task<ResponseObject> InsertaDatosConsentimientoInformadoAsync(ClientCI infoConsentimiento);
    }
}
