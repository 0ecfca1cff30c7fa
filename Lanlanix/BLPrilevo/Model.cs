using Lanlanix.DALCart;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Lanlanix.BLPrilevo.Model
{
    /// <summary>
    /// Contexto de canjes e inventario temporal: el mismo modelo de todo el carrito.
    /// </summary>
    public class PELNEVOCartEntities : LanlanixBaseCartEntities
    {
        // Publica los canjes cargados: activos los que están vigentes hoy
        public void ProcessExchanges()
        {
            DateTime today = DateTime.Today;
            foreach (var exchange in Exchanges.ToList())
                exchange.IsActive = exchange.StartDate <= today && exchange.EndDate >= today;
            SaveChanges();
        }

        // Borra el inventario temporal y las distancias del carrito
        public void DeleteTempData(Guid idCart)
        {
            Lanlanix.BLBomba.Inventory.InventoryResponse.DeleteProductInventotyByIDCart(idCart.ToString());
        }
    }

    /// <summary>
    /// Canje de un laboratorio (promoción de lleve X por cantidad) que se carga desde el sistema de canjes.
    /// </summary>
    public class Exchange
    {
        [Key]
        public int IDExchange { get; set; }
        public string Laboratory { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string CustomerMessage { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int Stage { get; set; }
        public bool IsActive { get; set; }
        public DateTime? CreateDate { get; set; }
        public string CreateProgId { get; set; }
        public string CreateUserId { get; set; }
        public DateTime? UpdateDate { get; set; }
        public string UpdateProgId { get; set; }
        public string UpdateUserId { get; set; }
    }

    /// <summary>
    /// Existencias de un SKU por tienda que devolvió el inventario para un carrito.
    /// </summary>
    public class TempInventory
    {
        [Key]
        public int IDTempInventory { get; set; }
        public int Cantidad { get; set; }
        public string CodigoFarmacia { get; set; }
        public string Farmacia { get; set; }
        public string Sku { get; set; }
        public string IDCart { get; set; }
        public DateTime CreateDate { get; set; }
        public string CreateProgId { get; set; }
        public string CreateUserId { get; set; }
    }

    /// <summary>
    /// Distancia y tiempo de una tienda (Alias) a la dirección del cliente para un carrito.
    /// </summary>
    public class TempShopInventory
    {
        [Key]
        public int IDTempShopInventory { get; set; }
        public string Alias { get; set; }
        public string DistanceText { get; set; }
        public int Distance { get; set; }
        public string Duration { get; set; }
        public string IDCart { get; set; }
        public DateTime CreateDate { get; set; }
        public string CreateProgId { get; set; }
        public string CreateUserId { get; set; }
    }
}
