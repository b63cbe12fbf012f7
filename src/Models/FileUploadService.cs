using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using LandaDex.CoreServices;
using LandaDex.ServicesInterfaces;

namespace LandaDex.Models
{
    /// <summary>
    /// Trabalho de arquivos no servidor (gerar e enviar arquivos); cada chamada atendida consome a cota diaria
    /// </summary>
    public class FileUploadService
    {
        private readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
        private readonly IDialogService _dialogService;

        public FileUploadService(IDialogService dialogService)
        {
            _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
        }

        /// <summary>
        /// Define o token de autenticação
        /// </summary>
        public void SetAuthToken(string? token)
        {
            _httpClient.DefaultRequestHeaders.Authorization =
                string.IsNullOrEmpty(token) ? null : new AuthenticationHeaderValue("Bearer", token);
        }

        /// <summary>
        /// Gera o arquivo Powershift do carro, motor e ano; null quando o servidor não o gerou
        /// </summary>
        public async Task<byte[]?> SendFieldsToBackend_Powershift(string carro, string motor, int ano)
        {
            return await PostForFileAsync("/files/powershift/", new { carro, motor, ano });
        }

        /// <summary>
        /// Gera o arquivo Powershift do banco de dados pelo nome (XXXX-7J104-XX); null quando o servidor não o gerou
        /// </summary>
        public async Task<byte[]?> SendField_PowershiftDb(string filename)
        {
            return await PostForFileAsync("/files/powershift-db/", new { filename });
        }

        /// <summary>
        /// Envia o arquivo (e o segundo arquivo e o VIN, quando houver) com o tipo de ingestão do módulo
        /// </summary>
        public async Task<bool> SendOnlyFilesToBackend(string ingestion_type, string eepromPath, string? third = null, string? vin = null)
        {
            using var content = new MultipartFormDataContent();
            content.Add(new StringContent(ingestion_type), "ingestion_type");
            content.Add(new ByteArrayContent(await File.ReadAllBytesAsync(eepromPath)), "file", Path.GetFileName(eepromPath));
            if (!string.IsNullOrEmpty(third))
                content.Add(new ByteArrayContent(await File.ReadAllBytesAsync(third)), "third", Path.GetFileName(third));
            if (!string.IsNullOrEmpty(vin))
                content.Add(new StringContent(vin), "vin");

            using var response = await PostAsync("/files/upload/", content);
            return response != null
                && (await response.Content.ReadFromJsonAsync<JsonElement>()).TryGetProperty("success", out var success)
                && success.ValueKind == JsonValueKind.True;
        }

        /// <summary>
        /// Gera os arquivos GM do módulo (motor, VIN, carro e dados da operação) e os salva na pasta escolhida;
        /// false quando nada foi salvo
        /// </summary>
        public async Task<bool> SendFilesToBackend_GM(string motor, string vin, string carro, string ingestion_type,
            Dictionary<string, string> dados_categoria_operacao)
        {
            var zip = await PostForFileAsync("/files/gm/", new { motor, vin, carro, ingestion_type, dados_categoria_operacao });
            if (zip == null || _dialogService.SelectFolder("Selecionar pasta para salvar os arquivos GM") is not { } pasta)
                return false;

            ZipFile.ExtractToDirectory(new MemoryStream(zip), pasta, overwriteFiles: true);
            return true;
        }

        /// <summary>
        /// Faz o POST; devolve a resposta quando atendida (e avisa a barra de cota), senão null
        /// </summary>
        private async Task<HttpResponseMessage?> PostAsync(string path, HttpContent content)
        {
            var response = await _httpClient.PostAsync(AppConfig.ApiV1BaseUrl + path, content);
            if (!response.IsSuccessStatusCode)
            {
                response.Dispose();
                return null;
            }

            QuotaUpdateService.NotifyQuotaConsumed();
            return response;
        }

        /// <summary>
        /// Envia os campos em JSON; devolve o arquivo gerado, ou null
        /// </summary>
        private async Task<byte[]?> PostForFileAsync(string path, object fields)
        {
            using var response = await PostAsync(path, JsonContent.Create(fields));
            return response == null ? null : await response.Content.ReadAsByteArrayAsync();
        }
    }
}
