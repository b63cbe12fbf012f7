/*
 * Volvo brand page with a single toggle button that leads to the CEM list. A click records the CEM
 * system in the shared navigation state, asks Prism to show "VOLVO/CEM/List" in the main region
 * and hands the button to the toggle helper.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Prism.Regions;
using LandaDex.CoreServices.State;
using LandaDex.Models;

namespace LandaDex.Marcas.VOLVO
{
    /// <summary>
    /// Page para seleção de módulo/sistema VOLVO
    /// </summary>
    public partial class volvo_list : Page
    {
        private readonly IRegionManager _regionManager;
        private readonly IStateManager _stateManager;
        private ToggleButtonHelper ToggleButtonHelper;

        /// <summary>
        /// Construtor com injeção de dependências do Prism
        /// </summary>
        public volvo_list(IRegionManager regionManager, IStateManager stateManager)
        {
            // Null services throw at construction. Only the obsolete parameterless constructor
            // leaves them null; then navigation is skipped and the state update fails inside its
            // try block.
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
            _stateManager = stateManager ?? throw new ArgumentNullException(nameof(stateManager));
            
            InitializeComponent();
            
            ToggleButtonHelper = new ToggleButtonHelper(carroceria_btn);
        }

        /// <summary>
        /// Construtor padrão (compatibilidade com AppForm)
        /// </summary>
        [Obsolete("AppForm legado")]
        public volvo_list()
        {
            InitializeComponent();
            ToggleButtonHelper = new ToggleButtonHelper(carroceria_btn);
        }

        private void OnVolvo_CEM_Click(object sender, RoutedEventArgs e)
        {
            // Only the system is passed, so Module stays null and the stored route is "VOLVO/CEM",
            // one level above the "VOLVO/CEM/List" navigation target.
            UpdateNavigationState("CEM");
            
            if (_regionManager != null)
            {
                _regionManager.RequestNavigate("MainRegion", "VOLVO/CEM/List");
            }
            
            ToggleButtonHelper.DisableChecked(carroceria_btn);
        }

        private void UpdateNavigationState(string system, string? module = null)
        {
            try
            {
                var navState = _stateManager.Navigation;
                navState.Brand = "Volvo";
                navState.System = system;
                navState.Module = module;
                navState.CurrentRoute = module != null ? $"VOLVO/{system}/{module}" : $"VOLVO/{system}";
                
                // Any exception from reading or saving the state is caught and written to debug
                // output. The click handler then goes on to the navigation request.
                _stateManager.SetNavigationState(navState);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"[volvo_list] Erro ao atualizar estado: {ex.Message}");
                // Não falhar por causa de erro de estado
            }
        }
    }
}
