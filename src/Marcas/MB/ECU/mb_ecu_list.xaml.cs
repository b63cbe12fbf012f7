using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LandaDex.Models;
using System.Diagnostics;
using Prism.Regions;
using LandaDex.CoreServices.Navigation;
using LandaDex.CoreServices.State;

namespace LandaDex.Marcas.MB.ECU
{
    /// <summary>
    /// Mercedes Benz ECU
    /// </summary>
    public partial class mb_ecu_list : Page
    {
        /// <summary>
        /// Both of these stay null when the obsolete parameterless constructor is used. Every
        /// member that reads them has to tolerate that.
        /// </summary>
        private readonly IRegionManager _regionManager;
        private readonly IStateManager _stateManager; // Store StateManager for navigation state updates
        private ToggleButtonHelper toggleButtonHelper;

        /// <summary>
        /// Constructor with dependency injection (Prism pattern)
        /// </summary>
        public mb_ecu_list(IRegionManager regionManager, IStateManager stateManager)
        {
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
            _stateManager = stateManager ?? throw new ArgumentNullException(nameof(stateManager)); // Required for navigation state tracking
            InitializeComponent();
            toggleButtonHelper = new ToggleButtonHelper();
        }

        /// <summary>
        /// Obsolete parameterless constructor for backward compatibility with old AppForm navigation
        /// Use constructor with IRegionManager for Prism navigation
        /// </summary>
        [Obsolete("AppForm legado")]
        public mb_ecu_list()
        {
            InitializeComponent();
            toggleButtonHelper = new ToggleButtonHelper();
            // Note: _regionManager is null - this constructor exists only for compilation compatibility
            // NavigationHost from legacy AppForm system may try to instantiate this
        }

        /// <summary>
        /// State is recorded before RequestNavigate, so the tracked module already reads "MED17"
        /// when navigation starts.
        /// </summary>
        private void OnECUFBS4Click(object sender, RoutedEventArgs e)
        {
            /* ========================================================================
             * UpdateNavigationState
             * ═══════════════════════════════════════════════════════════════════════
             * Rastreia navegação para validação preventiva
             * Código: C#(MB)
             * ======================================================================== */
            UpdateNavigationState("MED17");

            // Navegar dentro da região marcas (NavigationHost interno)
            if (_regionManager != null)
            {
                // This is skipped when the page came from the parameterless constructor. The
                // button below is still toggled either way.
                _regionManager.RequestNavigate("MainRegion", "MB/ECU/MED17/Edit");
            }

            toggleButtonHelper.DisableChecked(motorfbs4_btn);
        }

        /// <summary>
        /// Atualiza o estado de navegação para rastreamento (navigation state tracking)
        /// Mantém NavigationState atualizado para uso por ValidationPage e outros componentes
        /// </summary>
        private void UpdateNavigationState(string module)
        {
            // Under the parameterless constructor _stateManager is null. The resulting exception
            // is caught below, so tracking then does nothing.
            try
            {
                // Use new CoreServices.State pattern with helper method
                var navigationState = _stateManager.Navigation;
                navigationState.Brand = "Mercedes-Benz";
                navigationState.System = "ECU";
                navigationState.Module = module;
                // The tracking route is not the Prism route: "MED17" gives "MB/ECU/MED17", while
                // navigation targets "MB/ECU/MED17/Edit".
                navigationState.CurrentRoute = $"MB/ECU/{module}";
                // This is written back only after all four fields are set.
                _stateManager.SetNavigationState(navigationState);
            }
            catch (Exception ex)
            {
                // Silent fail - não quebrar navegação se tracking falhar
                // Warning pattern: intentional fire-and-forget for observability
                System.Diagnostics.Debug.WriteLine($"[mb_ecu_list] Erro ao atualizar navigationState: {ex.Message}");
            }
        }
    }
}
