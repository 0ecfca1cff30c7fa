/*
 * Defines the EF Core context over PostgreSQL that holds the cart's tables, including Prilevo and
 * BLBomba entities; other contexts extend it by inheritance. Each construction clears the ambient
 * transaction and, the first time in the process, creates the schema from the model. OnConfiguring
 * reads the connection string from configuration.
 */
using BLEcommerce.Client.Address;
using Lanlanix.BLCart.Image;
using Lanlanix.BLCart.Scheduled;
using Lanlanix.DALCart.Models;
using Microsoft.EntityFrameworkCore;
using System.Configuration;
using System.Transactions;

namespace Lanlanix.DALCart
{
    /// <summary>
    /// Modelo de datos de todo el carrito. El esquema se crea desde el modelo la primera vez que se abre.
    /// </summary>
    public class LanlanixBaseCartEntities : DbContext
    {
        /// <summary>
        /// Shared by every instance and every derived context in the process, so the schema check
        /// runs once per process rather than once per context.
        /// </summary>
        private static readonly object schemaLock = new object();
        private static bool schemaReady;

        /// <summary>
        /// Every context, including PELNEVOCartEntities and LanlanixBaseCartEntitiesProduct, runs
        /// this constructor, so any of them can be the one that creates the schema.
        /// </summary>
        public LanlanixBaseCartEntities()
        {
            // Ninguna operación usa transacciones de ambiente. Bajo Mono a veces un hilo del host queda con una que nunca
            // termina; EF Core se uniría a ella y la conexión volvería al pool con la transacción abierta.
            Transaction.Current = null;
            // The lock is held during the database call, so concurrent first constructions wait
            // for the first one to finish instead of each running EnsureCreated.
            lock (schemaLock)
            {
                if (!schemaReady)
                {
                    // EnsureCreated does not migrate: when the database already has tables it does
                    // nothing, so a DbSet added later gets no table from here. Its first use also
                    // triggers OnConfiguring.
                    Database.EnsureCreated();
                    // Set only after EnsureCreated returns. If it throws, the flag stays false and
                    // the next constructor tries again.
                    schemaReady = true;
                }
            }
        }
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Uses the connection string named after this class. If that entry is absent, the
            // indexer returns null and reading ConnectionString throws.
            optionsBuilder.UseNpgsql(ConfigurationManager.ConnectionStrings["LanlanixBaseCartEntities"].ConnectionString);
        }

