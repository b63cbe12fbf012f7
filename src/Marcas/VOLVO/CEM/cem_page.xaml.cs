using System.Windows.Controls;
using LandaDex.ViewModels.Volvo;

namespace LandaDex.Marcas.VOLVO.CEM
{
    public partial class cem_page : Page
    {
        // Construtor com DI (usado pelo Prism)
        public cem_page(CemPageViewModel viewModel)
        {
            InitializeComponent();
            
            // Define o ViewModel recebido via DI
            DataContext = viewModel;
        }
    }
}
