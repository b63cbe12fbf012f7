using LandaDex.Helpers;
using LandaDex.CoreServices.Navigation;
using LandaDex.CoreServices.State;
using LandaDex.Models;
using System.Diagnostics;
using System.Linq;
using System.Windows.Controls;
using Prism.Regions;
using System;
using System.Windows;

namespace LandaDex.Marcas.MB.TCM
{
    /// <summary>
    /// Tela de lista do Mercedes Benz TCM.
    /// </summary>
    public partial class mb_tcm_list : Page
    {
        /// <summary>
        /// Both of these stay null under the obsolete constructor. Navigation is guarded against
        /// that, and tracking relies on the catch in UpdateNavigationState.
        /// </summary>
        private readonly IRegionManager _regionManager;
        private readonly IStateManager _stateManager; // Store StateManager for navigation state updates
        private ToggleButtonHelper toggleButtonHelper;

        /// <summary>
        /// Constructor with dependency injection (Prism pattern)
        /// </summary>
        public mb_tcm_list(IRegionManager regionManager, IStateManager stateManager)
        {
            // The injected constructor rejects null dependencies, so only the obsolete constructor
            // can leave these unset.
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
        public mb_tcm_list()
        {
            InitializeComponent();
            toggleButtonHelper = new ToggleButtonHelper();
            // Note: _regionManager is null - this constructor exists only for compilation compatibility
            // NavigationHost from legacy AppForm system may try to instantiate this
        }

        /// <summary>
        /// Evento de clique do botão FD-CT2. Navega para a página de edição e desabilita o botão clicado.
        /// </summary>
        private void OnFDCT2Click(object sender, RoutedEventArgs e)
        {
            /* ========================================================================
             * UpdateNavigationState
             * ═══════════════════════════════════════════════════════════════════════
             * Rastreia navegação para validação preventiva
             * Código: C#(MB)
             * ======================================================================== */
            UpdateNavigationState("VGS2 FDCT");

            // Navigate dentro da região marcas (NavigationHost interno)
            if (_regionManager != null)
            {
                // Without a region manager the page does not navigate, but the button is still
                // disabled below.
                _regionManager.RequestNavigate("MainRegion", "MB/TCM/VGS2_FDCT/Edit");
            }

            /* Toggle button visual feedback */
            toggleButtonHelper.DisableChecked(vgs2_btn);
        }

        /// <summary>
        /// Atualiza o estado de navegação para rastreamento (navigation state tracking)
        /// Mantém NavigationState atualizado para uso por ValidationPage e outros componentes
        /// </summary>
        private void UpdateNavigationState(string moduleModel)
        {
            // When _stateManager is null, the null dereference lands in this catch and the click
            // proceeds untracked.
            try
            {
                // Use new CoreServices.State pattern with helper method
                var navigationState = _stateManager.Navigation;
                navigationState.Brand = "Mercedes-Benz";
                navigationState.System = "TCM";
                navigationState.Module = moduleModel;
                // The module name keeps its space, so "VGS2 FDCT" gives "MB/TCM/VGS2 FDCT". This
                // does not match the "VGS2_FDCT" segment of the Prism route.
                navigationState.CurrentRoute = $"MB/TCM/{moduleModel}";
                _stateManager.SetNavigationState(navigationState);
            }
            catch (Exception ex)
            {
                // Silent fail - não quebrar navegação se tracking falhar
                // Warning pattern: intentional fire-and-forget for observability
                System.Diagnostics.Debug.WriteLine($"[mb_tcm_list] Erro ao atualizar navigationState: {ex.Message}");
            }
        }
    }
}
