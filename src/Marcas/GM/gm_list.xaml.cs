/*
 * Shows the GM entry page with a single transmission button. The button opens the GM TCM car list
 * in the main region and records brand and system in the shared navigation state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LandaDex.CoreServices.Navigation;
using LandaDex.CoreServices.State;
using LandaDex.Models;
using Prism.Regions;

namespace LandaDex.Marcas.GM
{
    public partial class gm_list : Page
    {
        private readonly IRegionManager _regionManager;
        private readonly IStateManager _stateManager;
        /// <summary>
        /// Tracks only gm_trans_btn.
        /// </summary>
        private Models.ToggleButtonHelper ToggleButtonHelper;

        public gm_list(IRegionManager regionManager, IStateManager stateManager)
        {
            _regionManager  = regionManager  ?? throw new ArgumentNullException(nameof(regionManager));
            _stateManager   = stateManager   ?? throw new ArgumentNullException(nameof(stateManager));
            InitializeComponent();
            ToggleButtonHelper = new Models.ToggleButtonHelper(gm_trans_btn);
        }

        // Construtor sem DI — uso legado via AppForm
        [Obsolete("AppForm legado")]
        public gm_list() { InitializeComponent(); ToggleButtonHelper = new Models.ToggleButtonHelper(gm_trans_btn); }

        private void OnTransmissaoClick(object Sender, RoutedEventArgs e)
        {
            // A null module gives CurrentRoute "GM/TCM"; a module "X" would give "GM/TCM/X".
            UpdateNavigationState("TCM", null);
            // Does nothing when the page was built through the parameterless constructor, which
            // leaves _regionManager null.
            _regionManager?.RequestNavigate("MainRegion", "GM/TCM/CarrosList");
            ToggleButtonHelper.DisableChecked(gm_trans_btn);
        }

        private void UpdateNavigationState(string system, string? module)
        {
            // Exceptions are swallowed, such as the one from a null _stateManager, so the button
            // still navigates.
            try
            {
                var nav = _stateManager.Navigation;
                nav.Brand      = "GM";
                nav.System     = system;
                nav.Module     = module;
                nav.CurrentRoute = module is null ? $"GM/{system}" : $"GM/{system}/{module}";
                _stateManager.SetNavigationState(nav);
            }
            catch (Exception) { }
        }
    }
}
