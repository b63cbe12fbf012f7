using System.Windows.Controls;
using LandaDex.ViewModels.ClientArea;

namespace LandaDex.Views.ClientArea
{
    /// <summary>
    /// Dashboard da área do cliente
    /// </summary>
    public partial class ClientDashboard : Page
    {
        public ClientDashboard()
        {
            InitializeComponent();
            Loaded += async (_, _) =>
            {
                if (DataContext is ClientDashboardViewModel viewModel)
                    await viewModel.LoadDataAsync();
            };
        }
    }
}
