using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using LandaDex.CoreServices;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.Navigation;
using LandaDex.Models.ClientArea.Services;

namespace LandaDex.ViewModels.ClientArea
{
    /// <summary>
    /// ViewModel base para todos os ViewModels da ClientArea
    /// </summary>
    public abstract class ClientBaseViewModel : INotifyPropertyChanged
    {
        private readonly IAuthService _authService;
        private readonly INavigationService _navigationService;
        protected readonly Models.ClientArea.Services.ClientAreaService _clientAreaService;
        protected readonly ClientLoggingService _loggingService;
        protected readonly LoadingService _loadingService;
        
        private bool _isLoading;
        private string _loadingMessage = "Carregando...";
        private string _errorMessage;
        private string _successMessage;
        private bool _hasError;
        private bool _hasSuccess;
        
        protected ClientBaseViewModel(IAuthService authService, INavigationService navigationService, 
                                    Models.ClientArea.Services.ClientAreaService clientAreaService)
        {
            // A null dependency fails here at construction rather than later on first use.
            _authService = authService ?? throw new ArgumentNullException(nameof(authService));
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _clientAreaService = clientAreaService ?? throw new ArgumentNullException(nameof(clientAreaService));
            
            // Each view model creates its own logging service, while the loading service is the
            // single shared instance.
            _loggingService = new ClientLoggingService();
            _loadingService = LoadingService.Instance;
            
            // Subscribe para eventos do ClientAreaService
            _clientAreaService.AreaInitialized += OnAreaInitialized;
            // The service now holds a reference to this view model through these handlers. It
            // stays reachable until Dispose removes them.
            _clientAreaService.StatusChanged += OnStatusChanged;
        }
        
        // ============================================================
        // PROPRIEDADES DE ESTADO
        // ============================================================
        
        /// <summary>
        /// Indica se o ViewModel está carregando dados
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }
        
        /// <summary>
        /// Mensagem de carregamento
        /// </summary>
        public string LoadingMessage
        {
            get => _loadingMessage;
            set => SetProperty(ref _loadingMessage, value);
        }
        
        /// <summary>
        /// Mensagem de erro atual
        /// </summary>
        public string ErrorMessage
        {
            get => _errorMessage;
            set 
            { 
                SetProperty(ref _errorMessage, value);
                // HasError is recomputed on every set, even when SetProperty found no change. A
                // null or empty string both count as "no error".
                HasError = !string.IsNullOrEmpty(value);
            }
        }
        
        /// <summary>
        /// Mensagem de sucesso atual
        /// </summary>
        public string SuccessMessage
        {
            get => _successMessage;
            set 
            { 
                SetProperty(ref _successMessage, value);
                // Same rule as ErrorMessage: a null or empty string clears HasSuccess.
                HasSuccess = !string.IsNullOrEmpty(value);
            }
        }
        
        /// <summary>
        /// Indica se existe um erro
        /// </summary>
        public bool HasError
        {
            get => _hasError;
            set => SetProperty(ref _hasError, value);
        }
        
        /// <summary>
        /// Indica se existe uma mensagem de sucesso
        /// </summary>
        public bool HasSuccess
        {
            get => _hasSuccess;
            set => SetProperty(ref _hasSuccess, value);
        }
        
        /// <summary>
        /// Usuário atual logado
        /// </summary>
        public Models.ClientArea.ClientUserProfile CurrentUser => _clientAreaService.CurrentUser;
        
        /// <summary>
        /// Status atual da área do cliente
        /// </summary>
        public Models.ClientArea.ClientAreaStatus AreaStatus => _clientAreaService.AreaStatus;
        
        /// <summary>
        /// Indica se a área está inicializada
        /// </summary>
        public bool IsAreaInitialized => _clientAreaService.IsInitialized;
        
        /// <summary>
        /// Serviço de autenticação (para subclasses)
        /// </summary>
        protected IAuthService AuthService => _authService;
        
        /// <summary>
        /// Serviço de navegação (para subclasses)
        /// </summary>
        protected INavigationService NavigationService => _navigationService;
        
        // ============================================================
        // COMMANDS PADRÃO
        // ============================================================
        
        /// <summary>
        /// Command para recarregar dados
        /// </summary>
        public ICommand RefreshCommand => new RelayCommand(async () => await RefreshDataAsync(), () => !IsLoading);
        
        /// <summary>
        /// Command para limpar mensagens
        /// </summary>
        public ICommand ClearMessagesCommand => new RelayCommand(() => ClearMessages());
        
        /// <summary>
        /// Command para voltar à página anterior
        /// </summary>
        public ICommand GoBackCommand => new RelayCommand(() => GoBack());
        
        // ============================================================
        // MÉTODOS PROTEGIDOS
        // ============================================================
        
