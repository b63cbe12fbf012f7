/*
 * BMW brand navigation page. Each of its two toggle buttons stores the chosen system in the shared
 * navigation state, asks Prism to show that system's list in MainRegion, and then passes the
 * clicked button to a helper built over both buttons.
 */
using System;
using System.Collections.Generic;
using LandaDex.CoreServices.State;
using LandaDex.Models;
using Prism.Regions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace LandaDex.Marcas.BMW
{
    public partial class bmw_list : Page
    {
        /// <summary>
        /// This stays null when the parameterless constructor is used, which is why every
        /// navigation call goes through ?. and does nothing in that case.
        /// </summary>
        private readonly IRegionManager? _regionManager;
        private readonly IStateManager? _stateManager;
        private ToggleButtonHelper ToggleButtonHelper;

        public bmw_list(IRegionManager regionManager, IStateManager stateManager)
        {
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
            _stateManager = stateManager ?? throw new ArgumentNullException(nameof(stateManager));

            InitializeComponent();

            ToggleButtonHelper = new ToggleButtonHelper(new ToggleButton[] { bmw_bcm_btn, bmw_ecu_btn });
        }

        [Obsolete("AppForm legado")]
        public bmw_list()
        {
            InitializeComponent();
            ToggleButtonHelper = new ToggleButtonHelper(new ToggleButton[] { bmw_bcm_btn, bmw_ecu_btn });
        }

        private void OnBMW_BCM_Click(object sender, RoutedEventArgs e)
        {
            UpdateNavigationState("BCM");
            _regionManager?.RequestNavigate("MainRegion", "BMW/BCM/List");
            ToggleButtonHelper.DisableChecked(bmw_bcm_btn);
        }

        private void OnBMW_ECU_Click(object sender, RoutedEventArgs e)
        {
            UpdateNavigationState("ECU");
            _regionManager?.RequestNavigate("MainRegion", "BMW/ECU/List");
            ToggleButtonHelper.DisableChecked(bmw_ecu_btn);
        }

        /// <summary>
        /// Reads the current navigation object, overwrites its brand, system, module and route, and
        /// hands it back to SetNavigationState. Callers here never pass a module, so for system
        /// "ECU" the route becomes "BMW/ECU" and Module is reset to null. Any exception, including
        /// one from a null _stateManager, is caught, so the update is skipped but navigation still
        /// runs.
        /// </summary>
        private void UpdateNavigationState(string system, string? module = null)
        {
            try
            {
                var navigationState = _stateManager.Navigation;
                navigationState.Brand = "BMW";
                navigationState.System = system;
                navigationState.Module = module;
                navigationState.CurrentRoute = module != null
                    ? $"BMW/{system}/{module}"
                    : $"BMW/{system}";
                _stateManager.SetNavigationState(navigationState);
            }
            catch (Exception)
            {
            }
        }
    }
}
