/*
 * Client-side session manager for a licensed desktop install: it logs in to a REST API with email,
 * password and a locally computed machine ID, stores the returned tokens through
 * SecureTokenManager, and on later starts checks that the server still binds the licence to this
 * machine. CheckAuthenticationAsync is the startup entry point; it calls ValidateSessionAsync and,
 * when the token is expired or invalid, RefreshTokenAsync, which validates again itself. Each
 * successful login or validation replaces _currentState through UpdateAuthState, which updates the
 * injected state manager and then raises AuthStateChanged. Failures come back as AuthResult values
 * tagged with an AuthErrorType rather than as exceptions.
 */
using System;using System.Net.Http;using System.Text;using System.Threading.Tasks;using Newtonsoft.Json;using Newtonsoft.Json.Linq;
namespace LandaDex.CoreServices.Authentication
{
    public class AuthService:IAuthService
    {
        /// <summary>
        /// BASE_URL is read from AppConfig once, when the type is first used. _currentState backs
        /// the read-only properties below; UpdateAuthState and LogoutAsync replace it whole, while
        /// RegisterMachineIdAsync edits its MachineId in place.
        /// </summary>
        private static readonly string BASE_URL=AppConfig.ApiV1BaseUrl;private AuthState _currentState;private readonly HttpClient _httpClient;public AuthState CurrentState=>_currentState;public bool IsAuthenticated=>_currentState.IsAuthenticated;public string UserEmail=>_currentState.Email;public string UserName=>_currentState.Name;public bool ConsultaVinKolhosnikiAllowed=>_currentState.ConsultaVinKolhosnikiAllowed;public bool ConsultaVinPartslink24Allowed=>_currentState.ConsultaVinPartslink24Allowed;public static Models.UserData CachedUserData{get;private set;}
        /// <summary>
        /// The service starts unauthenticated and does not read stored tokens here, so
        /// CheckAuthenticationAsync or LoginAsync must run before the properties mean anything.
        /// When the 30-second timeout expires, a TaskCanceledException is thrown; the validation
        /// and refresh methods map it to NetworkError.
        /// </summary>
        public event EventHandler<AuthStateChangedEventArgs>AuthStateChanged;private readonly State.IStateManager _stateManager;public AuthService(State.IStateManager stateManager){_stateManager=stateManager;_currentState=new AuthState{IsAuthenticated=false};_httpClient=new HttpClient();_httpClient.Timeout=TimeSpan.FromSeconds(30);}
        /// <summary>
        /// Checks run in this order: with no tokens at all the result is NoToken, and with only a
        /// refresh token a refresh runs, and its success already includes a session check. Binding
        /// loss, network errors and server errors from that refresh are returned as they are, so a
        /// passing outage does not wipe stored tokens. Any other refresh failure clears them and
        /// asks for a new login.
        /// </summary>
        public async Task<AuthResult>CheckAuthenticationAsync(){try{var accessToken=Models.SecureTokenManager.GetAccessToken();var refreshToken=Models.SecureTokenManager.GetRefreshToken();if(string.IsNullOrWhiteSpace(accessToken)&&string.IsNullOrWhiteSpace(refreshToken))return AuthResult.CreateError("Token nao encontrado",AuthErrorType.NoToken);if(string.IsNullOrWhiteSpace(accessToken)&&!string.IsNullOrWhiteSpace(refreshToken)){var rr=await RefreshTokenAsync();if(rr.Success)return rr;if(rr.ErrorType==AuthErrorType.ServerBindingLost||rr.ErrorType==AuthErrorType.NetworkError||rr.ErrorType==AuthErrorType.ServerError)return rr;Models.SecureTokenManager.ClearAllTokens();return AuthResult.CreateError("Sessao expirada. Faca login novamente.",AuthErrorType.ExpiredToken);}
        // Reaching this point means a non-blank access token exists, and the server call decides
        // whether it is still accepted.
        ReleaseDiagnostics.Separator("CHECK AUTHENTICATION - VALIDANDO SESSAO");ReleaseDiagnostics.Log("Token encontrado localmente - validando no servidor...");var result=await ValidateSessionAsync();ReleaseDiagnostics.Log($"Validacao concluida - Success: {result.Success}");ReleaseDiagnostics.Log($"ErrorType: {result.ErrorType}");ReleaseDiagnostics.Log("ErrorMessage: " + (result.ErrorMessage ?? "NULL"));
        if(result.Success){ReleaseDiagnostics.Success("SESSAO VALIDA - Usuario autenticado com sucesso");return result;}
        // The server no longer binds this session, so tokens are removed and the next start goes
        // straight to login.
        if(result.ErrorType==AuthErrorType.ServerBindingLost){Models.SecureTokenManager.ClearAllTokens();return result;}
        if(result.ErrorType==AuthErrorType.InvalidMachineId){ReleaseDiagnostics.Error("BLOQUEIO FINAL: MachineID invalido");Models.SecureTokenManager.ClearAllTokens();return result;}
        // Only token problems lead to a refresh. For example, a 401 whose body does not mention a
        // machine becomes InvalidToken in ValidateSessionAsync and lands here. NoMachineId,
        // CpfRequired, NetworkError, ServerError and Unknown skip this block and are returned at
        // the end with the tokens kept.
        if(result.ErrorType==AuthErrorType.ExpiredToken||result.ErrorType==AuthErrorType.InvalidToken){ReleaseDiagnostics.Log("Tentando renovar token com RefreshToken...");var refreshResult=await RefreshTokenAsync();if(refreshResult.Success){ReleaseDiagnostics.Success("REFRESH BEM-SUCEDIDO E SESSAO RE-VALIDADA");return refreshResult;}
        if(refreshResult.ErrorType==AuthErrorType.ServerBindingLost){Models.SecureTokenManager.ClearAllTokens();return refreshResult;}
        // InvalidMachineId needs no clearing here, because both paths in RefreshTokenAsync that
        // produce it have already cleared the tokens. Network and server errors keep the tokens
        // for a later retry. Any other refresh failure, such as a rejection below 500 mapped to
        // ExpiredToken, clears them.
        if(refreshResult.ErrorType==AuthErrorType.InvalidMachineId){ReleaseDiagnostics.Error("REFRESH FALHOU - MACHINE ID INVALIDO");return refreshResult;}if(refreshResult.ErrorType==AuthErrorType.NetworkError||refreshResult.ErrorType==AuthErrorType.ServerError)return refreshResult;ReleaseDiagnostics.Error("Refresh falhou: "+refreshResult.ErrorMessage);Models.SecureTokenManager.ClearAllTokens();return AuthResult.CreateError("Sessao expirada apos 31 dias. Login necessario.",AuthErrorType.ExpiredToken);}
        // An unexpected exception becomes Unknown and leaves the stored tokens untouched.
        return result;}catch(Exception ex){return AuthResult.CreateError("Erro ao verificar autenticacao: "+ex.Message,AuthErrorType.Unknown);}}
        /// <summary>
        /// The machine ID travels with the credentials so the server can bind or check the licence.
        /// HttpRequestException maps to NetworkError, but a timeout (TaskCanceledException) falls
        /// into the general catch and is reported as Unknown.
        /// </summary>
        public async Task<AuthResult>LoginAsync(string email,string password){try{if(string.IsNullOrWhiteSpace(email)||string.IsNullOrWhiteSpace(password))return AuthResult.CreateError("Email e senha sao obrigatorios",AuthErrorType.InvalidCredentials);var machineId=Models.MachineId.GetMachineId();var content=new StringContent(JsonConvert.SerializeObject(new{email,password,machine_id=machineId}),Encoding.UTF8,"application/json");var url=BASE_URL+"/auth/login/";var response=await _httpClient.PostAsync(url,content);var responseContent=await response.Content.ReadAsStringAsync();
        // Any non-success status, server errors included, is reported as InvalidCredentials. The
        // server's "error" field becomes the message when the body has one.
        if(!response.IsSuccessStatusCode){try{var errorObj=JsonConvert.DeserializeObject<dynamic>(responseContent);string errorMessage=errorObj?.error?.ToString()??"Credenciais invalidas";return AuthResult.CreateError(errorMessage,AuthErrorType.InvalidCredentials);}catch{return AuthResult.CreateError("Credenciais invalidas",AuthErrorType.InvalidCredentials);}}
        var loginResponse=JsonConvert.DeserializeObject<Models.LoginResponse>(responseContent);if(loginResponse==null)return AuthResult.CreateError("Erro ao processar resposta do servidor",AuthErrorType.ServerError);
        // A 2xx response can still refuse the login: when license_valid is false the result is
        // InvalidCredentials, with the server's error text if present.
        if(!loginResponse.license_valid){string errorMessage="Credenciais invalidas ou licenca nao encontrada.";try{var errorObj=JsonConvert.DeserializeObject<dynamic>(responseContent);if(errorObj?.error!=null)errorMessage=errorObj.error.ToString();}catch{}return AuthResult.CreateError(errorMessage,AuthErrorType.InvalidCredentials);}
        // The literal "blocked" in machine_id is handled before the CPF step, so a blocked machine
        // never has tokens saved.
        if(loginResponse.machine_id=="blocked")return AuthResult.CreateError("A licenca esta vinculada a outra maquina. Contate o suporte.",AuthErrorType.InvalidMachineId);
        // When a CPF is required, the tokens are saved but _currentState is not updated, so the
        // user is not signed in; UpdateCpfAsync later sends this saved access token. Each token
        // falls back to a second field name when the first is empty.
        if(loginResponse.cpf_required){string accessTokenCpf=!string.IsNullOrEmpty(loginResponse.access)?loginResponse.access:loginResponse.token;if(!string.IsNullOrEmpty(accessTokenCpf))Models.SecureTokenManager.SaveAccessToken(accessTokenCpf);string refreshTokenCpf=!string.IsNullOrEmpty(loginResponse.refresh)?loginResponse.refresh:loginResponse.refresh_token;if(!string.IsNullOrEmpty(refreshTokenCpf))Models.SecureTokenManager.SaveRefreshToken(refreshTokenCpf);return new AuthResult{Success=false,ErrorType=AuthErrorType.CpfRequired,ErrorMessage="CPF obrigatorio. Por favor, informe seu CPF para continuar.",UserEmail=email,AuthState=null};}
        // These checks run before any token is stored, so an unbound or mismatched machine leaves
        // storage as it was. The comparison is an exact, case-sensitive string match against the
        // local ID.
        if(string.IsNullOrEmpty(loginResponse.machine_id))return AuthResult.CreateError("Machine ID nao vinculado. Vinculacao necessaria.",AuthErrorType.NoMachineId);if(loginResponse.machine_id!=machineId)return AuthResult.CreateError("Este dispositivo nao esta autorizado. Licenca vinculada a outra maquina.",AuthErrorType.InvalidMachineId);
        var accessToken=!string.IsNullOrEmpty(loginResponse.access)?loginResponse.access:loginResponse.token;var refreshToken=!string.IsNullOrEmpty(loginResponse.refresh)?loginResponse.refresh:loginResponse.refresh_token;
        // The email is taken from the response field first, then from the token's email, sub or
        // user_id claim, and otherwise is an empty string.
        if(!string.IsNullOrEmpty(accessToken))Models.SecureTokenManager.SaveAccessToken(accessToken);if(!string.IsNullOrEmpty(refreshToken))Models.SecureTokenManager.SaveRefreshToken(refreshToken);var userEmail=string.IsNullOrEmpty(loginResponse.email)?ExtractEmailFromToken(accessToken)??"":loginResponse.email;
        // The response's valid_until wins, and the token claim is used only when that value is
        // missing or cannot be parsed. Either way only the date part is kept.
        var parsedValidUntil=ParseSubscriptionValidUntil(loginResponse.valid_until);var resolvedValidUntil=parsedValidUntil??ParseSubscriptionValidUntil(ExtractValidUntilFromToken(accessToken));
        // Name simply repeats the resolved email.
        var newState=new AuthState{
            IsAuthenticated=true,
            Email=userEmail,
            Name=userEmail,
            AccessToken=accessToken,
            RefreshToken=refreshToken,
            MachineId=loginResponse.machine_id,
            PlanCategory=loginResponse.PlanCategory,
            SubscriptionValidUntil=resolvedValidUntil,
            LastAuthenticated=DateTime.Now,
            ConsultaVinKolhosnikiAllowed=loginResponse.consulta_vin_kolhosniki_allowed,
            ConsultaVinPartslink24Allowed=loginResponse.consulta_vin_partslink24_allowed
        };
        // Replacing the state notifies the state manager and the subscribers before the success
        // result is returned.
        UpdateAuthState(newState);
        return AuthResult.CreateSuccess(newState);}
        catch(HttpRequestException){return AuthResult.CreateError("Erro de conexao com servidor",AuthErrorType.NetworkError);}catch(Exception ex){return AuthResult.CreateError("Erro ao fazer login: "+ex.Message,AuthErrorType.Unknown);}}
        /// <summary>
        /// Sends the stored access token as a Bearer header to the session endpoint and compares
        /// the machine ID the server has bound with the local one. Every failure path returns
        /// before UpdateAuthState, so a failed check leaves the previous state in place.
        /// CheckAuthenticationAsync calls this directly, and RefreshTokenAsync calls it again after
        /// saving a new access token.
        /// </summary>
        public async Task<AuthResult>ValidateSessionAsync(){try{var accessToken=Models.SecureTokenManager.GetAccessToken();if(string.IsNullOrWhiteSpace(accessToken))return AuthResult.CreateError("Token nao encontrado",AuthErrorType.NoToken);
        var machineId=Models.MachineId.GetMachineId();
        var url=BASE_URL+"/auth/session/";
        var request=new HttpRequestMessage(HttpMethod.Get,url);
        request.Headers.Authorization=new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer",accessToken);
        var response=await _httpClient.SendAsync(request);
        var responseContent=await response.Content.ReadAsStringAsync();
        
        // Only a 401 is examined further: the API code is checked first, then the body text. For
        // example, a 401 body that mentions "dispositivo" yields InvalidMachineId unless it also
        // contains "nao vinculado no servidor"; in that case it falls through to InvalidToken and
        // the caller tries a refresh. Any other error status, 5xx included, also becomes
        // InvalidToken.
        if(!response.IsSuccessStatusCode){if(response.StatusCode==System.Net.HttpStatusCode.Unauthorized){var apiCode=TryGetApiErrorCode(responseContent);if(apiCode=="NO_SERVER_BINDING"){Models.SecureTokenManager.ClearAllTokens();return AuthResult.CreateError("Sessao desatualizada. Faca login novamente para confirmar este computador.",AuthErrorType.ServerBindingLost);}if(apiCode=="MACHINE_ID_MISMATCH")return AuthResult.CreateError("Licenca vinculada a outro dispositivo",AuthErrorType.InvalidMachineId);if(!string.IsNullOrEmpty(responseContent)){if(responseContent.Contains("Machine ID")||responseContent.Contains("machine_id")||(responseContent.Contains("dispositivo")&&!responseContent.Contains("nao vinculado no servidor"))){ReleaseDiagnostics.Error("401 - MACHINE ID NAO AUTORIZADO");ReleaseDiagnostics.Log($"Resposta: {responseContent}");return AuthResult.CreateError("Licenca vinculada a outro dispositivo",AuthErrorType.InvalidMachineId);}}return AuthResult.CreateError("Token invalido ou expirado",AuthErrorType.InvalidToken);}return AuthResult.CreateError("Sessao invalida",AuthErrorType.InvalidToken);}
        // A 2xx body must still carry valid set to true; a null body or a false value is treated
        // like a bad token.
        var sessionResponse=JsonConvert.DeserializeObject<Models.LoginResponse>(responseContent);if(sessionResponse==null||!sessionResponse.valid)return AuthResult.CreateError("Sessao invalida",AuthErrorType.InvalidToken);
        
        // The CPF requirement is checked before the machine ID and leaves the state unchanged, so
        // the caller must collect the CPF and validate again.
        if(sessionResponse.cpf_required){var userEmail=string.IsNullOrEmpty(sessionResponse.email)?ExtractEmailFromToken(accessToken)??"":sessionResponse.email;return new AuthResult{Success=false,ErrorType=AuthErrorType.CpfRequired,ErrorMessage="CPF obrigatorio. Por favor, informe seu CPF para continuar.",UserEmail=userEmail,AuthState=null};}
        
        ReleaseDiagnostics.Separator("VALIDACAO DE MACHINE ID");ReleaseDiagnostics.Log("MachineID Local (gerado): "+machineId);ReleaseDiagnostics.Log("MachineID Servidor (resposta): "+(sessionResponse.machine_id??"NULL"));
        
        // An empty bound ID yields NoMachineId, which CheckAuthenticationAsync passes back without
        // clearing tokens.
        if(string.IsNullOrEmpty(sessionResponse.machine_id)){ReleaseDiagnostics.Error("Machine ID NAO VINCULADO no servidor");return AuthResult.CreateError("Machine ID nao vinculado",AuthErrorType.NoMachineId);}
        
        if(sessionResponse.machine_id!=machineId){ReleaseDiagnostics.Error("MACHINE ID NAO CORRESPONDE!");ReleaseDiagnostics.Log($"  Local:    {machineId}");ReleaseDiagnostics.Log($"  Servidor: {sessionResponse.machine_id}");ReleaseDiagnostics.Error("BLOQUEANDO ACESSO - Licenca vinculada a outro dispositivo");return AuthResult.CreateError("Licenca vinculada a outro dispositivo",AuthErrorType.InvalidMachineId);}
        
        ReleaseDiagnostics.Success("MachineID validado - MATCH CORRETO!");
        var userEmailFinal=string.IsNullOrEmpty(sessionResponse.email)?ExtractEmailFromToken(accessToken)??"":sessionResponse.email;
        var parsedValidUntil=ParseSubscriptionValidUntil(sessionResponse.valid_until);
        var resolvedValidUntil=parsedValidUntil??ParseSubscriptionValidUntil(ExtractValidUntilFromToken(accessToken));
        var newState=new AuthState{
            IsAuthenticated=true,
            Email=userEmailFinal,
            Name=userEmailFinal,
            AccessToken=accessToken,
            MachineId=sessionResponse.machine_id,
            PlanCategory=sessionResponse.PlanCategory,
            SubscriptionValidUntil=resolvedValidUntil,
            LastAuthenticated=DateTime.Now,
            ConsultaVinKolhosnikiAllowed=sessionResponse.consulta_vin_kolhosniki_allowed,
            ConsultaVinPartslink24Allowed=sessionResponse.consulta_vin_partslink24_allowed
        };
        UpdateAuthState(newState);
        return AuthResult.CreateSuccess(newState);}
        catch(HttpRequestException){return AuthResult.CreateError("Erro de conexao",AuthErrorType.NetworkError);}catch(TaskCanceledException){return AuthResult.CreateError("Erro de conexao",AuthErrorType.NetworkError);}catch(Exception ex){return AuthResult.CreateError("Erro ao validar sessao: "+ex.Message,AuthErrorType.Unknown);}}
        /// <summary>
        /// Binds this machine's ID to an account on the server. Without an email argument, the
        /// email comes from the stored access token's claims: a missing token gives NoToken, and a
        /// token with no usable claim gives InvalidToken.
        /// </summary>
        public async Task<AuthResult>RegisterMachineIdAsync(string email=null){try{if(string.IsNullOrEmpty(email)){var accessToken=Models.SecureTokenManager.GetAccessToken();if(string.IsNullOrWhiteSpace(accessToken))return AuthResult.CreateError("Email obrigatorio quando nao ha token salvo",AuthErrorType.NoToken);email=ExtractEmailFromToken(accessToken);if(string.IsNullOrEmpty(email))return AuthResult.CreateError("Email nao encontrado no token",AuthErrorType.InvalidToken);}
        // Any non-success status becomes ServerError. The ID is saved locally only after the
        // server accepts it, and it is set on the current state without raising AuthStateChanged;
        // that same state object is returned.
        var machineId=Models.MachineId.GetMachineId();var content=new StringContent(JsonConvert.SerializeObject(new{email,machine_id=machineId}),Encoding.UTF8,"application/json");var url=BASE_URL+"/client/register/";var response=await _httpClient.PostAsync(url,content);var responseContent=await response.Content.ReadAsStringAsync();if(!response.IsSuccessStatusCode)return AuthResult.CreateError("Erro ao registrar Machine ID",AuthErrorType.ServerError);Models.SecureTokenManager.SaveMachineId(machineId);_currentState.MachineId=machineId;return AuthResult.CreateSuccess(_currentState);}catch(HttpRequestException){return AuthResult.CreateError("Erro de conexao",AuthErrorType.NetworkError);}catch(Exception ex){return AuthResult.CreateError("Erro ao registrar Machine ID: "+ex.Message,AuthErrorType.Unknown);}}
        /// <summary>
        /// Trades the stored refresh token for a new access token, then runs ValidateSessionAsync
        /// so a refreshed session is also checked for machine binding and CPF. Only the access
        /// token is replaced; the stored refresh token stays as it was.
        /// </summary>
        public async Task<AuthResult>RefreshTokenAsync(){try{var refreshToken=Models.SecureTokenManager.GetRefreshToken();if(string.IsNullOrWhiteSpace(refreshToken))return AuthResult.CreateError("Refresh token nao encontrado",AuthErrorType.NoToken);var content=new StringContent(JsonConvert.SerializeObject(new{refresh=refreshToken}),Encoding.UTF8,"application/json");var url=BASE_URL+"/auth/refresh/";var response=await _httpClient.PostAsync(url,content);var responseContent=await response.Content.ReadAsStringAsync();
        // Unlike ValidateSessionAsync, the "nao vinculado no servidor" exclusion here applies to
        // all three machine-related phrases, and a machine mismatch clears the tokens at once.
        // Other statuses of 500 or more become ServerError. Everything else, for example a 400 or
        // a 401 with an empty body, becomes ExpiredToken.
        if(!response.IsSuccessStatusCode){ReleaseDiagnostics.Error($"REFRESH FALHOU - Status: {response.StatusCode}");ReleaseDiagnostics.Log($"Resposta: {responseContent}");if(response.StatusCode==System.Net.HttpStatusCode.Unauthorized&&!string.IsNullOrEmpty(responseContent)){var apiCode=TryGetApiErrorCode(responseContent);if(apiCode=="NO_SERVER_BINDING"){Models.SecureTokenManager.ClearAllTokens();return AuthResult.CreateError("Sessao desatualizada. Faca login novamente para confirmar este computador.",AuthErrorType.ServerBindingLost);}if(apiCode=="MACHINE_ID_MISMATCH"||(!responseContent.Contains("nao vinculado no servidor")&&(responseContent.Contains("Machine ID")||responseContent.Contains("machine_id")||responseContent.Contains("dispositivo")))){ReleaseDiagnostics.Error("REFRESH BLOQUEADO - MACHINE ID INVALIDO");Models.SecureTokenManager.ClearAllTokens();return AuthResult.CreateError("Licenca vinculada a outro dispositivo",AuthErrorType.InvalidMachineId);}}if((int)response.StatusCode>=500)return AuthResult.CreateError("Erro no servidor",AuthErrorType.ServerError);return AuthResult.CreateError("Refresh token invalido ou expirado",AuthErrorType.ExpiredToken);}
        // A body without an access field is reported as ServerError rather than ExpiredToken, so
        // callers keep the tokens.
        var refreshResponse=JsonConvert.DeserializeObject<dynamic>(responseContent);if(refreshResponse?.access==null)return AuthResult.CreateError("Erro ao processar resposta do servidor",AuthErrorType.ServerError);Models.SecureTokenManager.SaveAccessToken(refreshResponse.access.ToString());
        // On success the result carries _currentState as just rebuilt by ValidateSessionAsync. A
        // failed validation is passed through and clears tokens only for InvalidMachineId;
        // CpfRequired, for instance, keeps the new access token.
        ReleaseDiagnostics.Log("REFRESH CONCLUIDO - Re-validando sessao com novo token...");var validationResult=await ValidateSessionAsync();if(!validationResult.Success){ReleaseDiagnostics.Error("VALIDACAO POS-REFRESH FALHOU: "+validationResult.ErrorMessage);if(validationResult.ErrorType==AuthErrorType.InvalidMachineId){Models.SecureTokenManager.ClearAllTokens();ReleaseDiagnostics.Error("Tokens limpos - MachineID invalido apos refresh");}return validationResult;}ReleaseDiagnostics.Success("Sessao validada com sucesso apos refresh");return AuthResult.CreateSuccess(_currentState);}catch(HttpRequestException){return AuthResult.CreateError("Erro de conexao",AuthErrorType.NetworkError);}catch(TaskCanceledException){return AuthResult.CreateError("Erro de conexao",AuthErrorType.NetworkError);}catch(Exception ex){return AuthResult.CreateError("Erro ao atualizar token: "+ex.Message,AuthErrorType.Unknown);}}
        /// <summary>
        /// Storage is cleared before an unauthenticated state is swapped in, and then the state
        /// manager and subscribers receive the old and new states. No server call is made.
        /// </summary>
        public async Task LogoutAsync(){try{Models.SecureTokenManager.ClearAllTokens();var oldState=_currentState;_currentState=new AuthState{IsAuthenticated=false};OnAuthStateChanged(oldState,_currentState);await Task.CompletedTask;}catch(Exception){throw;}}
        /// <summary>
        /// Sends only the document, with every address field left empty.
        /// </summary>
        public async Task<bool>UpdateCpfAsync(string documento)
        {
            return await UpdateCpfAsync(documento, null, null, null, null, null, null, null, null);
        }

