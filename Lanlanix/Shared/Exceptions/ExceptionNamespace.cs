namespace Lanlanix.Shared.Exceptions
{
    // Los servicios importan este espacio de nombres sin usar ninguno de sus tipos.
    public static class ExceptionNamespace
    {
    }
}
