namespace WcfLanlanixCart.svc_App
{
    // Contrato de datos del proxy IApp (su Reference.cs no está en el proyecto); nada lo llama.
    public partial class SettingsModel
    {
        public partial class Setting
        {
        }
    }
}
