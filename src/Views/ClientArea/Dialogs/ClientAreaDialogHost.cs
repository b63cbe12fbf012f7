namespace LandaDex.Views.ClientArea.Dialogs
{
    /// <summary>
    /// Identificador do DialogHost da área do cliente (dashboard)
    /// </summary>
    public static class ClientAreaDialogHost
    {
        public const string Identifier = "ClientAreaDialogHost";
    }
}
