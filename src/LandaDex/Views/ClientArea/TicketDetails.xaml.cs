using System.Windows;
using System.Windows.Controls;
using LandaDex.ViewModels.ClientArea;

namespace LandaDex.Views.ClientArea
{
    /// <summary>
    /// Page for viewing and interacting with a specific ticket
    /// </summary>
    public partial class TicketDetails : Page
    {
        private bool _initialized = false;
        
        public TicketDetails()
        {
            InitializeComponent();
            
            Loaded += OnLoaded;
            DataContextChanged += OnDataContextChanged;
        }
        
        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_initialized) return;
            _initialized = true;
            
            await LoadDataIfReady();
        }
        
        private async void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is TicketDetailViewModel)
            {
                await LoadDataIfReady();
            }
        }
        
        private async Task LoadDataIfReady()
        {
            if (!_initialized) return;
            
            if (DataContext is TicketDetailViewModel viewModel)
            {
                await viewModel.LoadDataAsync();
            }
        }
    }
}
