using System.Windows.Controls;
using LandaDex.ViewModels.ClientArea;

namespace LandaDex.Views.ClientArea.Tickets
{
    /// <summary>
    /// Page for displaying the list of tickets
    /// </summary>
    public partial class TicketsList : Page
    {
        public TicketsList(ClientTicketListViewModel viewModel)
        {
            InitializeComponent();
            // Set before Loaded so the bindings and ViewModel see the injected view model.
            DataContext = viewModel;
         
            
            // Carregar dados após o controle estar carregado
            Loaded += async (s, e) =>
            {
                // Loaded can fire more than once, reloading data each time.
                await viewModel.LoadDataAsync();
            };
        }
        
        public ClientTicketListViewModel? ViewModel => DataContext as ClientTicketListViewModel;
    }
}
