/*
 * Lists the Ford TCM modules. Clicking the toggle button tags a page-owned SharedViewModel with
 * "Powershift", records Ford/TCM/Powershift in the navigation state, and navigates MainRegion to
 * the Powershift tab view. That view model is passed under the "ViewModel" key so the tab page can
 * adopt it, and the helper call comes last.
 */
using System;
using LandaDex.CoreServices.State;
using LandaDex.Models;
using Prism.Regions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace LandaDex.Marcas.FORD.TCM
{
    public partial class ford_tcm_list : Page
    {
        private readonly IRegionManager? _regionManager;
        private readonly IStateManager? _stateManager;
        /// <summary>
        /// This is created once per page and reused on every click, so repeated clicks pass the
        /// same instance to the tab view.
        /// </summary>
        private SharedViewModel _viewModel;
        private ToggleButtonHelper ToggleButtonHelper;

        public ford_tcm_list(IRegionManager regionManager, IStateManager stateManager)
        {
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
            _stateManager = stateManager ?? throw new ArgumentNullException(nameof(stateManager));
            InitializeComponent();
            _viewModel = new SharedViewModel();
            ToggleButtonHelper = new ToggleButtonHelper(new ToggleButton[] { tcm_btn });
        }

        [Obsolete("AppForm legado")]
        public ford_tcm_list()
        {
            InitializeComponent();
            _viewModel = new SharedViewModel();
            ToggleButtonHelper = new ToggleButtonHelper(new ToggleButton[] { tcm_btn });
        }

        private void OnTCMClick(object sender, RoutedEventArgs e)
        {
            _viewModel.ModeloModulo = "Powershift";
            UpdateNavigationState("Powershift");

            // Without a region manager, as with the parameterless constructor, nothing is
            // navigated, but the helper call below still runs.
            if (_regionManager != null)
            {
                // The key "ViewModel" must match the one powershift_tab.OnNavigatedTo looks up.
                var parameters = new NavigationParameters
                {
                    { "ViewModel", _viewModel }
                };
                _regionManager.RequestNavigate("MainRegion", "FORD/TCM/Powershift/Tab", parameters);
            }
            ToggleButtonHelper.DisableChecked(tcm_btn);
        }

        private void UpdateNavigationState(string moduleModel)
        {
            try
            {
                var navigationState = _stateManager.Navigation;
                navigationState.Brand = "Ford";
                navigationState.System = "TCM";
                navigationState.Module = moduleModel;
                navigationState.CurrentRoute = $"FORD/TCM/{moduleModel}";
                _stateManager.SetNavigationState(navigationState);
            }
            catch (Exception)
            {
            }
        }
    }
}
