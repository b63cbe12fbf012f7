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

namespace LandaDex.Views.Shell
{
    /// <summary>
    /// Shell principal da aplicação
    /// </summary>
    public partial class ShellView : Window
    {
        private readonly INavigationService _navigationService;
        private readonly IStateManager _stateManager;
        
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
            QuotaUpdateService.QuotaConsumed += async (s, args) =>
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
                var cotaLabel = lblCota;
                var cotaProgressBar = progressBarCota;
                
                if (cotaLabel != null && cotaProgressBar != null)
                {
                    await UIHelper.AtualizarDadosUsuario(cotaLabel, cotaProgressBar);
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
            
            // Dispose do ViewModel
            ViewModel?.Dispose();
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
