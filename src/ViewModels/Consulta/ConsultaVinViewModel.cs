/*
 * Hosts the multi-brand and GM lookups as child view models injected through the constructor. On
 * navigation it applies the same permission check and breadcrumb reset as the standalone
 * multi-brand screen, then starts the multi-brand session through InitializeWhenEmbedded, since
 * the child is shown here without being navigated to itself.
 */
using System;
using LandaDex.CoreServices;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.State;
using LandaDex.ViewModels.Shared;
using Prism.Regions;

namespace LandaDex.ViewModels.Consulta;

/// <summary>ViewModel da tela Consulta VIN com botões Multimarca e GM.</summary>
public class ConsultaVinViewModel : BaseViewModel, INavigationAware
{
    private readonly IRegionManager _regionManager;

    public ConsultaPartslink24ViewModel MultimarcaViewModel { get; }
    public ConsultaVinGmViewModel GmViewModel { get; }

    public ConsultaVinViewModel(
        IAuthService authService,
        IStateManager stateManager,
        IRegionManager regionManager,
        ConsultaPartslink24ViewModel multimarcaViewModel,
        ConsultaVinGmViewModel gmViewModel)
        : base(authService, null, stateManager)
    {
        _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
        MultimarcaViewModel = multimarcaViewModel ?? throw new ArgumentNullException(nameof(multimarcaViewModel));
        GmViewModel = gmViewModel ?? throw new ArgumentNullException(nameof(gmViewModel));
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        // The multi-brand permission flag guards the whole screen, including the GM tab.
        if (!AuthService.ConsultaVinPartslink24Allowed)
        {
            NotificationService.ShowWarning("Acesso restrito.", 6);
            _regionManager.RequestNavigate("MainRegion", "Home");
            return;
        }

        var nav = StateManager.Navigation;
        nav.CurrentRoute = "Consulta VIN";
        nav.Brand = "Consulta";
        nav.System = null;
        nav.Module = null;
        nav.Operation = null;
        StateManager.SetNavigationState(nav);

        // Starts the child's background login on every navigation to this screen. The GM child
        // needs no setup.
        MultimarcaViewModel.InitializeWhenEmbedded();
    }

    public bool IsNavigationTarget(NavigationContext navigationContext) => true;
    public void OnNavigatedFrom(NavigationContext navigationContext) { }
}