        /// <summary>
        /// Each set maps one entity type. Unless an entity configures its own name, its table takes
        /// the property name, which Npgsql quotes so that case is kept.
        /// </summary>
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
        public DbSet<Lanlanix.BLCart.Product.Product> Products { get; set; }
        public DbSet<Lanlanix.BLCart.Product.ProductAttribute> ProductAttributes { get; set; }
        public DbSet<Lanlanix.BLCart.Product.ProductCategory> ProductCategories { get; set; }
        public DbSet<Lanlanix.BLCart.Product.ProductStep> ProductSteps { get; set; }
        public DbSet<Lanlanix.BLCart.Product.LinkedProduct> LinkedProducts { get; set; }
        public DbSet<Lanlanix.BLCart.Product.ProductSet> ProductSets { get; set; }
        public DbSet<Lanlanix.BLCart.Product.Color> Colors { get; set; }
        public DbSet<Lanlanix.BLCart.Product.ProductBrand> ProductBrands { get; set; }
        public DbSet<Lanlanix.BLCart.Product.ProductType> ProductTypes { get; set; }
        public DbSet<Lanlanix.BLCart.Product.RecentSearch> RecentSearches { get; set; }
        public DbSet<Lanlanix.BLCart.Product.CommentByProduct> CommentsByProduct { get; set; }
        public DbSet<Lanlanix.BLCart.Product.DatalakeCartProductEcommerce> DatalakeCartProductsEcommerce { get; set; }
        public DbSet<Lanlanix.DALCart.Product.ProductShop> ProductShops { get; set; }
        public DbSet<Lanlanix.DALCart.Product.ProductDeliveryMethod> ProductDeliveryMethods { get; set; }
        public DbSet<Lanlanix.DALCart.Product.ProductSetCategoryConstraint> ProductSetCategoryConstraints { get; set; }
        public DbSet<Lanlanix.DALCart.Product.FlashSaleLog> FlashSaleLogs { get; set; }
        public DbSet<Lanlanix.BLCart.Cart.Favorite.ClientFavoriteProduct> ClientFavoriteProducts { get; set; }
        public DbSet<Lanlanix.BLCart.Cart.Favorite.ClientFavoriteOrder> ClientFavoriteOrders { get; set; }
        public DbSet<Lanlanix.DALCart.Product.ProductSetSKURule> ProductSetSKURules { get; set; }
        /// <summary>
        /// Carts stores StoredCart rows keyed by the cart Guid, and the whole cart content sits in
        /// CartXML.
        /// </summary>
        public DbSet<StoredCart> Carts { get; set; }
        public DbSet<CartCombo> CartCombos { get; set; }
        public DbSet<CartRemovalLog> CartRemovalLogs { get; set; }
        /// <summary>
        /// GatewayLogs and GatewayHtmls tie a gateway reply either to a purchase or to an external
        /// order id, which is why IDPurchase is nullable.
        /// </summary>
        public DbSet<GatewayLog> GatewayLogs { get; set; }
        public DbSet<GatewayHtml> GatewayHtmls { get; set; }
        public DbSet<UberLog> UberLogs { get; set; }
        public DbSet<Lanlanix.BLCart.Purchase.Purchase> Purchases { get; set; }
        public DbSet<Lanlanix.BLCart.Purchase.PurchaseDetail> PurchaseDetails { get; set; }
        public DbSet<Lanlanix.BLCart.ExternalPurchase.InventoryDetail> InventoryDetails { get; set; }
        public DbSet<Lanlanix.BLCart.Cart.Purchase.DeliveryMethod.DeliveryMethod> DeliveryMethods { get; set; }
        public DbSet<Lanlanix.BLCart.Cart.Purchase.PaymentMethod.PaymentMethod> PaymentMethods { get; set; }
        public DbSet<Lanlanix.BLCart.Cart.Purchase.Tax.Tax> Taxes { get; set; }
        public DbSet<Lanlanix.BLCart.Cart.Purchase.PaymentMethod.Credomatic.SavedCard> SavedCards { get; set; }
        public DbSet<Lanlanix.BLCart.Client.ClientFullEntity> Clients { get; set; }
        public DbSet<Lanlanix.BLCart.Client.ClientCoupon> ClientCoupons { get; set; }
        public DbSet<Lanlanix.BLCart.Client.ClientAddress.ClientAddress> ClientAddresses { get; set; }
        public DbSet<Lanlanix.BLCart.Promotion.Coupon.GiftCertificate> GiftCertificates { get; set; }
        public DbSet<Lanlanix.BLCart.Cart.SatisfactionSurvey> SatisfactionSurveys { get; set; }
        public DbSet<Lanlanix.BLCart.Cart.SurveyPurchaseRating> SurveyPurchaseRatings { get; set; }
        /// <summary>
        /// NPSAnswers is the set that NPS.SaveNPS inserts into.
        /// </summary>
        public DbSet<Lanlanix.BLPrilevo.NPS.NPS> NPSAnswers { get; set; }
        /// <summary>
        /// Maps Model.Exchange, whose IsActive PELNEVOCartEntities.ProcessExchanges recomputes from
        /// the dates. It does not map the BLPrilevo.Exchange.Exchange class that wraps BLBomba.
        /// </summary>
        public DbSet<Lanlanix.BLPrilevo.Model.Exchange> Exchanges { get; set; }
        /// <summary>
        /// Per-cart rows keyed by an IDCart string, unlike Carts, which uses a Guid.
        /// </summary>
        public DbSet<Lanlanix.BLPrilevo.Model.TempInventory> TempInventories { get; set; }
        public DbSet<Lanlanix.BLPrilevo.Model.TempShopInventory> TempShopInventories { get; set; }
        /// <summary>
        /// The BLBomba RedemptionRule is mapped here; Prilevo's subclass gets its rules by copying
        /// the result of the base GetRedemptionRules.
        /// </summary>
        public DbSet<Lanlanix.BLBomba.Exchange.RedemptionRule> RedemptionRules { get; set; }
        public DbSet<Lanlanix.BLBomba.Inventory.DeletedProductCartWithoutInventory> DeletedProductsCartWithoutInventory { get; set; }
        public DbSet<Lanlanix.BLBomba.SatisfactionPurchaseSurvey.SurveyQuestion> SurveyQuestions { get; set; }
        public DbSet<Lanlanix.BLBomba.SatisfactionPurchaseSurvey.SurveyAnswer> SurveyAnswers { get; set; }
        /// <summary>
        /// Each queued email or SMS carries a Sent flag that records whether it has gone out.
        /// </summary>
        public DbSet<QueuedEmail> EmailQueue { get; set; }
        public DbSet<DeliveryStatus> DeliveryStatuses { get; set; }
        public DbSet<QueuedSms> SmsQueue { get; set; }
        public DbSet<Lanlanix.BLCart.Client.ClientPhone> ClientPhones { get; set; }
        public DbSet<Lanlanix.BLCart.Client.LoginCode> LoginCodes { get; set; }
        public DbSet<Lanlanix.BLCart.Client.ClientType> ClientTypes { get; set; }
        public DbSet<Lanlanix.BLCart.Client.ClientInteractionSubject> ClientInteractionSubjects { get; set; }
        public DbSet<Lanlanix.BLCart.Client.ClientInteraction> ClientInteractions { get; set; }
        public DbSet<Lanlanix.BLCart.Client.PersonData> Persons { get; set; }
        public DbSet<Lanlanix.BLCart.Client.DatalakeLoginEcommerce> DatalakeLoginsEcommerce { get; set; }
        public DbSet<Lanlanix.BLCart.BannerClickLog> BannerClickLogs { get; set; }
        public DbSet<Lanlanix.BLCart.PromotionalWidget> PromotionalWidgetClicks { get; set; }
        public DbSet<Lanlanix.BLCart.Cart.Purchase.PaymentMethod.Credomatic.CardType> CardTypes { get; set; }
    }
}
