/*
 * Selection page for the Volvo CEM system with a single toggle button. Clicking it stores CEM as
 * the navigation state, asks Prism to load the CEM edit page into the main region and passes the
 * button to the toggle helper.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Prism.Regions;
using LandaDex.CoreServices.State;
using LandaDex.Models;

namespace LandaDex.Marcas.VOLVO.CEM
{
    /// <summary>
    /// Page para seleção de sistema CEM
    /// </summary>
    public partial class volvo_cem_list : Page
    {
        private readonly IRegionManager _regionManager;
        private readonly IStateManager _stateManager;
        private ToggleButtonHelper ToggleButtonHelper;

        /// <summary>
        /// Construtor com injeção de dependências do Prism
        /// </summary>
        public volvo_cem_list(IRegionManager regionManager, IStateManager stateManager)
        {
            // Null services are rejected here. The obsolete constructor below leaves both fields
            // null, so its clicks skip navigation and the state update only logs an error.
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
            _stateManager = stateManager ?? throw new ArgumentNullException(nameof(stateManager));
            
            InitializeComponent();
            
            ToggleButtonHelper = new ToggleButtonHelper(cem_btn);
        }

        /// <summary>
        /// Construtor padrão (compatibilidade com AppForm)
        /// </summary>
        [Obsolete("AppForm legado")]
        public volvo_cem_list()
        {
            InitializeComponent();
            ToggleButtonHelper = new ToggleButtonHelper(cem_btn);
        }

        // Navegar para Edit ao clicar CEM
        private void OnCEMClick(object sender, RoutedEventArgs e)
        {
            // Called with "CEM", so System and Module are both "CEM" and the stored route becomes
            // "VOLVO/CEM/CEM". The page actually requested is "VOLVO/CEM/Edit".
            UpdateNavigationState("CEM");
            
            if (_regionManager != null)
            {
                _regionManager.RequestNavigate("MainRegion", "VOLVO/CEM/Edit");
            }
            
            ToggleButtonHelper.DisableChecked(cem_btn);
        }
        
        private void UpdateNavigationState(string module)
        {
            try
            {
                var navState = _stateManager.Navigation;
                // Brand is written as "Volvo", while routes use the uppercase "VOLVO" prefix.
                navState.Brand = "Volvo";
                navState.System = "CEM";
                navState.Module = module;
                navState.CurrentRoute = $"VOLVO/CEM/{module}";
                
                _stateManager.SetNavigationState(navState);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"[volvo_cem_list] Erro ao atualizar estado: {ex.Message}");
            }
        }
    }
}
