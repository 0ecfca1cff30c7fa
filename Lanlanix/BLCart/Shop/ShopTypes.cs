/*
 * Entity classes for shop types, phone types, phones, weekly schedules and delivery areas, each
 * with a [Key] identifier. Three of them (ShopType, ShopPhoneType and DeliveryArea) also carry a
 * query that opens its own LanlanixBaseCartEntities context, reads one table ordered by its
 * identifier, and materializes the result before the context is disposed.
 */
using Lanlanix.DALCart;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Lanlanix.BLCart.Shop
{
    public class ShopType
    {
        [Key]
        public int IDShopType { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// This is an instance method but it reads no instance state, so a caller can run it on any
        /// ShopType, even a new empty one.
        /// </summary>
        public List<ShopType> GetAllShopTypes()
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // ToList runs inside the using block because the query is deferred; enumerating it
                // after the block would run against a disposed context.
                return db.ShopTypes.OrderBy(t => t.IDShopType).ToList();
            }
        }
    }

    public class ShopPhoneType
    {
        [Key]
        public int IDShopPhoneType { get; set; }
        public string Description { get; set; }

        public static List<ShopPhoneType> GetAllShopPhoneTypes()
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                return db.ShopPhoneTypes.OrderBy(t => t.IDShopPhoneType).ToList();
            }
        }
    }

    public class ShopPhone
    {
        [Key]
        public int IDShopPhone { get; set; }
        public int IDShop { get; set; }
        public int IDShopPhoneType { get; set; }
        public string Number { get; set; }
    }

    /// <summary>
    /// Horario de la tienda para un día de la semana (0 = domingo); CloseTime 24:00 cierra a medianoche.
    /// </summary>
    public class ShopSchedule
    {
        [Key]
        public int IDShopSchedule { get; set; }
        public int IDShop { get; set; }
        /// <summary>
        /// Matched against (int)DateTime.Now.DayOfWeek in ShopView.ValidateScheduleAvailability, so
        /// the numbering must follow System.DayOfWeek.
        /// </summary>
        public int DayOfWeek { get; set; }
        public TimeSpan OpenTime { get; set; }
        public TimeSpan CloseTime { get; set; }
    }

    /// <summary>
    /// Zona (distrito) a la que entrega una tienda.
    /// </summary>
    public class DeliveryArea
    {
        [Key]
        public int IDDeliveryArea { get; set; }
        public int IDShop { get; set; }
        public int IDAddressProvince { get; set; }
        public int IDAddressCanton { get; set; }
        public int IDAddressDistrict { get; set; }
        public decimal DeliveryCost { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// Like GetAllShopTypes, this is an instance method that uses only its argument.
        /// </summary>
        public List<DeliveryArea> GetDeliveryAreaByIDShop(int idShop)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Inactive areas are left out. An unknown shop id, or a shop whose areas are all
                // inactive, gives an empty list rather than null.
                return db.DeliveryAreas.Where(a => a.IDShop == idShop && a.IsActive).OrderBy(a => a.IDDeliveryArea).ToList();
            }
        }
    }
}
