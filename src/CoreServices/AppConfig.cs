using System;
using System.IO;
using System.Text.Json;

namespace LandaDex.CoreServices
{
    /// <summary>
    /// Configuração da aplicação, lida de appsettings.json; a variável de ambiente
    /// LANDADEX_&lt;NOME EM MAIUSCULAS&gt; sobrepõe cada valor (lida a cada acesso), ex.: LANDADEX_APIBASEURL.
    /// </summary>
    public static class AppConfig
    {
        private static readonly Lazy<JsonElement> Settings = new(() =>
            JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.json"))).RootElement);

        /// <summary>Endereço base da API (sem barra final)</summary>
        public static string ApiBaseUrl => GetSetting("ApiBaseUrl").TrimEnd('/');

        /// <summary>Endereço base da API v1</summary>
        public static string ApiV1BaseUrl => ApiBaseUrl + "/api/v1";

        /// <summary>Nome do ambiente configurado</summary>
        public static string EnvironmentName => GetSetting("EnvironmentName");

        /// <summary>Lê um valor de configuração</summary>
        public static string GetSetting(string name) =>
            Environment.GetEnvironmentVariable("LANDADEX_" + name.ToUpperInvariant())
            ?? Settings.Value.GetProperty(name).GetString() ?? string.Empty;

        /// <summary>
        /// Endpoints completos usados fora dos serviços da área do cliente
        /// </summary>
        public static class Endpoints
        {
            public static string MaintenanceStatus => ApiV1BaseUrl + "/maintenance/status/";
            public static string AuthConsultaVinAllowed => ApiV1BaseUrl + "/auth/consulta-vin-allowed/";
            public static string UserData => ApiV1BaseUrl + "/client/user-data/";
            public static string RequiredVersion => ApiV1BaseUrl + "/version/";
        }
    }
}
