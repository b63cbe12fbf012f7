/*
 * Hosts the GM TCM screen: tabs for transmission module generations plus a pinout tab, and a frame
 * that shows the page for the selected tab. Prism calls OnNavigatedTo with the SharedViewModel
 * sent by the car list. AtualizarVisibilidade turns the car model into per-module visibility
 * flags. InitializeTabs then picks the first flagged module, loads its page and selects the first
 * visible tab. Later tab changes load pages through MainTabControl_SelectionChanged. Each content
 * page gets its own view model resolved from the Prism container.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LandaDex.CoreServices.Navigation;
using LandaDex.ViewModels.GM;
using Prism;
using Prism.Regions;
using WpfPage = System.Windows.Controls.Page;

namespace LandaDex.Marcas.GM.TCM
{
    public partial class gm_tcm_form : WpfPage, INavigationAware
    {
        /// <summary>
        /// Shared with the car list page; this page writes the visibility flags and ModeloModulo
        /// into it.
        /// </summary>
        private SharedViewModel _viewModel;

        private readonly string gm_6tg1_foto    = "pack://application:,,,/xaml_img/6tg1_foto.png";
        private readonly string gm_6tg2_foto    = "pack://application:,,,/xaml_img/6tg2_foto.png";
        private readonly string gm_pinout_foto  = "pack://application:,,,/xaml_img/6t_pinout.png";

        /// <summary>
        /// Prism builds the page through this constructor; data arrives later through
        /// OnNavigatedTo.
        /// </summary>
        public gm_tcm_form() => InitializeComponent();

        [Obsolete("Usar construtor Prism DI com OnNavigatedTo")]
        public gm_tcm_form(SharedViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = _viewModel;
            // On this path the flags are not recomputed, so the tabs follow whatever flags the
            // given view model already holds.
            InitializeTabs();
        }
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Without the parameter, a fresh view model is used. This page sets no flags on it, so
            // InitializeTabs depends on its initial values and returns early if none is true.
            if (navigationContext.Parameters.ContainsKey("ViewModel"))
            {
                // A parameter of another type sets _viewModel to null while DataContext keeps the
                // previous object, and nothing else runs.
                _viewModel = navigationContext.Parameters["ViewModel"] as SharedViewModel;
                if (_viewModel != null)
                {
                    DataContext = _viewModel;
                    // The flags must be set before InitializeTabs, which reads them to choose the
                    // module.
                    AtualizarVisibilidade();
                    InitializeTabs();
                }
            }
            else
            {
                _viewModel = new SharedViewModel();
                DataContext = _viewModel;
                InitializeTabs();
            }
        }

        private void AtualizarVisibilidade()
        {
            if (_viewModel == null) return;

            // Each known model sets all six flags, so nothing from a previous model lingers. An
            // unrecognised name leaves the flags as they were. Is6T70Visible and Is6L50Visible are
            // false for every listed model.
            switch (_viewModel.ModeloCarro)
            {
                // Captiva and Sonic show G1 and G2. Cruze, Spin and Cobalt add G3. Prisma, Onix
                // and Tracker show G2 and G3. S10 shows only the S10 flag.
                case "Captiva":
                    _viewModel.Is6TG1Visible = true;
                    _viewModel.Is6TG2Visible = true;
                    _viewModel.Is6TG3Visible = false;
                    _viewModel.Is6T70Visible = false;
                    _viewModel.Is6L50Visible = false;
                    _viewModel.IsS10Visible = false;
                    break;
                case "Sonic":
                    _viewModel.Is6TG1Visible = true;
                    _viewModel.Is6TG2Visible = true;
                    _viewModel.Is6TG3Visible = false;
                    _viewModel.Is6T70Visible = false;
                    _viewModel.Is6L50Visible = false;
                    _viewModel.IsS10Visible = false;
                    break;
                case "Cruze":
                    _viewModel.Is6TG1Visible = true;
                    _viewModel.Is6TG2Visible = true;
                    _viewModel.Is6TG3Visible = true;
                    _viewModel.Is6T70Visible = false;
                    _viewModel.Is6L50Visible = false;
                    _viewModel.IsS10Visible = false;
                    break;
                case "Spin":
                    _viewModel.Is6TG1Visible = true;
                    _viewModel.Is6TG2Visible = true;
                    _viewModel.Is6TG3Visible = true;
                    _viewModel.Is6T70Visible = false;
                    _viewModel.Is6L50Visible = false;
                    _viewModel.IsS10Visible = false;
                    break;
                case "Cobalt":
                    _viewModel.Is6TG1Visible = true;
                    _viewModel.Is6TG2Visible = true;
                    _viewModel.Is6TG3Visible = true;
                    _viewModel.Is6T70Visible = false;
                    _viewModel.Is6L50Visible = false;
                    _viewModel.IsS10Visible = false;
                    break;
                case "Prisma":
                    _viewModel.Is6TG1Visible = false;
                    _viewModel.Is6TG2Visible = true;
                    _viewModel.Is6TG3Visible = true;
                    _viewModel.Is6T70Visible = false;
                    _viewModel.Is6L50Visible = false;
                    _viewModel.IsS10Visible = false;
                    break;
                case "Onix":
                    _viewModel.Is6TG1Visible = false;
                    _viewModel.Is6TG2Visible = true;
                    _viewModel.Is6TG3Visible = true;
                    _viewModel.Is6T70Visible = false;
                    _viewModel.Is6L50Visible = false;
                    _viewModel.IsS10Visible = false;
                    break;
                case "Tracker":
                    _viewModel.Is6TG1Visible = false;
                    _viewModel.Is6TG2Visible = true;
                    _viewModel.Is6TG3Visible = true;
                    _viewModel.Is6T70Visible = false;
                    _viewModel.Is6L50Visible = false;
                    _viewModel.IsS10Visible = false;
                    break;
                case "S10":
                    _viewModel.Is6TG1Visible = false;
                    _viewModel.Is6TG2Visible = false;
                    _viewModel.Is6TG3Visible = false;
                    _viewModel.Is6T70Visible = false;
                    _viewModel.Is6L50Visible = false;
                    _viewModel.IsS10Visible = true;
                    break;
            }
        }

        private void InitializeTabs()
        {
            if (_viewModel == null) return;

            // The first true flag in the order G1, G2, G3, 6T70, 6L50, S10 decides ModeloModulo.
            // For Prisma (G1 false, G2 true) it becomes "6T_G2". With no flag set, the method
            // returns without navigating or selecting a tab.
            if (_viewModel.Is6TG1Visible)
            {
                _viewModel.ModeloModulo = "6T_G1";
                _ = gm_6tg1_foto;
            }
            else if (_viewModel.Is6TG2Visible)
            {
                _viewModel.ModeloModulo = "6T_G2";
                _ = gm_6tg2_foto;
            }
            else if (_viewModel.Is6TG3Visible)
            {
                _viewModel.ModeloModulo = "6T_G3";
                _ = gm_6tg2_foto;
            }
            else if (_viewModel.Is6T70Visible)
            {
                _viewModel.ModeloModulo = "6T_70";
                _ = gm_6tg2_foto;
            }
            else if (_viewModel.Is6L50Visible)
            {
                _viewModel.ModeloModulo = "6L_50";
                _ = gm_6tg2_foto;
            }
            else if (_viewModel.IsS10Visible)
            {
                _viewModel.ModeloModulo = "6T_S10";
                _ = gm_6tg2_foto;
            }
            else
            {
                return;
            }

            // S10 loads its own page with a container-resolved view model that copies nothing from
            // the shared one. Every other module uses page_6t_g1 with the module code copied in.
            if (_viewModel.IsS10Visible)
            {
                var pageViewModel = CreatePageS10ViewModel();
                ContentFrame.Navigate(new page_s10(pageViewModel));
            }
            else
            {
                var pageViewModel = CreatePage6TG1ViewModel();
                pageViewModel.ModeloModulo = _viewModel.ModeloModulo;
                ContentFrame.Navigate(new page_6t_g1(pageViewModel));
            }
            // If selecting the first visible tab changes the selection,
            // MainTabControl_SelectionChanged runs and loads the page for that tab's header again.
            SelecionarPrimeiraTabVisivel();
        }
        private void SelecionarPrimeiraTabVisivel()
        {
            // The foreach cast throws if an item is not a TabItem. If no tab is visible, the
            // selection stays as it was.
            foreach (TabItem item in MainTabControl.Items)
            {
                if (item.Visibility == Visibility.Visible)
                {
                    MainTabControl.SelectedItem = item;
                    return;
                }
            }
        }
        /// <summary>
        /// Returning true lets Prism reuse this existing instance for later navigations to the
        /// form, so OnNavigatedTo runs again on the same page and recomputes flags and content each
        /// time.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext) { }

        private void MainTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Checking Source ignores SelectionChanged events that bubble up from selector
            // controls inside the tab content, since they raise the same routed event.
            if (e.Source is TabControl &&
                _viewModel != null &&
                MainTabControl.SelectedItem is TabItem selectedTab)
            {
                string header = selectedTab.Header.ToString();
                // ResetVinText runs before CreatePage6TG1ViewModel copies Vin, so the copy sees
                // the state after the reset.
                _viewModel.ResetVinText();
                // Resolved for every header, though only the three 6T cases use it. A header that
                // matches no case loads no page.
                var pageViewModel = CreatePage6TG1ViewModel();

                switch (header)
                {
                    case "6T G1":
                        _viewModel.ModeloModulo = "6T_G1";
                        pageViewModel.ModeloModulo = "6T_G1";
                        ContentFrame.Navigate(new page_6t_g1(pageViewModel));
                        break;
                    case "6T G2":
                        _viewModel.ModeloModulo = "6T_G2";
                        pageViewModel.ModeloModulo = "6T_G2";
                        ContentFrame.Navigate(new page_6t_g1(pageViewModel));
                        break;
                    case "6T G3":
                        _viewModel.ModeloModulo = "6T_G3";
                        pageViewModel.ModeloModulo = "6T_G3";
                        ContentFrame.Navigate(new page_6t_g1(pageViewModel));
                        break;
                    case "S10":
                        // The S10 tab sets the code "6T_S10", which the pinout page maps to the
                        // 6L50 diagram.
                        _viewModel.ModeloModulo = "6T_S10";
                        var pageS10ViewModel = CreatePageS10ViewModel();
                        ContentFrame.Navigate(new page_s10(pageS10ViewModel));
                        break;
                    case "Pinagem":
                            try
                            {
                                // Passes the module code last set by a generation tab or by
                                // InitializeTabs, so the pinout diagram follows that module.
                                var pinoutPage = new gm_pinout(_viewModel?.ModeloModulo);
                                ContentFrame.Navigate(pinoutPage);
                            }
                            catch (Exception)
                            {
                                throw;
                            }
                        break;
                }
            }
        }

        private Page6TG1ViewModel CreatePage6TG1ViewModel()
        {
            // Application.Current must be a PrismApplicationBase, or the cast throws. _viewModel
            // must be non-null here; every caller checks this first.
            var pageViewModel = (Page6TG1ViewModel)((PrismApplicationBase)System.Windows.Application.Current).Container.Resolve(typeof(Page6TG1ViewModel));
            pageViewModel.TipoMotor = _viewModel.TipoMotor;
            pageViewModel.Vin = _viewModel.Vin;
            pageViewModel.ModeloCarro = _viewModel.ModeloCarro;
            return pageViewModel;
        }
        private PageS10ViewModel CreatePageS10ViewModel()
        {
            return (PageS10ViewModel)((PrismApplicationBase)System.Windows.Application.Current).Container.Resolve(typeof(PageS10ViewModel));
        }
    }
}
