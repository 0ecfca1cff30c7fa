namespace WcfLanlanixCart.srf_inventory {
    
    [System.Serializable()]
    [System.Runtime.Serialization.DataContractAttribute(Name="InventarioPrd", Namespace="http://schemas.datacontract.org/2004/07/BL_Pelnevo.Inventarios")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public partial class InventarioPrd : WcfLanlanixCart.srf_inventory.Consulta {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private double CantidadField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CodigoFarmaciaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FarmaciaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SkuField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double Cantidad {
            get {
                return this.CantidadField;
            }
            set {
                if ((this.CantidadField.Equals(value) != true)) {
                    this.CantidadField = value;
                    this.RaisePropertyChanged("Cantidad");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CodigoFarmacia {
            get {
                return this.CodigoFarmaciaField;
            }
            set {
                if ((object.ReferenceEquals(this.CodigoFarmaciaField, value) != true)) {
                    this.CodigoFarmaciaField = value;
                    this.RaisePropertyChanged("CodigoFarmacia");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Farmacia {
            get {
                return this.FarmaciaField;
            }
            set {
                if ((object.ReferenceEquals(this.FarmaciaField, value) != true)) {
                    this.FarmaciaField = value;
                    this.RaisePropertyChanged("Farmacia");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Sku {
            get {
                return this.SkuField;
            }
            set {
                if ((object.ReferenceEquals(this.SkuField, value) != true)) {
                    this.SkuField = value;
                    this.RaisePropertyChanged("Sku");
                }
            }
        }
    }
    
    [System.Serializable()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Criterio", Namespace="http://schemas.datacontract.org/2004/07/BL_Pelnevo.Inventarios")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public partial class Criterio : WcfLanlanixCart.srf_inventory.CriterioBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SeparadorField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Separador {
            get {
                return this.SeparadorField;
            }
            set {
                if ((object.ReferenceEquals(this.SeparadorField, value) != true)) {
                    this.SeparadorField = value;
                    this.RaisePropertyChanged("Separador");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class InventarioClient : System.ServiceModel.ClientBase<WcfLanlanixCart.srf_inventory.IInventario>, WcfLanlanixCart.srf_inventory.IInventario {
        
        public InventarioClient() {
        }
        
        public InventarioClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public InventarioClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public InventarioClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public InventarioClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public WcfLanlanixCart.srf_inventory.Message NewMessage() {
            return base.Channel.NewMessage();
        }
        
        public System.Threading.Tasks.Task<WcfLanlanixCart.srf_inventory.Message> NewMessageAsync() {
            return base.Channel.NewMessageAsync();
        }
        
        public WcfLanlanixCart.srf_inventory.InventarioPrd NewInventarioPrd() {
            return base.Channel.NewInventarioPrd();
        }
        
        public System.Threading.Tasks.Task<WcfLanlanixCart.srf_inventory.InventarioPrd> NewInventarioPrdAsync() {
            return base.Channel.NewInventarioPrdAsync();
        }
        
        public WcfLanlanixCart.srf_inventory.Criterio NewCriterio() {
            return base.Channel.NewCriterio();
        }
        
        public System.Threading.Tasks.Task<WcfLanlanixCart.srf_inventory.Criterio> NewCriterioAsync() {
            return base.Channel.NewCriterioAsync();
        }
        
        public WcfLanlanixCart.srf_inventory.ResponseObject ConsultarDisponibilidadSku(string json) {
            return base.Channel.ConsultarDisponibilidadSku(json);
        }
        
        public System.Threading.Tasks.Task<WcfLanlanixCart.srf_inventory.ResponseObject> ConsultarDisponibilidadSkuAsync(string json) {
            return base.Channel.ConsultarDisponibilidadSkuAsync(json);
        }
    }
}
