using System.Windows.Controls;
using LandaDex.ViewModels.Consulta;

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
        }
    }
}