        /// <summary>
        /// Posts the document and address with the stored Bearer token and reports only whether the
        /// status was 2xx. Null address fields are sent as empty strings. A null documento throws
        /// on Trim and, like any exception here, returns false. Local auth state is not changed, so
        /// a caller that got CpfRequired must validate again to sign in.
        /// </summary>
        public async Task<bool> UpdateCpfAsync(string documento, string cep, string logradouro, string numero, string complemento, string bairro, string cidade, string cidadeIbge, string estado)
        {
            try
            {
                var accessToken = Models.SecureTokenManager.GetAccessToken();
                if (string.IsNullOrWhiteSpace(accessToken)) return false;
                
                var content = new StringContent(
                    JsonConvert.SerializeObject(new
                    {
                        documento = documento.Trim(),
                        cep = cep ?? "",
                        logradouro = logradouro ?? "",
                        numero = numero ?? "",
                        complemento = complemento ?? "",
                        bairro = bairro ?? "",
                        cidade = cidade ?? "",
                        cidade_ibge = cidadeIbge ?? "",
                        estado = estado ?? ""
                    }),
                    Encoding.UTF8,
                    "application/json");
                    
                var url = BASE_URL + "/client/update-cpf/";
                var request = new HttpRequestMessage(HttpMethod.Post, url);
                request.Content = content;
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", accessToken);
                
                var response = await _httpClient.SendAsync(request);
                var responseBody = await response.Content.ReadAsStringAsync();
                
                if (response.IsSuccessStatusCode) return true;
                return false;
            }
            catch (Exception) { return false; }
        }
        /// <summary>
        /// Reads the top-level "code" field of a JSON error body. A blank body, invalid JSON or a
        /// JSON array (which JObject.Parse rejects) gives null, and callers then fall back to
        /// matching text.
        /// </summary>
        private static string TryGetApiErrorCode(string responseContent)
        {
            if (string.IsNullOrWhiteSpace(responseContent)) return null;

            try
            {
                var obj = JObject.Parse(responseContent);
                return obj["code"]?.ToString();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Uses DateTime.TryParse with the current culture and keeps only the date. A value
        /// carrying a UTC offset is converted to local time before the date is taken. Blank or
        /// unparseable input gives null.
        /// </summary>
        private static DateTime? ParseSubscriptionValidUntil(string validUntilIso)
        {
            if (string.IsNullOrWhiteSpace(validUntilIso))
                return null;

            if (DateTime.TryParse(validUntilIso, out var parsedDate))
                return parsedDate.Date;

            return null;
        }

        /// <summary>
        /// The field is replaced before notification, so handlers that read CurrentState already
        /// see the new state.
        /// </summary>
        private void UpdateAuthState(AuthState newState){var oldState=_currentState;_currentState=newState;OnAuthStateChanged(oldState,newState);}
        /// <summary>
        /// The state manager is updated before the event subscribers run.
        /// </summary>
        private void OnAuthStateChanged(AuthState oldState,AuthState newState){_stateManager.SetAuthState(newState);AuthStateChanged?.Invoke(this,new AuthStateChangedEventArgs(oldState,newState));}
        /// <summary>
        /// Reads the claims in the middle segment of a JWT and returns the first present one of
        /// email, sub and user_id. A malformed token, for example one without exactly three
        /// dot-separated parts, gives null.
        /// </summary>
        private string ExtractEmailFromToken(string token)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(token))
                    return null;

                string[] tokenParts = token.Split('.');
                if (tokenParts.Length != 3)
                    return null;

                string payload = tokenParts[1];
                // Base64url drops the padding. A 10-character payload has 10 % 4 = 2, so two '='
                // are added to reach 12. A remainder of 1 is never valid Base64; FromBase64String
                // then throws, and the catch returns null.
                int missingPadding = payload.Length % 4;
                if (missingPadding != 0)
                    payload += new string('=', 4 - missingPadding);

                // Maps the URL-safe alphabet back to standard Base64 before decoding.
                payload = payload.Replace('-', '+').Replace('_', '/');
                byte[] payloadBytes = Convert.FromBase64String(payload);

                string payloadJson = Encoding.UTF8.GetString(payloadBytes);
                JObject payloadData = JObject.Parse(payloadJson);

                return payloadData["email"]?.ToString() ?? payloadData["sub"]?.ToString() ?? payloadData["user_id"]?.ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Decodes the payload the same way as ExtractEmailFromToken but returns the valid_until
        /// claim as raw text for ParseSubscriptionValidUntil. Any failure gives null, which leaves
        /// the subscription date unset.
        /// </summary>
        private string ExtractValidUntilFromToken(string token)
        {
            if (string.IsNullOrWhiteSpace(token))
                return null;

            try
            {
                string[] tokenParts = token.Split('.');
                if (tokenParts.Length != 3)
                    return null;

                string payload = tokenParts[1];
                int missingPadding = payload.Length % 4;
                if (missingPadding != 0)
                    payload += new string('=', 4 - missingPadding);

                payload = payload.Replace('-', '+').Replace('_', '/');
                byte[] payloadBytes = Convert.FromBase64String(payload);

                string payloadJson = Encoding.UTF8.GetString(payloadBytes);
                JObject payloadData = JObject.Parse(payloadJson);

                return payloadData["valid_until"]?.ToString();
            }
            catch
            {
                return null;
            }
        }
}
}
