using System.ComponentModel;
using System.Windows.Input;
using LandaDex.CoreServices;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.Navigation;
using LandaDex.CoreServices.State;

namespace LandaDex.ViewModels.Shared;

/// <summary>
/// Classe base para ViewModels
/// Implementa INotifyPropertyChanged e comandos comuns
/// </summary>
public abstract class BaseViewModel : INotifyPropertyChanged, IDisposable
{
    private bool _isBusy;
    private string? _errorMessage;
    private string? _successMessage;
    private bool _hasError;
    private bool _hasSuccess;
    private readonly IAuthService _authService;
    private readonly INavigationService _navigationService;
    private readonly IStateManager _stateManager;

    private ICommand? _refreshCommand;
    private ICommand? _clearMessagesCommand;

    private bool _disposed;

    /// <summary>
    /// Serviço de autenticação
    /// </summary>
    protected IAuthService AuthService => _authService;

    /// <summary>
    /// Serviço de navegação
    /// </summary>
    protected INavigationService NavigationService => _navigationService;

    /// <summary>
    /// Gerenciador de estado
    /// </summary>
    protected IStateManager StateManager => _stateManager;

    #region Properties

    /// <summary>
    /// Título da página/viewmodel
    /// </summary>
    public virtual string Title { get; protected set; } = "Talbevio";

    /// <summary>
    /// Construtor base com injeção de dependência
    /// </summary>
    protected BaseViewModel(
        IAuthService authService,
        INavigationService? navigationService,
        IStateManager? stateManager = null)
    {
        _authService = authService ?? throw new ArgumentNullException(nameof(authService));
        _navigationService = navigationService!;
        _stateManager = stateManager ?? throw new ArgumentNullException(nameof(stateManager));
    }

    /// <summary>
    /// Indica se está processando uma operação
    /// </summary>
    public bool IsBusy
    {
        get => _isBusy;
        // IsBusy is the guard that both ExecuteAsync overloads check, and it is the RefreshCommand
        // can-execute condition.
        set => SetProperty(ref _isBusy, value);
    }

    /// <summary>
    /// ExecuteAsync passes its own busyMessage to the loading service and does not write this
    /// property.
    /// </summary>
    private string _busyMessage = "Carregando...";
    /// <summary>
    /// Mensagem exibida durante operacoes assincronas
    /// </summary>
    public string BusyMessage
    {
        get => _busyMessage;
        set => SetProperty(ref _busyMessage, value);
    }

    /// <summary>
    /// Mensagem de erro a ser exibida
    /// </summary>
    public string? ErrorMessage
    {
        get => _errorMessage;
        set
        {
            SetProperty(ref _errorMessage, value);
            // HasError follows the message, and both null and "" clear it. Listeners get
            // ErrorMessage first, then HasError.
            HasError = !string.IsNullOrEmpty(value);
        }
    }

    /// <summary>
    /// Mensagem de sucesso a ser exibida
    /// </summary>
    public string? SuccessMessage
    {
        get => _successMessage;
        set
        {
            SetProperty(ref _successMessage, value);
            // HasSuccess is derived the same way as HasError.
            HasSuccess = !string.IsNullOrEmpty(value);
        }
    }

    /// <summary>
    /// Indica se há erro a ser exibido
    /// </summary>
    public bool HasError
    {
        get => _hasError;
        set => SetProperty(ref _hasError, value);
    }

    /// <summary>
    /// Indica se há mensagem de sucesso a ser exibida
    /// </summary>
    public bool HasSuccess
    {
        get => _hasSuccess;
        set => SetProperty(ref _hasSuccess, value);
    }

    #endregion

    #region INotifyPropertyChanged Implementation

