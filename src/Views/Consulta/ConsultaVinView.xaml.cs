using System.Windows.Controls;
using LandaDex.ViewModels.Consulta;
using Prism.Regions;

namespace LandaDex.Views.Consulta
{
    /// <summary>
    /// Tela Consulta VIN: Multimarca (Partslink24) e GM (Keplaca)
    /// </summary>
    public partial class ConsultaVinView : Page
    {
        public ConsultaVinView(ConsultaVinViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;

            // Aberta pelo menu (NavigationService), a página não passa pela região: verifica a permissão e conecta ao carregar
            Loaded += (sender, e) => viewModel.OnNavigatedTo(new NavigationContext(new NavigationParameters()));
        }
    }
}
