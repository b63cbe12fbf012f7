/*
 * Tabbed container for Powershift, in which a TabControl picks which child page fills an inner
 * Frame exposed through InnerFrame. The constructor loads the file-generation page straight away.
 * When Prism navigates here, the SharedViewModel passed by ford_tcm_list replaces the injected
 * one, so the pinout tab later inherits its ModeloModulo. Each tab switch resolves the child's
 * view model from the application container and builds a fresh page.
 */
using System.Windows;
using System.Windows.Controls;
using LandaDex.ViewModels;
using LandaDex.ViewModels.Ford;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Regions;

namespace LandaDex.Marcas.FORD.TCM
{
    public partial class powershift_tab : Page, IHasInnerNavigation, INavigationAware
    {
        private SharedViewModel _viewModel;

        public Frame InnerFrame => ContentFrame;

        public powershift_tab(SharedViewModel viewModel)
        {
            InitializeComponent();

            _viewModel = viewModel;
            // OnNavigatedTo replaces this view model when a parameter is supplied. In that flow
            // the value seen later is "Powershift" from ford_tcm_list rather than this one.
            _viewModel.ModeloModulo = "POWERSHIFT";
            DataContext = _viewModel;
            NavigateToPowershift();
        }

        // Recebe o SharedViewModel do modulo escolhido em ford_tcm_list
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters.ContainsKey("ViewModel"))
                DataContext = _viewModel = navigationContext.Parameters.GetValue<SharedViewModel>("ViewModel");
        }

        /// <summary>
        /// Returning true lets Prism reuse this instance for navigation requests to this view
        /// instead of creating a new one.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext) { }

        private void MainTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // evita reagir a eventos bubbled de controles internos
            if (e.Source is not TabControl)
                return;

            if (MainTabControl.SelectedItem is TabItem tabItem)
            {
                // A tab whose header text matches none of these cases leaves the frame unchanged.
                switch (tabItem.Header.ToString())
                {
                    case "Gerar Arquivo":
                        NavigateToPowershift();
                        break;
                    case "Banco de Dados":
                        NavigateToPowershiftDb();
                        break;
                    case "Pinagem":
                        NavigateToPowershiftPinagem();
                        break;
                }
            }
        }
        private void NavigateToPowershift()
        {
            var viewModel = ((App)Application.Current).Container.Resolve<PowershiftViewModel>();
            ContentFrame.Navigate(new powershift(viewModel));
        }

        private void NavigateToPowershiftDb()
        {
            var viewModel = ((App)Application.Current).Container.Resolve<PowershiftDbViewModel>();
            ContentFrame.Navigate(new powershift_db(viewModel));
        }

        private void NavigateToPowershiftPinagem()
        {
            var viewModel = ((App)Application.Current).Container.Resolve<PowershiftPinagemViewModel>();
            viewModel.ModeloModulo = _viewModel.ModeloModulo;
            ContentFrame.Navigate(new powershift_pinagem(viewModel));
        }
    }
}
