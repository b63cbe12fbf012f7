using System.Windows.Controls;
using LandaDex.ViewModels.VAG;

namespace LandaDex.Marcas.VAG.TCM
{
    /// <summary>
    /// Lógica interna para dsg_database.xaml
    /// </summary>
    public partial class dsg_database : Page
    {
        // Construtor com DI (usado pelo Prism)
        public dsg_database(DsgDatabaseViewModel viewModel)
        {
            InitializeComponent();
            
            // Define o ViewModel recebido via DI
            DataContext = viewModel;
        }
    }
}
