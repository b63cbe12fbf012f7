using LandaDex.CoreServices;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace LandaDex.Models.ClientArea.Services
{
    /// <summary>
    /// Servi?o principal da ?rea do cliente
    /// </summary>
    public class ClientAreaService
    {
        #region Private Fields

        private readonly ClientLoggingService _loggingService;
        private readonly ClientApiService _apiService;
        private readonly ClientAuthService _authService;
        private readonly ClientTicketService _ticketService;
        private readonly ClientProfileService _profileService;
        private readonly ClientServiceService _serviceService;
        private readonly ClientSupportService _supportService;
        private readonly ClientTicketDetailService _ticketDetailService;
        private readonly LandaDex.CoreServices.Authentication.IAuthService _mainAuthService;
        private ClientApiService _mainApiService;
        private bool _isInitialized = false;
        private ClientUserProfile _currentUser;
        private ClientAreaStatus _areaStatus;

        #endregion

        #region Properties

        /// <summary>
        /// Indica se o servi?o foi inicializado
        /// </summary>
        public bool IsInitialized => _isInitialized;

        /// <summary>
        /// Usu?rio atual
        /// </summary>
        public ClientUserProfile CurrentUser => _currentUser;

        /// <summary>
        /// Status da ?rea do cliente
        /// </summary>
        public ClientAreaStatus AreaStatus => _areaStatus;

        /// <summary>
        /// Servi?o de tickets
        /// </summary>
        public ClientTicketService Tickets => _ticketService;

        /// <summary>
        /// Servi?o de perfil
        /// </summary>
        public ClientProfileService Profile => _profileService;

        /// <summary>
        /// Servi?o de servi?os
        /// </summary>
        public ClientServiceService Services => _serviceService;

        /// <summary>
        /// Servi?o de suporte
        /// </summary>
        public ClientSupportService Support => _supportService;

        /// <summary>
        /// Servi?o de detalhes de tickets
        /// </summary>
        public ClientTicketDetailService TicketDetails => _ticketDetailService;

        /// <summary>
        /// Servi?o de API
        /// </summary>
        public ClientApiService ApiService => _apiService;

        #endregion

        #region Constructor

        /// <summary>
        /// Construtor do servi?o da ?rea do cliente
        /// </summary>
        /// <param name="mainAuthService">Servi?o de autentica??o do desktop</param>
        public ClientAreaService(LandaDex.CoreServices.Authentication.IAuthService mainAuthService)
        {
            _mainAuthService = mainAuthService ?? throw new ArgumentNullException(nameof(mainAuthService));
            
            // Inicializar servi?os
            _loggingService = new ClientLoggingService();
            _apiService = new ClientApiService(_loggingService);
            _authService = new ClientAuthService(_apiService, _loggingService);
            _ticketService = new ClientTicketService(_apiService, _loggingService, _mainAuthService, this);
            _ticketDetailService = new ClientTicketDetailService(_apiService, _loggingService, _mainAuthService, this);
            _profileService = new ClientProfileService(_apiService, _loggingService);
            _serviceService = new ClientServiceService(_apiService, _loggingService);
            _supportService = new ClientSupportService(_apiService, _loggingService);
            
            _areaStatus = new ClientAreaStatus();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Inicializa o servi?o da ?rea do cliente
        /// </summary>
        /// <param name="mainApiService">Servi?o de API do desktop</param>
        /// <returns>True se inicializado com sucesso</returns>
        public async Task<bool> InitializeAsync(ClientApiService mainApiService)
        {
            using var profiler = PerformanceProfiler.Start("ClientAreaService.InitializeAsync", true);
            try
            {
                _mainApiService = mainApiService;
                profiler.Checkpoint("Inicio");
                
                // Verificar se o usu?rio est? autenticado no sistema principal
                if (!IsMainSystemAuthenticated())
                {
                    _areaStatus.IsAuthenticated = false;
                    _areaStatus.ErrorMessage = "Usu?rio nao est? autenticado no sistema principal";
                    OnAreaInitialized(false, _areaStatus.ErrorMessage);
                    return false;
                }

                profiler.Checkpoint("IsMainSystemAuthenticated");

                // Configurar autentica??o JWT
                await ConfigureAuthenticationAsync();
                profiler.Checkpoint("ConfigureAuthenticationAsync");

                // Verificar se o usu?rio tem acesso ? ?rea do cliente
                if (!await _authService.HasClientAreaAccessAsync())
                {
                    _areaStatus.IsAuthenticated = false;
                    _areaStatus.ErrorMessage = "Usu?rio nao tem permiss?o para acessar a ?rea do cliente";
                    OnAreaInitialized(false, _areaStatus.ErrorMessage);
                    return false;
                }

                profiler.Checkpoint("HasClientAreaAccessAsync");

                // Carregar dados iniciais em paralelo (otimização de performance)
                await Task.WhenAll(LoadUserDataAsync(), CheckBackendConnectivityAsync());
                profiler.Checkpoint("LoadUserData + CheckBackendConnectivity (paralelo)");

                _isInitialized = true;
                _areaStatus.IsAuthenticated = true;
                _areaStatus.IsOnline = true;
                _areaStatus.ErrorMessage = null;

                OnAreaInitialized(true);
                return true;
            }
            catch (Exception ex)
            {
                _areaStatus.IsAuthenticated = false;
                _areaStatus.IsOnline = false;
                _areaStatus.ErrorMessage = ex.Message;
                
                OnAreaInitialized(false, _areaStatus.ErrorMessage);
                return false;
            }
        }

        /// <summary>
        /// Reinicializa o servi?o
        /// </summary>
        /// <returns>True se reinicializado com sucesso</returns>
        public async Task<bool> ReinitializeAsync()
        {
            _isInitialized = false;
            _currentUser = null;
            _areaStatus = new ClientAreaStatus();
            _apiService.SetAuthToken(null);
            
            return await InitializeAsync(_mainApiService);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Verifica se o usu?rio est? autenticado no sistema principal
        /// </summary>
        /// <returns>True se autenticado</returns>
        private bool IsMainSystemAuthenticated()
        {
            try
            {
                // Usar SecureTokenManager que tem migra??o autom?tica
                var accessToken = SecureTokenManager.GetAccessToken();
                
                return !string.IsNullOrEmpty(accessToken);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Configura autentica??o JWT
        /// </summary>
        private async Task ConfigureAuthenticationAsync()
        {
            try
            {
                // Usar SecureTokenManager que tem migra??o autom?tica
                var accessToken = SecureTokenManager.GetAccessToken();
                var refreshToken = SecureTokenManager.GetRefreshToken();
                        var expiry = DateTime.Now.AddHours(1);

                        if (!string.IsNullOrEmpty(accessToken))
                {
                    _authService.SetToken(accessToken, expiry);
                            _apiService.SetAuthToken(accessToken);
                            
                    // Definir MachineId no ApiService
                    var machineId = MachineId.GetMachineId();
                    _apiService.SetMachineId(machineId);
                }
                else
                {
                    throw new Exception("Token de autenticação nao encontrado no sistema principal");
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Carrega dados do usu?rio
        /// </summary>
        private async Task LoadUserDataAsync()
        {
            try
            {
                _currentUser = await _authService.GetCurrentUserAsync();
                
                if (_currentUser == null)
                {
                    throw new Exception("nao foi poss?vel carregar dados do usu?rio");
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Verifica conectividade com o backend
        /// </summary>
        private async Task CheckBackendConnectivityAsync()
        {
            try
            {
                var isAvailable = await _apiService.IsServiceAvailableAsync();
                _areaStatus.IsOnline = isAvailable;
                
                if (!isAvailable)
                {
                    _areaStatus.ErrorMessage = "Servidor nao est? dispon?vel no momento";
                }
            }
            catch (Exception ex)
            {
                _areaStatus.IsOnline = false;
                _areaStatus.ErrorMessage = "Erro de conectividade com o servidor";
            }
        }

        /// <summary>
        /// Atualiza dados do usu?rio
        /// </summary>
        /// <returns>True se atualizado com sucesso</returns>
        public async Task<bool> RefreshUserDataAsync()
        {
            try
            {
                var user = await _authService.GetCurrentUserAsync();
                
                if (user != null)
                {
                    _currentUser = user;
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
        /// Verifica status da conectividade
        /// </summary>
        /// <returns>True se conectado</returns>
        public async Task<bool> HealthCheckAsync()
        {
            try
            {
                // Primeiro verificar se o usu?rio est? autenticado
                if (!_authService.IsAuthenticated)
                {
                    _areaStatus.IsAuthenticated = false;
                    return false;
                }

                // Verificar conectividade com o backend
                var isOnline = await _apiService.IsServiceAvailableAsync();
                _areaStatus.IsOnline = isOnline;
                
                // Se nao tem dados do usu?rio, carregar
                if (_currentUser == null)
                {
                    await RefreshUserDataAsync();
                }
                
                // Atualizar status
                _areaStatus.IsAuthenticated = _authService.IsAuthenticated;
                _areaStatus.IsOnline = isOnline;
                _areaStatus.ErrorMessage = isOnline ? null : "Servidor nao est? dispon?vel no momento";
                
                return isOnline;
            }
            catch (Exception ex)
            {
                _areaStatus.IsOnline = false;
                _areaStatus.ErrorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Faz logout da ?rea do cliente
        /// </summary>
        public async Task LogoutAsync()
        {
            try
            {
                await _authService.LogoutAsync();
                _isInitialized = false;
                _currentUser = null;
                _areaStatus = new ClientAreaStatus();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Obt?m estat?sticas de uso
        /// </summary>
        /// <returns>Estat?sticas de uso</returns>
        public async Task<object> GetGeneralStatsAsync()
        {
            try
            {
                // Baseado em dados locais por enquanto
                return new
                {
                    UserName = _currentUser?.Username,
                    Email = _currentUser?.Email,
                    IsAuthenticated = _areaStatus.IsAuthenticated,
                    LastLogin = _currentUser?.LastLogin,
                    Features = new
                    {
                        IsOnline = _areaStatus.IsOnline,
                        IsInitialized = _isInitialized,
                        ApiBaseUrl = _apiService.GetType().GetProperty("BaseUrl")?.GetValue(_apiService)?.ToString()
                    },
                    Timestamp = DateTime.Now
                };
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Evento disparado quando o servi?o ? inicializado
        /// </summary>
        public event EventHandler<ClientAreaInitializedEventArgs> AreaInitialized;

        /// <summary>
        /// Evento disparado quando o status muda
        /// </summary>
        public event EventHandler<ClientAreaStatusChangedEventArgs> StatusChanged;

        /// <summary>
        /// Dispara evento de inicializa??o
        /// </summary>
        /// <param name="success">Se a inicializa??o foi bem-sucedida</param>
        /// <param name="message">Mensagem adicional</param>
        protected virtual void OnAreaInitialized(bool success, string message = null)
        {
            AreaInitialized?.Invoke(this, new ClientAreaInitializedEventArgs
            {
                Success = success,
                Message = message,
                User = _currentUser
            });
        }

        /// <summary>
        /// Dispara evento de mudan?a de status
        /// </summary>
        /// <param name="oldStatus">Status anterior</param>
        /// <param name="newStatus">Novo status</param>
        protected virtual void OnStatusChanged(ClientAreaStatus oldStatus, ClientAreaStatus newStatus)
        {
            StatusChanged?.Invoke(this, new ClientAreaStatusChangedEventArgs
            {
                OldStatus = oldStatus,
                NewStatus = newStatus
            });
        }

        #endregion
    }

    /// <summary>
    /// Argumentos do evento de inicializa??o da ?rea do cliente
    /// </summary>
    public class ClientAreaInitializedEventArgs : EventArgs
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public ClientUserProfile User { get; set; }
    }

    /// <summary>
    /// Argumentos do evento de mudan?a de status da ?rea do cliente
    /// </summary>
    public class ClientAreaStatusChangedEventArgs : EventArgs
    {
        public ClientAreaStatus OldStatus { get; set; }
        public ClientAreaStatus NewStatus { get; set; }
    }
}
