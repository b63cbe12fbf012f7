/*
 * Wraps the client profile endpoints of the remote API behind methods that catch every exception.
 * Each call goes through the injected ClientApiService, checks the Success flag of the
 * ClientApiResponse envelope, and turns any failure into null, false or a freshly built default
 * object. Profile updates are flattened into URL-encoded form fields, while password, preferences
 * and photo calls hand an object or a file path straight to the API service. Profile validation
 * runs locally through ClientProfileValidation without any request. The methods share no mutable
 * state and need no call order, and the My-prefixed variants simply delegate.
 */
using System.Net.Http;

namespace LandaDex.Models.ClientArea.Services
{
    /// <summary>
    /// Servi?o para gerenciar perfil do usu?rio no sistema
    /// </summary>
    public class ClientProfileService
    {
        /// <summary>
        /// Every endpoint below is a relative path handed to this wrapper, which performs the
        /// request and returns the typed result the caller asks for.
        /// </summary>
        private readonly ClientApiService _apiService;
        private readonly ClientLoggingService _loggingService;

        /// <summary>
        /// Both dependencies are stored as given. A null apiService is not rejected here; it
        /// surfaces later as an exception inside each method's try block, so every call returns its
        /// failure value.
        /// </summary>
        public ClientProfileService(ClientApiService apiService, ClientLoggingService loggingService)
        {
            _apiService = apiService;
            _loggingService = loggingService;
        }

