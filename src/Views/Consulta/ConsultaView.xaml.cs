using System.Windows.Controls;
using LandaDex.ViewModels.Consulta;
using Prism.Regions;

namespace LandaDex.Views.Consulta
{
    /// <summary>
    /// Tela de consulta de VIN no Kolhosniki
    /// </summary>
    public partial class ConsultaView : Page
    {
        public ConsultaView(ConsultaViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;

            // Aberta pelo menu (NavigationService), a página não passa pela região: verifica a permissão e conecta ao carregar
            Loaded += (sender, e) => viewModel.OnNavigatedTo(new NavigationContext(new NavigationParameters()));
        }
    }
}
