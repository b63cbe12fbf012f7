using System.Windows.Controls;
using LandaDex.ViewModels.Consulta;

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
        }
    }
}
