/*
 * Keeps a shopper's cart as XML in the Carts table and takes it from lines, through address and
 * payment, to a purchase. Each change to lines or address recomputes totals, and UpdateCartToDB
 * recomputes them again before writing the XML, status, invoice and client columns. Payment takes
 * one of two paths. Checkout either authorizes the card directly with Credomatic, creating the
 * purchase first, or confirms a 3-D Secure preorder made by Preorder. Preorder sets CartStatus to
 * 1 and stores the invoice, purchase id and gateway that Checkout and LoadCartByInvoceNumber read
 * later. Amount-only preorders and checkouts have no cart and leave their results in GatewayLogs.
 */
using Lanlanix.BLCart.Cart.Client;
using Lanlanix.BLCart.Cart.Client.ClientAddress;
using Lanlanix.BLCart.Cart.Favorite;
using Lanlanix.BLCart.Cart.Product;
using Lanlanix.BLCart.Cart.Purchase;
using Lanlanix.BLCart.Cart.Purchase.PaymentMethod;
using Lanlanix.BLCart.Cart.Purchase.PaymentMethod.Credomatic;
using Lanlanix.BLCart.Cart.Purchase.PaymentMethod.FAC;
using Lanlanix.DALCart;
using Lanlanix.DALCart.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using CatalogPurchase = Lanlanix.BLCart.Purchase.Purchase;
using Credomaticpurchase = Credomatic.Credomaticpurchase;
using CredomaticResponseAPP = Credomatic.CredomaticResponseAPP;

namespace Lanlanix.BLCart.Cart
{
    /// <summary>
    /// Carrito de compra, guardado como XML en la tabla Carts. CartStatus: 0 abierto, 1 con una preorden 3-D Secure
    /// pendiente (InvoiceNumber, IDPurchase, Gateway), 2 comprado. Los montos están en PurchaseInfo.
    /// </summary>
    public class Cart
    {
        /// <summary>
        /// XmlSerializer calls this parameterless constructor before it sets properties. Starting
        /// every collection and nested object non-null lets Totals, ValidateCart and the line
        /// methods use them without null checks.
        /// </summary>
        public Cart()
        {
            Client = new ClientInfo();
            ProductQueue = new List<CartProduct>();
            PurchaseInfo = new PurchaseManager();
            Messages = new List<string>();
        }

        public Guid IdCart { get; set; }
        public ClientInfo Client { get; set; }
        public List<CartProduct> ProductQueue { get; set; }
        public CartProduct TemporalProduct { get; set; }
        public CartProduct AddedProduct { get; set; }
        public CartAddress Address { get; set; }
        public CartAddress AddedAddress { get; set; }
        public PurchaseManager PurchaseInfo { get; set; }
        public DateTime StartDate { get; set; }
        /// <summary>
        /// Written to the Status column by UpdateCartToDB. LoadCartById and GetOrCreateCart skip
        /// rows with status 2, so a bought cart can no longer be loaded by id.
        /// </summary>
        public byte CartStatus { get; set; }
        /// <summary>
        /// InvoiceNumber, IDPurchase and Gateway are set together by Preorder. They are cleared
        /// together when Checkout is declined or FailedPurchaseRollback reopens the cart.
        /// </summary>
        public string InvoiceNumber { get; set; }
        public long? IDPurchase { get; set; }
        public string Gateway { get; set; }
        /// <summary>
        /// Set by Recalculate and only ever OR-ed, so it stays true until SetNotDifferentPrice is
        /// called. Until then ValidateCart reports CARTVAL0005.
        /// </summary>
        public bool IsDifferentPrice { get; set; }
        public string FavoriteName { get; set; }
        public string ShopName { get; set; }
        public string DeliveryMethodName { get; set; }
        [XmlIgnore]
        public List<string> Messages { get; set; }
        /// <summary>
        /// Excluded from both XML and JSON, so the encrypted card text is never stored with the
        /// cart. It must be set on the loaded cart in each request before ReadCard can use it.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public string CreditCardText { get; set; }
        public string CustomerReference { get; set; }
        public bool? IsCardToSave { get; set; }
        public bool? UseFAC { get; set; }
        public bool? UseSavedCard { get; set; }
        /// <summary>
        /// Read by ReadCard only when UseSavedCard is true. Checkout fills it with the new saved
        /// card's id when IsCardToSave is true and the payment is approved.
        /// </summary>
        public Guid? IDSavedCard { get; set; }

        #region Guardar y cargar

        /// <summary>
        /// The root element is always named Cart, whatever the type. XML written by a derived cart
        /// can therefore be read back as the base Cart, because LoadCartByXML picks the type from T
        /// and not from the XML.
        /// </summary>
        private static XmlSerializer Serializer(Type type)
        {
            return new XmlSerializer(type, new XmlRootAttribute("Cart"));
        }

        /// <summary>
        /// Malformed XML makes Deserialize throw. Messages is never stored, so every loaded cart
        /// starts with an empty list.
        /// </summary>
        public static T LoadCartByXML<T>(string xml) where T : Cart
        {
            using (var reader = new StringReader(xml))
            {
                var cart = (T)Serializer(typeof(T)).Deserialize(reader);
                cart.Messages = new List<string>();
                return cart;
            }
        }

        /// <summary>
        /// Serializes the runtime type, so properties added by a derived cart are stored as well.
        /// </summary>
        private string ToXML()
        {
            using (var writer = new StringWriter())
            {
                Serializer(GetType()).Serialize(writer, this);
                return writer.ToString();
            }
        }