        /// <summary>
        /// Executa operação assíncrona com loading
        /// </summary>
        protected async Task<bool> ExecuteAsync(Func<Task> operation, string loadingMessage = "Carregando...")
        {
            try
            {
                // This overload catches every exception from the operation, reports it through
                // ShowError and returns false. The caller never sees the exception. Use
                // ExecuteWithLoadingAsync when it must propagate.
                await _loadingService.ExecuteWithLoadingAsync(operation, loadingMessage);
                return true;
            }
            catch (Exception ex)
            {
                ShowError($"Erro na operacao: {ex.Message}", ex);
                return false;
            }
        }
        
        /// <summary>
        /// Executa operação assíncrona com resultado
        /// </summary>
        protected async Task<T> ExecuteAsync<T>(Func<Task<T>> operation, string loadingMessage = "Carregando...")
        {
            try
            {
                return await _loadingService.ExecuteWithLoadingAsync<T>(operation, loadingMessage);
            }
            catch (Exception ex)
            {
                ShowError($"Erro na operacao: {ex.Message}", ex);
                // On failure this returns default(T): null for reference types, false for bool, 0
                // for numbers. Callers cannot tell such a result apart from a real one.
                return default(T);
            }
        }
        
        /// <summary>
        /// Executa operação assíncrona com controle de loading global
        /// </summary>
        protected async Task ExecuteWithLoadingAsync(Func<Task> operation, string loadingMessage = "Carregando...")
        {
            // Unlike ExecuteAsync, exceptions are not caught here. They reach the caller and no
            // error message is set.
            await _loadingService.ExecuteWithLoadingAsync(operation, loadingMessage);
        }
        
        /// <summary>
        /// Executa operação assíncrona com controle de loading global e retorno de resultado
        /// </summary>
        protected async Task<T> ExecuteWithLoadingAsync<T>(Func<Task<T>> operation, string loadingMessage = "Carregando...")
        {
            return await _loadingService.ExecuteWithLoadingAsync<T>(operation, loadingMessage);
        }
        
        /// <summary>
        /// Define propriedade com notificação de mudança
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // When the value is equal to the stored one, nothing is raised and false is returned,
            // so callers can use the result to tell whether anything changed.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        
        /// <summary>
        /// Mostra loading
        /// </summary>
        protected void ShowLoading(string message = "Carregando...")
        {
            IsLoading = true;
            LoadingMessage = message;
            // Starting a load wipes any previous error or success message.
            ClearMessages();
        }
        
        /// <summary>
        /// Esconde loading
        /// </summary>
        protected void HideLoading()
        {
            IsLoading = false;
        }
        
        /// <summary>
        /// Mostra mensagem de erro
        /// </summary>
        protected void ShowError(string message, Exception exception = null)
        {
            ErrorMessage = message;
            // Error and success messages are kept mutually exclusive: setting one clears the
            // other.
            SuccessMessage = null;
        }
        
        /// <summary>
        /// Mostra mensagem de sucesso
        /// </summary>
        protected void ShowSuccess(string message)
        {
            SuccessMessage = message;
            ErrorMessage = null;
        }
        
        /// <summary>
        /// Limpa todas as mensagens
        /// </summary>
        protected void ClearMessages()
        {
            ErrorMessage = null;
            SuccessMessage = null;
        }
        
        // ============================================================
        // EVENT HANDLERS
        // ============================================================
        
        /// <summary>
        /// Handler para inicialização da área do cliente
        /// </summary>
        protected virtual void OnAreaInitialized(object sender, ClientAreaInitializedEventArgs e)
        {
            if (e.Success)
            {
                // CurrentUser, AreaStatus and IsAreaInitialized read straight from the service and
                // have no backing field. Bindings only refresh when they are raised by hand like
                // this.
                OnPropertyChanged(nameof(CurrentUser));
                OnPropertyChanged(nameof(AreaStatus));
                OnPropertyChanged(nameof(IsAreaInitialized));
            }
            else
            {
                ShowError($"Erro ao inicializar Area do cliente: {e.Message}");
            }
        }
        
        /// <summary>
        /// Handler para mudanças de status
        /// </summary>
        protected virtual void OnStatusChanged(object sender, ClientAreaStatusChangedEventArgs e)
        {
            // These pass-through properties are re-announced on every status change, whether or
            // not their values actually differ.
            OnPropertyChanged(nameof(AreaStatus));
            OnPropertyChanged(nameof(IsAreaInitialized));
            
            // Mostrar mensagem se perdeu conexão
            if (!e.NewStatus.IsOnline)
            {
                // A later online status does not remove this message. It stays until
                // ClearMessages, ShowSuccess or another ShowError replaces it.
                ShowError("Conexao com o servidor perdida");
            }
        }
        
        // ============================================================
        // MÉTODOS ABSTRATOS / VIRTUAIS
        // ============================================================
        
        /// <summary>
        /// Carrega dados iniciais do ViewModel
        /// </summary>
        public virtual async Task LoadDataAsync()
        {
            await ExecuteAsync(async () =>
            {
                await LoadDataInternalAsync();
            }, "Carregando dados...");
        }
        
