// Los servicios importan estos espacios de nombres sin usar ninguno de sus tipos.

namespace Lanlanix.BLCart.Brand
{
    /// <summary>
    /// Empty static class. C# only creates a namespace when something is declared in it, so this
    /// type is what lets a using directive for Lanlanix.BLCart.Brand compile. Every marker below
    /// does the same for its own namespace, adding no members and unable to be instantiated.
    /// </summary>
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLCart.Catalog
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLCart.Combination
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLCart.Document
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLCart.Menu
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLCart.Publication
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLCart.Recent
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLCart.Responses
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLCart.Tag
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLCart.Translation
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLCart.Product.GetByIDtype
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLCart.Product.Manufacturer
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLCart.Product.Methods
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLCart.Product.Products_Set
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLCart.Product.Reports
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLCart.Product.Response
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLCart.Setting.GetbyIDtype
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLCart.Setting.Objects.Response
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLCart.Setting.SynchSkus
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLCart.ECOMMERCE.Models
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLCart.Exception
{
    /// <summary>
    /// This namespace sits directly under Lanlanix.BLCart. A bare Exception written inside
    /// Lanlanix.BLCart or any of its child namespaces therefore resolves to this namespace before a
    /// file-level using System, so such code has to spell out System.Exception.
    /// </summary>
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLCart.Cart.Purchase.Shipping
{
    /// <summary>
    /// Declaring this also places a Shipping namespace under Cart.Purchase, beside the
    /// PaymentMethod namespace that ExternalPurchase uses for its payment type.
    /// </summary>
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLCart.CartItem
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLCart.Coupon
{
    public static class NamespaceMarker
    {
    }
}
