// Los servicios importan estos espacios de nombres sin usar ninguno de sus tipos.

namespace Lanlanix.BLPrilevo.Chain
{
    public static class NamespaceMarker
    {
    }
}
