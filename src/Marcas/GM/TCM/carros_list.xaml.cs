/*
 * Lists the GM transmission car models as toggle buttons and sends the chosen model to the TCM
 * form when one is clicked. Every handler follows the same order. It closes all secondary windows
 * and writes the model name into the single SharedViewModel the page keeps for its lifetime. It
 * then records brand, system and module in the state manager. Next it asks Prism to show
 * "GM/TCM/Form" in "MainRegion", passing that same instance as the "ViewModel" parameter. Last, it
 * hands the clicked button to the toggle helper. Because the same instance is passed each time,
 * the form sees the model set just before navigating.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LandaDex.CoreServices.Navigation;
using LandaDex.CoreServices.State;
using LandaDex.Models;
using Prism.Regions;

namespace LandaDex.Marcas.GM.TCM
{
    public partial class carros_list : Page
    {
        private readonly IRegionManager _regionManager;
        private readonly IStateManager  _stateManager;
        /// <summary>
        /// Created once and reused by every click. Only ModeloCarro is rewritten here, so values
        /// the form stores on it, such as ModeloModulo and the visibility flags, carry over between
        /// model changes.
        /// </summary>
        private SharedViewModel _viewModel;
        /// <summary>
        /// Built over all nine model buttons; each handler passes it the button it belongs to.
        /// </summary>
        private ToggleButtonHelper _toggleHelper;

        public carros_list(IRegionManager regionManager, IStateManager stateManager)
        {
            // This constructor requires both services. The parameterless one leaves them null,
            // which the null-conditional navigation call and the catch in UpdateNavigationState
            // absorb.
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
            _stateManager  = stateManager  ?? throw new ArgumentNullException(nameof(stateManager));
            InitializeComponent();
            _viewModel    = new SharedViewModel();
            _toggleHelper = new ToggleButtonHelper(captiva_btn, sonic_btn, cruze_btn, spin_btn,
                                                    cobalt_btn, prisma_btn, onix_btn, tracker_btn, s10_btn);
        }

        // Construtor sem DI — uso legado via AppForm
        [Obsolete("AppForm legado")]
        public carros_list() { InitializeComponent(); _viewModel = new SharedViewModel(); _toggleHelper = new ToggleButtonHelper(captiva_btn, sonic_btn, cruze_btn, spin_btn, cobalt_btn, prisma_btn, onix_btn, tracker_btn, s10_btn); }

        private static void CloseAllOtherWindows()
        {
            // Closes every open window except the main one, including image viewers opened from
            // the pinout page, so no viewer from the previous model stays open.
            foreach (Window window in Application.Current.Windows)
            {
                if (window != Application.Current.MainWindow)
                    window.Close();
            }
        }

        private void OnCaptivaClick(object sender, RoutedEventArgs e)
        {
            CloseAllOtherWindows();
            // Set before navigating so the form reads the new model when OnNavigatedTo receives
            // this instance.
            _viewModel.ModeloCarro = "Captiva";
            // The state route becomes "GM/TCM/Captiva", which is the model path, not the region
            // route "GM/TCM/Form" used on the next line.
            UpdateNavigationState("Captiva");
            // With the parameterless constructor _regionManager is null, so this call is skipped
            // and no navigation happens.
            _regionManager?.RequestNavigate("MainRegion", "GM/TCM/Form", new NavigationParameters { { "ViewModel", _viewModel } });
            _toggleHelper.DisableChecked(captiva_btn);
        }

        private void OnSonicClick(object sender, RoutedEventArgs e)
        {
            CloseAllOtherWindows();
            _viewModel.ModeloCarro = "Sonic";
            UpdateNavigationState("Sonic");
            _regionManager?.RequestNavigate("MainRegion", "GM/TCM/Form", new NavigationParameters { { "ViewModel", _viewModel } });
            _toggleHelper.DisableChecked(sonic_btn);
        }

        private void OnCruzeClick(object sender, RoutedEventArgs e)
        {
            CloseAllOtherWindows();
            _viewModel.ModeloCarro = "Cruze";
            UpdateNavigationState("Cruze");
            _regionManager?.RequestNavigate("MainRegion", "GM/TCM/Form", new NavigationParameters { { "ViewModel", _viewModel } });
            _toggleHelper.DisableChecked(cruze_btn);
        }

        private void OnSpinClick(object sender, RoutedEventArgs e)
        {
            CloseAllOtherWindows();
            _viewModel.ModeloCarro = "Spin";
            UpdateNavigationState("Spin");
            _regionManager?.RequestNavigate("MainRegion", "GM/TCM/Form", new NavigationParameters { { "ViewModel", _viewModel } });
            _toggleHelper.DisableChecked(spin_btn);
        }

        private void OnCobaltClick(object sender, RoutedEventArgs e)
        {
            CloseAllOtherWindows();
            _viewModel.ModeloCarro = "Cobalt";
            UpdateNavigationState("Cobalt");
            _regionManager?.RequestNavigate("MainRegion", "GM/TCM/Form", new NavigationParameters { { "ViewModel", _viewModel } });
            _toggleHelper.DisableChecked(cobalt_btn);
        }

        private void OnPrismaClick(object sender, RoutedEventArgs e)
        {
            CloseAllOtherWindows();
            _viewModel.ModeloCarro = "Prisma";
            UpdateNavigationState("Prisma");
            _regionManager?.RequestNavigate("MainRegion", "GM/TCM/Form", new NavigationParameters { { "ViewModel", _viewModel } });
            _toggleHelper.DisableChecked(prisma_btn);
        }

        private void OnOnixClick(object sender, RoutedEventArgs e)
        {
            CloseAllOtherWindows();
            _viewModel.ModeloCarro = "Onix";
            UpdateNavigationState("Onix");
            _regionManager?.RequestNavigate("MainRegion", "GM/TCM/Form", new NavigationParameters { { "ViewModel", _viewModel } });
            _toggleHelper.DisableChecked(onix_btn);
        }

        private void OnS10Click(object sender, RoutedEventArgs e)
        {
            CloseAllOtherWindows();
            _viewModel.ModeloCarro = "S10";
            UpdateNavigationState("S10");
            _regionManager?.RequestNavigate("MainRegion", "GM/TCM/Form", new NavigationParameters { { "ViewModel", _viewModel } });
            _toggleHelper.DisableChecked(s10_btn);
        }

        private void OnTrackerClick(object sender, RoutedEventArgs e)
        {
            CloseAllOtherWindows();
            _viewModel.ModeloCarro = "Tracker";
            UpdateNavigationState("Tracker");
            _regionManager?.RequestNavigate("MainRegion", "GM/TCM/Form", new NavigationParameters { { "ViewModel", _viewModel } });
            _toggleHelper.DisableChecked(tracker_btn);
        }

        private void UpdateNavigationState(string module)
        {
            // Any exception is caught and dropped, including the one from a null _stateManager
            // after the parameterless constructor, so a state failure never stops the click
            // handler from navigating.
            try
            {
                // Reads the current navigation object, overwrites all four fields and hands it
                // back. For module "Onix", CurrentRoute becomes "GM/TCM/Onix".
                var nav = _stateManager.Navigation;
                nav.Brand      = "GM";
                nav.System     = "TCM";
                nav.Module     = module;
                nav.CurrentRoute = $"GM/TCM/{module}";
                _stateManager.SetNavigationState(nav);
            }
            catch (Exception) { }
        }
    }
}
