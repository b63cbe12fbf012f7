/*
 * Page listing BMW ECU modules. Clicking MEVD17 first writes brand, system, module and route into
 * the shared navigation state, then asks the Prism region manager to show the MEVD17 edit view in
 * MainRegion. The obsolete parameterless constructor leaves both services null, so on a click the
 * state update fails silently and the navigation call is skipped.
 */
using LandaDex.CoreServices.State;
using LandaDex.CoreServices.Navigation;
using LandaDex.Models;
using MaterialDesignThemes.Wpf;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Text.Json;
using System.Windows.Controls;
using System.Windows;

namespace LandaDex.Marcas.BMW.ECU
{
    public partial class bmw_ecu_list : Page
    {
        private readonly IRegionManager _regionManager;
        private readonly IStateManager _stateManager;
        private ToggleButtonHelper toggleButtonHelper;

        public bmw_ecu_list(IRegionManager regionManager, IStateManager stateManager)
        {
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
            _stateManager = stateManager ?? throw new ArgumentNullException(nameof(stateManager));

            InitializeComponent();

            toggleButtonHelper = new ToggleButtonHelper();
        }

        [Obsolete("AppForm legado")]
        public bmw_ecu_list()
        {
            InitializeComponent();
            toggleButtonHelper = new ToggleButtonHelper();
        }

        private void OnECUMEVD17Click(object sender, RoutedEventArgs e)
        {
            UpdateNavigationState("MEVD17");
            _regionManager?.RequestNavigate("MainRegion", "BMW/ECU/MEVD17/Edit");
        }

        private void UpdateNavigationState(string module)
        {
            // Any exception here, including the one caused by a null _stateManager, is swallowed
            // so the click handler still goes on to its navigation request.
            try
            {
                var navState = _stateManager.Navigation;
                navState.Brand = "BMW";
                navState.System = "ECU";
                navState.Module = module;
                // Example: module "MEVD17" gives CurrentRoute "BMW/ECU/MEVD17", while the region
                // request uses "BMW/ECU/MEVD17/Edit".
                navState.CurrentRoute = $"BMW/ECU/{module}";
                _stateManager.SetNavigationState(navState);
            }
            catch (Exception) { }
        }
    }
}
