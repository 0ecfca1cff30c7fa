namespace WcfLanlanixCart.Utilities
{
    /// <summary>
    /// Recursos compartidos de los contratos (ISetting, IShop los importan con using static).
    /// </summary>
    public static class SharedResources
    {
    }
}
