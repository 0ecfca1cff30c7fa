// Los servicios importan estos espacios de nombres sin usar ninguno de sus tipos.

namespace Lanlanix.BLBomba.Setting.Objects.Response
{
    /// <summary>
    /// An empty static class gives the namespace at least one type. Without it, a using directive
    /// that names this namespace would not compile, because C# only treats a namespace as existing
    /// when it contains a type.
    /// </summary>
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLBomba.Zone
{
    /// <summary>
    /// Every marker shares the name NamespaceMarker, so an unqualified reference to it in a file
    /// that imports two of these namespaces would be ambiguous. The classes are there only for
    /// their namespaces.
    /// </summary>
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLBomba.Area
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLBomba.Clients
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLBomba.ClientAddress
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLBomba.CreditCardCoupons
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLBomba.ClientPhone
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLBomba.ReceiptBombastore
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLBomba.FailedCart
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLBomba.GiftCards
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLBomba.CountryArea
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLBomba.Pricing
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLBomba.Satisfaction
{
    public static class NamespaceMarker
    {
    }
}