    /// <summary>
    /// Evento disparado quando uma propriedade é alterada
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Dispara o evento PropertyChanged para uma propriedade específica
    /// </summary>
    protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Define o valor de uma propriedade e dispara notificação se alterado
    /// </summary>
    protected bool SetProperty<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
    {
        // Equal values raise no event and return false. Reference types are compared with their
        // Equals.
        if (EqualityComparer<T>.Default.Equals(field, value))
            return false;

        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    #endregion

    #region Helper Methods

    /// <summary>
    /// Exibe mensagem de erro
    /// </summary>
    protected void ShowError(string message)
    {
        // Error and success messages never show together, because each Show method clears the
        // other one.
        ErrorMessage = message;
        SuccessMessage = null;
    }

    /// <summary>
    /// Exibe mensagem de erro com exceção
    /// </summary>
    protected void ShowError(string message, Exception exception)
    {
        // For example, message "Falha" with an exception message "timeout" gives "Falha: timeout".
        ErrorMessage = $"{message}: {exception.Message}";
        SuccessMessage = null;
    }

    /// <summary>
    /// Exibe mensagem de sucesso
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

    /// <summary>
    /// Executa operação assíncrona com controle de IsBusy e loading overlay
    /// </summary>
    protected async Task<bool> ExecuteAsync(
        Func<Task> operation,
        string busyMessage = "Carregando...")
    {
        // A call made while another is running returns false at once and never runs the operation.
        // Callers cannot tell this skip apart from a failure.
        if (IsBusy) return false;

        try
        {
            IsBusy = true;
            // Messages from an earlier run are cleared up front, so afterwards only this run's
            // error, if any, is shown.
            ClearMessages();

            // The operation runs inside the loading overlay. An exception from either one lands in
            // the catch below.
            await LoadingService.Instance.ExecuteWithLoadingAsync(async () =>
            {
                await operation();
            }, busyMessage);

            return true;
        }
        catch (Exception ex)
        {
            // Failures are turned into ErrorMessage and false rather than rethrown. The text reads
            // "Erro ao executar operacao: " plus the exception message.
            ShowError("Erro ao executar operacao", ex);
            return false;
        }
        finally
        {
            // This runs on success and on failure, so the IsBusy guard never stays stuck at true.
            // It is not reached when the guard returned early, because that return sits before the
            // try.
            IsBusy = false;
        }
    }

    /// <summary>
    /// Executa operação assíncrona com retorno e controle de IsBusy e loading overlay
    /// </summary>
    protected async Task<T?> ExecuteAsync<T>(
        Func<Task<T>> operation,
        string busyMessage = "Carregando...")
    {
        // For a value type T, a skipped or failed call yields default(T). For example, an int
        // result of 0 looks the same as a real 0.
        if (IsBusy) return default;

        try
        {
            IsBusy = true;
            ClearMessages();

            return await LoadingService.Instance.ExecuteWithLoadingAsync(async () =>
            {
                return await operation();
            }, busyMessage);
        }
        catch (Exception ex)
        {
            // The error is reported the same way as in the non-generic overload. The caller only
            // sees default.
            ShowError("Erro ao executar operacao", ex);
            return default;
        }
        finally
        {
            IsBusy = false;
        }
    }

    #endregion

    #region Commands

    /// <summary>
    /// Comando para atualizar dados
    /// </summary>
    public ICommand RefreshCommand => _refreshCommand ?? (_refreshCommand = new RelayCommand(
        async () => await OnRefreshAsync(),
        () => !IsBusy));

    /// <summary>
    /// Comando para limpar mensagens
    /// </summary>
    public ICommand ClearMessagesCommand => _clearMessagesCommand ?? (_clearMessagesCommand = new RelayCommand(ClearMessages));

    #endregion

    #region Lifecycle Methods

    /// <summary>
    /// Chamado quando a view é carregada
    /// </summary>
    public virtual Task InitializeAsync() => Task.CompletedTask;

    /// <summary>
    /// Chamado quando a navegação ocorre
    /// </summary>
    public virtual Task LoadDataAsync() => Task.CompletedTask;

    /// <summary>
    /// Chamado quando o comando Refresh é executado
    /// </summary>
    protected virtual Task OnRefreshAsync() => LoadDataAsync();

    /// <summary>
    /// Valida os dados antes de salvar
    /// </summary>
    public virtual bool Validate() => true;

    /// <summary>
    /// Chamado quando a view é exibida
    /// </summary>
    public virtual void OnActivated()
    {
    }

    /// <summary>
    /// Chamado quando a view é desativada
    /// </summary>
    public virtual void OnDeactivated()
    {
    }

    #endregion

    #region Dispose Pattern

    /// <summary>
    /// Libera recursos utilizados
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Libera recursos utilizados (padrão virtual)
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        // Repeat Dispose calls do nothing, so OnDispose runs at most once.
        if (_disposed)
            return;

        if (disposing)
        {
            // Dispose managed resources
            OnDispose();
        }

        // This is set even when disposing is false, so a later Dispose(true) will not call
        // OnDispose.
        _disposed = true;
    }

    /// <summary>
    /// Método virtual para limpeza de recursos específica das derivadas
    /// </summary>
    protected virtual void OnDispose()
    {
    }

    #endregion
}
