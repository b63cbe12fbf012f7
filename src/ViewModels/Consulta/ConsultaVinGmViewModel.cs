/*
 * Backs the GM VIN screen with two actions that share the same trimmed-VIN validation from
 * IKeplacaService. One builds a lookup URL and publishes it through UrlParaNavegar for an embedded
 * browser to load; the other asks the service to open the VIN in the external browser. Neither
 * action checks permission or keeps a session.
 */
using System;
using System.Windows.Input;
using LandaDex.CoreServices;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.Vin;
using LandaDex.CoreServices.State;
using LandaDex.ViewModels.Shared;

namespace LandaDex.ViewModels.Consulta;

public class ConsultaVinGmViewModel : BaseViewModel
{
    private readonly IKeplacaService _keplacaService;
    private string _vin = "";
    private string? _urlParaNavegar;

    public string Vin
    {
        get => _vin;
        set => SetProperty(ref _vin, value);
    }

    public ICommand ConsultarNoAppCommand { get; }
    public ICommand AbrirNoNavegadorCommand { get; }

    public ConsultaVinGmViewModel(
        IAuthService authService,
        IStateManager stateManager,
        IKeplacaService keplacaService)
        : base(authService, null, stateManager)
    {
        _keplacaService = keplacaService ?? throw new ArgumentNullException(nameof(keplacaService));
        ConsultarNoAppCommand = new RelayCommand(ConsultarNoApp);
        AbrirNoNavegadorCommand = new RelayCommand(AbrirNoNavegador);
    }

    private void ConsultarNoApp()
    {
        // The VIN is trimmed but not upper-cased before validation and URL building.
        var vin = Vin?.Trim() ?? "";
        if (!_keplacaService.ValidarVin(vin))
        {
            NotificationService.ShowError("Informe um VIN valido (17 caracteres alfanumericos).", 6);
            return;
        }
        // Setting this property raises change notification, and the bound view navigates in
        // response. Assigning the same URL again raises no notification.
        UrlParaNavegar = KeplacaService.UrlConsulta(vin);
    }

    private void AbrirNoNavegador()
    {
        var vin = Vin?.Trim() ?? "";
        if (!_keplacaService.ValidarVin(vin))
        {
            NotificationService.ShowError("Informe um VIN valido (17 caracteres) antes de abrir.", 5);
            return;
        }
        _keplacaService.AbrirNoNavegador(vin);
    }

    /// <summary>URL para o WebView2 navegar (quando ConsultarNoApp é clicado).</summary>
    public string? UrlParaNavegar
    {
        get => _urlParaNavegar;
        set => SetProperty(ref _urlParaNavegar, value);
    }
}
