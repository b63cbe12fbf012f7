using LandaDex.CoreServices.Navigation;
using LandaDex.CoreServices.State;
using LandaDex.Models;
using LandaDex.ViewModels.VAG;
using Microsoft.Extensions.Configuration;
using System;
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;
using Prism.Regions;

namespace LandaDex.Marcas.VAG.TCM
{
    /// <summary>
    /// Lógica for dsg_list.xaml
    /// </summary>
    public partial class DSG_list : Page
    {
        private readonly IRegionManager _regionManager;
        private readonly IStateManager _stateManager; // Store StateManager for navigation state updates
        /// <summary>
        /// One SharedViewModel serves the page's whole lifetime. Each DQ button mutates this same
        /// instance and passes it on, rather than creating a new one.
        /// </summary>
        private SharedViewModel? _viewModel;
        private ToggleButtonHelper? _toggleButtonHelper;

        /// <summary>
        /// Constructor with dependency injection (Prism pattern)
        /// </summary>
        public DSG_list(IRegionManager regionManager, IStateManager stateManager)
        {
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
            _stateManager = stateManager ?? throw new ArgumentNullException(nameof(stateManager)); // Required for navigation state tracking
            InitializeComponent();
            _viewModel = new SharedViewModel();
            // The helper is created after InitializeComponent because it receives the named
            // buttons, which are null until the XAML has loaded.
            _toggleButtonHelper = new ToggleButtonHelper(dq200_btn, dq250_btn, dq200g2_btn);
        }

        /// <summary>
        /// Obsolete parameterless constructor for backward compatibility with old AppForm navigation
        /// Use constructor with IRegionManager for Prism navigation
        /// </summary>
        [Obsolete("AppForm legado")]
        public DSG_list()
        {
            InitializeComponent();
            _viewModel = new SharedViewModel();
            _toggleButtonHelper = new ToggleButtonHelper(dq200_btn, dq250_btn, dq200g2_btn);
            // Note: _regionManager is null - this constructor exists only for compilation compatibility
            // NavigationHost from legacy AppForm system may try to instantiate this
        }

        /// <summary>
        /// All three DQ handlers share one target route. Only ModeloModulo on the passed view model
        /// tells the variants apart.
        /// </summary>
        private void OnDQ200Click(object sender, RoutedEventArgs e)
        {
            // ModeloModulo must be set before RequestNavigate, so the receiving page sees the
            // chosen model when it reads the parameter.
            _viewModel!.ModeloModulo = "DQ200";
            _toggleButtonHelper!.DisableChecked(dq200_btn);
            // The tracked route is "VAG/TCM/DQ200", while Prism navigates to "VAG/TCM/Home".
            UpdateNavigationState("DQ200");
            
            // Navigate within marcas region (inner NavigationHost)
            if (_regionManager != null)
            {
                // The receiving page reads this under the key "ViewModel". Renaming either side
                // breaks the hand-off.
                var parameters = new NavigationParameters
                {
                    { "ViewModel", _viewModel }
                };
                
                // This is skipped under the obsolete constructor. ModeloModulo and the button
                // state are changed regardless.
                _regionManager.RequestNavigate("MainRegion", "VAG/TCM/Home", parameters);
            }
        }

        private void OnDQ200G2Click(object sender, RoutedEventArgs e)
        {
            _viewModel!.ModeloModulo = "DQ200G2";
            _toggleButtonHelper!.DisableChecked(dq200g2_btn);
            UpdateNavigationState("DQ200G2");
            
            // Navigate within marcas region (inner NavigationHost)
            if (_regionManager != null)
            {
                var parameters = new NavigationParameters
                {
                    { "ViewModel", _viewModel }
                };
                
                _regionManager.RequestNavigate("MainRegion", "VAG/TCM/Home", parameters);
            }
        }

        private void OnDQ250Click(object sender, RoutedEventArgs e)
        {
            _viewModel!.ModeloModulo = "DQ250";
            _toggleButtonHelper!.DisableChecked(dq250_btn);
            UpdateNavigationState("DQ250");
            
            // Navigate within marcas region (inner NavigationHost)
            if (_regionManager != null)
            {
                var parameters = new NavigationParameters
                {
                    { "ViewModel", _viewModel }
                };
                
                _regionManager.RequestNavigate("MainRegion", "VAG/TCM/Home", parameters);
            }
        }

        /// <summary>
        /// Atualiza o estado de navegação para rastreamento (navigation state tracking)
        /// Mantém NavigationState atualizado para uso por ValidationPage e outros componentes
        /// </summary>
        private void UpdateNavigationState(string dsgModel)
        {
            // Under the obsolete constructor _stateManager is null. That failure is caught here,
            // so the model selection still proceeds.
            try
            {
                // Use new CoreServices.State pattern with helper method
                var navigationState = _stateManager.Navigation;
                navigationState.Brand = "VAG";
                navigationState.System = "TCM";
                navigationState.Module = dsgModel;
                navigationState.CurrentRoute = $"VAG/TCM/{dsgModel}";
                _stateManager.SetNavigationState(navigationState);
            }
            catch (Exception ex)
            {
                // Silent fail - não quebrar navegação se tracking falhar
                // Warning pattern: intentional fire-and-forget for observability
                System.Diagnostics.Debug.WriteLine($"[DSG_list] Erro ao atualizar navigationState: {ex.Message}");
            }
        }
    }
}
