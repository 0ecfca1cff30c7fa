// Data contracts of the loyalty service that the generated proxy (Reference.cs) names but does not hold. Nothing calls the
// loyalty service: these only let the proxy compile.
namespace WcfLanlanixCart.srv_Loyalty {
    using System.ComponentModel;
    using System.Runtime.Serialization;

    [DataContract(Name = "CriterioBase", Namespace = "http://schemas.datacontract.org/2004/07/BL_Pelnevo.Lealtad")]
    [KnownType(typeof(Criterio))]
    public partial class CriterioBase : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/BL_Pelnevo.Lealtad")]
    public partial class Message {
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/BL_Pelnevo.Lealtad")]
    public partial class ResponseObject {
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/BL_Pelnevo.Lealtad")]
    public partial class ClienteCon {
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/BL_Pelnevo.Lealtad")]
    public partial class ClienteReg {
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/BL_Pelnevo.Lealtad")]
    public partial class ClientCI {
    }
}
