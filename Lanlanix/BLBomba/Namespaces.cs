// Los servicios importan estos espacios de nombres sin usar ninguno de sus tipos.

namespace Lanlanix.BLBomba.Product
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.BLBomba.Setting.Objects.Response
{
    public static class NamespaceMarker
    {
    }
}
