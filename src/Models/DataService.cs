using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows;
using LandaDex.CoreServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace LandaDex.Models
{
    /// <summary>
    /// Dados do usuário (cota diária) e versão exigida, lidos do servidor
    /// </summary>
    public class DataService
    {
        private static readonly HttpClient HttpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private static readonly JsonSerializerSettings SnakeCase = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() }
        };

        /// <summary>
        /// Carrega a cota diária do usuário; null quando não foi possível
        /// </summary>
        public async Task<UserData?> LoadUserDataAsync(string accessToken, bool showErrors)
        {
            try
            {
                using var request = new HttpRequestMessage(HttpMethod.Get, AppConfig.Endpoints.UserData);
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                using var response = await HttpClient.SendAsync(request);
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<UserData>(await response.Content.ReadAsStringAsync(), SnakeCase);
            }
            catch (Exception ex)
            {
                if (showErrors)
                    NotificationService.ShowError($"Erro ao carregar dados do usuario: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Carrega a versão exigida pelo servidor; quando a versão atual é mais antiga, abre UpdateRequiredWindow
        /// </summary>
        public static async Task<string?> LoadProjectVersion()
        {
            try
            {
                var json = await HttpClient.GetStringAsync(AppConfig.Endpoints.RequiredVersion);
                var requiredVersion = JsonConvert.DeserializeAnonymousType(json, new { version = "" })?.version;

                if (IsUpdateRequired(AppVersion.Current, requiredVersion))
                    ShowUpdateRequired();

                return requiredVersion;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Indica se a versão atual é mais antiga que a exigida
        /// </summary>
        public static bool IsUpdateRequired(string currentVersion, string? requiredVersion)
        {
            return Version.TryParse(currentVersion, out var current)
                && Version.TryParse(requiredVersion, out var required)
                && current < required;
        }

        private static void ShowUpdateRequired()
        {
            Application.Current.Dispatcher.Invoke(() => new UpdateRequiredWindow().ShowDialog());
        }
    }
}
