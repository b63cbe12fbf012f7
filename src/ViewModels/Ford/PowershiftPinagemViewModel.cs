/*
 * Shows a fixed pinout image together with the module model handed over during navigation.
 * OnNavigatedTo copies ModeloModulo from a SharedViewModel stored under the "ViewModel" parameter.
 * If that parameter is missing or holds another type, the current value stays unchanged.
 */
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.State;
using LandaDex.ViewModels.Shared;
using Prism.Regions;

namespace LandaDex.ViewModels.Ford
{
    public class PowershiftPinagemViewModel : BaseViewModel, INavigationAware
    {
        private string _modeloModulo;
        public string ModeloModulo
        {
            get => _modeloModulo;
            set => SetProperty(ref _modeloModulo, value);
        }

        /// <summary>
        /// Pack URI to an image resource compiled into the application, so no file on disk is
        /// needed.
        /// </summary>
        public string PinoutImagem => "pack://application:,,,/xaml_img/powershift_pinout.png";

        public PowershiftPinagemViewModel(
            IAuthService authService, 
            IStateManager stateManager) 
            : base(authService, null, stateManager)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters.ContainsKey("ViewModel"))
            {
                var sharedViewModel = navigationContext.Parameters["ViewModel"] as SharedViewModel;
                if (sharedViewModel != null)
                {
                    ModeloModulo = sharedViewModel.ModeloModulo;
                }
            }
        }

        /// <summary>
        /// Always accepting navigation lets the region reuse this instance, and OnNavigatedTo
        /// refreshes the model each time.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Nada necessario
        }
    }
}
