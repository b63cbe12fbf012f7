/*
 * Shows basic ticket information and opens the ticket's payment link. The click handler reads the
 * link from the ticket detail view model in the data context and hands it to the operating system
 * shell. If that fails, an error overlay shows the link so the user can copy it into a browser.
 */
using System.Windows;
using System.Windows.Controls;
using LandaDex.ViewModels.ClientArea;

namespace LandaDex.Views.ClientArea.TicketDetailsControls
{
    /// <summary>
    /// Control for displaying basic ticket information
    /// </summary>
    public partial class TicketInfoControl : UserControl
    {
        public TicketInfoControl()
        {
            InitializeComponent();
            
            Loaded += OnLoaded;
            DataContextChanged += OnDataContextChanged;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as TicketDetailViewModel;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = e.NewValue as TicketDetailViewModel;
        }

        private async void OpenPaymentLink_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The pattern match fails on a null ticket or a null link, so in those cases the click
            // does nothing.
            if (DataContext is LandaDex.ViewModels.ClientArea.TicketDetailViewModel viewModel &&
                viewModel.Ticket?.PaymentLinkUrl is string link)
            {
                try
                {
                    // UseShellExecute lets the shell open the URL with its default handler;
                    // without it, the link would be treated as an executable path.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = link,
                        UseShellExecute = true
                    });
                }
                catch (System.Exception)
                {
                    await LandaDex.CoreServices.LoadingService.Instance.ShowMessageAsync(
                        "Não foi possível abrir o link de pagamento. Copie e cole no navegador:\n\n" + link, 
                        "Fechar", 
                        LandaDex.CoreServices.LoadingOverlayType.Error);
                }
            }
        }
    }
}
