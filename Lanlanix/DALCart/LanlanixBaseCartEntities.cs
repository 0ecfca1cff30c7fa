using BLEcommerce.Client.Address;
using Lanlanix.BLCart.Image;
using Lanlanix.BLCart.Scheduled;
using Lanlanix.DALCart.Models;
using Microsoft.EntityFrameworkCore;
using System.Configuration;

namespace Lanlanix.DALCart
{
    /// <summary>
    /// Modelo de datos de todo el carrito. El esquema se crea desde el modelo la primera vez que se abre.
    /// </summary>
    public class LanlanixBaseCartEntities : DbContext
    {
        private static readonly object schemaLock = new object();
        private static bool schemaReady;

        public LanlanixBaseCartEntities()
        {
            lock (schemaLock)
            {
                if (!schemaReady)
                {
                    Database.EnsureCreated();
                    schemaReady = true;
                }
            }
        }
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseNpgsql(ConfigurationManager.ConnectionStrings["LanlanixBaseCartEntities"].ConnectionString);
        }

        public DbSet<GeneralSetting> GeneralSettings { get; set; }
        public DbSet<ErrorLog> ErrorLogs { get; set; }
        public DbSet<AddressProvince> AddressProvinces { get; set; }
        public DbSet<AddressCanton> AddressCantons { get; set; }
        public DbSet<AddressDistrict> AddressDistricts { get; set; }
        public DbSet<ImageFile> ImageFiles { get; set; }
        public DbSet<Lanlanix.BLCart.Shop.Shop> Shops { get; set; }
        public DbSet<Lanlanix.BLCart.Shop.ShopType> ShopTypes { get; set; }
        public DbSet<Lanlanix.BLCart.Shop.ShopPhone> ShopPhones { get; set; }
        public DbSet<Lanlanix.BLCart.Shop.ShopPhoneType> ShopPhoneTypes { get; set; }
        public DbSet<Lanlanix.BLCart.Shop.ShopSchedule> ShopSchedules { get; set; }
        public DbSet<Lanlanix.BLCart.Shop.DeliveryArea> DeliveryAreas { get; set; }
        public DbSet<ScheduledBlock> ScheduledBlocks { get; set; }
    }
}
