/*
 * Lists the Ford BCM modules. Its single toggle button stores Ford/BCM/U3000 as the current
 * navigation state, requests the U3000 edit view in MainRegion, and then passes the button to the
 * toggle helper.
 */
using System;
using LandaDex.CoreServices.State;
using LandaDex.Models;
using Prism.Regions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace LandaDex.Marcas.FORD.BCM
{
    public partial class ford_bcm_list : Page
    {
        private readonly IRegionManager? _regionManager;
        private readonly IStateManager? _stateManager;
        private ToggleButtonHelper ToggleButtonHelper;

        public ford_bcm_list(IRegionManager regionManager, IStateManager stateManager)
        {
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
            _stateManager = stateManager ?? throw new ArgumentNullException(nameof(stateManager));
            InitializeComponent();
            ToggleButtonHelper = new ToggleButtonHelper(new ToggleButton[] { bcm_btn });
        }

        [Obsolete("AppForm legado")]
        public ford_bcm_list()
        {
            InitializeComponent();
            ToggleButtonHelper = new ToggleButtonHelper(new ToggleButton[] { bcm_btn });
        }

        /// <summary>
        /// The stored route ends at the module ("FORD/BCM/U3000"), while the requested view adds
        /// "/Edit". The two strings are built independently, so renaming the route means changing
        /// both.
        /// </summary>
        private void OnBCMClick(object sender, RoutedEventArgs e)
        {
            UpdateNavigationState("U3000");
            _regionManager?.RequestNavigate("MainRegion", "FORD/BCM/U3000/Edit");
            ToggleButtonHelper.DisableChecked(bcm_btn);
        }

        /// <summary>
        /// System is fixed to "BCM". When _stateManager is null because the parameterless
        /// constructor ran, the exception is caught and the state update is skipped.
        /// </summary>
        private void UpdateNavigationState(string module)
        {
            try
            {
                var navigationState = _stateManager.Navigation;
                navigationState.Brand = "Ford";
                navigationState.System = "BCM";
                navigationState.Module = module;
                navigationState.CurrentRoute = $"FORD/BCM/{module}";
                _stateManager.SetNavigationState(navigationState);
            }
            catch (Exception)
            {
            }
        }
    }
}
