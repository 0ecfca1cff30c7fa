// Data contracts of the inventory bus that the generated proxy (Reference.cs) names but does not hold.
namespace WcfLanlanixCart.srf_inventory {
    using System.ComponentModel;
    using System.Runtime.Serialization;

    [DataContract(Name = "Consulta", Namespace = "http://schemas.datacontract.org/2004/07/BL_Pelnevo.Inventarios")]
    [KnownType(typeof(InventarioPrd))]
    public partial class Consulta : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    [DataContract(Name = "CriterioBase", Namespace = "http://schemas.datacontract.org/2004/07/BL_Pelnevo.Inventarios")]
    [KnownType(typeof(Criterio))]
    public partial class CriterioBase : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        // The list of values to look up, split by the Separador of the Criterio
        [DataMember]
        public string Valor { get; set; }

        protected void RaisePropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    [DataContract(Name = "Message", Namespace = "http://schemas.datacontract.org/2004/07/BL_Pelnevo.Inventarios")]
    public partial class Message {
        [DataMember]
        public string Code { get; set; }
        [DataMember]
        public string Description { get; set; }
    }

    // Ok, and in Value and Messages the JSON texts of the InventarioPrd rows and of the Message list
    [DataContract(Name = "ResponseObject", Namespace = "http://schemas.datacontract.org/2004/07/BL_Pelnevo.Inventarios")]
    public partial class ResponseObject {
        [DataMember]
        public bool Ok { get; set; }
        [DataMember]
        public object Value { get; set; }
        [DataMember]
        public object Messages { get; set; }
    }
}
