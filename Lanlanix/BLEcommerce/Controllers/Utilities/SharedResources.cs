namespace BLEcommerce.Controllers.Utilities
{
    /// <summary>
    /// Recursos compartidos (ISetting lo importa con using static).
    /// </summary>
    public static class SharedResources
    {
    }
}
