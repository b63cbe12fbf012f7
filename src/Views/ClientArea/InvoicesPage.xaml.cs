using System.Windows.Controls;

namespace LandaDex.Views.ClientArea
{
    /// <summary>
    /// Page for user invoices
    /// </summary>
    public partial class InvoicesPage : Page
    {
        public InvoicesPage()
        {
            // Builds the content declared in the page's XAML; named elements exist only after this
            // call.
            InitializeComponent();
        }
    }
}
