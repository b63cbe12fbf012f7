using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text.Json;

namespace LandaDex.Models.ClientArea.Services
{
    /// <summary>
    /// Serviço de autenticação para a área do cliente
    /// </summary>
    public class ClientAuthService
    {
        #region Private Fields
        
        private readonly ClientApiService _apiService;
        private readonly ClientLoggingService _loggingService;
        private string _jwtToken;
        private DateTime _tokenExpiry;
        private bool _isAuthenticated;
        
        #endregion

        #region Constructor
        
        /// <summary>
        /// Construtor do serviço de autenticação
        /// </summary>
        /// <param name="apiService">Serviço de API</param>
        /// <param name="loggingService">Serviço de logging</param>
        public ClientAuthService(ClientApiService apiService, ClientLoggingService loggingService)
        {
            _apiService = apiService;
            _loggingService = loggingService;
        }
        
        #endregion

        #region Properties
        
        /// <summary>
        /// Indica se o usuário está autenticado
        /// </summary>
        public bool IsAuthenticated => _isAuthenticated && IsTokenValid();
        
        /// <summary>
        /// Token JWT atual
        /// </summary>
        public string Token => _jwtToken;
        
        #endregion

        #region Public Methods
        
        /// <summary>
        /// Define o token JWT
        /// </summary>
        /// <param name="token">Token JWT</param>
        /// <param name="expiry">Data de expiração</param>
        public void SetToken(string token, DateTime expiry)
        {
            _jwtToken = token;
            _tokenExpiry = expiry;
            // A null or empty token leaves the service unauthenticated, but it is still passed on
            // to the API service.
            _isAuthenticated = !string.IsNullOrEmpty(token);
            _apiService.SetAuthToken(token);
        }
        
        /// <summary>
        /// Verifica se o token é válido (não expirado)
        /// </summary>
        public bool IsTokenValid()
        {
            // This check must stay first: after ClearAuthentication the expiry is
            // DateTime.MinValue, and subtracting five minutes from it would throw
            // ArgumentOutOfRangeException.
            if (string.IsNullOrEmpty(_jwtToken))
                return false;
                
            // The five-minute buffer makes a token count as expired early, so one expiring at
            // 10:00 is rejected from 09:55 on. The comparison ignores DateTime.Kind, so ExpiresAt
            // has to be in local time like DateTime.Now.
            return DateTime.Now < _tokenExpiry.AddMinutes(-5); // 5 minutos de buffer
        }
        
        /// <summary>
        /// Verifica se precisa renovar o token
        /// </summary>
        public async Task<bool> RefreshTokenIfNeededAsync()
        {
            if (IsTokenValid())
                return true;
                
            try
            {
                // Tentar renovar o token
                var response = await _apiService.PostAsync<ClientApiResponse<ClientLoginResponse>>("/api/auth/refresh/", null);
                
                if (response?.Success == true && response.Data != null)
                {
                    SetToken(response.Data.Token, response.Data.ExpiresAt);
                    return true;
                }
                
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        
        /// <summary>
        /// Faz logout
        /// </summary>
        public async Task<bool> LogoutAsync()
        {
            // Local data is cleared on both paths; false only means the backend call threw.
            try
            {
                // Notificar o backend sobre o logout
                if (IsAuthenticated)
                {
                    // Only sent while the token is still valid, so an expired session is cleared
                    // locally without notifying the backend.
                    await _apiService.PostAsync<object>("/api/auth/logout/", null);
                }
                
                // Limpar dados locais
                ClearAuthentication();
                
                return true;
            }
            catch (Exception ex)
            {
                // Mesmo com erro, limpar dados locais
                ClearAuthentication();
                return false;
            }
        }
        
        /// <summary>
        /// Limpa dados de autenticação
        /// </summary>
        public void ClearAuthentication()
        {
            _jwtToken = null;
            _tokenExpiry = DateTime.MinValue;
            _isAuthenticated = false;
            _apiService.SetAuthToken(null);
        }
        
        /// <summary>
        /// Verifica se o usuário tem acesso à área do cliente
        /// </summary>
        public async Task<bool> HasClientAreaAccessAsync()
        {
            if (!IsAuthenticated)
                return false;
                
            try
            {
                // Verificar com endpoint dedicado
                var response = await _apiService.GetAsync<ClientApiResponse<object>>("/api/v1/client/access-check/");
                // A null response counts as no access.
                return response?.Success ?? false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        
        /// <summary>
        /// Obtém informações do usuário atual
        /// </summary>
        public async Task<ClientUserProfile> GetCurrentUserAsync()
        {
            // Null is returned alike for no session, an unsuccessful response and an exception.
            if (!IsAuthenticated)
                return null;
                
            try
            {
                var response = await _apiService.GetAsync<ClientApiResponse<ClientUserProfile>>("/api/v1/client/profile/");
                
                if (response?.Success == true)
                {
                    return response.Data;
                }
                
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        
        /// <summary>
        /// Valida credenciais (para testes)
        /// </summary>
        public async Task<bool> ValidateCredentialsAsync(string username, string password)
        {
            try
            {
                var loginData = new { username, password };
                var response = await _apiService.PostAsync<ClientApiResponse<ClientLoginResponse>>("/api/auth/login/", loginData);
                
                if (response?.Success == true && response.Data != null)
                {
                    // A successful check also replaces the current session with the new token.
                    SetToken(response.Data.Token, response.Data.ExpiresAt);
                    return true;
                }
                
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        
        #endregion
    }
}
