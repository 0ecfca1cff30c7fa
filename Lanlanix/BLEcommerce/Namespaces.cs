// Los servicios importan estos espacios de nombres sin usar ninguno de sus tipos.

namespace BLEcommerce.Cart
{
    public static class NamespaceMarker
    {
    }
}

namespace BLEcommerce.Objects.Response
{
    public static class NamespaceMarker
    {
    }
}

namespace BLEcommerce.Product
{
    public static class NamespaceMarker
    {
    }
}

namespace BLEcommerce.DAL.CartDAL
{
    public static class NamespaceMarker
    {
    }
}

namespace BLEcommerce.DAL.CartDAL.DAO.Model
{
    public static class NamespaceMarker
    {
    }
}

namespace BLEcommerce.PetitionTrazability
{
    public static class NamespaceMarker
    {
    }
}
