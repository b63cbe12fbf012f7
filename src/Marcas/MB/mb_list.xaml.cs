using LandaDex.CoreServices.Navigation;
using LandaDex.CoreServices.State;
using LandaDex.Models;
using Prism.Regions;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LandaDex.Marcas.MB
{
    /// <summary>
    /// Model dashboard for MB list page.
    /// </summary>
    public partial class mb_list : Page
    {
        /// <summary>
        /// Both of these stay null under the obsolete constructor. Only the navigation call is
        /// guarded directly.
        /// </summary>
        private readonly IRegionManager _regionManager;
        private readonly IStateManager _stateManager; // Store StateManager for navigation state updates
        /// <summary>
        /// This is declared nullable but assigned in both constructors, so the handlers dereference
        /// it without a check.
        /// </summary>
        private ToggleButtonHelper? ToggleButtonHelper;

        /// <summary>
        /// Constructor with dependency injection (Prism pattern)
        /// </summary>
        public mb_list(IRegionManager regionManager, IStateManager stateManager)
        {
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
            _stateManager = stateManager ?? throw new ArgumentNullException(nameof(stateManager)); // Required for navigation state tracking
            InitializeComponent();
            // The helper is created after InitializeComponent because it receives the named
            // buttons, which are null until the XAML has loaded.
            ToggleButtonHelper = new ToggleButtonHelper(mb_transmissao_btn, mb_ecu_btn);
        }

        /// <summary>
        /// Obsolete parameterless constructor for backward compatibility with old AppForm navigation
        /// Use constructor with IRegionManager for Prism navigation
        /// </summary>
        [Obsolete("AppForm legado")]
        public mb_list()
        {
            InitializeComponent();
            // The helper is built from the same buttons as in the injected constructor, so
            // toggling behaves the same on both paths.
            ToggleButtonHelper = new ToggleButtonHelper(mb_transmissao_btn, mb_ecu_btn);
            // Note: _regionManager is null - this constructor exists only for compilation compatibility
            // NavigationHost from legacy AppForm system may try to instantiate this
        }


        /// <summary>
        /// The module is omitted here, so the tracked route is only "MB/TCM", not the Prism route
        /// "MB/TCM/List".
        /// </summary>
        private void OnMB_TCM_Click(object sender, RoutedEventArgs e)
        {
            /* ========================================================================
             * UpdateNavigationState
             * ═══════════════════════════════════════════════════════════════════════
             * Rastreia navegação para validação preventiva
             * Código: C#(MB)
             * ======================================================================== */
            UpdateNavigationState("TCM");

            // Navegar dentro da região marcas (NavigationHost interno)
            if (_regionManager != null)
            {
                // This is skipped under the obsolete constructor, where _regionManager is null.
                _regionManager.RequestNavigate("MainRegion", "MB/TCM/List");
            }

            /* Toggle button visual feedback */
            ToggleButtonHelper.DisableChecked(mb_transmissao_btn);
        }

        /// <summary>
        /// The tracked route becomes "MB/ECU". Module is reset to null, clearing any module a
        /// deeper page stored earlier.
        /// </summary>
        private void OnMB_ECU_Click(object sender, RoutedEventArgs e)
        {
            /* ========================================================================
             * UpdateNavigationState
             * ═══════════════════════════════════════════════════════════════════════
             * Rastreia navegação para validação preventiva
             * Código: C#(MB)
             * ======================================================================== */
            UpdateNavigationState("ECU");

            // Navegar dentro da região marcas (NavigationHost interno)
            if (_regionManager != null)
            {
                _regionManager.RequestNavigate("MainRegion", "MB/ECU/List");
            }

            /* Toggle button visual feedback */
            ToggleButtonHelper.DisableChecked(mb_ecu_btn);
        }

        /// <summary>
        /// Atualiza o estado de navegação para rastreamento (navigation state tracking)
        /// Mantém NavigationState atualizado para uso por ValidationPage e outros componentes
        /// </summary>
        private void UpdateNavigationState(string system, string? module = null)
        {
            // A null _stateManager throws inside this block, so tracking is silently dropped
            // rather than breaking the click.
            try
            {
                // Use new CoreServices.State pattern with helper method
                var navigationState = _stateManager.Navigation;
                navigationState.Brand = "Mercedes-Benz";
                navigationState.System = system;
                // Module is always assigned, even when null, so a previous module never survives a
                // system-level click.
                navigationState.Module = module;
                // With system "ECU" and no module this gives "MB/ECU". With module "MED17" it
                // gives "MB/ECU/MED17".
                navigationState.CurrentRoute = module != null ? $"MB/{system}/{module}" : $"MB/{system}";
                _stateManager.SetNavigationState(navigationState);
            }
            catch (Exception ex)
            {
                // Silent fail - não quebrar navegação se tracking falhar
                // Warning pattern: intentional fire-and-forget for observability
                System.Diagnostics.Debug.WriteLine($"[mb_list] Erro ao atualizar navigationState: {ex.Message}");
            }
        }
    }
}
