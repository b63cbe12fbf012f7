using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading.Tasks;
using LandaDex.CoreServices;

namespace LandaDex.Models
{
    /// <summary>
    /// Pré-validação da licença antes do trabalho de arquivos
    /// </summary>
    public class ApiValidationService
    {
        private readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// Define o token de autenticação
        /// </summary>
        public void SetAuthToken(string? token)
        {
            _httpClient.DefaultRequestHeaders.Authorization =
                string.IsNullOrEmpty(token) ? null : new AuthenticationHeaderValue("Bearer", token);
        }

        /// <summary>
        /// Indica se o servidor autoriza a operação do tipo de ingestão
        /// </summary>
        public async Task<bool> PreValidateRequest(string ingestionType)
        {
            using var response = await _httpClient.PostAsync(AppConfig.ApiV1BaseUrl + "/files/pre-validate/",
                JsonContent.Create(new { ingestion_type = ingestionType }));
            return response.IsSuccessStatusCode;
        }
    }
}
