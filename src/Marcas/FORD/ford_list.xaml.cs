/*
 * Ford brand navigation page. The body and transmission toggle buttons each record the chosen
 * system in the shared navigation state, ask Prism to show that system's list in MainRegion, and
 * then hand the clicked button to the toggle helper.
 */
using System;
using System.Collections.Generic;
using LandaDex.CoreServices.State;
using LandaDex.Models;
using Prism.Regions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace LandaDex.Marcas.FORD
{
    public partial class ford_list : Page
    {
        /// <summary>
        /// This is null when the parameterless constructor runs, so navigation calls use ?. and
        /// then do nothing.
        /// </summary>
        private readonly IRegionManager? _regionManager;
        private readonly IStateManager? _stateManager;
        private ToggleButtonHelper ToggleButtonHelper;

        public ford_list(IRegionManager regionManager, IStateManager stateManager)
        {
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
            _stateManager = stateManager ?? throw new ArgumentNullException(nameof(stateManager));

            InitializeComponent();

            ToggleButtonHelper = new ToggleButtonHelper(new ToggleButton[] { carroceria_btn, transmissao_btn });
        }

        [Obsolete("AppForm legado")]
        public ford_list()
        {
            InitializeComponent();
            // Here the helper is built over no buttons, unlike the injected constructor, which
            // registers both.
            ToggleButtonHelper = new ToggleButtonHelper(new ToggleButton[] { });
        }

        private void OnFord_BCM_Click(object sender, RoutedEventArgs e)
        {
            UpdateNavigationState("BCM");
            _regionManager?.RequestNavigate("MainRegion", "FORD/BCM/List");
            ToggleButtonHelper.DisableChecked(carroceria_btn);
        }

        private void OnFord_TCM_Click(object sender, RoutedEventArgs e)
        {
            UpdateNavigationState("TCM");
            _regionManager?.RequestNavigate("MainRegion", "FORD/TCM/List");
            ToggleButtonHelper.DisableChecked(transmissao_btn);
        }

        /// <summary>
        /// Takes the current navigation object, overwrites its fields and passes it back. No caller
        /// here supplies a module, so for "TCM" the route is "FORD/TCM" and Module is cleared. Any
        /// exception, such as one from a null _stateManager, is caught and the update is skipped.
        /// </summary>
        private void UpdateNavigationState(string system, string? module = null)
        {
            try
            {
                var navigationState = _stateManager.Navigation;
                navigationState.Brand = "Ford";
                navigationState.System = system;
                navigationState.Module = module;
                navigationState.CurrentRoute = module != null
                    ? $"FORD/{system}/{module}"
                    : $"FORD/{system}";
                _stateManager.SetNavigationState(navigationState);
            }
            catch (Exception)
            {
            }
        }
    }
}
