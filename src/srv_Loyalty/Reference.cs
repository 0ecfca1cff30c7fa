namespace WcfLanlanixCart.srv_Loyalty {
    
    [System.Serializable()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Criterio", Namespace="http://schemas.datacontract.org/2004/07/BL_Pelnevo.Lealtad")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public partial class Criterio : WcfLanlanixCart.srv_Loyalty.CriterioBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private short TipoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TopCanjesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TopComprasField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public short Tipo {
            get {
                return this.TipoField;
            }
            set {
                if ((this.TipoField.Equals(value) != true)) {
                    this.TipoField = value;
                    this.RaisePropertyChanged("Tipo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TopCanjes {
            get {
                return this.TopCanjesField;
            }
            set {
                if ((this.TopCanjesField.Equals(value) != true)) {
                    this.TopCanjesField = value;
                    this.RaisePropertyChanged("TopCanjes");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TopCompras {
            get {
                return this.TopComprasField;
            }
            set {
                if ((this.TopComprasField.Equals(value) != true)) {
                    this.TopComprasField = value;
                    this.RaisePropertyChanged("TopCompras");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class LealtadClient : System.ServiceModel.ClientBase<WcfLanlanixCart.srv_Loyalty.ILealtad>, WcfLanlanixCart.srv_Loyalty.ILealtad {
        
        public LealtadClient() {
        }
        
        public LealtadClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public LealtadClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LealtadClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LealtadClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public WcfLanlanixCart.srv_Loyalty.Message NewMessage() {
            return base.Channel.NewMessage();
        }
        
        public System.Threading.Tasks.Task<WcfLanlanixCart.srv_Loyalty.Message> NewMessageAsync() {
            return base.Channel.NewMessageAsync();
        }
        
        public WcfLanlanixCart.srv_Loyalty.ClienteCon NewClienteCon() {
            return base.Channel.NewClienteCon();
        }
        
        public System.Threading.Tasks.Task<WcfLanlanixCart.srv_Loyalty.ClienteCon> NewClienteConAsync() {
            return base.Channel.NewClienteConAsync();
        }
        
        public WcfLanlanixCart.srv_Loyalty.ClienteReg NewClienteReg() {
            return base.Channel.NewClienteReg();
        }
        
        public System.Threading.Tasks.Task<WcfLanlanixCart.srv_Loyalty.ClienteReg> NewClienteRegAsync() {
            return base.Channel.NewClienteRegAsync();
        }
        
        public WcfLanlanixCart.srv_Loyalty.Criterio NewCriterio() {
            return base.Channel.NewCriterio();
        }
        
        public System.Threading.Tasks.Task<WcfLanlanixCart.srv_Loyalty.Criterio> NewCriterioAsync() {
            return base.Channel.NewCriterioAsync();
        }
        
        public WcfLanlanixCart.srv_Loyalty.ResponseObject ConsultarCliente(WcfLanlanixCart.srv_Loyalty.Criterio cri) {
            return base.Channel.ConsultarCliente(cri);
        }
        
        public System.Threading.Tasks.Task<WcfLanlanixCart.srv_Loyalty.ResponseObject> ConsultarClienteAsync(WcfLanlanixCart.srv_Loyalty.Criterio cri) {
            return base.Channel.ConsultarClienteAsync(cri);
        }
        
        public WcfLanlanixCart.srv_Loyalty.ResponseObject GuardarCliente(WcfLanlanixCart.srv_Loyalty.ClienteReg obj) {
            return base.Channel.GuardarCliente(obj);
        }
        
        public System.Threading.Tasks.Task<WcfLanlanixCart.srv_Loyalty.ResponseObject> GuardarClienteAsync(WcfLanlanixCart.srv_Loyalty.ClienteReg obj) {
            return base.Channel.GuardarClienteAsync(obj);
        }
        
        public WcfLanlanixCart.srv_Loyalty.ResponseObject Regdt(string json) {
            return base.Channel.Regdt(json);
        }
        
        public System.Threading.Tasks.Task<WcfLanlanixCart.srv_Loyalty.ResponseObject> RegdtAsync(string json) {
            return base.Channel.RegdtAsync(json);
        }
        
        public WcfLanlanixCart.srv_Loyalty.ResponseObject InsertaDatosConsentimientoInformado(WcfLanlanixCart.srv_Loyalty.ClientCI infoConsentimiento) {
            return base.Channel.InsertaDatosConsentimientoInformado(infoConsentimiento);
        }
        
        public System.Threading.Tasks.Task<WcfLanlanixCart.srv_Loyalty.ResponseObject> InsertaDatosConsentimientoInformadoAsync(WcfLanlanixCart.srv_Loyalty.ClientCI infoConsentimiento) {
            return base.Channel.InsertaDatosConsentimientoInformadoAsync(infoConsentimiento);
        }
    }
}
