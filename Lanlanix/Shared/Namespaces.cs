// Los servicios importan estos espacios de nombres sin usar ninguno de sus tipos.

namespace Lanlanix.Shared.Categories.Method
{
    /// <summary>
    /// Declares a type in this namespace so that using directives naming it compile, since C#
    /// rejects a using for a namespace that holds no types. It has no members.
    /// </summary>
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.Shared.Concrete.DataTable
{
    /// <summary>
    /// Same role for this namespace.
    /// </summary>
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.Shared.DEP.Objects.Response
{
    /// <summary>
    /// Same role; each namespace needs only one declared type.
    /// </summary>
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.Shared.DEP.Request
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.Shared.Exceptions
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.Shared.Product.Attributes.Tras
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.Shared.Product.ProductsSets
{
    public static class NamespaceMarker
    {
    }
}

namespace Lanlanix.Shared.Tools
{
    public static class NamespaceMarker
    {
    }
}
