namespace LandaDex
{
    /// <summary>
    /// Versão da aplicação (a versão do assembly)
    /// </summary>
    public static class AppVersion
    {
        public static string Current => typeof(AppVersion).Assembly.GetName().Version?.ToString(3) ?? "0.0.0";
    }
}
