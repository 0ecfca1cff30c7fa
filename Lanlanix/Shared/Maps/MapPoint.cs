namespace Lanlanix.Shared.Maps
{
    /// <summary>
    /// Punto geográfico de una dirección.
    /// </summary>
    public class MapPoint
    {
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
    }
}
