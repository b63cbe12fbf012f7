/*
 * Runs the single-source VIN lookup through IKolhosnikiService, whose session is held as a string
 * id rather than as cookies. Navigating to the screen checks the local permission, resets the
 * breadcrumb and starts a background login whose outcome appears in StatusLoginTexto. Consultar
 * reuses that session id, or logs in again when it is empty, then maps the returned data to
 * label/value rows. When no data comes back, the service's error text is turned into a user
 * message, with state codes looked up in ObterMsgState. LabelValorItem, the row type, is also used
 * by the multi-brand screen.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using LandaDex.CoreServices;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.State;
using LandaDex.CoreServices.Vin;
using LandaDex.ViewModels.Shared;
using Prism.Regions;

namespace LandaDex.ViewModels.Consulta;

public class ConsultaViewModel : BaseViewModel, INavigationAware
{
    private readonly IKolhosnikiService _kolhosnikiService;
    private readonly IRegionManager _regionManager;
    private string _vin = "";
    /// <summary>
    /// Session id from the last login. Null or empty means Consultar must log in before it queries.
    /// </summary>
    private string? _phpsessid;
    private string _statusLoginTexto = "Conectando...";
    private bool _mostrarStatusLogin = true;
    private bool _temResultado;

    public string Vin
    {
        get => _vin;
        set => SetProperty(ref _vin, value);
    }

    public ObservableCollection<LabelValorItem> ResultadoLinhas { get; } = new();

    /// <summary>
    /// True only when no query is running and the trimmed VIN has exactly 17 characters.
    /// </summary>
    public bool PodeConsultar => !IsBusy && !string.IsNullOrWhiteSpace(Vin) && Vin.Trim().Length == 17;

    public string StatusLoginTexto
    {
        get => _statusLoginTexto;
        set => SetProperty(ref _statusLoginTexto, value);
    }

    public bool MostrarStatusLogin
    {
        get => _mostrarStatusLogin;
        set => SetProperty(ref _mostrarStatusLogin, value);
    }

    public bool TemResultado
    {
        get => _temResultado;
        set => SetProperty(ref _temResultado, value);
    }

    public ICommand ConsultarCommand { get; }

    public ConsultaViewModel(
        IAuthService authService,
        IStateManager stateManager,
        IKolhosnikiService kolhosnikiService,
        IRegionManager regionManager)
        : base(authService, null, stateManager)
    {
        _kolhosnikiService = kolhosnikiService ?? throw new ArgumentNullException(nameof(kolhosnikiService));
        _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
        // Created without a can-execute delegate, so the command is always enabled and Consultar
        // does its own validation.
        ConsultarCommand = new RelayCommand(Consultar);
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (!AuthService.ConsultaVinKolhosnikiAllowed)
        {
            NotificationService.ShowWarning("Acesso restrito. Apenas staff/superuser.", 6);
            _regionManager.RequestNavigate("MainRegion", "Home");
            return;
        }

        var nav = StateManager.Navigation;
        nav.CurrentRoute = "Consulta";
        nav.Brand = "Consulta";
        nav.System = null;
        nav.Module = null;
        nav.Operation = null;
        StateManager.SetNavigationState(nav);

        // Fire-and-forget login. Its result and any exception are reported only through
        // StatusLoginTexto.
        _ = InicializarSessaoAsync();
    }

    public bool IsNavigationTarget(NavigationContext navigationContext) => true;
    public void OnNavigatedFrom(NavigationContext navigationContext) { }

    private async System.Threading.Tasks.Task InicializarSessaoAsync()
    {
        StatusLoginTexto = "Conectando ao Kolhosniki...";
        try
        {
            _phpsessid = await _kolhosnikiService.LoginAsync();
            // A null or empty id counts as a failed login. An exception from the service is shown
            // as the error text instead.
            if (!string.IsNullOrEmpty(_phpsessid))
            {
                StatusLoginTexto = "Sessao ativa. Pronto para consultar.";
            }
            else
            {
                StatusLoginTexto = "Nao foi possivel conectar. Configure as credenciais no servidor.";
            }
        }
        catch (Exception ex)
        {
            StatusLoginTexto = $"Erro: {ex.Message}";
        }
    }

    private async void Consultar()
    {
        if (!AuthService.ConsultaVinKolhosnikiAllowed)
        {
            NotificationService.ShowWarning("Acesso restrito. Apenas staff/superuser.", 6);
            return;
        }
        if (!_kolhosnikiService.ValidarVin(Vin))
        {
            NotificationService.ShowError("Informe um VIN valido (17 caracteres alfanumericos).", 5);
            return;
        }

        // Reuses the startup session. When that login failed or is still running, one login is
        // attempted here.
        if (string.IsNullOrEmpty(_phpsessid))
        {
            _phpsessid = await _kolhosnikiService.LoginAsync();
            if (string.IsNullOrEmpty(_phpsessid))
            {
                NotificationService.ShowError("Sessao nao disponivel. Configure as credenciais Kolhosniki.", 8);
                return;
            }
        }

        // Busy state is set only after permission, VIN and session have all passed, and the
        // finally block clears it.
        IsBusy = true;
        BusyMessage = "Consultando VIN... (pode levar ate 30s)";
        ResultadoLinhas.Clear();
        TemResultado = false;

        try
        {
            // Sends the trimmed, upper-cased VIN together with the session id.
            var info = await _kolhosnikiService.ConsultarAsync(Vin.Trim().ToUpperInvariant(), _phpsessid);

            if (info != null && info.TemDados)
            {
                AdicionarLinha("VIN", info.Vin);
                AdicionarLinha("Modelo", info.Modelo);
                AdicionarLinha("Sales Type", info.SalesType);
                AdicionarLinha("Data Producao", info.DateOfProduction);
                AdicionarLinha("Ano Modelo", info.Year);
                AdicionarLinha("Engine Code", info.EngineCode);
                AdicionarLinha("Transmission Code", info.TransmissionCode);
                TemResultado = true;
                NotificationService.ShowSuccess($"Dados carregados: {info.Modelo}", 4);
            }
            else
            {
                // Picks the message from the service error. An empty error gets a generic hint,
                // text starting with "state:" is looked up by ObterMsgState, "error#retry" gets a
                // fixed text, and anything else is shown as it is.
                var errKolh = info?.ErroKolhosniki;
                string msg;
                if (string.IsNullOrEmpty(errKolh))
                    msg = "Nenhum dado encontrado. Sessao expirada ou limite diario?";
                else if (errKolh.StartsWith("state:", StringComparison.OrdinalIgnoreCase))
                    msg = $"Kolhosniki: {ObterMsgState(errKolh)}";
                else if (errKolh == "error#retry")
                    msg = "Resposta do servidor sem dados validos. Consulte no site.";
                else
                    msg = $"Kolhosniki: {errKolh}. Consulte no site.";
                NotificationService.ShowWarning(msg, 6);
            }
        }
        catch (Exception ex)
        {
            NotificationService.ShowError($"Erro: {ex.Message}", 6);
        }
        finally
        {
            IsBusy = false;
        }
    }

    private void AdicionarLinha(string label, string? valor)
    {
        if (string.IsNullOrEmpty(valor)) return;
        // Null or empty values are skipped. Unlike the multi-brand screen, values are stored
        // without trimming.
        ResultadoLinhas.Add(new LabelValorItem { Label = label, Valor = valor });
    }

    private static string ObterMsgState(string? errMsg)
    {
        // Removes the "state:" prefix and trims the rest. Example: "state: 12" becomes "12".
        var code = errMsg?.Replace("state:", "").Trim();
        // A bare "state:" leaves an empty code, which shares the "timeout" message. Any unknown
        // code is echoed back in the generic message.
        return code switch
        {
            "9" => "VIN nao pode ser verificado hoje ou servidor ocupado. Tente novamente em alguns segundos.",
            "13" => "Servico apenas para assinatura paga.",
            "10" => "Servidor sem resposta. Tente novamente.",
            "11" => "Na fila de espera. Tente novamente.",
            "12" => "VIN muito antigo.",
            "1" => "VIN invalido.",
            "2" => "VIN com tamanho incorreto.",
            "5" => "Erro no servidor.",
            "timeout" or "" => "Timeout. Servidor demorou demais. Tente novamente.",
            _ => $"Estado {code}. Consulte no site."
        };
    }
}

/// <summary>Item da lista de resultado: Label: Valor</summary>
public class LabelValorItem
{
    /// <summary>
    /// Both properties default to empty strings, so the bound view never receives null.
    /// </summary>
    public string Label { get; set; } = "";
    public string Valor { get; set; } = "";
}
