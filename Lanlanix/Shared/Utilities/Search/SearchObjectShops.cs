using System.Runtime.Serialization;

namespace Lanlanix.Shared.Utilities.Search
{
    /// <summary>
    /// Filtro de búsqueda de tiendas: tipos (0 = todos), texto, y ubicación (0 = sin filtrar ese nivel).
    /// </summary>
    [DataContract]
    public class SearchObjectShops
    {
        [DataMember]
        public int[] ShopTypes { get; set; }
        [DataMember]
        public string Argument { get; set; }
        [DataMember]
        public int IdProvince { get; set; }
        [DataMember]
        public int IdCanton { get; set; }
        [DataMember]
        public int IdDistrict { get; set; }
    }
}