        /// <summary>
        /// Obter perfil do usu?rio
        /// </summary>
        public async Task<ClientUserProfile?> GetProfileAsync()
        {
            // The catch below maps any failure, whether network or deserialization, to null.
            // Callers therefore cannot tell an error from a missing or unsuccessful profile.
            try
            {
                var endpoint = "/api/v1/client/profile/";
                var response = await _apiService.GetAsync<ClientApiResponse<ClientUserProfile>>(endpoint);
                
                // Comparing the nullable Success to true treats a null response and a false flag
                // alike. Data is returned as is, so a successful envelope without data also yields
                // null.
                if (response?.Success == true)
                {
                    return response.Data;
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Obter perfil do usu?rio (m?todo alternativo)
        /// </summary>
        public async Task<ClientUserProfile?> GetMyProfileAsync()
        {
            // Issues exactly the same request as GetProfileAsync and returns the same result,
            // including null on failure.
            return await GetProfileAsync();
        }

        /// <summary>
        /// Atualizar perfil do usu?rio
        /// </summary>
        public async Task<bool> UpdateProfileAsync(ClientUserProfile profile)
        {
            try
            {
                // Most text fields below are added only when they are non-null and non-empty. An
                // empty value is left out of the form rather than sent blank, so these fields
                // cannot be cleared through this method.
                var endpoint = "/api/v1/client/profile/update/";
                
                // Converter para form data com campos da origem (TALBEVIO)
                var formData = new List<KeyValuePair<string, string>>();
                
                // Campos b?sicos
                if (!string.IsNullOrEmpty(profile.FullName))
                    formData.Add(new KeyValuePair<string, string>("full_name", profile.FullName));
                if (!string.IsNullOrEmpty(profile.Email))
                    formData.Add(new KeyValuePair<string, string>("email", profile.Email));
                if (!string.IsNullOrEmpty(profile.Celular))
                    formData.Add(new KeyValuePair<string, string>("celular", profile.Celular));
                if (!string.IsNullOrEmpty(profile.ShopName))
                    formData.Add(new KeyValuePair<string, string>("shop_name", profile.ShopName));
                if (!string.IsNullOrEmpty(profile.Cpf))
                    formData.Add(new KeyValuePair<string, string>("cpf", profile.Cpf));
                if (!string.IsNullOrEmpty(profile.Cnpj))
                    formData.Add(new KeyValuePair<string, string>("cnpj", profile.Cnpj));

                // Campos fiscais (da TALBEVIO) - sempre incluir, mesmo que vazios
                formData.Add(new KeyValuePair<string, string>("fiscal_cep", profile.FiscalCep ?? ""));
                // Like fiscal_cep just above, each fiscal field is always present, with null sent
                // as an empty string. For example, a profile with only FiscalCidade set still
                // sends all eight fiscal keys, seven of them empty, which lets these fields be
                // cleared.
                formData.Add(new KeyValuePair<string, string>("fiscal_logradouro", profile.FiscalLogradouro ?? ""));
                formData.Add(new KeyValuePair<string, string>("fiscal_numero", profile.FiscalNumero ?? ""));
                formData.Add(new KeyValuePair<string, string>("fiscal_complemento", profile.FiscalComplemento ?? ""));
                formData.Add(new KeyValuePair<string, string>("fiscal_bairro", profile.FiscalBairro ?? ""));
                formData.Add(new KeyValuePair<string, string>("fiscal_cidade", profile.FiscalCidade ?? ""));
                formData.Add(new KeyValuePair<string, string>("fiscal_cidade_ibge", profile.FiscalCidadeIbge ?? ""));
                formData.Add(new KeyValuePair<string, string>("fiscal_estado", profile.FiscalEstado ?? ""));
                
                // Campos de contato (da TALBEVIO)
                if (!string.IsNullOrEmpty(profile.Telegram))
                    formData.Add(new KeyValuePair<string, string>("telegram", profile.Telegram));
                if (!string.IsNullOrEmpty(profile.Instagram))
                    formData.Add(new KeyValuePair<string, string>("instagram", profile.Instagram));

                // Campos de t?cnico (da TALBEVIO)
                if (!string.IsNullOrEmpty(profile.TechnicianName))
                    formData.Add(new KeyValuePair<string, string>("technician_name", profile.TechnicianName));
                if (!string.IsNullOrEmpty(profile.TechnicianPhone))
                    formData.Add(new KeyValuePair<string, string>("technician_phone", profile.TechnicianPhone));

                // Campos t?cnicos (da TALBEVIO)
                if (!string.IsNullOrEmpty(profile.OsVersion))
                    formData.Add(new KeyValuePair<string, string>("os_version", profile.OsVersion));
                if (!string.IsNullOrEmpty(profile.InternetProvider))
                    formData.Add(new KeyValuePair<string, string>("internet_provider", profile.InternetProvider));
                // The speed is sent only when it has a positive value. Null, zero or a negative
                // value is omitted, and 100 is sent as "100".
                if (profile.InternetSpeedMbps.HasValue && profile.InternetSpeedMbps.Value > 0)
                    formData.Add(new KeyValuePair<string, string>("internet_speed_mbps", profile.InternetSpeedMbps.Value.ToString()));
                
                // Scanners (da TALBEVIO)
                if (profile.Scanners != null && profile.Scanners.Count > 0)
                {
                    // Each scanner appends a brand and model pair under the same two repeated
                    // keys. Two scanners give scanners_brand, scanners_model, scanners_brand,
                    // scanners_model in that order, so pairing rests on position. A null Marca or
                    // Modelo is sent as an empty string to keep each pair complete.
                    foreach (var scanner in profile.Scanners)
                    {
                        formData.Add(new KeyValuePair<string, string>("scanners_brand", scanner.Marca ?? ""));
                        formData.Add(new KeyValuePair<string, string>("scanners_model", scanner.Modelo ?? ""));
                    }
                }
                
                // Programmers (da TALBEVIO)
                if (profile.Programmers != null && profile.Programmers.Count > 0)
                {
                    // Same repeated-key scheme as the scanners, one programmers_brand and
                    // programmers_model pair per entry in list order.
                    foreach (var programmer in profile.Programmers)
                    {
                        formData.Add(new KeyValuePair<string, string>("programmers_brand", programmer.Marca ?? ""));
                        formData.Add(new KeyValuePair<string, string>("programmers_model", programmer.Modelo ?? ""));
                    }
                }

                // FormUrlEncodedContent percent-encodes every key and value and keeps duplicate
                // keys in list order in an application/x-www-form-urlencoded body. The reply is
                // read only for its Success flag.
                var response = await _apiService.PostAsync<ClientApiResponse<object>>(endpoint, new FormUrlEncodedContent(formData));
                
                // IMPORTANTE: ClientApiResponse usa "Success" (PascalCase), n?o "success"
                if (response?.Success == true)
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                // Any exception becomes false, including the one thrown above when profile itself
                // is null.
                return false;
            }
        }

        /// <summary>
        /// Atualizar perfil do usu?rio (m?todo alternativo)
        /// </summary>
        public async Task<bool> UpdateMyProfileAsync(ClientUserProfile profile)
        {
            // Delegates unchanged, so it has the same form layout and the same false-on-failure
            // rule.
            return await UpdateProfileAsync(profile);
        }

        /// <summary>
        /// Alterar senha do usu?rio
        /// </summary>
        public async Task<bool> ChangePasswordAsync(ClientChangePasswordRequest request)
        {
            try
            {
                // This path, unlike the profile paths, has no /api/v1 prefix, and the API service
                // resolves it as given.
                var endpoint = "/client/profile/change-password/";
                
                // The request object is passed as is. How it is serialized into the body is
                // decided inside PostAsync.
                var response = await _apiService.PostAsync<ClientApiResponse<object>>(endpoint, request);
                
                if (response?.Success == true)
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                // A failed request or an exception both give false, so a wrong current password is
                // not distinguishable from a network error here.
                return false;
            }
        }

        /// <summary>
        /// Obter prefer?ncias do usu?rio
        /// </summary>
        public async Task<ClientPreferences> GetPreferencesAsync()
        {
            try
            {
                var endpoint = "/client/preferences/";
                // The same path serves both reading and updating preferences; only the HTTP method
                // differs.
                var response = await _apiService.GetAsync<ClientApiResponse<ClientPreferences>>(endpoint);
                
                if (response?.Success == true)
                {
                    return response.Data;
                }

                // On failure the caller receives a new ClientPreferences with its default values
                // instead of null, which can look like real, empty preferences.
                return new ClientPreferences();
            }
            catch (Exception)
            {
                return new ClientPreferences();
            }
        }

        /// <summary>
        /// Atualizar prefer?ncias do usu?rio
        /// </summary>
        public async Task<bool> UpdatePreferencesAsync(ClientPreferences preferences)
        {
            try
            {
                var endpoint = "/client/preferences/";
                
                // The whole preferences object is posted back to the read path, and the result is
                // reduced to the Success flag.
                var response = await _apiService.PostAsync<ClientApiResponse<object>>(endpoint, preferences);
                
                if (response?.Success == true)
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Obter informa??es da assinatura
        /// </summary>
        public async Task<ClientSubscriptionInfo> GetSubscriptionInfoAsync()
        {
            try
            {
                var endpoint = "/client/subscription/";
                // Follows the same envelope check as the preference read, with Data returned
                // unchanged on success.
                var response = await _apiService.GetAsync<ClientApiResponse<ClientSubscriptionInfo>>(endpoint);
                
                if (response?.Success == true)
                {
                    return response.Data;
                }

                // Failure returns a default ClientSubscriptionInfo rather than null, so callers
                // should not take its values as the real subscription.
                return new ClientSubscriptionInfo();
            }
            catch (Exception)
            {
                return new ClientSubscriptionInfo();
            }
        }

        /// <summary>
        /// Validar perfil do usu?rio
        /// </summary>
        public async Task<ClientValidationResult> ValidateProfileAsync(ClientUserProfile profile)
        {
            try
            {
                // Validation is purely local and makes no request. Because nothing is awaited, the
                // returned task is already complete.
                var result = ClientProfileValidation.ValidateProfile(profile);
                
                return result;
            }
            catch (Exception)
            {
                // Any exception from the validator becomes an invalid result with a single error
                // on the field named General.
                return new ClientValidationResult 
                { 
                    IsValid = false, 
                    Errors = new List<ClientValidationError>
                    {
                        new ClientValidationError { Field = "General", Message = "Erro interno na valida??o" }
                    }
                };
            }
        }

        /// <summary>
        /// Upload de foto de perfil
        /// </summary>
        public async Task<bool> UploadProfilePhotoAsync(string filePath)
        {
            try
            {
                var endpoint = "/client/profile/photo/";
                
                // The file path and the form field name "file" go to UploadFileAsync, which
                // handles the file and the multipart request. Any exception it raises becomes
                // false.
                var response = await _apiService.UploadFileAsync<ClientApiResponse<object>>(endpoint, filePath, "file");
                
                if (response?.Success == true)
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Remover foto de perfil
        /// </summary>
        public async Task<bool> RemoveProfilePhotoAsync()
        {
            try
            {
                var endpoint = "/client/profile/photo/";
                // DeleteAsync returns a bool directly rather than an envelope, so success here is
                // whatever it reports. This is the same path the upload posts to.
                var result = await _apiService.DeleteAsync(endpoint);
                
                if (result)
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Obter hist?rico de altera??es do perfil
        /// </summary>
        public async Task<List<object>> GetProfileHistoryAsync()
        {
            try
            {
                var endpoint = "/client/profile/history/";
                // History entries are typed as plain object, so callers receive whatever shape the
                // deserializer builds. Failure yields an empty list.
                var response = await _apiService.GetAsync<ClientApiResponse<List<object>>>(endpoint);
                
                if (response?.Success == true)
                {
                    return response.Data;
                }

                return new List<object>();
            }
            catch (Exception)
            {
                return new List<object>();
            }
        }
    }
}
