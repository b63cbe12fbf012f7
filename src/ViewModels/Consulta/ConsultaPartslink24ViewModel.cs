/*
 * Drives the multi-brand VIN lookup screen. It fills a fixed brand list, keeps the session cookies
 * returned by IPartslink24Service's login, and either queries vehicle data through that service or
 * opens the brand's catalog in the system browser. Session setup is started without being awaited,
 * from OnNavigatedTo or InitializeWhenEmbedded, so a query can begin before it finishes; in that
 * case Consultar logs in by itself when no cookies are held. Typing a 17-character VIN asks the
 * service which brand code it maps to and selects the matching item. The query result is flattened
 * into label/value rows for display.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Input;
using LandaDex.CoreServices;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.State;
using LandaDex.CoreServices.Vin;
using LandaDex.ViewModels.Shared;
using Prism.Regions;

namespace LandaDex.ViewModels.Consulta;

public class ConsultaPartslink24ViewModel : BaseViewModel, INavigationAware
{
    private readonly IRegionManager _regionManager;
    private readonly IPartslink24Service _partslink24Service;
    private string _vin = "";
    private string _statusLoginTexto = "Conectando...";
    private bool _mostrarStatusLogin = true;
    private Partslink24MarcaItem? _marcaSelecionada;
    private bool _temResultado;
    /// <summary>
    /// Cookies from the last successful login. An empty list means there is no session, and
    /// Consultar then tries a fresh login before querying.
    /// </summary>
    private List<Partslink24CookieItem> _cookies = new();

    /// <summary>
    /// Shares the service's base address, so the browser links built here point at the same host
    /// the service talks to.
    /// </summary>
    private static string BaseUrl => Partslink24Service.BaseUrl;
    private static string UrlLogin => BaseUrl + "/user/login.do";

    public string Vin
    {
        get => _vin;
        // Detection runs only when SetProperty reports a real change, so assigning the same text
        // again leaves the current brand selection alone.
        set { if (SetProperty(ref _vin, value)) DetectarMarcaPeloVin(); }
    }

    public ObservableCollection<Partslink24MarcaItem> Marcas { get; } = new();

    public Partslink24MarcaItem? MarcaSelecionada
    {
        get => _marcaSelecionada;
        set => SetProperty(ref _marcaSelecionada, value);
    }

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

    public ObservableCollection<LabelValorItem> ResultadoLinhas { get; } = new();

    public bool TemResultado
    {
        get => _temResultado;
        set => SetProperty(ref _temResultado, value);
    }

    /// <summary>
    /// Both flags need a trimmed VIN of exactly 17 characters, a selected brand and no query in
    /// progress. They feed the commands' can-execute delegates.
    /// </summary>
    public bool PodeAbrirCatalogo => !IsBusy && !string.IsNullOrWhiteSpace(Vin) && Vin.Trim().Length == 17 && MarcaSelecionada != null;
    public bool PodeConsultar => !IsBusy && !string.IsNullOrWhiteSpace(Vin) && Vin.Trim().Length == 17 && MarcaSelecionada != null;

    public ICommand AbrirCatalogoCommand { get; }
    public ICommand AbrirLoginCommand { get; }
    public ICommand ConsultarCommand { get; }

    public ConsultaPartslink24ViewModel(
        IAuthService authService,
        IStateManager stateManager,
        IRegionManager regionManager,
        IPartslink24Service partslink24Service)
        : base(authService, null, stateManager)
    {
        _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
        _partslink24Service = partslink24Service ?? throw new ArgumentNullException(nameof(partslink24Service));
        // The catalog and query commands are gated by the flags above. The login command has no
        // gate and is always enabled.
        AbrirCatalogoCommand = new RelayCommand(AbrirCatalogo, () => PodeAbrirCatalogo);
        AbrirLoginCommand = new RelayCommand(AbrirLogin);
        ConsultarCommand = new RelayCommand(Consultar, () => PodeConsultar);
        // Loading the brands in the constructor means a default brand is already selected, and
        // DetectarMarcaPeloVin has items to match against as soon as a VIN is typed.
        CarregarMarcas();
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Users without the local permission are sent back to Home before any navigation state is
        // written or any session is started.
        if (!AuthService.ConsultaVinPartslink24Allowed)
        {
            NotificationService.ShowWarning("Acesso restrito. Apenas staff/superuser.", 6);
            _regionManager.RequestNavigate("MainRegion", "Home");
            return;
        }

        var nav = StateManager.Navigation;
        nav.CurrentRoute = "Consulta VIN";
        nav.Brand = "Consulta";
        // Clears system, module and operation so that no breadcrumb left over from a previous
        // screen stays visible.
        nav.System = null;
        nav.Module = null;
        nav.Operation = null;
        StateManager.SetNavigationState(nav);

        // Fire-and-forget: the login runs in the background and reports only through
        // StatusLoginTexto, which catches its own exceptions.
        _ = InicializarSessaoAsync();
    }

    /// <summary>Chamar quando usado como aba (sem navegação via INavigationAware).</summary>
    public void InitializeWhenEmbedded()
    {
        // Same background login as OnNavigatedTo, but without the permission check or the
        // breadcrumb update.
        _ = InicializarSessaoAsync();
    }

    /// <summary>
    /// Returning true lets Prism reuse an existing instance for this view, so the VIN, brand and
    /// cookies survive when the user navigates back.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext) => true;
    public void OnNavigatedFrom(NavigationContext navigationContext) { }

    private void CarregarMarcas()
    {
        Marcas.Clear();
        foreach (var m in Partslink24MarcaItem.ListaPadrao())
            Marcas.Add(m);
        // A brand is picked only when none is selected yet, so the default is the first entry of
        // ListaPadrao.
        if (Marcas.Count > 0 && MarcaSelecionada == null)
            MarcaSelecionada = Marcas[0];
    }

    /// <summary>
    /// Asks the backend whether the current access token may use this lookup. It returns true only
    /// when the request succeeds and the JSON body has partslink24_allowed set to true. A missing
    /// token, a non-success status, a missing property, a non-boolean value, a timeout or any other
    /// exception all yield false.
    /// </summary>
    private static async Task<bool> VerificarGateConsultaVinAsync()
    {
        try
        {
            var token = LandaDex.Models.SecureTokenManager.GetAccessToken();
            if (string.IsNullOrWhiteSpace(token)) return false;

            using var client = new HttpClient();
            // The 10-second limit bounds the wait. When it trips, the resulting exception is
            // caught below and becomes false.
            client.Timeout = TimeSpan.FromSeconds(10);
            using var req = new HttpRequestMessage(HttpMethod.Get, AppConfig.Endpoints.AuthConsultaVinAllowed);
            req.Headers.TryAddWithoutValidation("Authorization", $"Bearer {token}");
            var resp = await client.SendAsync(req);
            var raw = await resp.Content.ReadAsStringAsync();
            // The body is read before the status check, but a failed response is rejected without
            // being parsed.
            if (!resp.IsSuccessStatusCode) return false;

            using var doc = JsonDocument.Parse(raw ?? "{}");
            return doc.RootElement.TryGetProperty("partslink24_allowed", out var v) && v.GetBoolean();
        }
        catch
        {
            return false;
        }
    }

    private void DetectarMarcaPeloVin()
    {
        // Normalizes the VIN the same way the query does. Any length other than 17 is ignored, so
        // partial typing never changes the brand.
        var vin = Vin?.Trim().ToUpperInvariant() ?? "";
        if (vin.Length != 17) return;
        var service = _partslink24Service.ObterServicePorVin(vin);
        // When the service cannot map the VIN, or returns a code with no entry in Marcas, the
        // current selection is kept.
        if (string.IsNullOrEmpty(service)) return;

        var marca = Marcas.FirstOrDefault(m => string.Equals(m.Service, service, StringComparison.OrdinalIgnoreCase));
        if (marca != null)
            MarcaSelecionada = marca;
    }

    private async Task InicializarSessaoAsync()
    {
        StatusLoginTexto = "Conectando...";
        try
        {
            var result = await _partslink24Service.LoginAsync();
            if (result != null && result.Success)
            {
                // A successful result with null Cookies becomes an empty list, which Consultar
                // treats as having no session.
                _cookies = result.Cookies ?? new List<Partslink24CookieItem>();
                StatusLoginTexto = "Sessao ativa. Pronto para consultar ou abrir catalogo.";
            }
            else
            {
                // Clearing the cookies on failure makes the next query retry the login instead of
                // reusing old cookies.
                _cookies.Clear();
                // Shows the service's own error text when there is one, and otherwise a generic
                // credentials hint.
                StatusLoginTexto = !string.IsNullOrEmpty(result?.ErrorMessage)
                    ? result!.ErrorMessage!
                    : "Nao foi possivel conectar. Configure as credenciais no servidor.";
            }
        }
        catch (Exception ex)
        {
            _cookies.Clear();
            StatusLoginTexto = $"Erro: {ex.Message}";
        }
    }

    /// <summary>
    /// Checks run in this order: local permission, server gate, VIN format, brand, then session.
    /// Each failure shows a notification and stops before IsBusy is set.
    /// </summary>
    private async void Consultar()
    {
        if (!AuthService.ConsultaVinPartslink24Allowed)
        {
            NotificationService.ShowWarning("Acesso restrito. Apenas staff/superuser.", 6);
            return;
        }
        // The server is asked on every query, so a permission withdrawn on the server takes effect
        // without restarting the app.
        if (!await VerificarGateConsultaVinAsync())
        {
            NotificationService.ShowWarning("Permissao nao autorizada pelo servidor.", 6);
            return;
        }
        if (!_partslink24Service.ValidarVin(Vin))
        {
            NotificationService.ShowError("Informe um VIN valido (17 caracteres alfanumericos).", 4);
            return;
        }
        if (MarcaSelecionada == null)
        {
            NotificationService.ShowError("Selecione uma marca.", 4);
            return;
        }

        // No cookies means the startup login failed or has not finished yet. One login is
        // attempted here before the query gives up.
        if (_cookies == null || _cookies.Count == 0)
        {
            var loginResult = await _partslink24Service.LoginAsync();
            if (loginResult?.Success == true)
                _cookies = loginResult.Cookies ?? new List<Partslink24CookieItem>();
            if (_cookies == null || _cookies.Count == 0)
            {
                NotificationService.ShowError("Sessao nao disponivel. Configure credenciais.", 6);
                return;
            }
        }

        // IsBusy is set only after every check has passed, and the finally block clears it on
        // every later path, including the early return on result.Erro.
        IsBusy = true;
        BusyMessage = "Consultando VIN... (pode levar ate 30s)";
        ResultadoLinhas.Clear();
        TemResultado = false;
        try
        {
            // The VIN is trimmed and upper-cased, and the selected brand's service code decides
            // which catalog is queried.
            var result = await _partslink24Service.ConsultarVinAsync(Vin.Trim().ToUpperInvariant(), MarcaSelecionada!.Service, _cookies);
            // A non-empty Erro wins over any data in the result, and no rows are shown.
            if (result != null && !string.IsNullOrEmpty(result.Erro))
            {
                NotificationService.ShowWarning(result.Erro, 6);
                return;
            }
            if (result != null && result.TemDados)
            {
                // Rows are added in a fixed order. AdicionarLinha drops empty fields, so the list
                // can have fewer than the listed labels.
                AdicionarLinha("VIN", result.Vin);
                AdicionarLinha("Modelo", result.Modelo);
                AdicionarLinha("Data Producao", result.DateOfProduction);
                AdicionarLinha("Ano", result.Year);
                AdicionarLinha("Sales Type", result.SalesType);
                AdicionarLinha("Engine Code", result.EngineCode);
                AdicionarLinha("Transmission Code", result.TransmissionCode);
                // Description is added only when it has non-whitespace text, which is a stricter
                // test than the empty check in AdicionarLinha.
                if (!string.IsNullOrWhiteSpace(result.Description))
                    AdicionarLinha("Descricao", result.Description);
                TemResultado = true;
                // The success message uses Modelo, and falls back to Description when the model is
                // blank.
                var resumo = !string.IsNullOrWhiteSpace(result.Modelo) ? result.Modelo : result.Description;
                NotificationService.ShowSuccess($"Dados carregados: {resumo}", 4);
            }
            else
            {
                NotificationService.ShowWarning(result?.Erro ?? "Nenhum dado encontrado.", 6);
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
        // Only null or empty values are skipped. Any other value is trimmed before it is stored.
        if (string.IsNullOrEmpty(valor)) return;
        ResultadoLinhas.Add(new LabelValorItem
        {
            Label = label,
            Valor = valor.Trim()
        });
    }

    private void AbrirCatalogo()
    {
        // Checks only the trimmed length and the brand, not permission or character set, and needs
        // no session cookies because the browser handles its own login.
        var vin = Vin?.Trim().ToUpperInvariant() ?? "";
        if (vin.Length != 17)
        {
            NotificationService.ShowError("Informe um VIN valido (17 caracteres alfanumericos).", 4);
            return;
        }
        if (MarcaSelecionada == null)
        {
            NotificationService.ShowError("Selecione uma marca.", 4);
            return;
        }
        // Only the VIN is escaped. The service code comes from ListaPadrao and is inserted as it
        // is. Example: Audi and a VIN V give BaseUrl/launchCatalog.do?service=audi_parts&vin=V.
        var url = $"{BaseUrl}/launchCatalog.do?service={MarcaSelecionada.Service}&vin={Uri.EscapeDataString(vin)}";
        try
        {
            // UseShellExecute hands the URL to the OS default handler, so it opens in the browser
            // instead of being treated as an executable path.
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            NotificationService.ShowSuccess($"Catalogo {MarcaSelecionada.Display} aberto no navegador. Faca login se necessario.", 5);
        }
        catch (Exception ex)
        {
            NotificationService.ShowError($"Nao foi possivel abrir o navegador: {ex.Message}", 5);
        }
    }

    private void AbrirLogin()
    {
        try
        {
            // Opens the service's login page so the user can sign in by hand in the browser.
            Process.Start(new ProcessStartInfo(UrlLogin) { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            NotificationService.ShowError($"Nao foi possivel abrir: {ex.Message}", 4);
        }
    }
}

/// <summary>Item de marca para consulta VIN (Multimarca / Partslink24).</summary>
public class Partslink24MarcaItem
{
    /// <summary>
    /// Service is the code sent to the catalog and compared case-insensitively with the result of
    /// ObterServicePorVin. Display is the label shown to the user.
    /// </summary>
    public string Service { get; set; } = "";
    public string Display { get; set; } = "";

    /// <summary>
    /// Builds a new array on every call. Its first entry becomes the default brand in
    /// CarregarMarcas.
    /// </summary>
    public static Partslink24MarcaItem[] ListaPadrao() => new[]
    {
        new Partslink24MarcaItem { Service = "audi_parts", Display = "Audi" },
        new Partslink24MarcaItem { Service = "vw_parts", Display = "Volkswagen" },
        new Partslink24MarcaItem { Service = "skoda_parts", Display = "Skoda" },
        new Partslink24MarcaItem { Service = "seat_parts", Display = "SEAT" },
        new Partslink24MarcaItem { Service = "cupra_parts", Display = "Cupra" },
        new Partslink24MarcaItem { Service = "porsche_parts", Display = "Porsche" },
        new Partslink24MarcaItem { Service = "bentley_parts", Display = "Bentley" },
        new Partslink24MarcaItem { Service = "bmw_parts", Display = "BMW" },
        new Partslink24MarcaItem { Service = "mini_parts", Display = "MINI" },
        new Partslink24MarcaItem { Service = "mercedes_parts", Display = "Mercedes-Benz" },
        new Partslink24MarcaItem { Service = "smart_parts", Display = "smart" },
        new Partslink24MarcaItem { Service = "ford_oic_parts", Display = "Ford" },
        new Partslink24MarcaItem { Service = "volvo_parts", Display = "Volvo" },
        new Partslink24MarcaItem { Service = "renault_parts", Display = "Renault" },
        new Partslink24MarcaItem { Service = "peugeot_parts", Display = "Peugeot" },
        new Partslink24MarcaItem { Service = "citroen_parts", Display = "Citroen" },
        new Partslink24MarcaItem { Service = "fiat_oic_parts", Display = "Fiat" },
        new Partslink24MarcaItem { Service = "jeep_oic_parts", Display = "Jeep" },
        new Partslink24MarcaItem { Service = "nissan_oic_parts", Display = "Nissan" },
        new Partslink24MarcaItem { Service = "jaguar_parts", Display = "Jaguar" },
        new Partslink24MarcaItem { Service = "landrover_parts", Display = "Land Rover" },
        new Partslink24MarcaItem { Service = "opel_parts", Display = "Opel" },
        new Partslink24MarcaItem { Service = "dacia_parts", Display = "Dacia" },
        new Partslink24MarcaItem { Service = "mmc_parts", Display = "Mitsubishi" },
    };
}
