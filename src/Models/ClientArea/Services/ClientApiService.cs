/*
 * Wraps one HttpClient aimed at the configured API base URL and sends the client area's REST calls
 * through it. Shared default headers (Accept, bearer token, machine ID) apply to every later
 * request, so SetAuthToken and SetMachineId must run before calls that need them. GetAsync,
 * PostAsync, PutAsync and UploadFileAsync throw HttpRequestException with the status and body on a
 * non-success reply. On success they return the raw body for string, raw bytes for byte[] (GET
 * only), or JSON read with snake_case names. DeleteAsync and the health check return a bool
 * instead. The payment helpers call PostAsync or GetAsync and map the reply into result objects,
 * catching failures.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using LandaDex.CoreServices;

namespace LandaDex.Models.ClientArea.Services
{
    /// <summary>
    /// Serviço de comunicação com a API do Django para a área do cliente
    /// </summary>
    public class ClientApiService
    {
        /// <summary>
        /// One client per service instance. The default headers set here are shared by every call
        /// this instance makes until they are changed again.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Read once at construction. Later changes to the configured URL do not affect an existing
        /// instance.
        /// </summary>
        private readonly string _baseUrl;
        private readonly ClientLoggingService _loggingService;
        /// <summary>
        /// With SnakeCaseLower, a property such as OrderId is written as "order_id". Reads match
        /// names case-insensitively, and enums travel as their names rather than numbers.
        /// </summary>
        private readonly JsonSerializerOptions _jsonOptions;

        public ClientApiService(ClientLoggingService loggingService)
        {
            _loggingService = loggingService;
            
            // Usa AppConfig que lê a variável de ambiente dinamicamente
            _baseUrl = AppConfig.ApiBaseUrl;
            
            _httpClient = new HttpClient();
            // BaseAddress lets every method pass relative endpoints such as "/api/health/". The
            // Uri constructor throws if the configured URL is not absolute.
            _httpClient.BaseAddress = new Uri(_baseUrl);
            _httpClient.Timeout = TimeSpan.FromSeconds(ClientConstants.ApiTimeoutSeconds);
            
            // Headers padrão
            _httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
            _httpClient.DefaultRequestHeaders.Add("User-Agent", "Talbevio-ClientArea/1.0");
            
            // Configurações JSON
            _jsonOptions = new JsonSerializerOptions
            {
                PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
                PropertyNameCaseInsensitive = true,
                WriteIndented = false,
                Converters = { new JsonStringEnumConverter() }
            };
        }

        /// <summary>
        /// URL base da API
        /// </summary>
        public string BaseUrl => _baseUrl;

        /// <summary>
        /// Define o token de autenticação
        /// </summary>
        public void SetAuthToken(string token)
        {
            // A null or empty token clears the Authorization header, so later requests go out
            // unauthenticated.
            if (string.IsNullOrEmpty(token))
            {
                _httpClient.DefaultRequestHeaders.Authorization = null;
            }
            else
            {
                _httpClient.DefaultRequestHeaders.Authorization = 
                    new AuthenticationHeaderValue("Bearer", token);
            }
        }

        /// <summary>
        /// Define o Machine ID para validação de sessão
        /// </summary>
        public void SetMachineId(string machineId)
        {
            // Headers.Add appends rather than replaces, so the old value is removed first.
            // Otherwise a second X-Machine-ID value would accumulate on each call.
            if (string.IsNullOrEmpty(machineId))
            {
                _httpClient.DefaultRequestHeaders.Remove("X-Machine-ID");
            }
            else
            {
                _httpClient.DefaultRequestHeaders.Remove("X-Machine-ID");
                _httpClient.DefaultRequestHeaders.Add("X-Machine-ID", machineId);
            }
        }

        /// <summary>
        /// Faz uma requisição GET
        /// </summary>
        public async Task<T?> GetAsync<T>(string endpoint)
        {
            try
            {
                // Built only for the diagnostic log. The request itself passes the relative
                // endpoint and lets BaseAddress resolve it.
                var fullUrl = $"{_baseUrl}{endpoint}";

                // DIAGNÓSTICO detalhado
                LandaDex.CoreServices.ReleaseDiagnostics.Separator("CLIENT API SERVICE - GET REQUEST");
                LandaDex.CoreServices.ReleaseDiagnostics.HttpRequest("GET", fullUrl);

                var response = await _httpClient.GetAsync(endpoint);

                // DIAGNÓSTICO resposta
                LandaDex.CoreServices.ReleaseDiagnostics.HttpResponse((int)response.StatusCode, null);

                if (response.IsSuccessStatusCode)
                {
                    // Verifica se o tipo T é byte[] para binário
                    if (typeof(T) == typeof(byte[]))
                    {
                        var bytes = await response.Content.ReadAsByteArrayAsync();
                        return (T)(object)bytes;
                    }
                    
                    var responseContent = await response.Content.ReadAsStringAsync();
                    await LogApiCall("GET", endpoint, (int)response.StatusCode, responseContent);

                    // Asking for string returns the body untouched and skips JSON parsing.
                    if (typeof(T) == typeof(string))
                    {
                        return (T)(object)responseContent;
                    }

                    // A body of JSON null yields default(T). Malformed JSON throws JsonException,
                    // which the catch below logs and rethrows.
                    var result = JsonSerializer.Deserialize<T>(responseContent, _jsonOptions);
                    // Only bodies shorter than 1000 characters are written to the diagnostics, to
                    // keep large replies out of the log.
                    if (responseContent.Length < 1000)
                    {
                        LandaDex.CoreServices.ReleaseDiagnostics.Log($"Response Body: {responseContent}");
                    }
                    LandaDex.CoreServices.ReleaseDiagnostics.Success("JSON deserializado com sucesso");
                    return result;
                }
                else
                {
                    var errorContent = await response.Content.ReadAsStringAsync();

                    LandaDex.CoreServices.ReleaseDiagnostics.Error($"Erro HTTP {response.StatusCode}", null);
                    LandaDex.CoreServices.ReleaseDiagnostics.Log($"Error Body: {errorContent}");

                    // The error body is included in the message. That message is what the payment
                    // helpers put into ErrorMessage.
                    throw new HttpRequestException($"Erro na requisição GET {endpoint}: {response.StatusCode} - {errorContent}");
                }
            }
            catch (Exception ex)
            {
                // Logs every failure, including the HttpRequestException thrown just above. The
                // bare throw keeps the original stack trace.
                LandaDex.CoreServices.ReleaseDiagnostics.Error("EXCECAO NO GET REQUEST", ex);
                throw;
            }
        }

        /// <summary>
        /// Faz uma requisição POST
        /// </summary>
        public async Task<T?> PostAsync<T>(string endpoint, object? data = null)
        {
            try
            {
                HttpContent content;
                // Chooses the body format in order. Ready-made HttpContent is sent as is.
                // Endpoints containing either ticket path get form-urlencoded fields. Anything
                // else is serialized as JSON, and null data sends an empty JSON body.
                if (data != null)
                {
                    // Se os dados são um HttpContent (como ByteArrayContent), usa diretamente
                    if (data is HttpContent httpContent)
                    {
                        content = httpContent;
                    }
                    // Verifica se é uma requisição de tickets que requer form data (Django)
                    else if (endpoint.Contains("/tickets/assistente/") ||
                             endpoint.Contains("/api/v1/tickets/create/"))
                    {
                        content = CreateFormContent(data);
                    }
                    else
                    {
                        var json = JsonSerializer.Serialize(data, _jsonOptions);
                        content = new StringContent(json, Encoding.UTF8, "application/json");
                    }
                }
                else
                {
                    content = new StringContent("", Encoding.UTF8, "application/json");
                }

                var response = await _httpClient.PostAsync(endpoint, content);
                // The body is read before the status check so that it can go into the exception
                // message on failure.
                var responseContent = await response.Content.ReadAsStringAsync();

                await LogApiCall("POST", endpoint, (int)response.StatusCode, responseContent);

                if (response.IsSuccessStatusCode)
                {
                    if (typeof(T) == typeof(string))
                    {
                        return (T)(object)responseContent;
                    }

                    var result = JsonSerializer.Deserialize<T>(responseContent, _jsonOptions);
                    
                    return result;
                    
                }
                else
                {
                    throw new HttpRequestException($"Erro na requisição POST {endpoint}: {response.StatusCode} - {responseContent}");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Cria um content no formato form-urlencoded para requisições Django
        /// </summary>
        private FormUrlEncodedContent CreateFormContent(object data)
        {
            // Reflects over the object's public properties. Null values and List<string> values
            // are skipped, a string[] repeats its key once per item, and everything else uses
            // ToString, which formats numbers and dates with the current culture. Example: new {
            // Symptoms = new[] { "a", "b" }, CarYear = 2015 } becomes
            // symptoms=a&symptoms=b&car_year=2015.
            var formData = new List<KeyValuePair<string, string>>();
            var properties = data.GetType().GetProperties();
            
            foreach (var prop in properties)
            {
                var value = prop.GetValue(data);
                if (value != null && value is not List<string>)
                {
                    var fieldName = ConvertToSnakeCase(prop.Name);
                    
                    // Tratamento especial para arrays (como symptoms)
                    if (value is string[] stringArray)
                    {
                        foreach (var item in stringArray)
                        {
                            formData.Add(new KeyValuePair<string, string>(fieldName, item));
                        }
                    }
                    else
                    {
                        formData.Add(new KeyValuePair<string, string>(fieldName, value.ToString()));
                    }
                }
            }
            
            return new FormUrlEncodedContent(formData);
        }
        
        /// <summary>
        /// Lowercases the first character and puts an underscore before each later uppercase
        /// letter. "ChassisVin" becomes "chassis_vin", but an all-caps run like "VIN" becomes
        /// "v_i_n", and digits get no separator.
        /// </summary>
        private string ConvertToSnakeCase(string pascalCase)
        {
            if (string.IsNullOrEmpty(pascalCase))
                return pascalCase;
                
            var result = new System.Text.StringBuilder();
            result.Append(char.ToLower(pascalCase[0]));
            
            for (int i = 1; i < pascalCase.Length; i++)
            {
                if (char.IsUpper(pascalCase[i]))
                {
                    result.Append('_');
                    result.Append(char.ToLower(pascalCase[i]));
                }
                else
                {
                    result.Append(pascalCase[i]);
                }
            }
            
            return result.ToString();
        }

        /// <summary>
        /// Faz uma requisição PUT
        /// </summary>
        public async Task<T?> PutAsync<T>(string endpoint, object? data)
        {
            try
            {
                // PUT always sends JSON. Null data is serialized as the literal null.
                var json = JsonSerializer.Serialize(data, _jsonOptions);
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                
                
                var response = await _httpClient.PutAsync(endpoint, content);
                var responseContent = await response.Content.ReadAsStringAsync();

                await LogApiCall("PUT", endpoint, (int)response.StatusCode, responseContent);

                if (response.IsSuccessStatusCode)
                {
                    if (typeof(T) == typeof(string))
                    {
                        return (T)(object)responseContent;
                    }

                    return JsonSerializer.Deserialize<T>(responseContent, _jsonOptions);
                }
                else
                {
                    throw new HttpRequestException($"Erro na requisição PUT {endpoint}: {response.StatusCode} - {responseContent}");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Faz uma requisição DELETE
        /// </summary>
        public async Task<bool> DeleteAsync(string endpoint)
        {
            try
            {
                // Any non-success status and any exception both come back as false, so callers
                // cannot tell a rejected delete from a network failure.
                var response = await _httpClient.DeleteAsync(endpoint);
                var content = await response.Content.ReadAsStringAsync();

                await LogApiCall("DELETE", endpoint, (int)response.StatusCode, content);

                return response.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Faz upload de arquivo
        /// </summary>
        public async Task<T?> UploadFileAsync<T>(string endpoint, string filePath, string fieldName = "file")
        {
            try
            {
                // The whole file is read into memory, and errors reading it propagate to the
                // caller. Disposing the multipart content at the end also disposes the file part
                // added to it.
                using var content = new MultipartFormDataContent();
                
                var fileBytes = await File.ReadAllBytesAsync(filePath);
                var fileContent = new ByteArrayContent(fileBytes);
                // Every file is sent as octet-stream whatever its extension. Only the file name,
                // not the directory, goes into the form part.
                fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse("application/octet-stream");
                
                content.Add(fileContent, fieldName, Path.GetFileName(filePath));

                var response = await _httpClient.PostAsync(endpoint, content);
                var responseContent = await response.Content.ReadAsStringAsync();

                await LogApiCall("UPLOAD", endpoint, (int)response.StatusCode, responseContent);

                if (response.IsSuccessStatusCode)
                {
                    if (typeof(T) == typeof(string))
                    {
                        return (T)(object)responseContent;
                    }

                    return JsonSerializer.Deserialize<T>(responseContent, _jsonOptions);
                }
                else
                {
                    throw new HttpRequestException($"Erro no upload {endpoint}: {response.StatusCode} - {responseContent}");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Verifica se o serviço está disponível
        /// </summary>
        public async Task<bool> IsServiceAvailableAsync()
        {
            try
            {
                // Resolved against BaseAddress. Timeouts and connection errors count as
                // unavailable, like a non-success status.
                var response = await _httpClient.GetAsync("/api/health/");
                return response.IsSuccessStatusCode;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gera um pagamento Pagarme para um ticket
        /// </summary>
        public async Task<PaymentGenerationResult> GeneratePagarmePaymentAsync(int ticketId, string provider)
        {
            try
            {
                // This endpoint matches neither form path in PostAsync, so the provider goes out
                // as JSON {"provider": ...}.
                var endpoint = $"/api/v1/tickets/{ticketId}/generate-payment/";

                var requestData = new { provider = provider };

                // Values in a Dictionary<string, object> come back as JsonElement, which is why
                // the flags and amount go through ParseBoolean and ParseDecimal. A null reply
                // makes ContainsKey throw, and that surfaces through the general catch as an
                // unexpected error.
                var response = await PostAsync<Dictionary<string, object>>(endpoint, requestData);

                // Missing keys fall back to defaults. Success and Reused become false, Amount
                // becomes 0, Currency becomes "BRL", and Provider becomes the requested provider.
                var result = new PaymentGenerationResult
                {
                    Success = response.ContainsKey("success") && ParseBoolean(response["success"]),
                    PaymentUrl = response.ContainsKey("payment_url") ? response["payment_url"]?.ToString() : null,
                    QrCode = response.ContainsKey("qr_code") ? response["qr_code"]?.ToString() : null,
                    QrCodeUrl = response.ContainsKey("qr_code_url") ? response["qr_code_url"]?.ToString() : null,
                    CheckoutUrl = response.ContainsKey("checkout_url") ? response["checkout_url"]?.ToString() : null,
                    OrderId = response.ContainsKey("order_id") ? response["order_id"]?.ToString() : null,
                    Provider = response.ContainsKey("provider") ? response["provider"]?.ToString() : provider,
                    Amount = response.ContainsKey("amount") ? ParseDecimal(response["amount"]) : 0,
                    Currency = response.ContainsKey("currency") ? response["currency"]?.ToString() : "BRL",
                    Reused = response.ContainsKey("reused") && ParseBoolean(response["reused"]),
                    ErrorMessage = response.ContainsKey("error") ? response["error"]?.ToString() : null
                };

                // Parse de data com tratamento de timezone
                if (response.ContainsKey("expires_at") && response["expires_at"] != null)
                {
                    try
                    {
                        var expiresAtStr = response["expires_at"].ToString();
                        // Parsed with invariant culture. A value without an offset is taken as
                        // UTC, and one ending in -03:00 is shifted forward three hours, so the
                        // result is always UTC. A value that fails to parse leaves ExpiresAt
                        // unset.
                        result.ExpiresAt = DateTime.Parse(expiresAtStr, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
                    }
                    catch (Exception)
                    {
                    }
                }

                return result;
            }
            catch (HttpRequestException httpEx)
            {
                return new PaymentGenerationResult
                {
                    Success = false,
                    ErrorMessage = "Erro ao comunicar com o servidor: " + httpEx.Message
                };
            }
            catch (Exception ex)
            {
                return new PaymentGenerationResult
                {
                    Success = false,
                    ErrorMessage = $"Erro inesperado: " + ex.Message
                };
            }
        }

        /// <summary>
        /// Verifica o status do pagamento de um ticket
        /// </summary>
        public async Task<PaymentStatusResult> CheckPaymentStatusAsync(int ticketId)
        {
            try
            {
                var endpoint = $"/api/v1/tickets/{ticketId}/check-payment/";

                var response = await GetAsync<Dictionary<string, object>>(endpoint);

                var result = new PaymentStatusResult
                {
                    Success = response.ContainsKey("success") && ParseBoolean(response["success"]),
                    Paid = response.ContainsKey("paid") && ParseBoolean(response["paid"]),
                    Status = response.ContainsKey("status") ? response["status"]?.ToString() : null,
                    Message = response.ContainsKey("message") ? response["message"]?.ToString() : null,
                    OrderId = response.ContainsKey("order_id") ? response["order_id"]?.ToString() : null,
                    ErrorMessage = response.ContainsKey("error") ? response["error"]?.ToString() : null
                };

                // Parse de data com tratamento de timezone
                if (response.ContainsKey("paid_at") && response["paid_at"] != null)
                {
                    try
                    {
                        var paidAtStr = response["paid_at"].ToString();
                        // Unlike expires_at, this uses the current culture, and a value without an
                        // offset is treated as local time. On a machine at UTC-3, 10:00 becomes
                        // 13:00 UTC.
                        result.PaidAt = DateTime.Parse(paidAtStr).ToUniversalTime();
                    }
                    catch (Exception)
                    {
                    }
                }

                return result;
            }
            catch (HttpRequestException httpEx)
            {
                return new PaymentStatusResult
                {
                    Success = false,
                    ErrorMessage = "Erro ao comunicar com o servidor: " + httpEx.Message
                };
            }
            catch (Exception ex)
            {
                return new PaymentStatusResult
                {
                    Success = false,
                    ErrorMessage = $"Erro inesperado: " + ex.Message
                };
            }
        }

        /// <summary>
        /// Registra chamada da API nos logs
        /// </summary>
        private async Task LogApiCall(string method, string endpoint, int statusCode, string response)
        {
            _ = statusCode;
        }

        /// <summary>
        /// Converte objeto para booleano aceitando vários formatos
        /// </summary>
        private bool ParseBoolean(object value)
        {
            // A null value, or a JSON value that is neither true, false nor the text
            // "true"/"false", yields false. For example, the number 1 or the string "yes" gives
            // false.
            if (value == null)
                return false;

            // Se for JsonElement, verifica o tipo do valor
            if (value is JsonElement jsonElement)
            {
                if (jsonElement.ValueKind == JsonValueKind.True)
                    return true;
                if (jsonElement.ValueKind == JsonValueKind.False)
                    return false;

                // Tenta converter string
                var strValue = jsonElement.ToString();
                return bool.TryParse(strValue, out var result) ? result : false;
            }

            // Tenta converter diretamente
            return Convert.ToBoolean(value);
        }

        /// <summary>
        /// Converte objeto para decimal aceitando vários formatos
        /// </summary>
        private decimal ParseDecimal(object value)
        {
            if (value == null)
                return 0m;

            // Se for JsonElement, converte pelo texto
            if (value is JsonElement jsonElement)
            {
                var strValue = jsonElement.ToString();
                // A JSON number's raw text such as 49.90 parses with invariant culture. Text that
                // does not parse returns 0 rather than throwing.
                return decimal.TryParse(strValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var result) ? result : 0m;
            }

            // Tenta converter diretamente
            return Convert.ToDecimal(value);
        }

        public void Dispose()
        {
            // Releases the underlying client. Requests made through this instance afterwards fail.
            _httpClient?.Dispose();
        }
    }
}