        /// <summary>
        /// Recarrega dados do ViewModel
        /// </summary>
        public virtual async Task RefreshDataAsync()
        {
            // Refresh goes through LoadDataAsync, so an override of LoadDataAsync also changes
            // what refresh does.
            await LoadDataAsync();
        }
        
        /// <summary>
        /// Volta para página anterior
        /// </summary>
        public virtual void GoBack()
        {
            // Implementação padrão - pode ser sobrescrita
        }
        
        /// <summary>
        /// Valida dados antes de salvar
        /// </summary>
        public virtual bool ValidateData()
        {
            // The default accepts everything. Subclasses override this to block SaveDataAsync
            // before any loading starts.
            return true;
        }

        /// <summary>
        /// Valida se o profile está completo (campos obrigatórios preenchidos)
        /// </summary>
        /// <param name="missingFields">Lista de campos que estão faltando</param>
        /// <returns>True se o profile está completo, False caso contrário</returns>
        public virtual bool ValidateProfileComplete(out List<string> missingFields)
        {
            // missingFields is always a non-null list, including on the early return below.
            missingFields = new List<string>();

            // Without a profile, the result is a single entry and none of the field checks run.
            if (CurrentUser == null)
            {
                missingFields.Add("Perfil nao carregado");
                return false;
            }

            // Campos obrigatórios do Personal
            if (string.IsNullOrWhiteSpace(CurrentUser.FullName))
                missingFields.Add("Nome completo");
            
            if (string.IsNullOrWhiteSpace(CurrentUser.Celular))
                missingFields.Add("Telefone/WhatsApp");

            if (string.IsNullOrWhiteSpace(CurrentUser.Telegram))
                missingFields.Add("Telegram");

            if (string.IsNullOrWhiteSpace(CurrentUser.Instagram))
                missingFields.Add("Instagram");
            
            if (string.IsNullOrWhiteSpace(CurrentUser.Cpf))
                missingFields.Add("CPF");

            // Campos obrigatórios do Shop
            if (string.IsNullOrWhiteSpace(CurrentUser.ShopName))
                missingFields.Add("Nome da Oficina");
            
            if (string.IsNullOrWhiteSpace(CurrentUser.TechnicianName))
                missingFields.Add("Nome do tecnico");
            
            if (string.IsNullOrWhiteSpace(CurrentUser.TechnicianPhone))
                missingFields.Add("Telefone do tecnico");

            // Campos obrigatórios do Infrastructure
            if (string.IsNullOrWhiteSpace(CurrentUser.InternetProvider))
                missingFields.Add("Provedor de Internet");

            // The explicit null check is required because a lifted comparison of null with 0 is
            // false. Without it, a missing speed would pass. Zero and negative speeds also count
            // as missing.
            if (CurrentUser.InternetSpeedMbps == null || CurrentUser.InternetSpeedMbps <= 0)
                missingFields.Add("Velocidade da Internet (Mbps)");

            if (string.IsNullOrWhiteSpace(CurrentUser.OsVersion))
                missingFields.Add("Versao do Sistema Operacional");

            // A null list and an empty list are treated the same: at least one scanner is
            // required.
            if (CurrentUser.Scanners == null || CurrentUser.Scanners.Count == 0)
                missingFields.Add("Scanner (adicionar pelo menos 1)");

            if (CurrentUser.Programmers == null || CurrentUser.Programmers.Count == 0)
                missingFields.Add("Programador (adicionar pelo menos 1)");

            // Entries appear in the order of the checks above, which is the order a caller will
            // display them.
            return missingFields.Count == 0;
        }
        
        /// <summary>
        /// Salva dados
        /// </summary>
        public virtual async Task<bool> SaveDataAsync()
        {
            // A failed validation reports its error without going through the loading service, so
            // no loading state is shown.
            if (!ValidateData())
            {
                ShowError("Dados invalidos. Verifique os campos obrigatorios.");
                return false;
            }
            
            // Because ExecuteAsync<bool> yields default(bool) on an exception, a failed save and a
            // save that returned false both come back as false.
            return await ExecuteAsync<bool>(async () =>
            {
                return await SaveDataInternalAsync();
            }, "Salvando dados...");
        }
        
        // ============================================================
        // MÉTODOS ABSTRATOS A SEREM IMPLEMENTADOS PELAS SUBCLASSES
        // ============================================================
        
        /// <summary>
        /// Implementação interna do carregamento de dados
        /// </summary>
        protected abstract Task LoadDataInternalAsync();
        
        /// <summary>
        /// Implementação interna do salvamento de dados
        /// </summary>
        protected abstract Task<bool> SaveDataInternalAsync();
        
        // ============================================================
        // INotifyPropertyChanged
        // ============================================================
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers the event is null, and nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        
        // ============================================================
        // DISPOSE
        // ============================================================
        
        public virtual void Dispose()
        {
            // Desinscrever dos eventos
            _clientAreaService.AreaInitialized -= OnAreaInitialized;
            // Removing a handler that is not attached does nothing, so calling Dispose more than
            // once is harmless.
            _clientAreaService.StatusChanged -= OnStatusChanged;
        }
    }
}