        // El carrito sin comprar; null si no existe
        public static T LoadCartById<T>(Guid idCart) where T : Cart
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Status 2 is excluded, so a bought cart returns null here. GetOrCreateCart then
                // starts a new cart instead of reusing it.
                var row = db.Carts.FirstOrDefault(c => c.IdCart == idCart && c.Status != 2);
                return row == null ? null : LoadCartByXML<T>(row.CartXML);
            }
        }

        // El carrito con la preorden pendiente de esa factura, hecha desde ese origen; null si no hay (ya se pagó)
        public static T LoadCartByInvoceNumber<T>(string invoiceNumber, int source) where T : Cart
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Both sides must agree: the cart is still in status 1 with this invoice, and a
                // purchase with the same invoice and source is still a Preorder. Once Checkout
                // marks that purchase Processed or Declined, the lookup returns null.
                var row = db.Carts.FirstOrDefault(c => c.Status == 1 && c.InvoiceNumber == invoiceNumber
                    && db.Purchases.Any(p => p.InvoiceNumber == invoiceNumber && p.Source == source && p.Status == CatalogPurchase.Preorder));
                return row == null ? null : LoadCartByXML<T>(row.CartXML);
            }
        }

        public static bool ValidateCartExists(Guid idCart)
        {
            // Deserializes the whole stored XML just to test existence. Bought carts count as
            // missing.
            return LoadCartById<Cart>(idCart) != null;
        }

        // XML guardado del carrito
        public string CartUpdate()
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Reads the raw XML with no status filter, so it also returns bought carts.
                // Returns null when no row exists.
                return db.Carts.Where(c => c.IdCart == IdCart).Select(c => c.CartXML).FirstOrDefault();
            }
        }

        public bool UpdateCartToDB()
        {
            // Totals runs first so the stored XML always carries totals that match its lines.
            Totals();
            using (var db = new LanlanixBaseCartEntities())
            {
                var row = db.Carts.FirstOrDefault(c => c.IdCart == IdCart);
                if (row == null)
                {
                    // IdCart and StartDate are written only when the row is inserted and are never
                    // changed afterwards.
                    row = new StoredCart { IdCart = IdCart, StartDate = StartDate };
                    db.Carts.Add(row);
                }
                row.IdClient = Client.IdClient;
                row.Status = CartStatus;
                row.InvoiceNumber = InvoiceNumber;
                row.CartXML = ToXML();
                row.UpdateDate = DateTime.Now;
                // UpdateDate always changes, so a successful write touches exactly one row and
                // returns true.
                return db.SaveChanges() == 1;
            }
        }

        // El carrito IdCart si está abierto; sin IdCart, el último abierto del cliente; si no, uno nuevo
        public Cart GetOrCreateCart()
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // An explicit IdCart is looked up first. The client's most recent open cart is
                // searched only when no IdCart was given.
                var row = db.Carts.FirstOrDefault(c => c.IdCart == IdCart && c.Status != 2);
                if (row == null && IdCart == Guid.Empty && Client.IdClient != 0)
                    row = db.Carts.Where(c => c.IdClient == Client.IdClient && c.Status != 2).OrderByDescending(c => c.UpdateDate).FirstOrDefault();
                if (row != null)
                {
                    var cart = LoadCartByXML<Cart>(row.CartXML);
                    // An anonymous cart found by id is adopted by the logged-in client and saved
                    // at once.
                    if (cart.Client.IdClient == 0 && Client.IdClient != 0)
                    {
                        cart.Client.IdClient = Client.IdClient;
                        cart.UpdateCartToDB();
                    }
                    return cart;
                }
                // Suppose IdCart names a bought cart (status 2). The lookup at 900 misses it, but
                // idTaken is true, so the new cart gets a fresh Guid and the bought row is never
                // overwritten.
                bool idTaken = db.Carts.Any(c => c.IdCart == IdCart);
                var created = new Cart { IdCart = IdCart == Guid.Empty || idTaken ? Guid.NewGuid() : IdCart, Client = Client, StartDate = DateTime.Now };
                created.UpdateCartToDB();
                return created;
            }
        }

        #endregion

        #region Líneas

        private int IdShop()
        {
            // 0 means no shop is known yet. HasStock treats it as no stock check, and
            // updateProductInfoFromDB receives it as the shop.
            return Address == null ? 0 : Address.IdShop;
        }

        private bool HasStock(CartProduct line, int quantity)
        {
            if (IdShop() == 0)
                return true;
            using (var db = new LanlanixBaseCartEntities())
            {
                // Checks only the address shop's stock, and the quantity passed in is the line's
                // combined quantity, not the amount being added.
                return db.ProductShops.Any(s => s.IDProduct == line.IdProduct && s.IDShop == Address.IdShop && s.Stock >= quantity);
            }
        }

        // Valida el producto del SKU y su cantidad, y lo deja con los datos del catálogo
        private bool ValidateLine(CartProduct product, int quantity)
        {
            // Messages is replaced here, so callers see only this validation's codes. A product
            // whose IdProduct is still 0 after the catalog refresh has an unknown SKU.
            Messages = new List<string>();
            if (product == null || quantity <= 0)
                Messages.Add("CARTPRODVAL0001");
            else
            {
                product.updateProductInfoFromDB(IdShop());
                if (product.IdProduct == 0)
                    Messages.Add("CARTPRODVAL0002");
                else if (!HasStock(product, quantity))
                    Messages.Add("CARTPRODVAL0003");
            }
            return Messages.Count == 0;
        }

        // Agrega la línea, o suma la cantidad a la del mismo SKU y combo; en edición reemplaza la línea LocalCartProductId.
        // Sin AddToQueue el producto queda como el producto temporal (en edición) del carrito.
        public bool AddProduct(CartProduct product)
        {
            // When editing a known line, that line is replaced. Otherwise lines merge on selling
            // SKU plus combo, so the same SKU in two different combos stays on separate lines.
            var line = product == null ? null : product.InEdition && product.LocalCartProductId > 0
                ? ProductQueue.FirstOrDefault(l => l.LocalCartProductId == product.LocalCartProductId)
                : ProductQueue.FirstOrDefault(l => l.SellingSku() == product.SellingSku() && l.IdCombo == product.IdCombo);
            // Example: a queued line of SKU A, combo 0, quantity 2, plus a new A, combo 0,
            // quantity 3 gives 5, and stock is checked for 5. When editing, the new quantity
            // replaces the old one instead of adding to it.
            int quantity = product == null ? 0 : line != null && !product.InEdition ? line.Quantity + product.Quantity : product.Quantity;
            if (!ValidateLine(product, quantity))
                return false;
            // Without AddToQueue nothing in the queue or the totals changes. Like the rest of this
            // method, nothing is saved either; callers persist with UpdateCartToDB.
            if (!product.AddToQueue)
            {
                TemporalProduct = product;
                AddedProduct = product;
                return true;
            }
            product.InEdition = false;
            if (line != null)
            {
                // The incoming object takes the old line's id and position, so references by
                // LocalCartProductId stay valid.
                product.LocalCartProductId = line.LocalCartProductId;
                product.Quantity = quantity;
                ProductQueue[ProductQueue.IndexOf(line)] = product;
            }
            else
            {
                // The new id is the maximum plus one, not the count, so ids stay unique after
                // removals. With ids 1 and 3 queued, the next id is 4.
                product.LocalCartProductId = ProductQueue.Count == 0 ? 1 : ProductQueue.Max(l => l.LocalCartProductId) + 1;
                ProductQueue.Add(product);
            }
            if (TemporalProduct != null && TemporalProduct.SellingSku() == product.SellingSku())
                TemporalProduct = null;
            AddedProduct = product;
            Totals();
            return true;
        }

        // Sin juntar líneas: reemplaza la línea LocalCartProductId si existe, si no agrega una nueva
        public bool AddProductOpen(CartProduct product)
        {
            // Quantities are never summed here, so adding the same SKU twice without an id gives
            // two lines.
            if (!ValidateLine(product, product == null ? 0 : product.Quantity))
                return false;
            var line = ProductQueue.FirstOrDefault(l => product.LocalCartProductId > 0 && l.LocalCartProductId == product.LocalCartProductId);
            product.InEdition = false;
            if (line != null)
                ProductQueue[ProductQueue.IndexOf(line)] = product;
            else
            {
                product.LocalCartProductId = ProductQueue.Count == 0 ? 1 : ProductQueue.Max(l => l.LocalCartProductId) + 1;
                ProductQueue.Add(product);
            }
            AddedProduct = product;
            Totals();
            return true;
        }

        // Quita la línea LocalCartProductId, o la del SKU y combo
        public bool RemoveProduct(CartProduct product)
        {
            Messages = new List<string>();
            // A positive LocalCartProductId removes that single line. Otherwise every line with
            // the same selling SKU and combo is removed.
            int removed = ProductQueue.RemoveAll(l => product.LocalCartProductId > 0 ? l.LocalCartProductId == product.LocalCartProductId
                : l.SellingSku() == product.SellingSku() && l.IdCombo == product.IdCombo);
            if (removed == 0)
                Messages.Add("CARTPRODVAL0004");
            Totals();
            return removed > 0;
        }

        public int RemoveComboProducts(HashSet<int> localCartProductIds)
        {
            // Returns how many lines were removed; ids that are not in the queue are ignored.
            int removed = ProductQueue.RemoveAll(l => localCartProductIds.Contains(l.LocalCartProductId));
            Totals();
            return removed;
        }

        public bool ClearCart()
        {
            // Address, payment method and coupons are kept. Example: with shipping 2000 and
            // coupons worth 5000, the emptied cart totals max(0, 2000 − 5000) = 0.
            ProductQueue.Clear();
            TemporalProduct = null;
            AddedProduct = null;
            Totals();
            return true;
        }

        // Bitácora de lo quitado: action 1 vaciar, 2 quitar
        public void RemoveProductsLogOpen(string sku, string idCart, int action, int idCombo)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Writes one row on its own connection, whatever state this cart is in. idCart
                // must be a Guid string, or Guid.Parse throws.
                db.CartRemovalLogs.Add(new CartRemovalLog { IdCart = Guid.Parse(idCart), Sku = sku, Action = action, IdCombo = idCombo, CreateDate = DateTime.Now });
                db.SaveChanges();
            }
        }

        public bool IdentifyIfCartHasProductsOfSpecificCategory(int idProductCategory, Guid idCart)
        {
            // Works on the stored cart idCart, not on this instance.
            var cart = LoadCartById<Cart>(idCart);
            if (cart == null)
                return false;
            var categories = cart.ProductQueue.Select(l => l.IdProductCategory).ToList();
            using (var db = new LanlanixBaseCartEntities())
            {
                // Matches the category itself or a direct child of it, one level only. A line in
                // category 12 whose parent is 4 matches 4 but not 4's parent.
                return categories.Contains(idProductCategory)
                    || db.ProductCategories.Any(c => categories.Contains(c.IDProductCategory) && c.IDProductCategoryParent == idProductCategory);
            }
        }

        #endregion

        #region Dirección, pago y totales

        // Retiro en tienda: la tienda activa debe permitirlo. A domicilio: una tienda activa debe entregar en el distrito; su costo es el envío.
        public bool AddReplaceClientAddress(CartAddress address)
        {
            Messages = new List<string>();
            using (var db = new LanlanixBaseCartEntities())
            {
                // An unknown or inactive delivery method fails with CARTADDVAL0002.
                var method = address == null ? null : db.DeliveryMethods.FirstOrDefault(m => m.IDDeliveryMethod == address.IdDeliveryMethod && m.IsActive);
                if (method == null)
                    Messages.Add("CARTADDVAL0002");
                else if (method.RequiresShop)
                {
                    if (!db.Shops.Any(s => s.IDShop == address.IdShop && s.IsActive && s.AllowToGo))
                        Messages.Add("CARTADDVAL0003");
                    // Pickup carries no delivery cost, which also keeps ValidateCart from asking
                    // for coordinates.
                    address.DeliveryCost = 0;
                }
                else
                {
                    // Picks the cheapest active area for the district whose shop is active,
                    // limited to the requested shop when IdShop is not 0. Example: shop 3 charges
                    // 1500 and shop 5 charges 1200, with IdShop 0, so shop 5 is chosen at 1200.
                    var area = db.DeliveryAreas.Where(a => a.IsActive && a.IDAddressDistrict == address.IdAddressDistrict
                            && db.Shops.Any(s => s.IDShop == a.IDShop && s.IsActive) && (address.IdShop == 0 || a.IDShop == address.IdShop))
                        .OrderBy(a => a.DeliveryCost).FirstOrDefault();
                    if (area == null)
                        Messages.Add("CARTADDVAL0004");
                    else
                    {
                        // The chosen area replaces the shop, province and canton sent by the
                        // caller.
                        address.IdShop = area.IDShop;
                        address.IdAddressProvince = area.IDAddressProvince;
                        address.IdAddressCanton = area.IDAddressCanton;
                        address.DeliveryCost = area.DeliveryCost;
                    }
                }
            }
            if (Messages.Count > 0)
                return false;
            Address = address;
            AddedAddress = address;
            // Unlike the line methods, this saves the whole cart, and the result is whether that
            // write succeeded.
            return UpdateCartToDB();
        }

        public bool AddReplacePaymentMethod(Lanlanix.BLCart.Cart.Purchase.PaymentMethod.PaymentMethod paymentMethod)
        {
            Messages = new List<string>();
            using (var db = new LanlanixBaseCartEntities())
            {
                var method = paymentMethod == null ? null : db.PaymentMethods.FirstOrDefault(m => m.IDPaymentMethod == paymentMethod.IDPaymentMethod && m.IsActive);
                if (method == null)
                {
                    Messages.Add("CARTPAYVAL0001");
                    return false;
                }
                // The catalog row is used, with only the authorization and reference taken from
                // the request. Nothing is saved until the cart is written.
                method.Authorization = paymentMethod.Authorization;
                method.Reference = paymentMethod.Reference;
                PurchaseInfo.CartPaymentMethod = method;
                return true;
            }
        }

        // Subtotal, impuestos de cada producto, envío (área de entrega y envío externo), descuento de ciudadano de oro, cupones, descuentos de Dokka y total
        internal void Totals()
        {
            foreach (var line in ProductQueue)
                line.Total = line.UnitPrice * line.Quantity;
            var info = PurchaseInfo;
            info.SubTotal = ProductQueue.Sum(l => l.Total);
            info.Taxes = ProductQueue.Sum(l => Math.Round(l.Total * l.TaxPercent / 100, 2));
            info.ShippingCost = (Address == null ? 0 : Address.DeliveryCost) + info.ExternalShippingCost;
            // The senior discount applies to the subtotal only, not to taxes or shipping.
            info.Discount = info.IsSeniorDiscountApplied ? Math.Round(info.SubTotal * Lanlanix.BLCart.Setting.Settings.SeniorDiscountPercent / 100, 2) : 0;
            // Sums the certificates' full amounts; CouponDiscountDetail plays no part here.
            info.CouponDiscount = info.GiftCertificateCouponList == null ? 0 : info.GiftCertificateCouponList.Sum(c => c.Amount);
            // Example: subtotal 3000, taxes 390, shipping 1200, senior 10% = 300, coupons 500
            // gives 3790. A negative result is clamped to 0.
            info.Total = Math.Max(0, info.SubTotal + info.Taxes + info.ShippingCost - info.Discount - info.CouponDiscount - info.ExternalDiscount);
        }

        // Precios y datos del catálogo en cada línea, con el precio de los combos aplicados; marca si algún precio cambió
        private void Recalculate()
        {
            List<CartCombo> combos;
            using (var db = new LanlanixBaseCartEntities())
                combos = db.CartCombos.Where(c => c.IdCart == IdCart).ToList();
            foreach (var line in ProductQueue)
            {
                // The old price is kept so a change made by the catalog refresh or by a combo can
                // be detected.
                decimal price = line.UnitPrice;
                line.updateProductInfoFromDB(IdShop());
                // The last matching combo record wins. The pack price is split evenly and rounded:
                // a pack of 3 for 10000 gives 3333.33 each. The PackQuantity check avoids dividing
                // by zero.
                var combo = combos.LastOrDefault(c => line.IsItForCombo && c.IdCombo == line.IdCombo && c.Sku == line.SellingSku());
                if (combo != null && combo.PackQuantity > 0)
                    line.UnitPrice = Math.Round(combo.PackPrice / combo.PackQuantity, 2);
                IsDifferentPrice |= price != line.UnitPrice;
            }
            if (AddedProduct != null)
                AddedProduct = ProductQueue.FirstOrDefault(l => l.LocalCartProductId == AddedProduct.LocalCartProductId) ?? AddedProduct;
            Totals();
        }

        public static Cart UpdateCartInfo(Guid idCart, bool persist)
        {
            // Returns null for missing or bought carts. With persist false the database is left
            // untouched.
            var cart = LoadCartById<Cart>(idCart);
            if (cart == null)
                return null;
            cart.Recalculate();
            if (persist)
                cart.UpdateCartToDB();
            return cart;
        }

        // Además el nombre de la tienda y del método de entrega
        public static Cart UpdateCartInfoWithExtraInfo(Guid idCart, bool persist)
        {
            var cart = UpdateCartInfo(idCart, persist);
            return cart == null ? null : SetCartExtraInfo(cart);
        }

        // Solo los nombres de la tienda y del método de entrega, sin recalcular
        public static Cart SetCartExtraInfo(Cart cart)
        {
            // Without an address, the stored names are returned unchanged.
            if (cart.Address != null)
                using (var db = new LanlanixBaseCartEntities())
                {
                    cart.ShopName = db.Shops.Where(s => s.IDShop == cart.Address.IdShop).Select(s => s.Name).FirstOrDefault();
                    cart.DeliveryMethodName = db.DeliveryMethods.Where(m => m.IDDeliveryMethod == cart.Address.IdDeliveryMethod).Select(m => m.Name).FirstOrDefault();
                }
            return cart;
        }

        // Solo los totales, sin volver al catálogo
        public static Cart UpdateCartInfoLight(Guid idCart, bool persist)
        {
            var cart = LoadCartById<Cart>(idCart);
            if (cart == null)
                return null;
            // Uses the stored prices as they are; no catalog or combo lookup is made.
            cart.Totals();
            if (persist)
                cart.UpdateCartToDB();
            return cart;
        }

        public void SetNotDifferentPrice()
        {
            IsDifferentPrice = false;
        }

        // Lo que falta para pagar: productos, dirección, método de pago, productos que ya no se venden, precios cambiados,
        // y el punto de la dirección de entrega a domicilio (CARTADDVAL0001)
        public List<string> ValidateCart()
        {
            // Collects every failing check instead of stopping at the first, so the caller gets
            // all the codes at once.
            var errors = new List<string>();
            if (ProductQueue.Count == 0)
                errors.Add("CARTVAL0001");
            if (Address == null)
                errors.Add("CARTVAL0002");
            if (PurchaseInfo.CartPaymentMethod == null)
                errors.Add("CARTVAL0003");
            if (ProductQueue.Any(l => l.IdProduct == 0))
                errors.Add("CARTVAL0004");
            if (IsDifferentPrice)
                errors.Add("CARTVAL0005");
            // Only home deliveries have DeliveryCost above 0, so pickup never needs coordinates. A
            // 0 latitude or longitude counts as missing.
            if (Address != null && Address.IdDeliveryMethod != 0 && Address.DeliveryCost > 0 && (Address.Latitude == 0 || Address.Longitude == 0))
                errors.Add("CARTADDVAL0001");
            return errors;
        }

        public static List<string> ValidateCartLight(Guid idCart)
        {
            var cart = LoadCartById<Cart>(idCart);
            // A missing or bought cart returns only CARVAL0001, and no other checks run.
            return cart == null ? new List<string> { "CARVAL0001" } : cart.ValidateCart();
        }

        #endregion

        #region Favoritos

        public List<string> ValidateCartForFavorite(int idClient, string name)
        {
            var errors = new List<string>();
            if (string.IsNullOrWhiteSpace(name))
                errors.Add("FAVVAL0002");
            if (ProductQueue.Count == 0)
                errors.Add("FAVVAL0003");
            // The duplicate-name check (FAVVAL0005) runs only when the client matches the cart's
            // owner, and names are compared case-sensitively.
            if (idClient == 0 || Client.IdClient != idClient)
                errors.Add("FAVVAL0004");
            else if (new ClientFavoriteOrder().GetFavoriteOrders(idClient).Any(o => o.Name == name))
                errors.Add("FAVVAL0005");
            return errors;
        }

        public bool SaveCartAsFavorite()
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Saves the whole cart XML as the order and runs no checks, so FavoriteName must
                // be set and ValidateCartForFavorite called beforehand.
                db.ClientFavoriteOrders.Add(new ClientFavoriteOrder { IDClient = Client.IdClient, Name = FavoriteName, OrderObject = ToXML(), IsActive = true, CreateDate = DateTime.Now });
                return db.SaveChanges() == 1;
            }
        }

        #endregion

        #region Pago

        // La tarjeta que envió el cliente, cifrada con CredictKey, o la guardada que escogió; null si no se puede leer
        private CreditCard ReadCard()
        {
            string text = CreditCardText;
            // A chosen active saved card replaces any text sent in this request.
            if (UseSavedCard == true && IDSavedCard.HasValue)
                using (var db = new LanlanixBaseCartEntities())
                    text = db.SavedCards.Where(c => c.IDSavedCard == IDSavedCard && c.IsActive).Select(c => c.CardText).FirstOrDefault();
            if (string.IsNullOrEmpty(text))
                return null;
            // Any failure while decrypting gives null. Callers treat that like no card at all, for
            // example with CARDERR0002.
            try
            {
                var card = new CreditCard { Text = text, Key = ConfigurationManager.AppSettings["CredictKey"] };
                card.Decript3dSecure();
                return card;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        // La tarjeta es AMEX
        public bool ValidateCardStartNumber()
        {
            var card = ReadCard();
            // 34 and 37 are the American Express prefixes. An unreadable card returns false.
            return card != null && card.CardNumber != null && (card.CardNumber.StartsWith("34") || card.CardNumber.StartsWith("37"));
        }

        // Código de error cuando la tarjeta no es del BIN de algún cupón de regalo; "" si sirve
        public string ValidateCardBinCoupons(Guid idCart)
        {
            var card = ReadCard();
            var bins = PurchaseInfo.GiftCertificateCouponList.Where(c => !string.IsNullOrEmpty(c.Bin)).Select(c => c.Bin);
            // Every coupon that has a BIN must be a prefix of the card number. Example: card 4111…
            // with coupon BIN 4111 returns "". Coupons without a BIN never fail this check, and an
            // unreadable card fails as soon as any coupon has a BIN.
            return bins.Any(b => card == null || card.CardNumber == null || !card.CardNumber.StartsWith(b)) ? "CARDBINVAL0001" : "";
        }

        // El cliente ya tiene el máximo de tarjetas guardadas
        public bool ValidateCardsCapping(int idClient)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // True means the client is at or above the cap, counting active saved cards only.
                return db.SavedCards.Count(c => c.IDClient == idClient && c.IsActive) >= Lanlanix.BLCart.Setting.Settings.MaxNumberOfCards;
            }
        }

        // Con esta tarjeta el cliente pasaría el máximo de tarjetas distintas usadas hoy
        public bool ValidateCardsCappingDayLimit(int idClient)
        {
            var card = ReadCard();
            using (var db = new LanlanixBaseCartEntities())
            {
                DateTime today = DateTime.Today;
                // Counts the distinct card masks on the client's purchases since midnight.
                var used = db.Purchases.Where(p => p.IDClient == idClient && p.PurchaseDate >= today && p.CardMask != null).Select(p => p.CardMask).Distinct().ToList();
                // Example: a limit of 3 with masks {A, B, C} used today. A new card D returns
                // true, while card A returns false because it is already counted. An unreadable
                // card returns false.
                return card != null && !used.Contains(card.MaskedNumber()) && used.Count >= Lanlanix.BLCart.Setting.Settings.MaxCardNumXDay;
            }
        }

        // Crea la compra con las líneas del carrito a los precios de su tienda, los del resumen (y la tarjeta, si se paga con una)
        internal long SavePurchase(byte status, string gateway, CreditCard card)
        {
            // Prices are refreshed first, so the purchase stores current catalog and combo prices.
            Recalculate();
            using (var db = new LanlanixBaseCartEntities())
            {
                var purchase = new CatalogPurchase
                {
                    IDClient = Client.IdClient, IdCart = IdCart, Gateway = gateway, Source = (int)Lanlanix.Shared.Enums.SourceApp.WebWcf, Status = status,
                    IdShop = IdShop(), IdDeliveryMethod = Address == null ? 0 : Address.IdDeliveryMethod,
                    IdPaymentMethod = PurchaseInfo.CartPaymentMethod == null ? 0 : PurchaseInfo.CartPaymentMethod.IDPaymentMethod,
                    OnBehalf = PurchaseInfo.OnBehalf, CardMask = card?.MaskedNumber(), SubTotal = PurchaseInfo.SubTotal, Taxes = PurchaseInfo.Taxes,
                    ShippingCost = PurchaseInfo.ShippingCost, Discount = PurchaseInfo.Discount + PurchaseInfo.CouponDiscount, Total = PurchaseInfo.Total,
                    PurchaseDate = DateTime.Now, CreateUserId = Client.IdClient.ToString(), CreateProgId = "WEBEC"
                };
                db.Purchases.Add(purchase);
                // The first save obtains the identity value that the invoice number is built from.
                // Example: id 1234 becomes LNX00001234, saved together with the detail lines.
                db.SaveChanges();
                purchase.InvoiceNumber = "LNX" + purchase.IDPurchase.ToString("D8");
                db.PurchaseDetails.AddRange(ProductQueue.Select(l => new Lanlanix.BLCart.Purchase.PurchaseDetail
                    { IDPurchase = purchase.IDPurchase, IdProduct = l.IdProduct, Sku = l.SellingSku(), Name = l.Name, Quantity = l.Quantity, UnitPrice = l.UnitPrice, Total = l.Total }));
                db.SaveChanges();
                return purchase.IDPurchase;
            }
        }

        public void UpdatePurchaseStatus(long idPurchase, int status)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var purchase = db.Purchases.FirstOrDefault(p => p.IDPurchase == idPurchase);
                if (purchase == null)
                    return;
                // A missing purchase is ignored without error. status is cast to byte for the
                // column.
                purchase.Status = (byte)status;
                db.SaveChanges();
            }
        }

        // Cobra el carrito: confirma con la pasarela la preorden 3-D Secure pendiente, o autoriza la tarjeta con Credomatic.
        // Aprobado: la compra queda procesada y el carrito comprado; si no, Messages lleva CHKERR0001 (declinada) o CHKERR0002.
        public void Checkout(bool saveCart)
        {
            Messages = new List<string>();
            var card = ReadCard();
            // A cart holding a pending preorder is confirmed with its own gateway. Any other cart
            // needs a readable card and is authorized directly.
            bool preorder = CartStatus == 1 && IDPurchase.HasValue;
            if (!preorder && card == null)
            {
                Messages.Add("CARDERR0002");
                return;
            }
            // In the direct path the purchase is created with status New before authorization, so
            // a declined card still leaves a Declined purchase.
            long idPurchase = preorder ? IDPurchase.Value : SavePurchase(CatalogPurchase.New, "Credomatic", card);
            // The invoice here is built the same way as in SavePurchase. Preorder paths reuse the
            // InvoiceNumber stored when the preorder was made.
            CredomaticResponseAPP result = preorder ? Lanlanix.BLCart.Cart.Purchase.PaymentMethod.Gateway.Transaction(Gateway, InvoiceNumber)
                : Lanlanix.BLCart.Cart.Purchase.PaymentMethod.Gateway.Authorize("Credomatic", "LNX" + idPurchase.ToString("D8"), card, PurchaseInfo.Total);
            PurchaseManager.saveCredomaticResponse(result, idPurchase, "CHEKCOUT", Client.IdClient.ToString());
            // Response 1 means approved; 2 means declined (CHKERR0001), and any other value gives
            // CHKERR0002.
            if (result.Response == 1)
            {
                UpdatePurchaseStatus(idPurchase, CatalogPurchase.Processed);
                PurchaseManager.UpdateFlags(PurchaseManager.PurchaseFlags.Authorized, idPurchase, true);
                // A card is saved only on approval and only when one was read. A preorder
                // confirmed without resending the card saves nothing.
                if (IsCardToSave == true && card != null)
                    IDSavedCard = SavedCard.Save(Client.IdClient, card, CreditCardText);
                CartStatus = 2;
                IDPurchase = idPurchase;
            }
            else
            {
                UpdatePurchaseStatus(idPurchase, CatalogPurchase.Declined);
                Messages.Add(result.Response == 2 ? "CHKERR0001" : "CHKERR0002");
                // After a decline the cart is open again, with no invoice or purchase, so a new
                // attempt starts over.
                CartStatus = 0;
                InvoiceNumber = null;
                IDPurchase = null;
            }
            // With saveCart false, the cart's new status exists only on this instance until the
            // caller saves it.
            if (saveCart)
                UpdateCartToDB();
        }

        // Preorden 3-D Secure del carrito en la pasarela: la compra queda en preorden con su factura y la página se guarda
        private Credomaticpurchase Preorder(string gateway)
        {
            Messages = new List<string>();
            var card = ReadCard();
            if (card == null)
            {
                Messages.Add("CARDERR0002");
                return null;
            }
            // An earlier pending preorder is cancelled first, so the cart points to at most one
            // live preorder.
            if (CartStatus == 1 && IDPurchase.HasValue)
                UpdatePurchaseStatus(IDPurchase.Value, CatalogPurchase.Cancelled);
            long idPurchase = SavePurchase(CatalogPurchase.Preorder, gateway, card);
            string invoice = "LNX" + idPurchase.ToString("D8");
            PurchaseManager.UpdateFlags(PurchaseManager.PurchaseFlags.AuthorizedPreorder, idPurchase, true);
            // The HTML returned by the gateway is what Submit passes back to the client for the
            // 3-D Secure step.
            string html = Lanlanix.BLCart.Cart.Purchase.PaymentMethod.Gateway.ThreeDS(gateway, invoice, card, PurchaseInfo.Total);
            Lanlanix.BLCart.Cart.Purchase.PaymentMethod.Gateway.SaveHtml(gateway, idPurchase, invoice, html);
            CartStatus = 1;
            InvoiceNumber = invoice;
            IDPurchase = idPurchase;
            Gateway = gateway;
            // Saving status 1 with the invoice lets LoadCartByInvoceNumber find the cart when the
            // gateway returns.
            UpdateCartToDB();
            return new Credomaticpurchase { Submit = html, OrderId = invoice, IDPurchase = idPurchase, Amount = PurchaseInfo.Total, Gateway = gateway };
        }

        public Credomaticpurchase Secured3dCheckout()
        {
            return Preorder("Credomatic");
        }

        public Credomaticpurchase FAC3DSecurePreorder()
        {
            return Preorder("FAC");
        }

        public Credomaticpurchase PowerTranz3DSecurePreorder()
        {
            return Preorder("PowerTranz");
        }

        // Preorden 3-D Secure de un monto sin carrito (APP o comercio externo); la página se guarda por orden
        private Credomaticpurchase AmountPreorder(string gateway, string invoiceNumber, decimal amount)
        {
            Messages = new List<string>();
            var card = ReadCard();
            // No purchase row is created. Errors return an empty Submit, with the codes left in
            // Messages.
            if (string.IsNullOrEmpty(invoiceNumber) || amount <= 0)
                Messages.Add("APPVAL0002");
            else if (card == null)
                Messages.Add("CARDERR0002");
            if (Messages.Count > 0)
                return new Credomaticpurchase { Submit = "" };
            string html = Lanlanix.BLCart.Cart.Purchase.PaymentMethod.Gateway.ThreeDS(gateway, invoiceNumber, card, amount);
            // The page is saved with no purchase id, keyed only by the order number.
            Lanlanix.BLCart.Cart.Purchase.PaymentMethod.Gateway.SaveHtml(gateway, null, invoiceNumber, html);
            return new Credomaticpurchase { Submit = html, OrderId = invoiceNumber, Amount = amount, Gateway = gateway };
        }

        public Credomaticpurchase APPPreorder3DSecure(string invoiceNumber, decimal amount, string source)
        {
            return AmountPreorder("FAC", invoiceNumber, amount);
        }

        public Credomaticpurchase ExternalPowerTranzPreorder(string invoiceNumber, decimal amount, string source)
        {
            return AmountPreorder("PowerTranz", invoiceNumber, amount);
        }

        // La orden de la APP ya se cobró
        public static bool ValidateAPPPurchase(string invoiceNumber)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Only amount checkouts are logged under APPCHECKOUT; cart Checkout logs under a
                // different step, so it never counts here.
                return db.GatewayLogs.Any(l => l.Orderid == invoiceNumber && l.Step == "APPCHECKOUT" && l.Response == 1);
            }
        }

        // Confirma con la pasarela el cobro de la orden que volvió del 3-D Secure; los códigos de error, vacía si se cobró
        private static List<string> AmountCheckout(string gateway, FACRedirect3DSecureResponse response, string invoiceNumber, string source)
        {
            // A mismatched order id stops the process before the gateway is called, and no log row
            // is written.
            if (response.OrderID != invoiceNumber)
                return new List<string> { "APPVAL0005" };
            var result = Lanlanix.BLCart.Cart.Purchase.PaymentMethod.Gateway.Transaction(gateway, invoiceNumber);
            using (var db = new LanlanixBaseCartEntities())
            {
                // The source string goes into the IDClient column, and every attempt is logged
                // whatever the result.
                db.GatewayLogs.Add(new GatewayLog
                {
                    Gateway = gateway, Step = "APPCHECKOUT", IDClient = source, Response = result.Response, Response_code = result.Response_code,
                    Responsetext = result.Responsetext, Authcode = result.Authcode, Transactionid = result.Transactionid, Orderid = invoiceNumber,
                    Avsresponse = result.Avsresponse, Cvvresponse = result.Cvvresponse, Amount = result.Amount, CreateDate = DateTime.Now
                });
                db.SaveChanges();
            }
            return result.Response == 1 ? new List<string>() : new List<string> { result.Response == 2 ? "CHKERR0001" : "CHKERR0002" };
        }

        // pIsRetry no cambia el cobro: la pasarela ya decidió en el 3-D Secure
        public static List<string> APPCheckout(FACRedirect3DSecureResponse response, bool pIsRetry, string invoiceNumber, string source)
        {
            return AmountCheckout("FAC", response, invoiceNumber, source);
        }

        public static List<string> ExternalPowerTranzCheckout(FACRedirect3DSecureResponse response, bool pIsRetry, string invoiceNumber, string source)
        {
            return AmountCheckout("PowerTranz", response, invoiceNumber, source);
        }

        // Resultado del cobro de la orden de la APP; vacío si no se ha cobrado
        public static CredomaticResponseAPP GetAPPFACResponse(string orderId)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // The newest log (highest id) wins when an order was tried more than once.
                var log = db.GatewayLogs.Where(l => l.Orderid == orderId && l.Step == "APPCHECKOUT").OrderByDescending(l => l.IDGatewayLog).FirstOrDefault();
                return log == null ? new CredomaticResponseAPP() : new CredomaticResponseAPP
                {
                    Response = log.Response, Response_code = log.Response_code, Responsetext = log.Responsetext, Authcode = log.Authcode,
                    Transactionid = log.Transactionid, Orderid = log.Orderid, Avsresponse = log.Avsresponse, Cvvresponse = log.Cvvresponse, Amount = log.Amount
                };
            }
        }

        // Anula la compra no pagada del cliente y reabre su carrito; false si no es suya o ya se pagó
        public static bool FailedPurchaseRollback(long idPurchase, int idClient, int source)
        {
            Guid idCart;
            using (var db = new LanlanixBaseCartEntities())
            {
                // Processed purchases are never touched. New, preorder or declined purchases of
                // this client are cancelled.
                var purchase = db.Purchases.FirstOrDefault(p => p.IDPurchase == idPurchase && p.IDClient == idClient && p.Status != CatalogPurchase.Processed);
                if (purchase == null)
                    return false;
                purchase.Status = CatalogPurchase.Cancelled;
                purchase.UpdateProgId = source.ToString();
                db.SaveChanges();
                idCart = purchase.IdCart;
            }
            var cart = LoadCartById<Cart>(idCart);
            // The cart is reopened only if it is still open and still points to this purchase. The
            // method returns true even when no cart was reopened.
            if (cart != null && cart.IDPurchase == idPurchase)
            {
                cart.CartStatus = 0;
                cart.InvoiceNumber = null;
                cart.IDPurchase = null;
                cart.UpdateCartToDB();
            }
            return true;
        }

        #endregion
    }
}
