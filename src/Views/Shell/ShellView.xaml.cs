using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using LandaDex.CoreServices;
using LandaDex.CoreServices.Navigation;
using LandaDex.CoreServices.State;
using LandaDex.Models;
using LandaDex.ViewModels.Shell;
using LandaDex.Views.Shared;

namespace LandaDex.Views.Shell
{
    /// <summary>
    /// Shell principal da aplicação
    /// </summary>
    public partial class ShellView : Window
    {
        private readonly INavigationService _navigationService;
        private readonly IStateManager _stateManager;
        private EventHandler? _quotaConsumedHandler;
        
        /// <summary>
        /// ViewModel do Shell
        /// </summary>
        private ShellViewModel ViewModel => DataContext as ShellViewModel;

        public ShellView(INavigationService navigationService, IStateManager stateManager)
        {
            InitializeComponent();
            
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _stateManager = stateManager ?? throw new ArgumentNullException(nameof(stateManager));
            
            // Configurar o frame de navegação
            _navigationService.SetMainFrame(MainFrame);
            
            // Configurar o sistema de notificações
            NotificationService.Initialize(MainSnackbar.MessageQueue);

            // Barra de navegação acompanha o histórico e o breadcrumb
            _navigationService.Navigated += OnNavigated;
            
            // Eventos da janela
            Loaded += OnLoaded;
            Closed += OnClosed;
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Verificar autenticação
            if (ViewModel != null)
            {
                await ViewModel.CheckAuthenticationSilent();
            }
            
            // Atualizar cota e limites do usuário se autenticado
            if (!string.IsNullOrEmpty(SecureTokenManager.GetAccessToken()))
            {
                await UpdateQuotaBar();
            }
            
            // Subscribe to navigation visibility changes to update quota bar
            if (ViewModel != null)
            {
                ViewModel.PropertyChanged += async (s, args) =>
                {
                    if (args.PropertyName == nameof(ViewModel.IsNavigationVisible) && ViewModel.IsNavigationVisible)
                    {
                        await UpdateQuotaBar();
                    }
                };
            }
            
            // Subscrever ao evento de consumo de cota para atualização automática
            QuotaUpdateService.QuotaConsumed += _quotaConsumedHandler = async (s, args) =>
            {
                await this.Dispatcher.InvokeAsync(async () =>
                {
                    await UpdateQuotaBar();
                });
            };
        }
        
        /// <summary>
        /// Atualiza a barra de cota do usuário
        /// </summary>
        private async Task UpdateQuotaBar()
        {
            try
            {
                if (lblCota != null && progressBarCota != null)
                {
                    await UIHelper.AtualizarDadosUsuario(lblCota, progressBarCota);
                }
            }
            catch (Exception)
            {
            }
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // Salvar estado antes de fechar
            _stateManager.SaveState();

            // O evento de cota é estático: soltar a janela fechada
            QuotaUpdateService.QuotaConsumed -= _quotaConsumedHandler;
            
            // Dispose do ViewModel
            ViewModel?.Dispose();
        }

        private void OnNavigated(object? sender, NavigatedEventArgs e)
        {
            NavigationBar.UpdateNavigationState(_navigationService.CanGoBack, _navigationService.CanGoForward);
            if (string.IsNullOrEmpty(e.State.Brand))
                NavigationBar.ClearBreadcrumb();
            else
                NavigationBar.UpdateBreadcrumb(e.State.Brand, e.State.System ?? "Modulo");
        }

        private void NavigationBar_MenuButtonClick(object? sender, MenuButtonClickEventArgs e)
        {
            ViewModel?.ToggleNavigationCommand.Execute(null);
        }

        private void NavigationBar_BackButtonClick(object? sender, BackButtonClickEventArgs e)
        {
            _navigationService.NavigateBack();
        }

        private void NavigationBar_HomeButtonClick(object? sender, HomeButtonClickEventArgs e)
        {
            _navigationService.NavigateToHome();
        }

        private void NavigationBar_ForwardButtonClick(object? sender, ForwardButtonClickEventArgs e)
        {
            _navigationService.NavigateForward();
        }

        /// <summary>
        /// Fecha o overlay de navegação quando clicado fora dos botões
        /// </summary>
        private void Overlay_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Verificar se o clique foi no overlay (não em um botão)
            if (e.Source == sender && ViewModel != null)
            {
                ViewModel.ToggleNavigationCommand.Execute(null);
            }
        }
    }
}
