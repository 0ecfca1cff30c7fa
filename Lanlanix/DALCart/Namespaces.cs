// Los servicios importan estos espacios de nombres sin usar ninguno de sus tipos.

namespace Lanlanix.DALCart.DAO.VW_View
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.DALCart.ViewsObject
{
    public static class NamespaceMarker
    {
    }
}
