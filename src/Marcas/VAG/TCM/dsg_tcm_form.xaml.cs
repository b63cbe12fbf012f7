using LandaDex.CoreServices.Navigation;
using LandaDex.ViewModels.VAG;
using LandaDex.Models;
using System.Windows.Media;
using Prism.Ioc;
using Prism.Regions;
using System.Windows;
using System.Windows.Controls;
using LandaDex.Helpers;

namespace LandaDex.Marcas.VAG.TCM
{
    /// <summary>
    /// Página do TCM - Gearbox Control Unit
    /// Implementando Prism INavigationAware para padrão de Regiões
    /// Recebe SharedViewModel via INavigationAware.OnNavigatedTo()
    /// </summary>
    public partial class dsg_tcm_form : Page, IHasInnerNavigation, INavigationAware
    {
        /// <summary>
        /// This stays null until OnNavigatedTo receives a "ViewModel" parameter. The tab handlers
        /// and navigate helpers dereference it with "!" and throw before that.
        /// </summary>
        private SharedViewModel? _viewModel;

        /// <summary>
        /// Acesso ao InnerFrame para sincronização de navegação
        /// </summary>
        public System.Windows.Controls.Frame InnerFrame => this.ContentFrame;

        #region Construtor

        /// <summary>
        /// Construtor para design-time e fallback
        /// SharedViewModel será recebido via INavigationAware.OnNavigatedTo()
        /// </summary>
        public dsg_tcm_form()
        {
            // The parameterless constructor leaves DataContext unset. A page shown without the
            // navigation parameter has nothing to bind to.
            InitializeComponent();
            // DataContext será definido em OnNavigatedTo() quando receber SharedViewModel
        }

        #endregion

        #region INavigationAware

        /// <summary>
        /// Recebe SharedViewModel via navegação Prism
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Without the parameter nothing changes, and the page keeps its previous view model,
            // tab and frame content.
            if (navigationContext.Parameters.ContainsKey("ViewModel"))
            {
                _viewModel = navigationContext.Parameters.GetValue<SharedViewModel>("ViewModel");
                this.DataContext = _viewModel;
                
                // Resetar para "Gerar Arquivo" sempre que entrar por navegação
                MainTabControl.SelectedIndex = 0;
                // The VIN is reset before the database page is built, because that page copies Vin
                // into NewVin at creation.
                _viewModel.ResetVinText();
                NavigateToDatabasePage();
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Permite reutilização se ViewModel for o mesmo
            if (navigationContext.Parameters.ContainsKey("ViewModel"))
            {
                var newViewModel = navigationContext.Parameters.GetValue<SharedViewModel>("ViewModel");
                // The page is reused only if it already holds a model of the same type. For
                // example, holding "DQ200" and receiving "DQ250" returns false, so Prism uses
                // another page instance.
                return _viewModel != null && _viewModel.ModeloModulo == newViewModel.ModeloModulo;
            }
            // Navigation without the parameter accepts any existing instance.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        #endregion

        #region Event Handlers

        private void MainTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from nested selectors such as a ComboBox inside a tab.
            // The Source check ignores those.
            if (e.Source is TabControl && MainTabControl.SelectedItem is TabItem tabItem)
            {
                string tabHeaderText = GetTabHeaderText(tabItem);

                // Dispatch is on the exact header text, so renaming a tab header in XAML silently
                // stops its navigation.
                switch (tabHeaderText)
                {
                    case "Gerar Arquivo":
                        // Resetar para "Preencher" ao entrar em Gerar Arquivo
                        _viewModel!.ResetVinText();
                        NavigateToDatabasePage();
                        break;
                    case "Editar Arquivo":
                        NavigateToEditPage();
                        break;
                    case "Pinagem":
                        NavigateToPinoutPage();
                        break;
                }
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Extrai o texto real do header, suportando StackPanel ou string simples
        /// Header pode ser StackPanel (para badge), não apenas string
        /// </summary>
        private string GetTabHeaderText(TabItem tabItem)
        {
            // Se header é StackPanel, procurar TextBlock interno
            if (tabItem.Header is StackPanel stackPanel)
            {
                var textBlock = FindVisualChild<TextBlock>(stackPanel);
                // If no TextBlock is found, this falls back to the StackPanel's ToString. That
                // gives its type name, which matches no tab case.
                return textBlock?.Text ?? tabItem.Header.ToString()!;
            }

            // Se é string direta, retornar
            return tabItem.Header.ToString()!;
        }

        /// <summary>
        /// Busca recursiva de elemento filho na visual tree
        /// </summary>
        private T? FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            // The search is depth-first and returns the first T found, so the first TextBlock in
            // the header decides the text.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                if (child is T result)
                    return result;

                var childOfChild = FindVisualChild<T>(child);
                if (childOfChild != null)
                    return childOfChild;
            }
            return null;
        }

        private void NavigateToDatabasePage()
        {
            // Resolver ViewModel via DI e popular propriedades
            var viewModel = ((App)Application.Current).Container.Resolve<DsgDatabaseViewModel>();
            viewModel.ModeloModulo = _viewModel!.ModeloModulo;
            // Vin is copied once, at this point. Later changes to the shared Vin do not reach this
            // page.
            viewModel.NewVin = _viewModel.Vin;

            // Página herda MVVM configuration do ViewModel
            var dsg_databasePage = new dsg_database(viewModel);
            ContentFrame.Navigate(dsg_databasePage);
        }

        private void NavigateToEditPage()
        {
            // Resolver todas as dependências via DI
            var container = ((App)Application.Current).Container;
            var apiValidationService = container.Resolve<Models.ApiValidationService>();
            var fileUploadService = container.Resolve<Models.FileUploadService>();
            var dialogService = container.Resolve<ServicesInterfaces.IDialogService>();

            // The edit page receives the shared view model itself, not a copy, along with this
            // page as its host.
            var dsg_editPage = new dsg_edit(_viewModel!, this, apiValidationService, fileUploadService, dialogService);
            ContentFrame.Navigate(dsg_editPage);
        }

        private void NavigateToPinoutPage()
        {
            // Resolver ViewModel via DI e popular propriedade
            var viewModel = ((App)Application.Current).Container.Resolve<DsgPinoutViewModel>();
            // Only ModeloModulo is copied. The pinout page gets no other data from the shared view
            // model.
            viewModel.ModeloModulo = _viewModel!.ModeloModulo;

            var dsg_pinoutPage = new dsg_pinout(viewModel);
            ContentFrame.Navigate(dsg_pinoutPage);
        }

        #endregion
    }
}
