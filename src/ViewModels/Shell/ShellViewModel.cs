using System;
using System.Threading.Tasks;
using System.Windows.Input;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.Navigation;
using LandaDex.CoreServices.State;
using LandaDex.ViewModels.Shared;
using LandaDex.Views.Shared;
using MaterialDesignThemes.Wpf;
using Prism.Regions;

namespace LandaDex.ViewModels.Shell
{
    /// <summary>
    /// ViewModel do Shell: menu lateral, verificação silenciosa de sessão e logout
    /// </summary>
    public class ShellViewModel : BaseViewModel
    {
        /// <summary>Identificador do DialogHost do shell</summary>
        public const string DialogHostIdentifier = "RootDialog";

        private readonly IRegionManager _regionManager;
        private readonly Models.ClientArea.Services.ClientAreaService _clientAreaService;
        private bool _isNavigationVisible;

        public ShellViewModel(
            IAuthService authService,
            INavigationService navigationService,
            IStateManager stateManager,
            IRegionManager regionManager,
            Models.ClientArea.Services.ClientAreaService clientAreaService) : base(authService, navigationService, stateManager)
        {
            _regionManager = regionManager;
            _clientAreaService = clientAreaService;
            authService.AuthStateChanged += (s, e) => OnPropertyChanged(nameof(IsAuthenticated));
            ToggleNavigationCommand = new RelayCommand(() => IsNavigationVisible = !IsNavigationVisible);
            NavigateCommand = new RelayCommand<string>(Navigate);
            LogoutCommand = new RelayCommand(async () => await LogoutAsync());
        }

        /// <summary>
        /// Indica se o menu lateral está visível
        /// </summary>
        public bool IsNavigationVisible
        {
            get => _isNavigationVisible;
            set => SetProperty(ref _isNavigationVisible, value);
        }

        /// <summary>
        /// Indica se há sessão autenticada: sem ela a barra de navegação (menu, voltar, início, avançar) fica desativada
        /// </summary>
        public bool IsAuthenticated => AuthService.IsAuthenticated;

        public ICommand ToggleNavigationCommand { get; }

        /// <summary>
        /// Navega para a rota passada como parâmetro e fecha o menu
        /// </summary>
        public ICommand NavigateCommand { get; }

        public ICommand LogoutCommand { get; }

        /// <summary>
        /// Verifica a sessão salva sem interação: sessão válida abre a página inicial, senão o login
        /// </summary>
        public async Task CheckAuthenticationSilent()
        {
            var result = await AuthService.CheckAuthenticationAsync();
            if (result.Success)
            {
                NavigationService.NavigateToHome();
                return;
            }

            var parameters = new NavigationParameters();
            if (result.ErrorType == AuthErrorType.ExpiredToken)
                parameters.Add("SessionExpired", true);
            _regionManager.RequestNavigate("MainRegion", "LoginView", parameters);
        }

        private void Navigate(string route)
        {
            IsNavigationVisible = false;
            _regionManager.RequestNavigate("MainRegion", route);
        }

        private async Task LogoutAsync()
        {
            IsNavigationVisible = false;
            var confirmed = await DialogHost.Show(new LogoutConfirmationDialog(), DialogHostIdentifier);
            if (confirmed is not true)
                return;

            await AuthService.LogoutAsync();
            await _clientAreaService.LogoutAsync();
            NavigationService.ClearHistory();
            _regionManager.RequestNavigate("MainRegion", "LoginView");
        }
    }
}
