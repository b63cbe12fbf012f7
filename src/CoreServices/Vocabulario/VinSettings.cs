using System;

namespace LandaDex.CoreServices.Vin
{
    /// <summary>
    /// Endereços e credenciais dos sites de consulta VIN, lidos de appsettings.json;
    /// a variável de ambiente LANDADEX_&lt;NOME EM MAIUSCULAS&gt; sobrepõe cada valor (lida a cada acesso).
    /// </summary>
    internal static class VinSettings
    {
        public static string Get(string name) =>
            Environment.GetEnvironmentVariable("LANDADEX_" + name.ToUpperInvariant()) ?? AppConfig.GetSetting(name);
    }
}
