/*
 * Brand page for VAG with two toggle buttons, one for transmission and one for brakes. Each click
 * records the chosen system in the shared navigation state and asks Prism to navigate the main
 * region to that system's list page. It then passes the clicked button to a toggle helper built
 * over both buttons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Prism.Regions;
using MaterialDesignThemes.Wpf;
using LandaDex.CoreServices;
using LandaDex.CoreServices.State;
using LandaDex.Models;

namespace LandaDex.Marcas.VAG
{
    public partial class vag_list : Page
    {
        private readonly IRegionManager _regionManager;
        private readonly IStateManager _stateManager;
        
        // Helper to manage toggle buttons behavior
        private ToggleButtonHelper _toggleHelper;

        // Construtor com DI (mantido)
        public vag_list(IRegionManager regionManager, IStateManager stateManager)
        {
            // Null dependencies fail here. Only the parameterless constructor leaves these fields
            // null.
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
            _stateManager = stateManager ?? throw new ArgumentNullException(nameof(stateManager));
            InitializeComponent();
            _toggleHelper = new ToggleButtonHelper(vw_transmissao, vw_freios);
        }

        // Construtor parameterless (compatibilidade)
        [Obsolete("Apenas para AppForm legado. Use construtor com IRegionManager.")]
        public vag_list()
        {
            // Without injected services, clicks skip navigation, and the state update throws
            // inside its try block, where the error is only logged.
            InitializeComponent();
            _toggleHelper = new ToggleButtonHelper(vw_transmissao, vw_freios);
        }
        
        // Navegar para a lista DSG ao clicar TRANSMISSÃO
        private void OnTransmissaoClick(object Sender, RoutedEventArgs e)
        {
            // State is written before the navigation request. The stored route is "VAG/TCM", while
            // the region target is the deeper "VAG/TCM/DSG/List".
            UpdateNavigationState("TCM");
            
            if (_regionManager != null)
            {
                _regionManager.RequestNavigate("MainRegion", "VAG/TCM/DSG/List");
            }

            _toggleHelper.DisableChecked(vw_transmissao);
        }

        // Navegar para ABS ao clicar FREIOS
        private void OnABSClick(object Sender, RoutedEventArgs e)
        {
            UpdateNavigationState("ABS");
            
            if (_regionManager != null)
            {
                _regionManager.RequestNavigate("MainRegion", "VAG/ABS/List");
            }

            _toggleHelper.DisableChecked(vw_freios);
        }
        
        private void UpdateNavigationState(string system, string? module = null)
        {
            try
            {
                var navState = _stateManager.Navigation;
                navState.Brand = "VAG";
                navState.System = system;
                navState.Module = module;
                // The route is built from the arguments. For example, system "ABS" with no module
                // gives "VAG/ABS"; a module would give "VAG/ABS/<module>".
                navState.CurrentRoute = module != null ? $"VAG/{system}/{module}" : $"VAG/{system}";
                
                _stateManager.SetNavigationState(navState);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"[vag_list] Erro ao atualizar estado: {ex.Message}");
            }
        }
    }
}
